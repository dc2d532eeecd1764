/*
 * Gives barcode-scan feedback on Android: a different WebViewPlayBeep call and audio asset for
 * found and not-found codes, and a short toast for messages.
 */
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase;
using Android.Widget;

namespace EvviRel.PlatformAndroid.Gui
{
	public class ABarCodeFeedback : IBarCodeFeedback
	{
		public void PlayFound()
		{
			MApplication.Instance.WebViewPlayBeep(1200, 400, 90, @"audio/bip");
		}

		public void PlayNotFound()
		{
			MApplication.Instance.WebViewPlayBeep(300, 400, 90, @"audio/bop");
		}

		public void ShowMessage(string msg)
		{
			// Toasts must be shown on the UI thread, so the call is posted there.
			MainActivity.Instance.RunOnUiThread(()=> { Toast.MakeText(MainActivity.Instance, msg, ToastLength.Short).Show(); });
		}
	}
}
