/*
 * Fills in the remaining IPlatform members for Android by forwarding to MainActivity, to system
 * services fetched from its context, and to helpers such as the navigation handler, phone state
 * listener, battery and TTS manager. System services are looked up again on every call; only the
 * audio manager and the torch are created once and kept. Camera captures become tasks that yield
 * an MOTFileInfo with a name, length and stream. Members that read MainActivity.Instance or
 * MainActivity.Context need those to be set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views.InputMethods;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.Statistics;
using EvviRel.AppBase.ViewModel;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Communication;
using EvviRel.PlatformAndroid.Tts;
using EvviRel.PlatformAndroid.Utilities;
using ZXing.Mobile.CameraAccess;

namespace EvviRel.PlatformAndroid
{
	/// <summary>
	/// The members of IPlatform that the other APlatform files do not hold, made from the Android
	/// facilities that those files and the classes beside them already use.
	/// </summary>
	public partial class APlatform
	{
		/// <summary>The shared phone state listener; MainActivity starts it on the first create.</summary>
		public static DeprecatedPhoneStateListener PhoneStateListener => DeprecatedPhoneStateListener.Instance;

		public ScreenStack ScreenStack
		{
			// Nothing is stored here: reads and writes go straight to the navigation handler's
			// stack.
			get { return NavigationHandler.ScreenStack; }
			set { NavigationHandler.ScreenStack = value; }
		}

		public EvviRel.AppBase.AudioManager AudioManager
		{
			// Made on the first read and kept, so every later read returns the same AAudioManager.
			get { return audioManager ?? (audioManager = new AAudioManager()); }
		}

		public IBarCodeFeedback BarcodeFeedback
		{
			get { return barCodeFeedback; }
		}

		public bool EnableNativeCodeDatePickerIfImplemented { get; set; }

		public void CopyTextIntoClipboard(string text)
		{
			CopyToClipboard(text);
		}

		public string SHA256Hash(object value, Encoding encoding = null)
		{
			// Strings are hashed in the given encoding (ASCII by default), byte arrays as they are,
			// anything else as no bytes.
			byte[] bytes = new byte[0];
			if (value is string s)
				bytes = (encoding ?? Encoding.ASCII).GetBytes(s);
			else if (value is byte[] b)
				bytes = b;
			// Each of the 32 digest bytes becomes two lowercase hex digits, so the result is
			// always 64 characters long; null or any other type hashes zero bytes.
			using (var sha256 = System.Security.Cryptography.SHA256.Create())
				return string.Concat(sha256.ComputeHash(bytes).Select(x => x.ToString("x2")));
		}

		/// <summary>
		/// Scales the image to the given width and height; a size of zero keeps the aspect ratio
		/// from the other one, and both zero return the image unchanged.
		/// </summary>
		public byte[] ResizeImage(byte[] body, float width = 0, float height = 0)
		{
			var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(body, 0, body.Length);
			if (bitmap == null || (width <= 0 && height <= 0))
				return body;
			// A missing size follows the aspect ratio: an 800x600 image asked for width 400 gets
			// height 600 * 400 / 800 = 300. The (int) casts below then drop any fraction.
			if (width <= 0)
				width = bitmap.Width * height / bitmap.Height;
			if (height <= 0)
				height = bitmap.Height * width / bitmap.Width;
			using (var scaled = Android.Graphics.Bitmap.CreateScaledBitmap(bitmap, (int)width, (int)height, true))
			using (var stream = new MemoryStream())
			{
				// The result is always JPEG at quality 100, whatever format the input had.
				scaled.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
				return stream.ToArray();
			}
		}

		public void OpenVirtualKeyboard()
		{
			// Without a focused view there is nothing to attach the keyboard to, so the call does
			// nothing.
			var view = MainActivity.Instance.CurrentFocus;
			if (view != null)
				InputMethodManager.ShowSoftInput(view, ShowFlags.Implicit);
		}

		public void CloseVirtualKeyboard()
		{
			var view = MainActivity.Instance.CurrentFocus;
			if (view != null)
				InputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
		}

		private static InputMethodManager InputMethodManager =>
			(InputMethodManager)MainActivity.Instance.GetSystemService(Context.InputMethodService);

		/// <summary>With resizing on, the window shrinks above the soft keyboard; off, it pans.</summary>
		public void KeyboardAdjustResizeEnable(bool value)
		{
			MainActivity.Instance.Window.SetSoftInputMode(value ? Android.Views.SoftInput.AdjustResize : Android.Views.SoftInput.AdjustPan);
		}

		public bool AirplaneModeOn
		{
			// A missing setting counts as 0, and any nonzero value means airplane mode is on.
			get { return Android.Provider.Settings.Global.GetInt(MainActivity.Context.ContentResolver, "airplane_mode_on", 0) != 0; }
		}

		public EvviRel.AppBase.NetworkType ActiveNetworkType
		{
			get
			{
				var cm = (ConnectivityManager)MainActivity.Context.GetSystemService(Context.ConnectivityService);
				var caps = cm?.GetNetworkCapabilities(cm.ActiveNetwork);
				// No connectivity service, no active network or no capabilities all give None.
				if (caps == null)
					return EvviRel.AppBase.NetworkType.None;
				// Order matters: VPN is tested first, so a network that reports VPN together with
				// Wi-Fi or cellular counts as Vpn. A transport not listed here falls through to
				// None.
				if (caps.HasTransport(TransportType.Vpn))
					return EvviRel.AppBase.NetworkType.Vpn;
				if (caps.HasTransport(TransportType.Wifi))
					return EvviRel.AppBase.NetworkType.Wifi;
				if (caps.HasTransport(TransportType.Cellular))
					return EvviRel.AppBase.NetworkType.Cellular;
				if (caps.HasTransport(TransportType.Ethernet))
					return EvviRel.AppBase.NetworkType.Ethernet;
				return EvviRel.AppBase.NetworkType.None;
			}
		}

		public string ActiveNetworkStatusDescription()
		{
			var type = ActiveNetworkType;
			// Only cellular gets a detail, the word Cellular followed by the listener's network
			// class; other types give their enum name alone.
			return type == EvviRel.AppBase.NetworkType.Cellular
				? type + " " + PhoneStateListener.GetNetworkClass()
				: type.ToString();
		}

		public List<Statistic> CollecStatistics(bool reset)
		{
			var stats = new List<Statistic>();
			// Both sources append to one list, and the reset comes after collecting, so the
			// returned figures are those from before it. Battery must be a DroidBattery, or the
			// cast throws.
			PhoneStateListener.CollectStatistics(stats);
			((DroidBattery)Battery).CollectStatistics(stats);
			if (reset)
			{
				PhoneStateListener.ResetStatistics();
				((DroidBattery)Battery).ResetStatistics();
			}
			return stats;
		}

		public bool IsPhoneCallActive()
		{
			var tm = (Android.Telephony.TelephonyManager)MainActivity.Context.GetSystemService(Context.TelephonyService);
			// Ringing and off-hook both count as active; without a telephony service the answer is
			// false.
			return tm != null && tm.CallState != Android.Telephony.CallState.Idle;
		}

		public void AskAudioManagerPermission()
		{
			MainActivity.Instance.RequestPermission(Android.Manifest.Permission.RecordAudio,
				MApplication.Translate("$Core.App.Audio.Request.Permission", "Please grant the permission to record audio."));
		}

		public bool IsTtsSupported
		{
			get { return true; }
		}

		public void TextToSpeech(string text, string language = null, string country = null)
		{
			TtsManager.Instance.Speak(text, language, country);
		}

		public bool IsOCRSupported
		{
			get { return false; }
		}

		public void StartOCRFromCamera(Action<string> callBack)
		{
		}

		private Torch torch;

		public void StartFlashlight()
		{
			// The torch is made once and reused; on a device without torch support, starting and
			// stopping both do nothing.
			torch = torch ?? new Torch(new CameraController(), MainActivity.Context);
			if (torch.IsSupported)
				torch.TurnOn();
		}

		public void StopFlashlight()
		{
			if (torch != null && torch.IsSupported)
				torch.TurnOff();
		}

		public void StartVibration()
		{
			var vibrator = (Vibrator)MainActivity.Context.GetSystemService(Context.VibratorService);
			// A single pulse of 60000 ms at default strength, so it lasts a minute unless
			// StopVibration cancels it earlier; with no vibrator service nothing happens.
			vibrator?.Vibrate(VibrationEffect.CreateOneShot(60000, VibrationEffect.DefaultAmplitude));
		}

		public void StopVibration()
		{
			var vibrator = (Vibrator)MainActivity.Context.GetSystemService(Context.VibratorService);
			vibrator?.Cancel();
		}

		public void UpdateBackgroundComponent()
		{
			MainActivity.Instance.AApplication.Skin?.UpdateBackgroundComponent();
		}

		public Task<string[]> GetPortNames()
		{
			return Task.FromResult(AndroidSerialPort.DevicesName());
		}

		public void RegisterPlugins()
		{
		}

		public void InitNewUIXMapping()
		{
		}

		public void ShowPicker(EditDateDialog model)
		{
			throw new NotSupportedException("The date picker is shown by the page on Android.");
		}

		public void CloseDialog(XDialog dialog)
		{
			MApplication.Instance.PostponeExecuteInUI(() => NavigationHandler.CloseDialog(dialog));
		}

		public XScreen CreatePureWebViewScreen(string url, Action<string, string> pageReceived)
		{
			throw new NotSupportedException("Pure web view screens are not made on Android.");
		}

		/// <summary>Downloads the update package in the background through the app update downloader.</summary>
		public void AppUpdate(string url, Action<bool> onDoneAction = null, Action onFailsAction = null)
		{
			new AndroidUpdateDownloader(onDoneAction, onFailsAction).Execute(url);
		}

		/// <summary>Takes a photo with the camera app and hands back the size-limited JPEG.</summary>
		public Task<MOTFileInfo> CapturePhotoAsStreamAsync(bool mandatoryExifGeoTag)
		{
			// The source turns the photo callback into a task that completes when the handler
			// first runs. It gets null when no source buffer came back, and TrySetResult keeps
			// later callbacks from throwing. The name comes from Evt.File.FilePath, or image.jpg
			// when that entry is not a string.
			var tcs = new TaskCompletionSource<MOTFileInfo>();
			CapturePhoto(new MEventHandler(ev =>
			{
				var values = ev.Additional as Dictionary<string, object>;
				var bytes = values?["Evt.SourceBuffer"] as byte[];
				tcs.TrySetResult(bytes == null ? null : new MOTFileInfo
				{
					Name = Path.GetFileName(values["Evt.File.FilePath"] as string ?? "image.jpg"),
					Length = bytes.Length,
					Stream = new MemoryStream(bytes)
				});
				return EventResult.Canceled();
			}), 0);
			return tcs.Task;
		}

		/// <summary>Records a video on the camera screen and hands back its file stream.</summary>
		public async Task<MOTFileInfo> CaptureVideoAsStreamAsync(bool mandatoryExifGeoTag)
		{
			// A null result from CaptureVideo gives null; otherwise the same stream object is
			// handed on under the fixed name video.mp4.
			var video = await CaptureVideo(null);
			if (video == null)
				return null;
			return new MOTFileInfo
			{
				Name = "video.mp4",
				Length = video.Stream.Length,
				Stream = video.Stream
			};
		}
	}
}
