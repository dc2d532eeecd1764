// Stand-in (see Android.cs): Android.App. Activity keeps its content view, window, action bar and menu; the host
// (a test or a small start program) calls the lifecycle methods through ActivityHost.
namespace Android.App
{
	using System;
	using System.Collections.Generic;
	using Android.Content;
	using Android.OS;
	using Android.Runtime;
	using Android.Views;

	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }
	public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
	[Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
	public enum NotificationImportance { Unspecified = -1000, None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
	public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }
	[Flags] public enum NotificationFlags { ShowLights = 1, OngoingEvent = 2, Insistent = 4, OnlyAlertOnce = 8, AutoCancel = 16, NoClear = 32, ForegroundService = 64 }
	[Flags] public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }
	public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }
	public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }
	[Flags] public enum StopForegroundFlags { Remove = 1, Detach = 2 }
	[Flags] public enum DownloadVisibility { Visible = 0, VisibleNotifyCompleted = 1, Hidden = 2, VisibleNotifyOnlyCompletion = 3 }
	[Flags] public enum DownloadNetwork { Mobile = 1, Wifi = 2 }
	[Flags] public enum DownloadStatus { Pending = 1, Running = 2, Paused = 4, Successful = 8, Failed = 16 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public string Name { get; set; }
		public bool Exported { get; set; }
		public bool NoHistory { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
		public bool HardwareAccelerated { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
		public Android.Views.UiOptions UiOptions { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public string Label { get; set; }
		public string Name { get; set; }
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
		public Android.Content.PM.ForegroundService ForegroundServiceType { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
	public sealed class ApplicationAttribute : Attribute
	{
		public bool Debuggable { get; set; }
		public bool AllowBackup { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool LargeHeap { get; set; }
		public bool HardwareAccelerated { get; set; }
		public bool UsesCleartextTraffic { get; set; }
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public int Priority { get; set; }
		public string DataScheme { get; set; }
		public string DataMimeType { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name) { Name = name; }
		public string Name { get; }
		public string Value { get; set; }
		public string Resource { get; set; }
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class UsesPermissionAttribute : Attribute
	{
		public UsesPermissionAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	/// <summary>The application object; Context is the one created last.</summary>
	public class Application : ContextWrapper
	{
		public Application() { Context = this; }
		protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = this; }
		public static Context Context { get; private set; }
		public static Handler SynchronizationContext => new Handler(Looper.MainLooper);
		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }
		public virtual void OnLowMemory() { }
		public virtual void OnTrimMemory(TrimMemory level) { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		/// <summary>
		/// The callback is dropped, so it is never called, unlike Android, which reports each
		/// activity's lifecycle to it.
		/// </summary>
		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { }
	}

	public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }

	public interface IActivityLifecycleCallbacks : IJavaObject { }

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper() { }
		public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { }
		protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public virtual void SetTheme(int resid) { }
	}

	/// <summary>
	/// Keeps its content view, window, action bar, menu, intent and results. Lifecycle methods are called by the host
	/// (see ActivityHost); what it starts is recorded in Services.StartedActivities.
	/// </summary>
	public class Activity : ContextThemeWrapper, Android.Views.Window.ICallback, Android.Views.View.IOnCreateContextMenuListener
	{
		Window window;
		ActionBar actionBar;
		public Activity() { }
		protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Application Application { get; internal set; }
		public Intent Intent { get; set; } = new Intent(Intent.ActionMain);
		public Window Window => window ??= new Window(this);
		public ActionBar ActionBar => actionBar ??= new ActionBar(this);
		public View CurrentFocus => Window.DecorView.FindFocus();
		public WindowManager WindowManager => (WindowManager)GetSystemService(WindowService);
		public FragmentManager FragmentManager { get; } = new FragmentManager();
		public LayoutInflater LayoutInflater => LayoutInflater.From(this);
		public MenuInflater MenuInflater => new MenuInflater();
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get; private set; }
		public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Android.Content.PM.ScreenOrientation.Unspecified;
		/// <summary>
		/// Always 1 in this stub, while Android returns the id of the task the activity is actually
		/// in.
		/// </summary>
		public int TaskId => 1;
		public string Title { get => TitleFormatted?.ToString(); set => TitleFormatted = value == null ? null : new Java.Lang.String(value); }
		public Java.Lang.ICharSequence TitleFormatted { get; set; }
		/// <summary>
		/// Always null in this stub; on Android it names the activity that started this one for a
		/// result.
		/// </summary>
		public ComponentName CallingActivity => null;
		public Result ResultCode { get; private set; } = Result.Canceled;
		public Intent ResultData { get; private set; }
		internal Menu OptionsMenu { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		/// <summary>
		/// IsDestroyed is set only if an override calls this base method, while Android marks the
		/// activity destroyed whatever the override does.
		/// </summary>
		protected virtual void OnDestroy() { IsDestroyed = true; }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		protected virtual void OnUserLeaveHint() { }
		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
		public virtual void OnBackPressed() => Finish();
		public virtual void OnLowMemory() { }
		public virtual void OnTrimMemory(TrimMemory level) { }
		public virtual void OnWindowFocusChanged(bool hasFocus) { }
		public virtual void OnAttachedToWindow() { }
		public virtual void OnUserInteraction() { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
		public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnOptionsMenuClosed(IMenu menu) { }
		public virtual bool OnMenuOpened(int featureId, IMenu menu) => true;
		public virtual void OnPanelClosed(int featureId, IMenu menu) { }
		public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);
		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
		public virtual bool OnContextItemSelected(IMenuItem item) => false;
		public virtual void OnContextMenuClosed(IMenu menu) { }
		public virtual void OnActionModeStarted(ActionMode mode) { }
		public virtual void OnActionModeFinished(ActionMode mode) { }
		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return false; }
		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
		public virtual bool OnKeyLongPress([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
		public virtual bool DispatchKeyEvent(KeyEvent e) => e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
		public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev);
		public virtual bool OnTouchEvent(MotionEvent e) => false;
		public virtual ActionMode OnWindowStartingActionMode(ActionMode.ICallback callback) => null;

		public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
		public virtual void SetContentView(View view) { Window.SetContentView(view); }
		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; SetContentView(view); }
		public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => ((ViewGroup)Window.DecorView).AddView(view, @params);
		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById(id) as T;
		public void SetTitle(int titleId) => Title = GetString(titleId);
		/// <summary>
		/// Finish only sets IsFinishing here: no pause, stop or destroy follows, and no result
		/// reaches a caller, unlike Android, which tears the activity down and returns its result.
		/// </summary>
		public virtual void Finish() { IsFinishing = true; }
		public void FinishAffinity() => Finish();
		public void FinishAndRemoveTask() => Finish();
		/// <summary>
		/// Always returns true without moving anything, while Android reports whether the task was
		/// actually moved.
		/// </summary>
		public bool MoveTaskToBack(bool nonRoot) => true;
		/// <summary>
		/// Does nothing in this stub; on Android the activity is destroyed and created again.
		/// </summary>
		public void Recreate() { }
		public void SetResult(Result resultCode) { ResultCode = resultCode; }
		public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
		/// <summary>
		/// Unlike Android, this writes the request code into the caller's own intent as an extra
		/// before starting it.
		/// </summary>
		public void StartActivityForResult(Intent intent, int requestCode) { intent.PutExtra(ActivityHost.RequestCodeExtra, requestCode); StartActivity(intent); }
		public void StartActivityForResult(Intent intent, int requestCode, Bundle options) => StartActivityForResult(intent, requestCode);
		public PendingIntent CreatePendingResult(int requestCode, Intent data, PendingIntentFlags flags) => PendingIntent.GetActivity(this, requestCode, data.PutExtra(ActivityHost.RequestCodeExtra, requestCode), flags);
		public void RunOnUiThread(Action action) => ActivityHost.RunOnUiThread(action);
		public void RunOnUiThread(Java.Lang.IRunnable action) => ActivityHost.RunOnUiThread(action.Run);
		/// <summary>
		/// Empty here; on Android the options menu is built again through OnCreateOptionsMenu.
		/// </summary>
		public void InvalidateOptionsMenu() { }
		public void OpenOptionsMenu() { }
		public void CloseOptionsMenu() { }
		public void OpenContextMenu(View view) { }
		public void CloseContextMenu() { }
		public void RegisterForContextMenu(View view) { }
		public void UnregisterForContextMenu(View view) { }
		/// <summary>
		/// Always returns the mode, even when the callback's OnCreateActionMode returns false,
		/// where Android returns null.
		/// </summary>
		public ActionMode StartActionMode(ActionMode.ICallback callback) { var m = new ActionMode(callback); callback.OnCreateActionMode(m, m.Menu); return m; }
		public bool ShouldShowRequestPermissionRationale(string permission) => false;
		/// <summary>
		/// No prompt is shown: each permission is answered from Services.GrantedPermissions alone.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode) => ActivityHost.RequestPermissions(this, permissions, requestCode);
		public bool RequestWindowFeature(WindowFeatures featureId) => true;
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }
		public void ShowDialog(int id) { }
		public virtual void OnProvideAssistData(Bundle data) { }

		/// <summary>
		/// The options menu is built right after OnCreate, before start and resume, and
		/// OnPrepareOptionsMenu is never called here, while Android creates the menu later.
		/// </summary>
		internal void Dispatch(string what, object arg = null)
		{
			switch (what)
			{
				case "create":
					OptionsMenu = new Menu(this);
					OnCreate((Bundle)arg);
					OnCreateOptionsMenu(OptionsMenu);
					break;
				case "start": OnStart(); break;
				case "restart": OnRestart(); break;
				case "resume": OnResume(); OnPostResume(); break;
				case "pause": OnPause(); break;
				case "stop": OnStop(); break;
				case "destroy": OnDestroy(); break;
				case "newintent": OnNewIntent((Intent)arg); break;
				case "config": OnConfigurationChanged((Android.Content.Res.Configuration)arg); break;
			}
		}

		internal void DispatchResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
		internal void DispatchPermissions(int requestCode, string[] permissions, Android.Content.PM.Permission[] results) => OnRequestPermissionsResult(requestCode, permissions, results);
	}

	/// <summary>
	/// Runs an Activity's lifecycle as the Android host would: creates the application and the activity, then
	/// create, start and resume; stops and destroys it; answers a permission request with the granted set.
	/// </summary>
	public static class ActivityHost
	{
		public const string RequestCodeExtra = "stand-in.request-code";

		public static TActivity Launch<TActivity>(Application application = null, Intent intent = null, Bundle savedState = null) where TActivity : Activity, new()
		{
			var a = new TActivity();
			return (TActivity)Launch(a, application, intent, savedState);
		}

		public static Activity Launch(Activity activity, Application application = null, Intent intent = null, Bundle savedState = null)
		{
			_ = Looper.IsMain;
			application ??= Application.Context as Application ?? new Application();
			activity.Application = application;
			if (intent != null) activity.Intent = intent;
			activity.Dispatch("create", savedState);
			activity.Dispatch("start");
			activity.Dispatch("resume");
			return activity;
		}

		public static void Stop(Activity activity)
		{
			activity.Dispatch("pause");
			activity.Dispatch("stop");
			activity.Dispatch("destroy");
		}

		public static void Deliver(Activity activity, int requestCode, Result resultCode, Intent data) => activity.DispatchResult(requestCode, resultCode, data);

		internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			var results = Array.ConvertAll(permissions, p => Services.GrantedPermissions.Contains(p) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied);
			RunOnUiThread(() => activity.DispatchPermissions(requestCode, permissions, results));
		}

		/// <summary>Runs the action on the thread that owns the UI; the host sets the dispatcher, else it runs at once.</summary>
		public static Action<Action> UiDispatcher { get; set; }

		internal static void UiPost(Action action, long delayMillis)
		{
			if (delayMillis <= 0 && UiDispatcher != null) UiDispatcher(action);
			else new Handler().PostDelayed(() => RunOnUiThread(action), delayMillis);
		}

		internal static void RunOnUiThread(Action action)
		{
			if (UiDispatcher != null) UiDispatcher(action); else action();
		}
	}

	public class Service : ContextWrapper
	{
		public Service() { }
		protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Application Application => Application.Context as Application;
		public virtual void OnCreate() { }
		public virtual void OnDestroy() { }
		[return: GeneratedEnum] public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual IBinder OnBind(Intent intent) => null;
		public virtual bool OnUnbind(Intent intent) => false;
		public virtual void OnRebind(Intent intent) { }
		public virtual void OnTaskRemoved(Intent rootIntent) { }
		/// <summary>
		/// Only records the notification; it is not posted to a NotificationManager, unlike
		/// Android, which shows it.
		/// </summary>
		public void StartForeground(int id, Notification notification) => ForegroundNotification = notification;
		public void StartForeground(int id, Notification notification, Android.Content.PM.ForegroundService type) => ForegroundNotification = notification;
		public void StopForeground(bool removeNotification) => ForegroundNotification = null;
		public void StopForeground(StopForegroundFlags flags) => ForegroundNotification = null;
		/// <summary>
		/// Both StopSelf overloads do nothing here; Android stops the service.
		/// </summary>
		public void StopSelf() { }
		public void StopSelf(int startId) { }
		public Notification ForegroundNotification { get; private set; }
	}

	public class Notification : Java.Lang.Object, IParcelable
	{
		public NotificationFlags Flags { get; set; }
		public NotificationDefaults Defaults { get; set; }
		public Android.Widget.RemoteViews ContentView { get; set; }
		public Android.Widget.RemoteViews BigContentView { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public Java.Lang.ICharSequence TickerText { get; set; }
		public string ChannelId { get; internal set; }
		internal string Title, Text;
		public const string ExtraTitle = "android.title";
		public const string ExtraText = "android.text";

		public class Builder : Java.Lang.Object
		{
			readonly Notification n = new Notification();
			public Builder(Context context) { }
			public Builder(Context context, string channelId) { n.ChannelId = channelId; }
			public Builder SetContentTitle(string title) { n.Title = title; return this; }
			public Builder SetContentText(string text) { n.Text = text; return this; }
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetLargeIcon(Android.Graphics.Bitmap b) => this;
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
			/// <summary>
			/// Passing false never clears OngoingEvent in this stub, while Android removes the
			/// flag; SetAutoCancel behaves the same way.
			/// </summary>
			public Builder SetOngoing(bool ongoing) { if (ongoing) n.Flags |= NotificationFlags.OngoingEvent; return this; }
			public Builder SetAutoCancel(bool autoCancel) { if (autoCancel) n.Flags |= NotificationFlags.AutoCancel; return this; }
			public Builder SetPriority(int pri) => this;
			public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
			public Builder SetCustomContentView(Android.Widget.RemoteViews v) { n.ContentView = v; return this; }
			public Builder SetContent(Android.Widget.RemoteViews v) { n.ContentView = v; return this; }
			public Builder SetStyle(Style style) => this;
			public Builder SetOnlyAlertOnce(bool b) => this;
			public Builder SetWhen(long when) => this;
			public Builder SetShowWhen(bool b) => this;
			public Builder SetVisibility(NotificationVisibility v) => this;
			public Builder SetDefaults(NotificationDefaults d) { n.Defaults = d; return this; }
			public Builder SetSound(Android.Net.Uri sound) => this;
			public Builder SetVibrate(long[] pattern) => this;
			public Builder SetCategory(string category) => this;
			public Builder SetTicker(string ticker) => this;
			public Builder SetContentInfo(string info) => this;
			/// <summary>
			/// Each Build returns the same Notification instance, so later builder calls change it,
			/// while Android builds a new object on each call.
			/// </summary>
			public Notification Build() => n;
		}

		public abstract class Style : Java.Lang.Object { }
		public class BigTextStyle : Style { public BigTextStyle BigText(string cs) => this; }
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
		public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance) : this(id, name?.ToString(), importance) { }
		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; set; }
		public string Description { get; set; }
		public NotificationVisibility LockscreenVisibility { get; set; }
		public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
		public void EnableVibration(bool vibration) { }
		public void SetBypassDnd(bool bypassDnd) { }
		public void EnableLights(bool lights) { }
		public void SetShowBadge(bool showBadge) { }
		public void SetVibrationPattern(long[] pattern) { }
	}

	/// <summary>Keeps the notifications shown, by id.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		readonly Dictionary<int, Notification> shown = new Dictionary<int, Notification>();
		readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
		public IDictionary<int, Notification> Shown => shown;
		public void Notify(int id, Notification notification) { lock (shown) shown[id] = notification; }
		/// <summary>
		/// The tag is ignored, so notifications with the same id replace each other across tags,
		/// while Android keys them by tag and id together.
		/// </summary>
		public void Notify(string tag, int id, Notification notification) => Notify(id, notification);
		public void Cancel(int id) { lock (shown) shown.Remove(id); }
		public void Cancel(string tag, int id) => Cancel(id);
		public void CancelAll() { lock (shown) shown.Clear(); }
		public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) channels[channel.Id] = channel; }
		public void DeleteNotificationChannel(string channelId) { lock (channels) channels.Remove(channelId); }
		public NotificationChannel GetNotificationChannel(string channelId) { lock (channels) return channels.TryGetValue(channelId, out var c) ? c : null; }
		public bool AreNotificationsEnabled() => true;
	}

	public class PendingIntent : Java.Lang.Object, IParcelable
	{
		PendingIntent(Context context, Intent intent) { Context = context; Intent = intent; IntentSender = new IntentSender(context, intent); }
		internal Context Context { get; }
		public Intent Intent { get; }
		public IntentSender IntentSender { get; }
		/// <summary>
		/// requestCode and flags are ignored and every call gives a new object, unlike Android,
		/// which matches equal intents to one PendingIntent.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);
		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);
		/// <summary>
		/// Send always broadcasts, even for an intent from GetActivity or GetService, which Android
		/// would start as an activity or service.
		/// </summary>
		public void Send() => Context?.SendBroadcast(Intent);
		public void Cancel() { }
	}

	public class AlarmManager : Java.Lang.Object
	{
		/// <summary>
		/// Alarms are dropped and never fire in this stub.
		/// </summary>
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) { }
		public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) { }
		public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) { }
		public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) { }
		public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) { }
		public void Cancel(PendingIntent operation) { }
		public bool CanScheduleExactAlarms() => true;
	}

	public class ActivityManager : Java.Lang.Object
	{
		public class MemoryInfo : Java.Lang.Object
		{
			public long AvailMem { get; set; } = 1L << 30;
			public long TotalMem { get; set; } = 4L << 30;
			public long Threshold { get; set; } = 1L << 27;
			public bool LowMemory { get; set; }
		}
		/// <summary>
		/// Leaves outInfo unchanged, so callers see only the MemoryInfo property defaults.
		/// </summary>
		public void GetMemoryInfo(MemoryInfo outInfo) { }
		public int MemoryClass => 256;
		public int LargeMemoryClass => 512;
		public bool IsLowRamDevice => false;
		public static bool IsUserAMonkey => false;
		public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>();
		public class RunningAppProcessInfo : Java.Lang.Object { public string ProcessName { get; set; } public int Pid { get; set; } }
	}

	public class KeyguardManager : Java.Lang.Object
	{
		public bool IsKeyguardSecure => false;
		public bool IsDeviceSecure => false;
	}

	/// <summary>No download service here: a request is accepted and reported as failed.</summary>
	public class DownloadManager : Java.Lang.Object
	{
		public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
		public const string ExtraDownloadId = "extra_download_id";
		public const string ColumnStatus = "status";
		public const string ColumnReason = "reason";
		public const string ColumnLocalUri = "local_uri";
		long nextId;
		/// <summary>
		/// Nothing is downloaded: ids simply count up from 1, and InvokeQuery gives null where
		/// Android gives a cursor.
		/// </summary>
		public long Enqueue(Request request) => ++nextId;
		/// <summary>
		/// Returns the number of ids passed, not the number actually removed.
		/// </summary>
		public int Remove(params long[] ids) => ids.Length;
		public Android.Database.ICursor InvokeQuery(Query query) => null;
		public Android.Net.Uri GetUriForDownloadedFile(long id) => null;

		public class Request : Java.Lang.Object
		{
			public Request(Android.Net.Uri uri) { Uri = uri; }
			public Android.Net.Uri Uri { get; }
			public Request SetTitle(string title) => this;
			public Request SetDescription(string description) => this;
			public Request SetMimeType(string mimeType) => this;
			public Request AddRequestHeader(string header, string value) => this;
			public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
			public Request SetDestinationUri(Android.Net.Uri uri) => this;
			public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath) => this;
			public Request SetDestinationInExternalPublicDir(string dirType, string subPath) => this;
			public Request SetAllowedNetworkTypes(DownloadNetwork flags) => this;
			public Request SetAllowedOverRoaming(bool allowed) => this;
			public Request SetAllowedOverMetered(bool allow) => this;
		}

		public class Query : Java.Lang.Object
		{
			public Query SetFilterById(params long[] ids) => this;
			public Query SetFilterByStatus(DownloadStatus flags) => this;
		}
	}

	public class ActionBar : Java.Lang.Object
	{
		readonly Activity activity;
		internal ActionBar(Activity activity) { this.activity = activity; }
		public View CustomView { get; set; }
		public bool IsShowing { get; private set; } = true;
		public string Title { get; set; }
		public string Subtitle { get; set; }
		/// <summary>
		/// A fixed height here, not the measured one.
		/// </summary>
		public int Height => 48;
		public ActionBarDisplayOptions DisplayOptions { get; set; }
		public ActionBarNavigationMode NavigationMode { get; set; }
		public void Show() => IsShowing = true;
		public void Hide() => IsShowing = false;
		public void SetCustomView(View view) => CustomView = view;
		public void SetCustomView(int resId) => CustomView = LayoutInflater.From(activity).Inflate(resId, null);
		public void SetCustomView(View view, LayoutParams layoutParams) { view.LayoutParameters = layoutParams; CustomView = view; }
		/// <summary>
		/// This and the setters below are ignored; DisplayOptions does not change.
		/// </summary>
		public void SetDisplayShowCustomEnabled(bool showCustom) { }
		public void SetDisplayShowTitleEnabled(bool showTitle) { }
		public void SetDisplayShowHomeEnabled(bool showHome) { }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetDisplayUseLogoEnabled(bool useLogo) { }
		public void SetHomeButtonEnabled(bool enabled) { }
		public void SetIcon(int resId) { }
		public void SetIcon(Android.Graphics.Drawables.Drawable icon) { }
		public void SetLogo(int resId) { }
		public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
		public void SetSplitBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
		public void SetStackedBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
		public void SetHomeAsUpIndicator(int resId) { }
		public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable d) { }
		public void SetTitle(int resId) => Title = activity.GetString(resId);

		public class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public GravityFlags Gravity { get; set; }
		}
	}

	[Flags] public enum ActionBarDisplayOptions { UseLogo = 1, ShowHome = 2, HomeAsUp = 4, ShowTitle = 8, ShowCustom = 16 }
	public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

	/// <summary>A window of its own: keeps its content view, title, buttons and shown state.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface, Android.Views.Window.ICallback
	{
		Window window;
		public Dialog(Context context) { Context = context; }
		public Dialog(Context context, int themeResId) { Context = context; }
		public Context Context { get; }
		public Window Window => window ??= new Window(Context);
		public bool IsShowing { get; private set; }
		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
		public View CurrentFocus => Window.DecorView.FindFocus();
		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public event EventHandler ShowEvent;
		public event EventHandler<DialogKeyEventArgs> KeyPress;
		internal bool cancelable = true;
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnStop() { }
		public virtual void OnBackPressed() { if (cancelable) Cancel(); }
		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
		public virtual void OnAttachedToWindow() { }
		public virtual void OnDetachedFromWindow() { }
		public virtual void OnActionModeStarted(ActionMode mode) { }
		public virtual void OnActionModeFinished(ActionMode mode) { }
		bool created;
		/// <summary>
		/// Calling Show again on a shown dialog runs OnStart and both show notifications again,
		/// while Android does nothing more for a dialog already showing.
		/// </summary>
		public virtual void Show()
		{
			if (!created) { created = true; OnCreate(null); }
			IsShowing = true;
			OnStart();
			ShowEvent?.Invoke(this, EventArgs.Empty);
			showListener?.OnShow(this);
		}
		public virtual void Hide() => IsShowing = false;
		public virtual void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			OnStop();
			DismissEvent?.Invoke(this, EventArgs.Empty);
			dismissListener?.OnDismiss(this);
		}
		public virtual void Cancel()
		{
			CancelEvent?.Invoke(this, EventArgs.Empty);
			cancelListener?.OnCancel(this);
			Dismiss();
		}
		public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
		public void SetContentView(View view) => Window.SetContentView(view);
		public void SetContentView(View view, ViewGroup.LayoutParams @params) { view.LayoutParameters = @params; SetContentView(view); }
		public View FindViewById(int id) => Window.DecorView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById(id) as T;
		public virtual void SetTitle(int titleId) => Title = Context.GetString(titleId);
		public virtual void SetTitle(string title) => Title = title;
		public string Title { get; set; }
		public void SetCancelable(bool flag) => cancelable = flag;
		/// <summary>
		/// Ignored in this stub.
		/// </summary>
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public bool RequestWindowFeature(int featureId) => true;
		public bool RequestWindowFeature(WindowFeatures featureId) => true;
		IDialogInterfaceOnDismissListener dismissListener;
		IDialogInterfaceOnCancelListener cancelListener;
		IDialogInterfaceOnShowListener showListener;
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener l) => dismissListener = l;
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener l) => cancelListener = l;
		public void SetOnShowListener(IDialogInterfaceOnShowListener l) => showListener = l;
		/// <summary>
		/// Ignored here, and the KeyPress event is never raised in this stub.
		/// </summary>
		public void SetOnKeyListener(IDialogInterfaceOnKeyListener l) { }
		public void SetOwnerActivity(Activity activity) { }
	}

	public class DialogKeyEventArgs : EventArgs
	{
		public Keycode KeyCode { get; set; }
		public KeyEvent Event { get; set; }
		public bool Handled { get; set; }
	}

	public class AlertDialog : Dialog
	{
		internal readonly Dictionary<int, Android.Widget.Button> buttons = new Dictionary<int, Android.Widget.Button>();
		internal string message;
		internal string[] items;
		internal EventHandler<DialogClickEventArgs> itemsHandler;
		protected AlertDialog(Context context) : base(context) { AddSlots(); }
		protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { AddSlots(); }
		void AddSlots()
		{
			foreach (var which in new[] { DialogInterface.ButtonPositive, DialogInterface.ButtonNegative, DialogInterface.ButtonNeutral })
				buttons[which] = new Android.Widget.Button(Context) { Visibility = ViewStates.Gone };
		}
		public void SetMessage(string message) => this.message = message;
		public void SetMessage(Java.Lang.ICharSequence message) => this.message = message?.ToString();
		public void SetIcon(int resId) { }
		public virtual void SetView(View view) => SetContentView(view);
		public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) => AddButton(whichButton, text, (s, e) => listener?.OnClick(this, e.Which));
		/// <summary>
		/// Never set, so it stays null.
		/// </summary>
		public Android.Widget.ListView ListView { get; internal set; }
		public Android.Widget.Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b : null;
		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => AddButton(whichButton, text, handler);
		internal void AddButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
		{
			var b = buttons[which];
			b.Text = text;
			b.Visibility = ViewStates.Visible;
			// Each call adds another Click handler, so setting the same button twice runs both
			// handlers, while Android keeps only the latest listener.
			b.Click += (s, e) => { handler?.Invoke(this, new DialogClickEventArgs(which)); Dismiss(); };
			buttons[which] = b;
		}
		/// <summary>Clicks the button as the user would; the host uses it to answer a dialog.</summary>
		public void Click(int whichButton) { var b = GetButton(whichButton); if (b != null && b.Visibility == ViewStates.Visible) b.PerformClick(); }

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;
			public Builder(Context context) { dialog = new AlertDialog(context); }
			public Builder(Context context, int themeResId) { dialog = new AlertDialog(context, themeResId); }
			public Context Context => dialog.Context;
			public Builder SetTitle(string title) { dialog.Title = title; return this; }
			public Builder SetTitle(int titleId) { dialog.Title = dialog.Context.GetString(titleId); return this; }
			public Builder SetTitle(Java.Lang.ICharSequence title) { dialog.Title = title?.ToString(); return this; }
			public Builder SetMessage(string message) { dialog.message = message; return this; }
			public Builder SetMessage(int messageId) { dialog.message = dialog.Context.GetString(messageId); return this; }
			public Builder SetMessage(Java.Lang.ICharSequence message) { dialog.message = message?.ToString(); return this; }
			public Builder SetIcon(int iconId) => this;
			public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => this;
			public Builder SetView(View view) { dialog.SetContentView(view); return this; }
			public Builder SetView(int layoutResId) { dialog.SetContentView(layoutResId); return this; }
			public Builder SetCustomTitle(View view) => this;
			public Builder SetCancelable(bool cancelable) { dialog.cancelable = cancelable; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton(DialogInterface.ButtonPositive, text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton(DialogInterface.ButtonNegative, text, handler); return this; }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton(DialogInterface.ButtonNeutral, text, handler); return this; }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(dialog.Context.GetString(textId), handler);
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(dialog.Context.GetString(textId), handler);
			public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, (s, e) => listener?.OnClick(dialog, e.Which));
			public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, (s, e) => listener?.OnClick(dialog, e.Which));
			public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => SetNeutralButton(text, (s, e) => listener?.OnClick(dialog, e.Which));
			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.items = items; dialog.itemsHandler = handler; return this; }
			public Builder SetItems(Java.Lang.ICharSequence[] items, EventHandler<DialogClickEventArgs> handler) => SetItems(Array.ConvertAll(items, i => i.ToString()), handler);
			public Builder SetItems(string[] items, IDialogInterfaceOnClickListener listener) => SetItems(items, (s, e) => listener?.OnClick(dialog, e.Which));
			/// <summary>
			/// checkedItem is ignored, and the list is handled like SetItems.
			/// </summary>
			public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => SetItems(items, handler);
			/// <summary>
			/// The handler and checked states are dropped here.
			/// </summary>
			public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler) { dialog.items = items; return this; }
			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener l) { dialog.SetOnCancelListener(l); return this; }
			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { dialog.SetOnDismissListener(l); return this; }
			public Builder SetOnKeyListener(IDialogInterfaceOnKeyListener l) => this;
			/// <summary>
			/// Create returns the same dialog on every call, while Android builds a new dialog each
			/// time.
			/// </summary>
			public AlertDialog Create() => dialog;
			public AlertDialog Show() { dialog.Show(); return dialog; }
		}
	}

	public class DialogMultiChoiceClickEventArgs : EventArgs
	{
		public DialogMultiChoiceClickEventArgs(int which, bool isChecked) { Which = which; IsChecked = isChecked; }
		public int Which { get; }
		public bool IsChecked { get; }
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }
		public ProgressDialog(Context context, int theme) : base(context, theme) { }
		public bool Indeterminate { get; set; }
		public int Max { get; set; } = 100;
		public int Progress { get; set; }
		public ProgressDialogStyle ProgressStyle { get; set; }
		public void SetProgressStyle(ProgressDialogStyle style) => ProgressStyle = style;
		public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false);
		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
		{
			var d = new ProgressDialog(context) { Title = title, Indeterminate = indeterminate };
			d.SetMessage(message);
			d.Show();
			return d;
		}
	}

	public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

	public class Fragment : Java.Lang.Object
	{
		public Activity Activity { get; internal set; }
		public View View { get; internal set; }
		public Bundle Arguments { get; set; }
		/// <summary>
		/// Neither FragmentManager nor FragmentTransaction calls these lifecycle methods, and
		/// nothing shown sets Activity or View.
		/// </summary>
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDestroy() { }
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly List<Fragment> stack = new List<Fragment>();
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
		/// <summary>
		/// Every committed fragment is on this stack, not only those added to the back stack, so
		/// BackStackEntryCount counts them all.
		/// </summary>
		public bool PopBackStackImmediate() { if (stack.Count == 0) return false; stack.RemoveAt(stack.Count - 1); return true; }
		public void PopBackStack() => PopBackStackImmediate();
		public int BackStackEntryCount => stack.Count;
		public bool ExecutePendingTransactions() => true;
		internal void Add(Fragment f) => stack.Add(f);
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly List<Fragment> added = new List<Fragment>();
		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { added.Add(fragment); return this; }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Replace(containerViewId, fragment);
		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment);
		/// <summary>
		/// Remove is ignored, and so is AddToBackStack below.
		/// </summary>
		public FragmentTransaction Remove(Fragment fragment) => this;
		public FragmentTransaction AddToBackStack(string name) => this;
		/// <summary>
		/// Always returns 0, and a second Commit adds the fragments again, while Android throws
		/// when a transaction is committed twice.
		/// </summary>
		public int Commit() { foreach (var f in added) manager.Add(f); return 0; }
		public int CommitAllowingStateLoss() => Commit();
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
			public const string Bluetooth = "android.permission.BLUETOOTH";
			public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
			public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
			public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
			public const string Camera = "android.permission.CAMERA";
			public const string CallPhone = "android.permission.CALL_PHONE";
			public const string Internet = "android.permission.INTERNET";
			public const string Nfc = "android.permission.NFC";
			public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
			public const string RecordAudio = "android.permission.RECORD_AUDIO";
			public const string UseBiometric = "android.permission.USE_BIOMETRIC";
			public const string ReadPhoneNumbers = "android.permission.READ_PHONE_NUMBERS";
			public const string ForegroundService = "android.permission.FOREGROUND_SERVICE";
			public const string ForegroundServiceDataSync = "android.permission.FOREGROUND_SERVICE_DATA_SYNC";
			public const string RequestIgnoreBatteryOptimizations = "android.permission.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
			public const string Vibrate = "android.permission.VIBRATE";
			public const string WakeLock = "android.permission.WAKE_LOCK";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}
