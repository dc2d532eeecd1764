/*
 * Delivers a scanned barcode to one of two callbacks, chosen by the constructor used: a string
 * callback that receives prefix + scan + suffix, or a feedback callback that receives the bare
 * scan with a new ABarCodeFeedback. Handle logs the scan, then calls whichever callback was set.
 */
using System;
using Android.Content;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Notifications;
using EvviRel.PlatformAndroid.Barcode;
using EvviRel.PlatformAndroid.Gui;

namespace EvviRel.PlatformAndroid.Barcode
{
    public class ScannerResultHandler 
    {
        private Action<string> Callback;

        private readonly Action<string, IBarCodeFeedback> CallbackFbAction;
        private string Prefix;
        private string Suffix;

        public ScannerResultHandler(Action<string> callback, string prefix, string suffix)
        {
            this.Callback = callback;
            this.Prefix = prefix;
            this.Suffix = suffix;
        }

        public ScannerResultHandler(Action<string, IBarCodeFeedback> callbackFeedBackAction, 
            string prefix, string suffix)
        {
            this.CallbackFbAction = callbackFeedBackAction;
            this.Prefix = prefix;
            this.Suffix = suffix;
        }

        public void Handle(string scan)
        {
            Logger.info(string.Format("Scanned barcode '{0}'", scan));

            // Example: prefix "[", scan "123" and suffix "]" give "[123]"; the feedback branch
            // below applies no prefix or suffix.
            if (Callback != null)
            {
                Callback(Prefix + scan + Suffix);
            }
            else if (CallbackFbAction != null)
            {
                var cb = CallbackFbAction;
                if (cb == null)
                {
                    return;
                }
                cb(scan, new ABarCodeFeedback());
            }
        }
    }
}
