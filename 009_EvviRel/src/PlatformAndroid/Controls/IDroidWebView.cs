namespace EvviRel.PlatformAndroid.Controls
{
	/// <summary>A web view that a skin shows as its menu; it can close the menu drawer on a tap.</summary>
	public interface IDroidWebView
	{
		bool CloseMenuDrawerOnTouchUp { get; set; }
	}
}
