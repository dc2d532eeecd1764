/*
 * Builds a CameraView from the main activity context, the size limit and recording callbacks,
 * wraps it in an AndroidXScreen for the base class, then retrieves the view from the proxy.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Gui.X;

namespace EvviRel.PlatformAndroid.Media.Camera
{
    public class CameraScreen : XScreen
    {
        private readonly CameraView _content;

        public CameraScreen(Int32? maxSizeMb, Action<String> onRecordingFinished, Action onRecordingCanceled)
            : base(new AndroidXScreen(new CameraView(MainActivity.Context, maxSizeMb ,onRecordingFinished, onRecordingCanceled)))
        {
            _content = (Proxy as AndroidXScreen)?.Content as CameraView;
        }
    }
}
