namespace EvviRel.AppBase.WebView
{
	/// <summary>
	/// Page kinds of the web view cache: a page whose name ends with MAIN_PAGE_EXTENSION is a main
	/// page, rendered through the dashboard page when the UIX style is on.
	/// </summary>
	internal static class Window
	{
		public const string MAIN_PAGE_EXTENSION = ".main.html";
	}
}
