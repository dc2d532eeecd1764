/*
 * One-shot activity result listener for request code 112266. On Execute it ignores the intent and
 * calls the supplied callback with false, skipping the call when the callback is null.
 * Cancellation does nothing.
 */
using System;
using Android.Content;

namespace EvviRel.PlatformAndroid
{
    public class DownloadFinishedActivityResultHandler : IActivityResultListener
    {
        public ActivityResultListenerType Type => ActivityResultListenerType.Oneshot;

        public int RequestCode => 112266;

        private Action<bool> _fileDownloaded;

        public DownloadFinishedActivityResultHandler(Action<bool>? onDone)
        {
            _fileDownloaded = onDone;
        }

        public void Execute(Intent? data)
        {
            if (_fileDownloaded != null)
            {
                _fileDownloaded(false);
            }
        }

        public void Canceled()
        {
        }
    }
}
