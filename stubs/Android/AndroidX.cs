// Stand-in (see Android.cs): the AndroidX bindings that 009 calls, and the Android-only libraries it uses
// (ZXing.Net.Mobile's camera classes, FastAndroidCamera, UsbSerial for Android). No camera or USB device here.
namespace AndroidX.Core.Content
{
	using Android.Content;
	using Android.Content.PM;
	using Android.Graphics.Drawables;

	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
		public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
		public static Android.Graphics.Color GetColor(Context context, int id) => context.Resources.GetColor(id);
		public static void StartForegroundService(Context context, Intent intent) => context.StartForegroundService(intent);
	}

	public class FileProvider : Java.Lang.Object
	{
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile(file);
	}
}

namespace AndroidX.Core.App
{
	using Android.App;
	using Android.Content;

	public static class ActivityCompat
	{
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
		public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
		public static void FinishAffinity(Activity activity) => activity.FinishAffinity();
	}

	public class NotificationCompat : Java.Lang.Object
	{
		public const int PriorityLow = -1;
		public const int PriorityDefault = 0;
		public const int PriorityHigh = 1;
		public const int PriorityMax = 2;
		public const int PriorityMin = -2;
		public const string CategoryService = "service";

		public class Builder : Java.Lang.Object
		{
			readonly Notification.Builder b;
			public Builder(Context context) { b = new Notification.Builder(context); }
			public Builder(Context context, string channelId) { b = new Notification.Builder(context, channelId); }
			public Builder SetContentTitle(string title) { b.SetContentTitle(title); return this; }
			public Builder SetContentText(string text) { b.SetContentText(text); return this; }
			public Builder SetSmallIcon(int icon) { b.SetSmallIcon(icon); return this; }
			/// <summary>
			/// The large icon is dropped in this stub, as are the priority, style, big content
			/// view, sound, vibration, category and the other setters below that only return this.
			/// In AndroidX each of them is applied to the built notification.
			/// </summary>
			public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
			public Builder SetContentIntent(PendingIntent intent) { b.SetContentIntent(intent); return this; }
			public Builder SetOngoing(bool ongoing) { b.SetOngoing(ongoing); return this; }
			public Builder SetAutoCancel(bool autoCancel) { b.SetAutoCancel(autoCancel); return this; }
			public Builder SetPriority(int pri) => this;
			public Builder SetChannelId(string channelId) { b.SetChannelId(channelId); return this; }
			public Builder SetCustomContentView(Android.Widget.RemoteViews v) { b.SetCustomContentView(v); return this; }
			public Builder SetCustomBigContentView(Android.Widget.RemoteViews v) => this;
			public Builder SetContent(Android.Widget.RemoteViews v) { b.SetContent(v); return this; }
			public Builder SetStyle(Style style) => this;
			public Builder SetOnlyAlertOnce(bool onlyAlertOnce) => this;
			public Builder SetSilent(bool silent) => this;
			public Builder SetWhen(long when) => this;
			public Builder SetShowWhen(bool show) => this;
			public Builder SetCategory(string category) => this;
			public Builder SetVisibility(int visibility) => this;
			public Builder SetSound(Android.Net.Uri sound) => this;
			public Builder SetVibrate(long[] pattern) => this;
			public Builder SetDefaults(int defaults) => this;
			public Builder SetTicker(string tickerText) => this;
			public Builder SetContentInfo(string info) => this;
			public Builder SetForegroundServiceBehavior(int behavior) => this;
			public Notification Build() => b.Build();
		}

		public abstract class Style : Java.Lang.Object { }
		public class BigTextStyle : Style
		{
			public BigTextStyle BigText(string cs) => this;
			public BigTextStyle SetBigContentTitle(string title) => this;
		}
	}

	public class NotificationManagerCompat : Java.Lang.Object
	{
		readonly NotificationManager manager;
		NotificationManagerCompat(NotificationManager manager) { this.manager = manager; }
		public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));
		public void Notify(int id, Notification notification) => manager.Notify(id, notification);
		public void Cancel(int id) => manager.Cancel(id);
		public void CancelAll() => manager.CancelAll();
		/// <summary>
		/// Always true in this stub, while AndroidX reports whether the user has turned
		/// notifications off for the app.
		/// </summary>
		public bool AreNotificationsEnabled() => true;
	}
}

namespace AndroidX.Core.View
{
	public static class ViewCompat
	{
		public static void SetElevation(Android.Views.View view, float elevation) => view.Elevation = elevation;
	}

	public static class GravityCompat
	{
		public const int Start = 8388611;
		public const int End = 8388613;
	}
}

namespace AndroidX.Lifecycle
{
	using System.Collections.Generic;

	public interface ILifecycleOwner : Android.Runtime.IJavaObject { Lifecycle Lifecycle { get; } }
	public interface ILifecycleObserver : Android.Runtime.IJavaObject { }

	public abstract class Lifecycle : Java.Lang.Object
	{
		public abstract State CurrentState { get; }
		public abstract void AddObserver(ILifecycleObserver observer);
		public abstract void RemoveObserver(ILifecycleObserver observer);

		public sealed class State : Java.Lang.Object
		{
			readonly int order; readonly string name;
			State(int order, string name) { this.order = order; this.name = name; }
			public static State Destroyed { get; } = new State(0, "DESTROYED");
			public static State Initialized { get; } = new State(1, "INITIALIZED");
			public static State Created { get; } = new State(2, "CREATED");
			public static State Started { get; } = new State(3, "STARTED");
			public static State Resumed { get; } = new State(4, "RESUMED");
			public bool IsAtLeast(State state) => order >= state.order;
			public override string ToString() => name;
		}

		public sealed class Event : Java.Lang.Object
		{
			readonly string name;
			Event(string name, State target) { this.name = name; TargetState = target; }
			internal State TargetState { get; }
			public static Event OnCreate { get; } = new Event("ON_CREATE", State.Created);
			public static Event OnStart { get; } = new Event("ON_START", State.Started);
			public static Event OnResume { get; } = new Event("ON_RESUME", State.Resumed);
			public static Event OnPause { get; } = new Event("ON_PAUSE", State.Started);
			public static Event OnStop { get; } = new Event("ON_STOP", State.Created);
			public static Event OnDestroy { get; } = new Event("ON_DESTROY", State.Destroyed);
			public override string ToString() => name;
		}
	}

	public class LifecycleRegistry : Lifecycle
	{
		readonly List<ILifecycleObserver> observers = new List<ILifecycleObserver>();
		State state = State.Initialized;
		public LifecycleRegistry(ILifecycleOwner provider) { }
		public override State CurrentState => state;
		public override void AddObserver(ILifecycleObserver observer) => observers.Add(observer);
		public override void RemoveObserver(ILifecycleObserver observer) => observers.Remove(observer);
		/// <summary>
		/// Only the state moves and registered observers are never told, unlike AndroidX, whose
		/// registry dispatches each event to its observers.
		/// </summary>
		public void HandleLifecycleEvent(Event @event) => state = @event.TargetState;
		public void SetCurrentState(State s) => state = s;
	}
}

namespace AndroidX.LocalBroadcastManager.Content
{
	using System.Collections.Generic;
	using Android.Content;

	/// <summary>Broadcasts inside the app: sent intents reach the receivers registered here for their action.</summary>
	public class LocalBroadcastManager : Java.Lang.Object
	{
		static readonly LocalBroadcastManager instance = new LocalBroadcastManager();
		readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
		Context context;
		public static LocalBroadcastManager GetInstance(Context context) { instance.context ??= context; return instance; }
		public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { lock (receivers) receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter)); }
		public void UnregisterReceiver(BroadcastReceiver receiver) { lock (receivers) receivers.RemoveAll(kv => kv.Key == receiver); }
		public bool SendBroadcast(Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (receivers) targets = receivers.FindAll(kv => kv.Value.HasAction(intent.Action)).ConvertAll(kv => kv.Key);
			// Receivers run on the sending thread before this returns, and only the action is
			// matched. AndroidX posts the delivery to the main thread and matches the whole
			// filter.
			foreach (var r in targets) r.OnReceive(context, intent);
			return targets.Count > 0;
		}
	}
}

namespace AndroidX.DrawerLayout.Widget
{
	using System;
	using Android.Content;
	using Android.Util;
	using Android.Views;

	/// <summary>Keeps which drawer is open and its lock mode, and raises the open and close events.</summary>
	public class DrawerLayout : ViewGroup
	{
		public const int LockModeUnlocked = 0;
		public const int LockModeLockedClosed = 1;
		public const int LockModeLockedOpen = 2;
		public const int LockModeUndefined = 3;
		bool open;
		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		public event EventHandler<DrawerClosedEventArgs> DrawerClosed;
		public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
		public int DrawerLockMode { get; private set; }
		public void SetDrawerLockMode(int lockMode) { DrawerLockMode = lockMode; if (lockMode == LockModeLockedClosed) CloseDrawers(); }
		/// <summary>
		/// One open flag stands for every drawer, so the gravity or view is ignored, whereas
		/// AndroidX tracks each drawer separately.
		/// </summary>
		public bool IsDrawerOpen(int drawerGravity) => open;
		public bool IsDrawerOpen(View drawer) => open;
		public bool IsDrawerVisible(int drawerGravity) => open;
		public void OpenDrawer(int gravity)
		{
			if (open || DrawerLockMode == LockModeLockedClosed) return;
			open = true;
			DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(null));
		}
		public void OpenDrawer(View drawerView) => OpenDrawer(0);
		public void CloseDrawer(int gravity) => CloseDrawers();
		public void CloseDrawer(View drawerView) => CloseDrawers();
		public void CloseDrawers()
		{
			if (!open) return;
			open = false;
			DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(null));
		}
		public void SetScrimColor(Android.Graphics.Color color) { }
		public void SetDrawerShadow(int resId, int gravity) { }

		public class DrawerClosedEventArgs : EventArgs { public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; } public View DrawerView { get; } }
		public class DrawerOpenedEventArgs : EventArgs { public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; } public View DrawerView { get; } }
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public int Gravity { get; set; }
		}
	}
}

namespace AndroidX.Fragment.App
{
	public class Fragment : Java.Lang.Object { }
	public class FragmentActivity : Android.App.Activity { }
}

namespace ApxLabs.FastAndroidCamera
{
	using System;
	using Android.Hardware;

	/// <summary>A byte array that the camera fills; here it only wraps memory it is handed.</summary>
	public sealed class FastJavaByteArray : Java.Lang.Object, IDisposable
	{
		public FastJavaByteArray(int length) { Count = length; }
		public FastJavaByteArray(IntPtr handle, bool transfer) { Handle = handle; }
		public int Count { get; }
		public new void Dispose() { }
	}

	public interface INonMarshalingPreviewCallback : Android.Runtime.IJavaObject { void OnPreviewFrame(IntPtr data, Camera camera); }

	public static class CameraExtensions
	{
		/// <summary>
		/// Both do nothing in this stub; in the library the buffer is queued for preview frames and
		/// the callback is registered to receive them.
		/// </summary>
		public static void AddCallbackBuffer(this Camera camera, FastJavaByteArray callbackBuffer) { }
		public static void SetNonMarshalingPreviewCallback(this Camera camera, INonMarshalingPreviewCallback callback) { }
	}
}

namespace ZXing.Net.Mobile.Android
{
	public static class PermissionsHandler
	{
		public static bool CheckCameraPermissionGranted() => global::Android.Content.Services.GrantedPermissions.Contains(global::Android.Manifest.Permission.Camera);
	}
}

namespace ZXing.Mobile
{
	using System;
	using System.Threading.Tasks;

	/// <summary>Scans with the camera; there is none here, so a scan ends without a result.</summary>
	public class MobileBarcodeScanner
	{
		public const string TAG = "ZXing.Net.Mobile";
		public string TopText { get; set; }
		public string BottomText { get; set; }
		public Task<ZXing.Result> Scan() => Task.FromResult<ZXing.Result>(null);
		public Task<ZXing.Result> Scan(MobileBarcodeScanningOptions options) => Scan();
		public void ScanContinuously(Action<ZXing.Result> scanHandler) { }
		public void ScanContinuously(MobileBarcodeScanningOptions options, Action<ZXing.Result> scanHandler) { }
		public void Cancel() { }
		public void Torch(bool on) { }
	}

	public class MobileBarcodeScanningOptions
	{
		public bool? TryHarder { get; set; }
		public bool AutoRotate { get; set; }
		public int DelayBetweenContinuousScans { get; set; }
		public System.Collections.Generic.List<ZXing.BarcodeFormat> PossibleFormats { get; set; }
	}
}

namespace ZXing.Mobile.CameraAccess
{
	/// <summary>Owns the camera while scanning; there is no camera here, so Camera stays null.</summary>
	public class CameraController
	{
		public global::Android.Hardware.Camera Camera { get; private set; }
	}
}

namespace Aid.Android.UsbSerial
{
	using System.Collections.Generic;

	/// <summary>No USB devices are attached here.</summary>
	public class UsbSerialDeviceManager
	{
		public UsbSerialDeviceManager(global::Android.Content.Context context, string actionUsbPermission, bool allowAnonymousCdcAcmDevices) { }
		public IList<UsbSerialDevice> AttachedDevices { get; } = new List<UsbSerialDevice>();
		public void Start() { }
		public void Stop() { }
	}

	public class UsbSerialDevice
	{
		public UsbDevice UsbDevice { get; }
		public IList<UsbSerialPort> Ports { get; } = new List<UsbSerialPort>();
	}

	public class UsbDevice { public string DeviceName { get; set; } }

	public class UsbSerialPort
	{
		public UsbDevice UsbDevice { get; }
		public void Open() { }
		public void Close() { }
		public int Read(byte[] dest, int timeoutMillis) => 0;
		/// <summary>
		/// Reports every byte as written, and Read reports none, with no device behind the port;
		/// the library sends and receives the bytes over USB.
		/// </summary>
		public int Write(byte[] src, int timeoutMillis) => src.Length;
	}
}
