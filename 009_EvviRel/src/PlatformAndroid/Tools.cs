namespace EvviRel.PlatformAndroid
{
	public static class Tools
	{
		/// <summary>The app's own documents folder.</summary>
		public static string DocumentsPath => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
	}
}
