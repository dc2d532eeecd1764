using System.Threading;
using Android.Content;
using AppBase.X;
using EvviRel.AppBase.WebView;
using EvviRel.PlatformAndroid.Skin;

namespace EvviRel.PlatformAndroid.Controls
{
	/// <summary>
	/// The one web view of the UIX skin (UIXSkinContainer): it shows the application's desktop
	/// page for its XAppViewModel, as CefWebViewDesktop does on Windows, and shows the wait
	/// indicator through the skin's progress dialog.
	/// </summary>
	public class DroidWebViewDesktop : DroidWebView
	{
		public DroidWebViewDesktop(Context context, XAppViewModel vm)
			: base(context, "/stylesUIX/desktopLayout/desktop.html", vm, new WebViewHandler(vm))
		{
		}

		public void SetWaitMessage(string message)
		{
			AbstractSkin.SetProgressMessage(message);
		}

		public CancellationToken? SetWaitVisible(bool visible, bool cancellable)
		{
			if (visible)
				return AbstractSkin.ShowProgressDialog(cancellable);
			AbstractSkin.HideProgressDialog();
			return null;
		}
	}
}
