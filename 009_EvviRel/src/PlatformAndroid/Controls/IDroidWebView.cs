using EvviRel.AppBase;
using EvviRel.AppBase.HtmlBinding;

namespace EvviRel.PlatformAndroid.Controls
{
	/// <summary>
	/// A web view of the Android platform: the page's handler links back to it (IWebView), it
	/// takes part in page synchronization, and a skin that shows it as its menu can have it close
	/// the menu drawer on a tap.
	/// </summary>
	public interface IDroidWebView : IWebView, IWebPageSynchronized
	{
		bool CloseMenuDrawerOnTouchUp { get; set; }
	}
}
