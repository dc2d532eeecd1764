/*
 * Receives camera preview frames and autofocus results. Each non-null native frame is wrapped,
 * passed to OnPreviewFrameReady subscribers, then queued back to the camera as a callback buffer.
 */
using System;
using Android.Hardware;
using Android.Util;
using ApxLabs.FastAndroidCamera;
using Object = Java.Lang.Object;

namespace ZXing.Mobile.CameraAccess
{
	public class CameraEventsListener : Object, INonMarshalingPreviewCallback, Camera.IAutoFocusCallback
	{

		public event EventHandler<FastJavaByteArray> OnPreviewFrameReady;

		public void OnPreviewFrame(IntPtr data, Camera camera)
		{
			if (data == IntPtr.Zero) return; // unfortunately, this seems to happen from time to time; definitely keep this check in

			// Handlers run synchronously here. The buffer is re-queued and the wrapper disposed
			// right after they return, so handlers should not keep it.
			using (var buf = new FastJavaByteArray(data, transfer: true)) {
				OnPreviewFrameReady?.Invoke(this, buf);
				camera.AddCallbackBuffer(buf);
			}
		}

		/// <summary>
		/// Only logs the outcome; it triggers nothing else.
		/// </summary>
		public void OnAutoFocus(bool success, Camera camera)
		{
			Log.Debug("TAG", "AutoFocused {0}", success ? "SUCCESS" : "FAILURE");
		}
	}
}
