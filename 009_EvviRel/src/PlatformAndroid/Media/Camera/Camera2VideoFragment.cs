/*
 * Records one video per fragment instance by handing capture to the device's camera app rather
 * than showing frames itself. OpenCamera reserves a unique file name in the cache's temp folder,
 * passes it to the camera app as a FileProvider URI, and registers a one-shot listener under
 * RequestCode before starting that app. The listener then checks whether the file exists to decide
 * which of the two callbacks given to NewInstance runs.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;

namespace EvviRel.PlatformAndroid.Media.Camera
{
	/// <summary>
	/// The camera screen's video recorder. When its texture view becomes available it records
	/// through the device's camera app into a file of the app's temp folder, limited to
	/// maxSizeMb when given, and reports the file's path, or the cancellation, to the screen.
	/// </summary>
	public class Camera2VideoFragment : Fragment
	{
		private const int RequestCode = 112255;
		private int? maxSizeMb;
		private Action<string> onRecordingFinished;
		private Action onRecordingCanceled;
		private AutoFitTextureView textureView;
		private bool started;

		public static Camera2VideoFragment NewInstance(int? maxSizeMb, Action<string> onRecordingFinished, Action onRecordingCanceled)
		{
			return new Camera2VideoFragment
			{
				maxSizeMb = maxSizeMb,
				onRecordingFinished = onRecordingFinished,
				onRecordingCanceled = onRecordingCanceled
			};
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			textureView = new AutoFitTextureView(MainActivity.Context);
			textureView.SurfaceTextureListener = new MySurfaceTextureListener(this);
			return textureView;
		}

		public void OpenCamera(int width, int height)
		{
			if (started)
				return;
			// Set before any other check, so a second call can never start another recording; it
			// is never reset.
			started = true;
			if (!MainActivity.Context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCameraAny))
			{
				onRecordingCanceled?.Invoke();
				return;
			}

			var dir = new Java.IO.File(MainActivity.Instance.CacheDir, "temp");
			dir.Mkdirs();
			// The temp file is created only to get a unique name and is deleted at once, so the
			// camera app writes a fresh file and its later existence shows that a recording was
			// saved.
			var file = Java.IO.File.CreateTempFile("VID_", ".mp4", dir);
			file.Delete();

			var intent = new Intent(MediaStore.ActionVideoCapture);
			intent.PutExtra(MediaStore.ExtraOutput, AndroidX.Core.Content.FileProvider.GetUriForFile(MainActivity.Instance,
				MainActivity.Context.PackageName + ".ll", file));
			if (maxSizeMb.HasValue)
				intent.PutExtra("android.intent.extra.sizeLimit", (long)maxSizeMb.Value * 1024 * 1024);

			// Registered before the activity starts, so the result for RequestCode finds its
			// listener.
			MainActivity.Instance.RegisterActivityResultListener(new RecordingResultListener(this, file.AbsolutePath));
			MainActivity.Instance.StartActivityForResult(intent, RequestCode);
		}

		/// <summary>The camera app shows its own preview, so the texture keeps the view's size.</summary>
		public void ConfigureTransform(int viewWidth, int viewHeight)
		{
			textureView?.SetAspectRatio(viewWidth, viewHeight);
		}

		private sealed class RecordingResultListener : IActivityResultListener
		{
			private readonly Camera2VideoFragment fragment;
			private readonly string path;

			public RecordingResultListener(Camera2VideoFragment fragment, string path)
			{
				this.fragment = fragment;
				this.path = path;
			}

			public ActivityResultListenerType Type => ActivityResultListenerType.Oneshot;

			public int RequestCode => Camera2VideoFragment.RequestCode;

			public void Execute(Intent data)
			{
				// The result intent is not read; a missing file, as when nothing was saved, counts
				// as cancelled.
				if (File.Exists(path))
					fragment.onRecordingFinished?.Invoke(path);
				else
					fragment.onRecordingCanceled?.Invoke();
			}

			public void Canceled()
			{
				fragment.onRecordingCanceled?.Invoke();
			}
		}
	}
}
