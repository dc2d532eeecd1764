// Stand-in (see Android.cs): Android.OS, Android.Content (with PM and Res) and Android.App.
namespace Android.OS
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Android.Runtime;

	public enum BuildVersionCodes
	{
		Base = 1, IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, KitkatWatch = 20,
		Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32,
		Tiramisu = 33, UpsideDownCake = 34
	}

	public static class Build
	{
		public static string Manufacturer => "stand-in";
		public static string Model => "stand-in";
		public static string Brand => "stand-in";
		public static string Device => "stand-in";
		public static string Product => "stand-in";
		public static string Hardware => "stand-in";
		public static string Fingerprint => "stand-in";
		public static string Tags => "release-keys";
		public static string Serial => "unknown";
		public static string Board => "stand-in";
		public static string Host => "stand-in";
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
			public static string Release => "14";
			public static string Sdk => ((int)SdkInt).ToString();
		}
	}

	public interface IParcelable : IJavaObject { }
	public interface IBinder : IJavaObject { }

	public class Binder : Java.Lang.Object, IBinder { }

	/// <summary>Keeps its values by key.</summary>
	public class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Bundle() { }
		public Bundle(Bundle b) { if (b != null) foreach (var kv in b.values) values[kv.Key] = kv.Value; }
		/// <summary>
		/// Each read gives a new, writable Bundle in this stub, unlike Android, whose Bundle.EMPTY
		/// is one shared instance.
		/// </summary>
		public static Bundle Empty => new Bundle();
		internal void Put(string key, object value) => values[key] = value;
		public void PutString(string key, string value) => Put(key, value);
		public void PutInt(string key, int value) => Put(key, value);
		public void PutLong(string key, long value) => Put(key, value);
		public void PutBoolean(string key, bool value) => Put(key, value);
		public void PutDouble(string key, double value) => Put(key, value);
		public void PutByteArray(string key, byte[] value) => Put(key, value);
		public void PutStringArray(string key, string[] value) => Put(key, value);
		public void PutParcelable(string key, IParcelable value) => Put(key, value);
		public void PutAll(Bundle b) { foreach (var kv in b.values) values[kv.Key] = kv.Value; }
		public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
		public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
		public int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public long GetLong(string key, long defaultValue = 0) => values.TryGetValue(key, out var v) && v is long i ? i : defaultValue;
		public bool GetBoolean(string key, bool defaultValue = false) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
		public double GetDouble(string key, double defaultValue = 0) => values.TryGetValue(key, out var v) && v is double d ? d : defaultValue;
		public byte[] GetByteArray(string key) => values.TryGetValue(key, out var v) ? v as byte[] : null;
		public string[] GetStringArray(string key) => values.TryGetValue(key, out var v) ? v as string[] : null;
		public Java.Lang.Object GetParcelable(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
		public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var v) ? ToJava(v) : null;
		public bool ContainsKey(string key) => values.ContainsKey(key);
		public void Remove(string key) => values.Remove(key);
		public void Clear() => values.Clear();
		public int Size() => values.Count;
		public bool IsEmpty => values.Count == 0;
		public ICollection<string> KeySet() => values.Keys;
		internal static Java.Lang.Object ToJava(object v)
		{
			switch (v)
			{
				case null: return null;
				case Java.Lang.Object o: return o;
				case string s: return new Java.Lang.String(s);
				case int i: return new Java.Lang.Integer(i);
				case long l: return new Java.Lang.Long(l);
				case bool b: return new Java.Lang.Boolean(b);
				default: return new Boxed(v);
			}
		}
		sealed class Boxed : Java.Lang.Object
		{
			readonly object value;
			public Boxed(object value) { this.value = value; }
			public override string ToString() => value.ToString();
		}
	}

	public sealed class Looper : Java.Lang.Object
	{
		static readonly Looper main = new Looper();
		static int mainThreadId = -1;
		public static Looper MainLooper => main;
		public static Looper MyLooper() => IsMain ? main : null;
		/// <summary>
		/// Does nothing in this stub, so MyLooper stays null on any thread but the first one that
		/// asks; Android creates a looper for the calling thread.
		/// </summary>
		public static void Prepare() { }
		public Java.Lang.Thread Thread => Java.Lang.Thread.CurrentThread();
		// The first thread that asks is the UI thread, as the host's start does.
		internal static bool IsMain
		{
			get
			{
				if (mainThreadId < 0) mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
				return mainThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId;
			}
		}
		internal static readonly SynchronizationContext Queue = new SynchronizationContext();
	}

	public class Message : Java.Lang.Object
	{
		public int What { get; set; }
		public Java.Lang.Object Obj { get; set; }
	}

	/// <summary>
	/// Runs what is posted after the given delay: a handler of the main looper on the UI thread, queued there when the
	/// host dispatches to it (ActivityHost.UiDispatcher), others on the thread pool.
	/// </summary>
	public class Handler : Java.Lang.Object
	{
		public Handler() { }
		public Handler(Looper looper) { Looper = looper; }
		public Handler(Action<Message> handler) { this.handler = handler; }
		readonly Action<Message> handler;
		public Looper Looper { get; } = Looper.MainLooper;
		public bool Post(Action action) => PostDelayed(action, 0);
		public bool Post(Java.Lang.IRunnable r) => PostDelayed(r.Run, 0);
		public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);
		public bool PostDelayed(Action action, long delayMillis)
		{
			var ui = Looper == Looper.MainLooper ? Android.App.ActivityHost.UiDispatcher : null;
			Action run = ui == null ? action : () => ui(action);
			// Without a UI dispatcher, posted actions run on thread-pool or timer threads in this
			// stub. Android runs them in order on the looper's own thread.
			if (delayMillis <= 0 && ui != null && !Looper.IsMain) run();
			else if (delayMillis <= 0) ThreadPool.QueueUserWorkItem(_ => run());
			else new Timer(_ => run(), null, delayMillis, Timeout.Infinite);
			return true;
		}
		/// <summary>
		/// This does nothing in this stub, so an action already posted or delayed still runs.
		/// Android removes pending posts of that runnable.
		/// </summary>
		public void RemoveCallbacks(Java.Lang.IRunnable r) { }
		public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
		/// <summary>
		/// The handler runs at once on the calling thread in this stub, unlike Android, which
		/// queues the message and handles it later on the looper's thread.
		/// </summary>
		public bool SendMessage(Message msg) { HandleMessage(msg); return true; }
		public bool SendEmptyMessage(int what) => SendMessage(new Message { What = what });
		public virtual void HandleMessage(Message msg) => handler?.Invoke(msg);
		public Message ObtainMessage(int what) => new Message { What = what };
	}

	public static class Process
	{
		public static int MyPid() => System.Diagnostics.Process.GetCurrentProcess().Id;
		public static int MyUid() => 10000;
		/// <summary>
		/// Ends the whole current process in this stub whatever pid is given, unlike Android, which
		/// kills only the process with that pid.
		/// </summary>
		public static void KillProcess(int pid) => System.Environment.Exit(0);
	}

	public static class Environment
	{
		public static string DirectoryDownloads => "Download";
		public static string DirectoryPictures => "Pictures";
		public static string DirectoryDocuments => "Documents";
		public static string DirectoryDcim => "DCIM";
		public static string MediaMounted => "mounted";
		public static string ExternalStorageState => MediaMounted;
		static string Root => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-sdcard");
		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Root);
		public static Java.IO.File DataDirectory => new Java.IO.File(System.IO.Path.Combine(Root, "data"));
		public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(Root, type));
		public static bool IsExternalStorageManager => false;
	}

	public class PowerManager : Java.Lang.Object
	{
		public bool IsIgnoringBatteryOptimizations(string packageName) => true;
		public bool IsInteractive => true;
		public bool IsScreenOn => true;
		public bool IsPowerSaveMode => false;
		public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();
		public class WakeLock : Java.Lang.Object
		{
			public bool IsHeld { get; private set; }
			public void Acquire() => IsHeld = true;
			/// <summary>
			/// The timeout is ignored in this stub, so the lock stays held until Release. Android
			/// releases it when the timeout ends.
			/// </summary>
			public void Acquire(long timeout) => IsHeld = true;
			/// <summary>
			/// One Release clears the lock in this stub however many Acquire calls came before.
			/// Android wake locks are reference-counted by default and need one Release per
			/// Acquire.
			/// </summary>
			public void Release() => IsHeld = false;
			public void SetReferenceCounted(bool value) { }
		}
	}

	[Flags]
	public enum WakeLockFlags { Partial = 1, ScreenDim = 6, ScreenBright = 10, Full = 26, AcquireCausesWakeup = 0x10000000, OnAfterRelease = 0x20000000 }

	public class StrictMode
	{
		public static void SetThreadPolicy(ThreadPolicy policy) { }
		public static void SetVmPolicy(VmPolicy policy) { }
		public class ThreadPolicy : Java.Lang.Object
		{
			public class Builder : Java.Lang.Object
			{
				public Builder PermitAll() => this;
				public ThreadPolicy Build() => new ThreadPolicy();
			}
		}
		public class VmPolicy : Java.Lang.Object
		{
			public class Builder : Java.Lang.Object
			{
				public Builder() { }
				public Builder(VmPolicy policy) { }
				public Builder DetectFileUriExposure() => this;
				public VmPolicy Build() => new VmPolicy();
			}
		}
	}

	public class CancellationSignal : Java.Lang.Object
	{
		public bool IsCanceled { get; private set; }
		public void Cancel() => IsCanceled = true;
	}

	public abstract class AsyncTask<TParams, TProgress, TResult> : Java.Lang.Object
	{
		protected abstract TResult RunInBackground(params TParams[] @params);
		protected virtual void OnPreExecute() { }
		protected virtual void OnPostExecute(TResult result) { }
		public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
		{
			OnPreExecute();
			// OnPostExecute runs on a thread-pool thread in this stub, unlike Android, which runs
			// it on the UI thread. A second Execute starts another run here, where Android throws.
			System.Threading.Tasks.Task.Run(() => RunInBackground(@params)).ContinueWith(t => OnPostExecute(t.Result));
			return this;
		}
	}

	public class Vibrator : Java.Lang.Object
	{
		public bool HasVibrator => false;
		public void Vibrate(long milliseconds) { }
		public void Vibrate(VibrationEffect effect) { }
		public void Cancel() { }
	}

	public class VibrationEffect : Java.Lang.Object
	{
		public const int DefaultAmplitude = -1;
		public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect();
	}

	public class BatteryManager : Java.Lang.Object
	{
		public const string ExtraLevel = "level";
		public const string ExtraScale = "scale";
		public const string ExtraStatus = "status";
		public const string ExtraPlugged = "plugged";
		public const string ExtraHealth = "health";
		public const string ExtraPresent = "present";
		public const string ExtraTemperature = "temperature";
		public const string ExtraVoltage = "voltage";
		public const string ExtraTechnology = "technology";
		public int GetIntProperty(int id) => int.MinValue;
		public const int BatteryPropertyCapacity = 4;
	}
}

namespace Android.Content
{
	using System;
	using System.Collections.Generic;
	using Android.OS;
	using Android.Runtime;

	/// <summary>Keeps its action, data, type, flags and extras.</summary>
	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionCall = "android.intent.action.CALL";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
		public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
		public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
		public const string ActionBatteryLow = "android.intent.action.BATTERY_LOW";
		public const string ActionBatteryOkay = "android.intent.action.BATTERY_OKAY";
		public const string ActionPowerConnected = "android.intent.action.ACTION_POWER_CONNECTED";
		public const string ActionPowerDisconnected = "android.intent.action.ACTION_POWER_DISCONNECTED";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
		public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
		public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
		public const string ActionEdit = "android.intent.action.EDIT";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryHome = "android.intent.category.HOME";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraCc = "android.intent.extra.CC";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
		public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

		readonly Bundle extras = new Bundle();
		readonly List<string> categories = new List<string>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
		public Intent(Context packageContext, Java.Lang.Class type) : this(packageContext, type.Type) { }
		/// <summary>
		/// This copy leaves out categories, Package and ClipData, unlike Android's copy
		/// constructor, which carries them over.
		/// </summary>
		public Intent(Intent o) { Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; Component = o.Component; extras.PutAll(o.extras); }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string DataString => Data?.ToString();
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ComponentName Component { get; set; }
		public string Package { get; set; }
		public ClipData ClipData { get; set; }
		public ICollection<string> Categories => categories;
		public Bundle Extras => extras.IsEmpty ? null : new Bundle(extras);

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent AddCategory(string category) { categories.Add(category); return this; }
		public Intent SetPackage(string packageName) { Package = packageName; return this; }
		public Intent SetClassName(string packageName, string className) { Component = new ComponentName(packageName, className); return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }

		public Intent PutExtra(string name, string value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, int value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, long value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, bool value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, double value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, byte[] value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { extras.Put(name, value); return this; }
		public Intent PutExtra(string name, Bundle value) { extras.Put(name, value); return this; }
		public Intent PutExtras(Bundle extras) { this.extras.PutAll(extras); return this; }
		public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { extras.Put(name, value); return this; }
		public Intent PutStringArrayListExtra(string name, IList<string> value) { extras.Put(name, value); return this; }

		public bool HasExtra(string name) => extras.ContainsKey(name);
		public string GetStringExtra(string name) => extras.GetString(name);
		public string[] GetStringArrayExtra(string name) => extras.GetStringArray(name);
		public int GetIntExtra(string name, int defaultValue) => extras.GetInt(name, defaultValue);
		public long GetLongExtra(string name, long defaultValue) => extras.GetLong(name, defaultValue);
		public bool GetBooleanExtra(string name, bool defaultValue) => extras.GetBoolean(name, defaultValue);
		public double GetDoubleExtra(string name, double defaultValue) => extras.GetDouble(name, defaultValue);
		public byte[] GetByteArrayExtra(string name) => extras.GetByteArray(name);
		public Java.Lang.Object GetParcelableExtra(string name) => extras.GetParcelable(name);
		public T GetParcelableExtra<T>(string name, Java.Lang.Class clazz) where T : Java.Lang.Object => extras.GetParcelable(name) as T;
		/// <summary>
		/// Gives a value in this stub only when a single IParcelable was stored, wrapped as a
		/// one-element array. Android returns the stored array and gives null for a single
		/// parcelable.
		/// </summary>
		public IParcelable[] GetParcelableArrayExtra(string name) => extras.Get(name) is Java.Lang.Object o && o is IParcelable p ? new[] { p } : null;
		public void RemoveExtra(string name) => extras.Remove(name);

		public static Intent CreateChooser(Intent target, string title) =>
			new Intent("android.intent.action.CHOOSER").PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
		public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => CreateChooser(target, title?.ToString());
		/// <summary>
		/// Always null in this stub, as if no app could handle any intent. Android returns the
		/// matching component.
		/// </summary>
		public Intent ResolveActivity(PM.PackageManager pm) => null;
		public ComponentName ResolveActivity(PM.PackageManager pm, int flags) => null;
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException() { }
		public ActivityNotFoundException(string message) : base(message) { }
	}

	[Flags]
	public enum ActivityFlags
	{
		ReceiverForeground = 0x10000000, ReceiverReplacePending = 0x20000000, FromBackground = 4,
		NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000, NoHistory = 0x40000000, ClearTask = 0x8000,
		GrantReadUriPermission = 1, GrantWriteUriPermission = 2, ReorderToFront = 0x20000, NoAnimation = 0x10000,
		ExcludeFromRecents = 0x800000, BroughtToFront = 0x400000, MultipleTask = 0x8000000, ResetTaskIfNeeded = 0x200000
	}

	[Flags]
	public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x8000000, Immutable = 0x4000000, Mutable = 0x2000000 }

	[Flags]
	public enum ReceiverFlags { VisibleToInstantApps = 1, Exported = 2, NotExported = 4 }

	[Flags]
	public enum Bind { AutoCreate = 1, DebugUnbind = 2, NotForeground = 4, AboveClient = 8, AllowOomManagement = 16, WaivePriority = 32, Important = 64, AdjustWithActivity = 128 }

	public class ComponentName : Java.Lang.Object, IParcelable
	{
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public ComponentName(Context pkg, Type cls) { PackageName = pkg?.PackageName; ClassName = cls.FullName; Type = cls; }
		public ComponentName(Context pkg, string cls) { PackageName = pkg?.PackageName; ClassName = cls; }
		public string PackageName { get; }
		public string ClassName { get; }
		public string ShortClassName => ClassName;
		internal Type Type { get; }
		public string FlattenToString() => PackageName + "/" + ClassName;
	}

	public class IntentFilter : Java.Lang.Object
	{
		public class MalformedMimeTypeException : Java.Lang.Exception
		{
			public MalformedMimeTypeException(string message) : base(message) { }
		}

		readonly List<string> actions = new List<string>();
		public IntentFilter() { }
		public IntentFilter(string action) { actions.Add(action); }
		public void AddAction(string action) => actions.Add(action);
		public void AddCategory(string category) { }
		public void AddDataType(string type) { if (type == null || !type.Contains("/")) throw new MalformedMimeTypeException(type); }
		public void AddDataScheme(string scheme) { }
		public int Priority { get; set; }
		public bool HasAction(string action) => actions.Contains(action);
		public int CountActions() => actions.Count;
		public string GetAction(int index) => actions[index];
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Name { get; set; }
		public string Label { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver() { }
		protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public abstract void OnReceive(Context context, Intent intent);
		public bool IsOrderedBroadcast => false;
		public void AbortBroadcast() { }
		public PendingResult GoAsync() => new PendingResult();
		public class PendingResult : Java.Lang.Object { public void Finish() { } }
	}

	public interface IServiceConnection : IJavaObject
	{
		void OnServiceConnected(ComponentName name, IBinder service);
		void OnServiceDisconnected(ComponentName name);
	}

	public interface IDialogInterface : IJavaObject { void Cancel(); void Dismiss(); }
	public interface IDialogInterfaceOnClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which); }
	public interface IDialogInterfaceOnCancelListener : IJavaObject { void OnCancel(IDialogInterface dialog); }
	public interface IDialogInterfaceOnDismissListener : IJavaObject { void OnDismiss(IDialogInterface dialog); }
	public interface IDialogInterfaceOnShowListener : IJavaObject { void OnShow(IDialogInterface dialog); }
	public interface IDialogInterfaceOnKeyListener : IJavaObject { bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e); }
	public interface IDialogInterfaceOnMultiChoiceClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which, bool isChecked); }

	public static class DialogInterface
	{
		public const int ButtonPositive = -1;
		public const int ButtonNegative = -2;
		public const int ButtonNeutral = -3;
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public interface ISharedPreferences : IJavaObject
	{
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		bool GetBoolean(string key, bool defValue);
		float GetFloat(string key, float defValue);
		bool Contains(string key);
		IDictionary<string, object> All { get; }
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
		bool Commit();
		void Apply();
	}

	public enum FileCreationMode { Private = 0, Append = 32768, MultiProcess = 4, WorldReadable = 1, WorldWriteable = 2 }

	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		/// <summary>
		/// A value of another type gives the default in this stub, unlike Android, which throws
		/// ClassCastException.
		/// </summary>
		public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) && v is string s ? s : defValue;
		public int GetInt(string key, int defValue) => values.TryGetValue(key, out var v) && v is int s ? s : defValue;
		public long GetLong(string key, long defValue) => values.TryGetValue(key, out var v) && v is long s ? s : defValue;
		public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out var v) && v is bool s ? s : defValue;
		public float GetFloat(string key, float defValue) => values.TryGetValue(key, out var v) && v is float s ? s : defValue;
		public bool Contains(string key) => values.ContainsKey(key);
		public IDictionary<string, object> All => new Dictionary<string, object>(values);
		/// <summary>
		/// The editor is the preferences object itself in this stub, so each Put takes effect at
		/// once, before Commit or Apply. Values live only in memory. Android buffers edits until
		/// Commit or Apply and writes them to storage.
		/// </summary>
		public ISharedPreferencesEditor Edit() => this;
		public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
		public ISharedPreferencesEditor PutInt(string key, int value) { values[key] = value; return this; }
		public ISharedPreferencesEditor PutLong(string key, long value) { values[key] = value; return this; }
		public ISharedPreferencesEditor PutBoolean(string key, bool value) { values[key] = value; return this; }
		public ISharedPreferencesEditor PutFloat(string key, float value) { values[key] = value; return this; }
		public ISharedPreferencesEditor Remove(string key) { values.Remove(key); return this; }
		public ISharedPreferencesEditor Clear() { values.Clear(); return this; }
		public bool Commit() => true;
		public void Apply() { }
	}

	public class ClipData : Java.Lang.Object
	{
		readonly List<Item> items = new List<Item>();
		public ClipData(Item item) { items.Add(item); }
		public static ClipData NewPlainText(string label, string text) => new ClipData(new Item(text));
		public static ClipData NewUri(ContentResolver resolver, string label, Android.Net.Uri uri) => new ClipData(new Item(uri));
		public int ItemCount => items.Count;
		public Item GetItemAt(int index) => items[index];
		public void AddItem(Item item) => items.Add(item);
		public class Item : Java.Lang.Object
		{
			public Item(string text) { Text = text; }
			public Item(Android.Net.Uri uri) { Uri = uri; }
			public string Text { get; }
			public Android.Net.Uri Uri { get; }
		}
	}

	public class ClipboardManager : Java.Lang.Object
	{
		public ClipData PrimaryClip { get; set; }
		public bool HasPrimaryClip => PrimaryClip != null;
		public string Text
		{
			get => PrimaryClip != null && PrimaryClip.ItemCount > 0 ? PrimaryClip.GetItemAt(0).Text : null;
			set => PrimaryClip = ClipData.NewPlainText("", value);
		}
	}

	public class ContentValues : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		public void Put(string key, string value) => Values[key] = value;
		public void Put(string key, int value) => Values[key] = value;
		public void Put(string key, long value) => Values[key] = value;
		public void Put(string key, bool value) => Values[key] = value;
	}

	/// <summary>Content URIs here are file paths under the stand-in's storage folder.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		public System.IO.Stream OpenInputStream(Android.Net.Uri uri) => System.IO.File.OpenRead(uri.Path);
		public System.IO.Stream OpenOutputStream(Android.Net.Uri uri) => System.IO.File.Create(uri.Path);
		public System.IO.Stream OpenOutputStream(Android.Net.Uri uri, string mode) => OpenOutputStream(uri);
		public string GetType(Android.Net.Uri uri) => null;
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;
		public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
		{
			var name = values.Values.TryGetValue("_display_name", out var n) ? n as string : Guid.NewGuid().ToString("N");
			var dir = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, url.Path.Trim('/'));
			System.IO.Directory.CreateDirectory(dir);
			return Android.Net.Uri.FromFile(new Java.IO.File(System.IO.Path.Combine(dir, name)));
		}
		public int Delete(Android.Net.Uri url, string where, string[] selectionArgs) { if (System.IO.File.Exists(url.Path)) { System.IO.File.Delete(url.Path); return 1; } return 0; }
		public void TakePersistableUriPermission(Android.Net.Uri uri, ActivityFlags modeFlags) { }
		public const string SchemeContent = "content";
		public const string SchemeFile = "file";
	}

	/// <summary>
	/// The application's context: hands out the stand-in services, keeps registered receivers and
	/// sends broadcasts to them, starts activities and services through the Activity host.
	/// </summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string ActivityService = "activity";
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string ClipboardService = "clipboard";
		public const string ConnectivityService = "connectivity";
		public const string DownloadService = "download";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string TelephonyService = "phone";
		public const string VibratorService = "vibrator";
		public const string WifiService = "wifi";
		public const string WindowService = "window";
		public const string NfcService = "nfc";
		public const string UsbService = "usb";
		public const string BluetoothService = "bluetooth";
		public const string StorageService = "storage";
		public const string BatteryService = "batterymanager";
		public const string KeyguardService = "keyguard";

		protected Context() { }
		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract Context ApplicationContext { get; }
		public abstract string PackageName { get; }
		public abstract PM.PackageManager PackageManager { get; }
		public abstract Res.Resources Resources { get; }
		public virtual Res.AssetManager Assets => Resources.Assets;
		public virtual ContentResolver ContentResolver => Services.ContentResolver;
		public virtual PM.ApplicationInfo ApplicationInfo => Services.ApplicationInfo;
		public virtual Java.IO.File FilesDir => Services.Dir("files");
		public virtual Java.IO.File CacheDir => Services.Dir("cache");
		public virtual Java.IO.File ExternalCacheDir => Services.Dir("external-cache");
		public virtual Java.IO.File DataDir => Services.Dir("");
		public virtual Java.IO.File NoBackupFilesDir => Services.Dir("no_backup");
		public virtual Java.IO.File GetExternalFilesDir(string type) => Services.Dir("external-files/" + (type ?? ""));
		public virtual Java.IO.File GetDir(string name, FileCreationMode mode) => Services.Dir("app_" + name);
		public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Services.Dir("databases"), name);
		public virtual Java.IO.File[] GetExternalFilesDirs(string type) => new[] { GetExternalFilesDir(type) };
		public virtual Res.Resources.Theme Theme => new Res.Resources.Theme();
		public virtual Java.Lang.Object GetSystemService(string name) => Services.Get(name);
		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Services.Preferences(name);
		public virtual string GetString(int resId) => Resources.GetString(resId);
		public virtual string GetString(int resId, params Java.Lang.Object[] formatArgs) => string.Format(GetString(resId), formatArgs);
		public virtual Java.Lang.ICharSequence GetText(int resId) => new Java.Lang.String(GetString(resId));
		public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

		/// <summary>
		/// Here the intent is only recorded in Services.StartedActivities; no activity is created
		/// or shown.
		/// </summary>
		public virtual void StartActivity(Intent intent) => Services.StartActivity(this, intent);
		public virtual void StartActivity(Intent intent, Bundle options) => StartActivity(intent);
		public virtual ComponentName StartService(Intent service) => Services.StartService(this, service, false);
		public virtual ComponentName StartForegroundService(Intent service) => Services.StartService(this, service, true);
		public virtual bool StopService(Intent service) => Services.StopService(service);
		public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => Services.BindService(this, service, conn);
		public virtual void UnbindService(IServiceConnection conn) => Services.UnbindService(conn);

		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Services.RegisterReceiver(this, receiver, filter);
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => RegisterReceiver(receiver, filter);
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags) => RegisterReceiver(receiver, filter);
		public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Services.UnregisterReceiver(receiver);
		public virtual void SendBroadcast(Intent intent) => Services.SendBroadcast(this, intent);

		public virtual PM.Permission CheckSelfPermission(string permission) => Services.CheckPermission(permission);
		public virtual PM.Permission CheckCallingOrSelfPermission(string permission) => Services.CheckPermission(permission);
		public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }
		public virtual bool DeleteFile(string name) => new Java.IO.File(FilesDir, name).Delete();
		public virtual System.IO.Stream OpenFileOutput(string name, FileCreationMode mode) => System.IO.File.Create(new Java.IO.File(FilesDir, name).Path);
		public virtual System.IO.Stream OpenFileInput(string name) => System.IO.File.OpenRead(new Java.IO.File(FilesDir, name).Path);
		public virtual Res.TypedArray ObtainStyledAttributes(int[] attrs) => new Res.TypedArray();
		public virtual Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new Res.TypedArray();
	}

	public class ContextWrapper : Context
	{
		Context baseContext;
		public ContextWrapper() { }
		public ContextWrapper(Context @base) { baseContext = @base; }
		protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Context BaseContext => baseContext ?? this;
		protected virtual void AttachBaseContext(Context @base) => baseContext = @base;
		public override Context ApplicationContext => Android.App.Application.Context ?? this;
		public override string PackageName => Services.PackageName;
		public override PM.PackageManager PackageManager => Services.PackageManager;
		public override Res.Resources Resources => Services.Resources;
	}

	/// <summary>The stand-in's device services, folders and the record of what was started.</summary>
	public static class Services
	{
		public static string PackageName { get; set; } = "ch.evvirel.app";
		public static readonly PM.PackageManager PackageManager = new PM.PackageManager();
		public static readonly Res.Resources Resources = new Res.Resources();
		public static readonly ContentResolver ContentResolver = new ContentResolver();
		public static readonly PM.ApplicationInfo ApplicationInfo = new PM.ApplicationInfo();
		/// <summary>Folder of the app's files; a temp folder unless the host sets it.</summary>
		public static string DataFolder { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-data");
		/// <summary>Permissions granted to the app; the host grants what it lets the app do.</summary>
		public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();
		/// <summary>Activities and services asked for, newest last, for the host to run.</summary>
		public static readonly List<Intent> StartedActivities = new List<Intent>();
		public static readonly List<Intent> StartedServices = new List<Intent>();

		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
		static readonly Dictionary<string, ISharedPreferences> preferences = new Dictionary<string, ISharedPreferences>();
		static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
		static readonly Dictionary<IServiceConnection, Android.App.Service> bound = new Dictionary<IServiceConnection, Android.App.Service>();
		static readonly Dictionary<string, Android.App.Service> running = new Dictionary<string, Android.App.Service>();

		internal static Java.IO.File Dir(string name)
		{
			var d = System.IO.Path.Combine(DataFolder, name);
			System.IO.Directory.CreateDirectory(d);
			return new Java.IO.File(d);
		}

		internal static Java.Lang.Object Get(string name)
		{
			lock (services)
			{
				if (services.TryGetValue(name, out var s)) return s;
				switch (name)
				{
					case Context.AudioService: s = new Android.Media.AudioManager(); break;
					case Context.ClipboardService: s = new ClipboardManager(); break;
					case Context.ConnectivityService: s = new Android.Net.ConnectivityManager(); break;
					case Context.InputMethodService: s = new Android.Views.InputMethods.InputMethodManager(); break;
					case Context.LayoutInflaterService: s = new Android.Views.LayoutInflater(); break;
					case Context.LocationService: s = new Android.Locations.LocationManager(); break;
					case Context.NotificationService: s = new Android.App.NotificationManager(); break;
					case Context.PowerService: s = new PowerManager(); break;
					case Context.TelephonyService: s = new Android.Telephony.TelephonyManager(); break;
					case Context.VibratorService: s = new Vibrator(); break;
					case Context.WifiService: s = new Android.Net.Wifi.WifiManager(); break;
					case Context.WindowService: s = new Android.Views.WindowManager(); break;
					case Context.ActivityService: s = new Android.App.ActivityManager(); break;
					case Context.AlarmService: s = new Android.App.AlarmManager(); break;
					case Context.DownloadService: s = new Android.App.DownloadManager(); break;
					case Context.KeyguardService: s = new Android.App.KeyguardManager(); break;
					case Context.BatteryService: s = new BatteryManager(); break;
					default: return null;
				}
				services[name] = s;
				return s;
			}
		}

		internal static ISharedPreferences Preferences(string name)
		{
			lock (preferences)
			{
				if (!preferences.TryGetValue(name ?? "", out var p)) preferences[name ?? ""] = p = new SharedPreferences();
				return p;
			}
		}

		internal static PM.Permission CheckPermission(string permission)
		{
			lock (GrantedPermissions) return GrantedPermissions.Contains(permission) ? PM.Permission.Granted : PM.Permission.Denied;
		}

		internal static void StartActivity(Context from, Intent intent)
		{
			lock (StartedActivities) StartedActivities.Add(intent);
		}

		internal static ComponentName StartService(Context from, Intent intent, bool foreground)
		{
			lock (StartedServices) StartedServices.Add(intent);
			var svc = Service(from, intent);
			// OnCreate and OnStartCommand run synchronously on the caller's thread in this stub.
			// The start id is the count of all service intents started so far, not a count kept
			// for each service as on Android.
			svc?.OnStartCommand(intent, Android.App.StartCommandFlags.Retry, StartedServices.Count);
			return intent.Component;
		}

		static Android.App.Service Service(Context from, Intent intent)
		{
			var type = intent.Component?.Type;
			if (type == null || !typeof(Android.App.Service).IsAssignableFrom(type)) return null;
			lock (running)
			{
				if (!running.TryGetValue(type.FullName, out var svc))
				{
					svc = (Android.App.Service)Activator.CreateInstance(type);
					running[type.FullName] = svc;
					svc.OnCreate();
				}
				return svc;
			}
		}

		internal static bool StopService(Intent intent)
		{
			var type = intent.Component?.Type;
			if (type == null) return false;
			Android.App.Service svc;
			lock (running)
			{
				if (!running.TryGetValue(type.FullName, out svc)) return false;
				running.Remove(type.FullName);
			}
			svc.OnDestroy();
			return true;
		}

		internal static bool BindService(Context from, Intent intent, IServiceConnection conn)
		{
			var svc = Service(from, intent);
			if (svc == null) return false;
			var binder = svc.OnBind(intent);
			lock (bound) bound[conn] = svc;
			// The connection callback runs before BindService returns, and the service is created
			// even without AutoCreate. Android creates it only with AutoCreate and calls back
			// later on the main thread.
			conn.OnServiceConnected(intent.Component, binder);
			return true;
		}

		internal static void UnbindService(IServiceConnection conn)
		{
			Android.App.Service svc;
			lock (bound)
			{
				if (!bound.TryGetValue(conn, out svc)) return;
				bound.Remove(conn);
			}
			// OnUnbind is called with null on every unbind in this stub. Android calls it once,
			// with the binding intent, after the last client leaves, and then may destroy a
			// service that was only bound.
			svc.OnUnbind(null);
		}

		/// <summary>Sticky broadcasts, by action: the machine's battery is full and on mains power.</summary>
		public static readonly Dictionary<string, Intent> StickyIntents = new Dictionary<string, Intent>
		{
			[Intent.ActionBatteryChanged] = new Intent(Intent.ActionBatteryChanged)
				.PutExtra(BatteryManager.ExtraLevel, 100).PutExtra(BatteryManager.ExtraScale, 100)
				.PutExtra(BatteryManager.ExtraStatus, 5).PutExtra(BatteryManager.ExtraPlugged, 1)
				.PutExtra(BatteryManager.ExtraPresent, true)
		};

		internal static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
		{
			if (receiver != null)
				lock (receivers) receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
			Intent sticky = null;
			lock (StickyIntents)
				for (int i = 0; i < filter.CountActions(); i++)
					if (StickyIntents.TryGetValue(filter.GetAction(i), out var s)) sticky = s;
			// Android also returns the last sticky intent but delivers it to the receiver later on
			// the main thread. This stub calls OnReceive synchronously before returning.
			if (sticky != null) receiver?.OnReceive(context, sticky);
			return sticky;
		}

		internal static void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
			{
				if (receivers.RemoveAll(kv => kv.Key == receiver) == 0)
					throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
			}
		}

		internal static void SendBroadcast(Context context, Intent intent)
		{
			List<BroadcastReceiver> targets;
			lock (receivers)
				targets = receivers.FindAll(kv => kv.Value != null && kv.Value.HasAction(intent.Action)).ConvertAll(kv => kv.Key);
			foreach (var r in targets) r.OnReceive(context, intent);
		}
	}
}

namespace Android.Content.PM
{
	using System;
	using System.Collections.Generic;

	public enum Permission { Denied = -1, Granted = 0 }

	[Flags]
	public enum ConfigChanges
	{
		Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128,
		ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096, LayoutDirection = 8192,
		FontScale = 1073741824
	}

	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14 }

	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

	[Flags]
	public enum ApplicationInfoFlags { System = 1, Debuggable = 2, HasCode = 4, Persistent = 8 }

	[Flags]
	public enum ForegroundService { TypeNone = 0, TypeDataSync = 1, TypeMediaPlayback = 2, TypePhoneCall = 4, TypeLocation = 8, TypeConnectedDevice = 16, TypeMediaProjection = 32, TypeCamera = 64, TypeMicrophone = 128, TypeManifest = -1 }

	[Flags]
	public enum PackageInfoFlags { Activities = 1, Receivers = 2, Services = 4, Providers = 8, Signatures = 64, MetaData = 128, Permissions = 4096 }

	public enum PackageInstallStatus
	{
		PendingUserAction = -1, Success = 0, Failure = 1, FailureBlocked = 2, FailureAborted = 3, FailureInvalid = 4,
		FailureConflict = 5, FailureStorage = 6, FailureIncompatible = 7, FailureTimeout = 8
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		public ApplicationInfoFlags Flags { get; set; }
		public string PackageName => Services.PackageName;
		public string DataDir => Services.DataFolder;
		public int TargetSdkVersion { get; set; } = 34;
		public Android.OS.Bundle MetaData { get; set; } = new Android.OS.Bundle();
		public int LabelRes { get; set; }
		public int Icon { get; set; }
		public Java.Lang.ICharSequence NonLocalizedLabel { get; set; } = new Java.Lang.String("App");
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; } = "1.0";
		public int VersionCode { get; set; } = 1;
		public long LongVersionCode => VersionCode;
		public long FirstInstallTime { get; set; }
		public long LastUpdateTime { get; set; }
		public ApplicationInfo ApplicationInfo { get; set; } = Services.ApplicationInfo;
		public IList<string> RequestedPermissions { get; set; } = new List<string>();
	}

	public class ResolveInfo : Java.Lang.Object { }

	public class PackageManager : Java.Lang.Object
	{
		public const string FeatureCamera = "android.hardware.camera";
		public const string FeatureCameraAny = "android.hardware.camera.any";
		public const string FeatureCameraFlash = "android.hardware.camera.flash";
		public const string FeatureCameraAutofocus = "android.hardware.camera.autofocus";
		public const string FeatureNfc = "android.hardware.nfc";
		public const string FeatureTelephony = "android.hardware.telephony";
		public const string FeatureLocationGps = "android.hardware.location.gps";
		public const string FeatureBluetooth = "android.hardware.bluetooth";
		public const string FeatureFingerprint = "android.hardware.fingerprint";

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException() { }
			public NameNotFoundException(string name) : base(name) { }
		}

		/// <summary>No camera, NFC, telephony, GPS or Bluetooth hardware here.</summary>
		public bool HasSystemFeature(string name) => false;
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName != Services.PackageName) throw new NameNotFoundException(packageName);
			return new PackageInfo { PackageName = packageName };
		}
		public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);
		public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => Services.ApplicationInfo;
		/// <summary>
		/// Always empty in this stub, so no activity ever seems to handle an intent.
		/// </summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();
		public Intent GetLaunchIntentForPackage(string packageName) => packageName == Services.PackageName ? new Intent(Intent.ActionMain) : null;
		public bool CanRequestPackageInstalls() => false;
		public PackageInstaller PackageInstaller => new PackageInstaller();
		public Permission CheckPermission(string permName, string pkgName) => Services.CheckPermission(permName);
	}

	public class PackageInstaller : Java.Lang.Object
	{
		public const string ExtraStatus = "android.content.pm.extra.STATUS";
		public const string ExtraStatusMessage = "android.content.pm.extra.STATUS_MESSAGE";
		public const string ExtraSessionId = "android.content.pm.extra.SESSION_ID";

		int nextId;
		readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();

		public int CreateSession(SessionParams @params) { var id = ++nextId; sessions[id] = new Session(); return id; }
		public Session OpenSession(int sessionId) => sessions[sessionId];

		public class SessionParams : Java.Lang.Object
		{
			public SessionParams(PackageInstallMode mode) { }
			public void SetAppPackageName(string appPackageName) { }
		}

		/// <summary>Collects the package written to it; committing reports that installs are not possible here.</summary>
		public class Session : Java.Lang.Object, IDisposable
		{
			/// <summary>
			/// Bytes written here are not kept by the session in this stub.
			/// </summary>
			public System.IO.Stream OpenWrite(string name, long offsetBytes, long lengthBytes) => new System.IO.MemoryStream();
			public void Fsync(System.IO.Stream @out) { }
			public void Commit(Android.Content.IntentSender statusReceiver) => statusReceiver?.Send(
				new Intent().PutExtra(ExtraStatus, (int)PackageInstallStatus.FailureBlocked).PutExtra(ExtraStatusMessage, "Installing packages is not possible here"));
			public void Abandon() { }
			public void Close() { }
		}
	}

	public enum PackageInstallMode { FullInstall = 1, InheritExisting = 2 }
}

namespace Android.Content
{
	public class IntentSender : Java.Lang.Object
	{
		readonly Context context;
		readonly Intent intent;
		internal IntentSender(Context context, Intent intent) { this.context = context; this.intent = intent; }
		internal void Send(Intent fillIn)
		{
			var i = new Intent(intent);
			if (fillIn.Extras != null) i.PutExtras(fillIn.Extras);
			context?.SendBroadcast(i);
		}
	}
}

namespace Android.Content.Res
{
	using System;
	using System.Collections.Generic;
	using Android.Graphics.Drawables;

	public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

	[Flags]
	public enum ScreenLayout { SizeMask = 15, SizeUndefined = 0, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4 }

	[Flags]
	public enum UiMode { NightMask = 48, NightNo = 16, NightYes = 32, TypeMask = 15 }

	public class Configuration : Java.Lang.Object
	{
		public Configuration() { }
		/// <summary>
		/// This copy takes only orientation, screen layout and locale in this stub. UiMode, sizes,
		/// density and font scale go back to their defaults, while Android's copy constructor
		/// copies every field.
		/// </summary>
		public Configuration(Configuration o) { Orientation = o.Orientation; ScreenLayout = o.ScreenLayout; Locale = o.Locale; }
		public Orientation Orientation { get; set; } = Orientation.Landscape;
		public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeXlarge;
		public UiMode UiMode { get; set; } = UiMode.NightNo;
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
		public int ScreenWidthDp { get; set; } = 1280;
		public int ScreenHeightDp { get; set; } = 800;
		public int SmallestScreenWidthDp { get; set; } = 800;
		public int DensityDpi { get; set; } = 160;
		public float FontScale { get; set; } = 1f;
		public void SetLocale(Java.Util.Locale loc) => Locale = loc;
	}

	/// <summary>
	/// Resources of the app: strings and drawables by the ids of the app's generated Resource class, assets from the
	/// Assets folder beside the program (or AssetsFolder).
	/// </summary>
	public class Resources : Java.Lang.Object
	{
		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string name) : base(name) { }
		}

		public class Theme : Java.Lang.Object
		{
			public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray();
		}

		public Configuration Configuration { get; } = new Configuration();
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
		public AssetManager Assets { get; } = new AssetManager();
		public static Resources System { get; } = new Resources();

		public string GetString(int id) => ResourceFiles.String(id) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
		public string GetResourceName(int id) => ResourceFiles.Name(id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
		/// <summary>
		/// An unknown id gives null here, unlike Android, which throws NotFoundException.
		/// </summary>
		public string GetResourceEntryName(int id) => ResourceFiles.Name(id)?.Split('/')[1];
		public int GetIdentifier(string name, string defType, string defPackage) => ResourceFiles.Id(defType, name);
		public Drawable GetDrawable(int id) => new BitmapDrawable(this, ResourceFiles.Bitmap(id) ?? throw new NotFoundException("Drawable ID #0x" + id.ToString("x")));
		public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
		/// <summary>
		/// Any id gives black in this stub, and the dimension and string-array calls below return 0
		/// or an empty array. Android looks up the resource and throws NotFoundException for an
		/// unknown id.
		/// </summary>
		public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.Black;
		public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);
		public float GetDimension(int id) => 0;
		public int GetDimensionPixelSize(int id) => 0;
		public string[] GetStringArray(int id) => new string[0];
		public global::System.IO.Stream OpenRawResource(int id) => ResourceFiles.Open(id);
		public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics) { }
	}

	public class AssetManager : Java.Lang.Object
	{
		/// <summary>Folder of the app's assets.</summary>
		public static string AssetsFolder { get; set; } = global::System.IO.Path.Combine(
			global::System.IO.Path.GetDirectoryName(new Uri(typeof(AssetManager).Assembly.CodeBase).LocalPath), "Assets");
		public global::System.IO.Stream Open(string fileName)
		{
			var path = global::System.IO.Path.Combine(AssetsFolder, fileName);
			if (!global::System.IO.File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
			return global::System.IO.File.OpenRead(path);
		}
		public string[] List(string path)
		{
			var dir = global::System.IO.Path.Combine(AssetsFolder, path);
			return global::System.IO.Directory.Exists(dir) ? Array.ConvertAll(global::System.IO.Directory.GetFileSystemEntries(dir), global::System.IO.Path.GetFileName) : new string[0];
		}
		/// <summary>
		/// A missing asset still gives a descriptor here, with Length 0. Android's OpenFd throws
		/// FileNotFoundException.
		/// </summary>
		public AssetFileDescriptor OpenFd(string fileName) => new AssetFileDescriptor(global::System.IO.Path.Combine(AssetsFolder, fileName));
	}

	public class AssetFileDescriptor : Java.Lang.Object
	{
		internal AssetFileDescriptor(string path) { Path = path; }
		internal string Path { get; }
		public long StartOffset => 0;
		public long Length => global::System.IO.File.Exists(Path) ? new global::System.IO.FileInfo(Path).Length : 0;
		public void Close() { }
	}

	public class TypedArray : Java.Lang.Object
	{
		public Android.Graphics.Drawables.Drawable GetDrawable(int index) => null;
		/// <summary>
		/// Every TypedArray getter returns its default or null in this stub, since no attributes
		/// are read.
		/// </summary>
		public int GetColor(int index, int defValue) => defValue;
		public bool GetBoolean(int index, bool defValue) => defValue;
		public string GetString(int index) => null;
		public void Recycle() { }
	}
}
