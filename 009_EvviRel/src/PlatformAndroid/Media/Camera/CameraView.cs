/*
 * Inflates the camera layout into a RelativeLayout and swaps in a Camera2VideoFragment built with
 * the size limit and recording callbacks. A texture listener forwards surface availability and
 * size changes to that fragment so it opens the camera and updates its transform.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvviRel.PlatformAndroid.Log;

namespace EvviRel.PlatformAndroid.Media.Camera
{
    public class CameraView : RelativeLayout
    {
        public CameraView(Context context, Int32? maxSizeMb, Action<String> onRecordingFinished, Action onRecordingCanceled) : base(context)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.camera, this, true);
            var cameraFragment = Camera2VideoFragment.NewInstance(maxSizeMb, onRecordingFinished, onRecordingCanceled);
            // Replace removes any fragment already in the container first; Commit schedules the
            // transaction instead of running it immediately.
            MainActivity.Instance.FragmentManager.BeginTransaction().Replace(Resource.Id.container, cameraFragment).Commit();
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so Android can call it as a Java listener, and keeps the
    /// fragment to forward callbacks.
    /// </summary>
    public class MySurfaceTextureListener : Java.Lang.Object, TextureView.ISurfaceTextureListener
    {
        readonly Camera2VideoFragment _frag;
        public  MySurfaceTextureListener(Camera2VideoFragment frag)
        {
            _frag = frag;
        }

        public void OnSurfaceTextureAvailable(SurfaceTexture surfaceTexture, int width, int height)
        {
            _frag.OpenCamera(width, height);
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surfaceTexture, int width, int height)
        {
            _frag.ConfigureTransform(width, height);
        }

        public bool OnSurfaceTextureDestroyed(SurfaceTexture surfaceTexture)
        {
            // True lets the TextureView release the SurfaceTexture itself after this callback.
            return true;
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surfaceTexture)
        {
        }

    }
}
