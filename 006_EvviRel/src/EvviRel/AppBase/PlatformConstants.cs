namespace EvviRel.AppBase
{
	/// <summary>
	/// Key names for the data returned by the file picker, plus the attachment size limit.
	/// </summary>
	public class PlatformConstants
	{
		/// <summary>
		/// filename
		/// </summary>
		public const string CHOOSE_FILE_FILENAME = "filename";
		/// <summary>
		/// content
		/// </summary>
		public const string CHOOSE_FILE_FILECONTENT = "content";
		/// <summary>
		/// extension
		/// </summary>
		public const string CHOOSE_FILE_EXTENSION = "extension";
		/// <summary>
		/// length
		/// </summary>
		public const string CHOOSE_FILE_LENGTH = "length";

		/// <summary>
		/// Attachment max size KB
		/// </summary>
		public const int ATTACHMENT_MAX_SIZE_KB = 800;
	}
}
