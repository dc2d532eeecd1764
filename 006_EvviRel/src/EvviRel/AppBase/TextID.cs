namespace EvviRel.AppBase
{
	/// <summary>
	/// Translation keys of the standard dialog button texts.
	/// </summary>
	public static class TextID
	{
		public const string OK = "lo.ok";
		public const string NO = "lo.no";
		public const string CANCEL = "lo.cancel";
	}
}
