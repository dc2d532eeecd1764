/*
 * Takes a barcode scanning activity's result, logs every extra in the returned intent, reads its
 * "SCAN_RESULT" string and passes it to the inherited Handle, which forwards it to the caller's
 * callback. RequestCode exposes 9999 to tie activity results to this listener. When an action mode
 * was supplied, it is finished after the result is handled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using EvviRel.AppBase.Log;
using EvviRel.PlatformAndroid.Controls;

namespace EvviRel.PlatformAndroid.Barcode
{
    /// <summary>
    /// this is needed to listen to android application events
    /// </summary>
    public class ScannerActivityResultListener : ScannerResultHandler, IActivityResultListener
    {
        /// <summary>
        /// Exposed through RequestCode to match activity results to this listener.
        /// </summary>
        public const int RSPONSE_CODE = 9999;

        private Action<string> Callback;
        private string Prefix;
        private string Suffix;
        private DroidWebView WebView;
        private ActionMode Mode;

        public ScannerActivityResultListener(Action<string> callback, string prefix, string suffix, DroidWebView webView = null,
            ActionMode mode = null) : base(callback, prefix, suffix)
        {
            this.Callback = callback;
            this.Prefix = prefix;
            this.Suffix = suffix;
            this.WebView = webView;
            this.Mode = mode;
        }


        /// <inheritdoc cref="IActivityResultListener.Type" />
        public ActivityResultListenerType Type { get; }

        /// <inheritdoc cref="IActivityResultListener.RequestCode" />
        public int RequestCode => RSPONSE_CODE;

        /// <summary>
        /// Does nothing on cancel, so no callback runs and any supplied action mode stays open.
        /// </summary>
        public void Canceled()
        {
        }


        public void Execute(Intent data)
        {
            var b = data.Extras;

            if (b != null)
            {
                Logger.info("barcode activity result received");
                var barcodeExtra = data.Extras.KeySet();
                
                foreach (var key in barcodeExtra)
                {
                    var value = b.Get(key);
                    Logger.info( key +  " value is: "+ (value?.ToString()));
                }
            }
            
            // When the intent has no extras, scan is null and Handle still runs, so a string
            // callback receives just prefix plus suffix.
            var scan = b?.GetString("SCAN_RESULT");

            Logger.info(string.Format("barcode result received: '{0}'", scan));
            Handle(scan);

            // Finished after Handle, so the callback sees the result before the action mode
            // closes.
            if (Mode != null)
            {
                Mode.Finish();
            }
        }
    }
}
