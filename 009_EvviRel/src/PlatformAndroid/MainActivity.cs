/*
 * Hosts the app's single launcher activity and connects Android lifecycle callbacks to the
 * cross-platform application layer. OnCreate either reattaches an existing MApplication (when the
 * activity is recreated in a living process) or builds the platform, application, skin, web view
 * caches and startup screen from scratch through the abstract and virtual Create methods.
 * Lifecycle transitions are forwarded to a LifecycleRegistry, to subscriber lists, and to a GPS
 * service binding whose result is exposed as a task. Permission requests are tracked in a static
 * table keyed by request code until OnRequestPermissionsResult dispatches the matching callback. A
 * broadcast receiver reports package install results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Java.Lang;
using JetBrains.Annotations;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.PluginManager;
using EvviRel.AppBase.ServiceManager;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using EvviRel.PlatformAndroid.Connection;
using EvviRel.PlatformAndroid.Controls;
using EvviRel.PlatformAndroid.Gui;
using EvviRel.PlatformAndroid.Gui.Proxy;
using EvviRel.PlatformAndroid.Skin;
using EvviRel.PlatformAndroid.Utilities;
using EvviRel.PlatformAndroid.Utilities.GPS;

namespace EvviRel.PlatformAndroid
{
	/// <summary>
	/// Listing orientation and screen-size changes here keeps Android from recreating the activity
	/// on rotation; OnConfigurationChanged is called instead and forwards the change to
	/// ConfigurationChanged subscribers.
	/// </summary>
	[Activity(
		MainLauncher = true,
		ConfigurationChanges = ConfigChanges.Orientation |
		                       ConfigChanges.ScreenLayout |
		                       ConfigChanges.ScreenSize |
		                       ConfigChanges.SmallestScreenSize)]
	public abstract class MainActivity : Activity, ILifecycleOwner
	{
		#region Permission

		/// <summary>
		/// Holds the callbacks and permission lists for one pending request until
		/// OnRequestPermissionsResult picks it up by request code.
		/// </summary>
		public class PermissionInfoData
		{
			public PermissionInfoData(Action granted, Action denied, Action dontAskAgain, string[] perimissions,
				string[] permissionsDescription)
			{
				Granted = granted;
				Denied = denied;
				Perimissions = perimissions;
				PerimissionsDescription = permissionsDescription;
				DontAskAgain = dontAskAgain;
			}


			public Action Granted { get; private set; }
			public Action Denied { get; private set; }
			public Action DontAskAgain { get; private set; }

			public string[] Perimissions { get; private set; }
			public string[] PerimissionsDescription { get; private set; }
		}

		/// <summary>
		/// Static, so a pending request outlives the activity instance that made it. Keys are
		/// request codes derived from the first permission's hash, so requests that start with the
		/// same permission share one entry.
		/// </summary>
		public static Dictionary<int, PermissionInfoData> PermissionRequestHandlers { get; set; } = new();

		#endregion

		#region Properties

		public bool GpsServiceBound { get; set; }
		/// <summary>
		/// Completes when the GPS service connects; a disconnect swaps in a new source, so later
		/// reads wait for the next connection.
		/// </summary>
		public Task<GpsLocationService> GpsLocationService => _gpsLocationService.Task;
		public APlatform APlatform { get; private set; }
		/// <summary>
		/// Set in OnCreate to the most recently created activity; Context returns the same object.
		/// </summary>
		public static MainActivity Instance { get; private set; }
		public bool EnableScaledSignOnScreenRotation { get; protected set; }
		public bool EnableArmedColor { get; protected set; }
		public Orientation Orientation { get; protected set; }
		public static Context Context => Instance;

		public AApplication AApplication => (AApplication) base.Application;

		#endregion

		#region Internal Variables

		/// <summary>
		/// Plain delegate lists raised in order by OnResume and OnPause; removal matches by
		/// delegate equality.
		/// </summary>
		private readonly List<EventHandler> _ResumeAppEvents = new();
		private readonly List<EventHandler> _SuspendAppEvents = new();

		protected SmartWeakEvent<EventArgs> _WEConfigurationChanged = new SmartWeakEvent<EventArgs>();

		/// <summary>
		/// Soft input mode captured in OnCreate, before any change, so
		/// DisableKeyboardAdjustResize(false) can restore it.
		/// </summary>
		private SoftInput _SoftInputMode;

		private EvviRel.PlatformAndroid.Utilities.ABroadcastReceiver _BroadcastReceiver;

		public bool OverflowMenuOpened { get; private set; }

		#endregion

		#region Events and Delegates

		[UsedImplicitly] public string ranorexTestUpdateURL;

		TaskCompletionSource<GpsLocationService> _gpsLocationService;
		/// <summary>
		/// One connection object per activity, reused by both BindService and UnbindService so the
		/// unbind matches the bind.
		/// </summary>
		readonly IServiceConnection _GpsServiceConnection;

		#endregion

		#region ProcessOnStart

		/// <summary>
		/// Intent action the update receiver registered in OnCreate filters on.
		/// </summary>
		public const string ActionInstallComplete = "ch.evvirel.INSTALL_COMPLETE";

		#endregion

		public MainActivity()
		{
			_GpsServiceConnection = new ServiceConnectionCallback(this);
		}

		#region UnhandledException

		#region Methods

		/// <summary>
		/// Registered only on the first creation in a process; logs the exception and writes its
		/// stack and message to the console.
		/// </summary>
		static void MOTUncaughtExceptionHandler(object sender,
		                                        System.UnhandledExceptionEventArgs
			                                        args)
		{
			var ex = (System.Exception) args.ExceptionObject;

			Logger.error(ex);
			System.Console.WriteLine(ex.StackTrace);
			System.Console.WriteLine("OutOfMemoryException: " + ex.Message);
		}

		#endregion

		#endregion

		#region Methods

		protected override void OnCreate(Bundle bundle)
		{
			Logger.info("On Create");

			// Created before OnStart binds the GPS service, so ServiceConnectionCallback always
			// has a source to complete.
			this._gpsLocationService = new TaskCompletionSource<GpsLocationService>();
			Logger.info("On Create");
			this.EnableArmedColor = false;
			this.Orientation = Orientation.Landscape;
			// A missing window or attributes falls back to SoftInput.None.
			this._SoftInputMode = this.Window?.Attributes?.SoftInputMode ?? SoftInput.None;
			Window?.SetUiOptions(UiOptions.SplitActionBarWhenNarrow, UiOptions.SplitActionBarWhenNarrow);

			base.OnCreate(bundle);
			ranorexTestUpdateURL = Intent.GetStringExtra("ranorexTestUpdateURL");

			System.Console.Out.WriteLine(@"This is the Main Activity of the lo target App: ");
			System.Console.Out.WriteLine("ranorexTestUpdateURL: " + this.ranorexTestUpdateURL);
			System.Console.Out.WriteLine(@"Create Platform. Android Version:");

			Instance = this;
			// No MApplication yet means this is the first activity in the process, so the
			// process-wide handlers are attached once and not again on recreation.
			if (MApplication.Instance == null)
			{
				AppDomain.CurrentDomain.UnhandledException += MOTUncaughtExceptionHandler;
				APlatform.PhoneStateListener.init(this.ApplicationContext);

				var connectionStateMonitor = new ConnectionStateMonitor();
				connectionStateMonitor.Enable(this.ApplicationContext);
			}

			// Every later lifecycle override calls into this registry, so it must exist before
			// OnStart, OnResume, OnPause or OnStop run.
			this._lifecycleOwner = new LifecycleRegistry(this);
			this._lifecycleOwner.HandleLifecycleEvent(Lifecycle.Event.OnCreate);

			// Recreation path: reuse the existing platform, point the skin at this new activity,
			// redraw any current screen, re-register the update receiver, and skip the full
			// startup below.
			if (MApplication.Instance != null)
			{
				this.APlatform = (APlatform) MApplication.Instance.Platform;
				var currentScreen = this.APlatform.CurrentScreen;
				this.AApplication.Skin.RenewMainActivity(this);
				if (currentScreen != null)
				{
					this.rebuildScreen();
				}

				// On API 26 and above the receiver is registered as not exported; on 21 to 25 it
				// is registered without flags, and below 21 there is no receiver.
				if ((int) Build.VERSION.SdkInt >= 21)
				{
					var recreateFilter = new IntentFilter();
					recreateFilter.AddAction(ActionInstallComplete);
					_BroadcastReceiver =
						new EvviRel.PlatformAndroid.Utilities.ABroadcastReceiver(OnAppUpdated);
					if ((int) Build.VERSION.SdkInt >= 26)
						this.RegisterReceiver(this._BroadcastReceiver, recreateFilter, ReceiverFlags.NotExported);
					else
						this.RegisterReceiver(this._BroadcastReceiver, recreateFilter);
				}

				return;
			}

			// First-creation path: the platform, event handler, application and service
			// registrations must be in place before the security checks and skin creation use
			// MApplication.Instance.
			this.AApplication.RegisterActivityResultListener(null);

			this.APlatform = CreatePlatform();

			APlatform.Instance.EventHandler = new AndroidEventHandler();
			CreateApplication(APlatform);
			this.registerClasses();

			// The delegate ends the process with exit code 0; each security message below receives
			// it as its event handler.
			var preDel =
				(MEventHandler.EventDelegatePre)
				(a => { Java.Lang.JavaSystem.Exit(0); return null; });
			var preEvt = new MEventHandler(preDel);

			if (FileUtils.IsRooted())
			{
				MApplication.Instance.ShowMessage("SECURITY", "Device Rooted", preEvt, MessageType.Info);
			}

			if (FileUtils.IsDebuggable(this))
			{
				MApplication.Instance.ShowMessage("SECURITY", "Application is debuggable", preEvt, MessageType.Info);
			}

			if (FileUtils.IsEmulator())
			{
				MApplication.Instance.ShowMessage("SECURITY", "Running on emulator", preEvt, MessageType.Info);
			}

			WebViewCacheManager.Instance.Install(this.CreateWebViewStaticCache());
			WebViewCacheManager.Instance.InstallCore(this.CreateCoreWebViewStaticCache());
			this.AApplication.Skin = this.CreateICSSkin(this.APlatform);
			// If CreateApplication left MApplication.Instance unset, the startup screen, restart
			// hook and update receiver are skipped.
			if (MApplication.Instance == null)
				return;
			var startupScreen = this.CreateStartupScreen();
			if (startupScreen != null)
			{
				this.APlatform.SetScreen(startupScreen, NavigationType.Set);
			}

			// Checked after SetScreen, so a startup screen or a screen already set during
			// application creation gets drawn.
			if (this.APlatform.CurrentScreen != null)
			{
				this.rebuildScreen();
			}

			this.OnRestartProcess();
			this.EnableScaledSignOnScreenRotation = false;
			if ((int) Build.VERSION.SdkInt >= 21)
			{
				var filter = new IntentFilter();
				filter.AddAction(ActionInstallComplete);
				_BroadcastReceiver =
					new EvviRel.PlatformAndroid.Utilities.ABroadcastReceiver(OnAppUpdated);
				if ((int) Build.VERSION.SdkInt >= 26)
					this.RegisterReceiver(this._BroadcastReceiver, filter, ReceiverFlags.NotExported);
				else
					this.RegisterReceiver(this._BroadcastReceiver, filter);
			}
		}

		/// <summary>
		/// Makes this activity resolvable as Context from the service container.
		/// </summary>
		void registerClasses()
		{
			((IServiceRegistry) MApplication.Instance.ServiceContainer)
				.RegisterInstance<Context>((Context) this);
		}

		/// <summary>
		/// A plugin type without a plugin attribute is ignored. Otherwise it is registered under
		/// the attribute's name, resolved by that name, and initialized when the resolved instance
		/// implements IPluginInitilization.
		/// </summary>
		protected void RegisterPlugin<TPlugin>() where TPlugin : IPlugin
		{
			var pluginAttribute = PluginUtility.FindPluginAttribute<TPlugin>();
			if (pluginAttribute == null)
				return;

			var pluginName = pluginAttribute.Name;
			((IServiceRegistry) MApplication.Instance.ServiceContainer).Register<IPlugin, TPlugin>(pluginName);
			var pluginInitialization =
				((IServiceFactory) MApplication.Instance.ServiceContainer).Get<IPlugin>(pluginName) as
				IPluginInitilization;
			if (pluginInitialization != null)
			{
				pluginInitialization.Initialize();
			}
		}


		/// <summary>
		/// Handles the install status broadcast. A missing status extra counts as
		/// PendingUserAction, and any status not listed throws ArgumentOutOfRangeException.
		/// </summary>
		[SupportedOSPlatform("android")]
		private void OnAppUpdated([NotNull] Context context, [NotNull] Intent intent)
		{
			switch (intent.Action)
			{
				case ActionInstallComplete:
				{
					var packageInstallStatus =
						(PackageInstallStatus) intent.GetIntExtra(PackageInstaller.ExtraStatus,
							(int) PackageInstallStatus.PendingUserAction);
					Logger.info("PackageInstallerStatus: {0}", packageInstallStatus);
					switch (packageInstallStatus)
					{
						// The system needs the user to confirm, so the confirmation intent carried
						// in the extras is launched.
						case PackageInstallStatus.PendingUserAction:
							Logger.info("Package installation requires user action");
							this.StartActivity(
#pragma warning disable CS8604
								(Intent)intent.Extras.Get(Intent.ExtraIntent)
#pragma warning restore CS8604
							);
							break;
						case PackageInstallStatus.Success:
							MApplication.Instance.ShowMessage("Update", "Installation of latest Payload successful",
								MessageType.Info);
							break;
						// Every failure kind shares one branch: the installer's status message is
						// logged and shown inside a translated warning.
						case PackageInstallStatus.Failure:
						case PackageInstallStatus.FailureAborted:
						case PackageInstallStatus.FailureBlocked:
						case PackageInstallStatus.FailureConflict:
						case PackageInstallStatus.FailureIncompatible:
						case PackageInstallStatus.FailureInvalid:
						case PackageInstallStatus.FailureStorage:
							var message = intent.GetStringExtra(PackageInstaller.ExtraStatusMessage);
							Logger.info(message);
							MApplication.Instance.ShowMessage(
								MApplication.Translate("Update error", "Update error"),
								MApplication.Translate("Unable to install {0}", "Unable to install {0}", message),
								MessageType.Warn);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					break;
				}
			}
		}

		/// <summary>
		/// The receiver is unregistered once and the field nulled, so a second OnDestroy does not
		/// unregister it again.
		/// </summary>
		protected override void OnDestroy()
		{
			Logger.info("OnDestroy");
			if (this._BroadcastReceiver != null)
			{
				this.UnregisterReceiver(this._BroadcastReceiver);
				this._BroadcastReceiver = null;
			}

			base.OnDestroy();
		}

		/// <summary>
		/// True when Android advises explaining the permission before asking, typically after an
		/// earlier denial that was not permanent.
		/// </summary>
		public bool ShouldRequestPermission(string permission)
		{
			return ShouldShowRequestPermissionRationale(permission);
		}

		public bool PermissionGranted(string permission)
		{
			return ContextCompat.CheckSelfPermission(EvviRel.PlatformAndroid.AApplication.Instance, permission) ==
			       Permission.Granted;
		}

		/// <summary>
		/// Resolves true at once if already granted; otherwise the task completes when
		/// RequestPermissions or OnRequestPermissionsResult invokes the granted or denied callback.
		/// No dont-ask-again callback is passed, so a permanent denial takes the settings path in
		/// OnRequestPermissionsResult.
		/// </summary>
		public Task<bool> RequestPermissionAsync(string permission, string dialogMessage)
		{
			var taskCompletionSourceLocal = new TaskCompletionSource<bool>();

			if (Instance.PermissionGranted(permission))
			{
				taskCompletionSourceLocal.SetResult(true);
				return taskCompletionSourceLocal.Task;
			}

			void OnGranted()
			{
				taskCompletionSourceLocal.SetResult(true);
			}

			void OnDenied()
			{
				taskCompletionSourceLocal.SetResult(false);
			}


			this.RequestPermission(permission, dialogMessage, OnGranted, OnDenied);
			return taskCompletionSourceLocal.Task;
		}

		public void RequestPermission(string permission, string permissionDescription, Action onGranted = null,
			Action onDenied = null, Action dontAskAgain = null)
		{
			this.RequestPermissions(new string[] {permission}, new string[] {permissionDescription},
				onGranted, onDenied, dontAskAgain);
		}

		/// <summary>
		/// A null or empty array returns without invoking any callback.
		/// </summary>
		public void RequestPermissions(string[] permissions, string[] permissionsDescription, Action onGranted = null,
			Action onDenied = null, Action dontAskAgain = null)
		{
			if (permissions == null || !permissions.Any())
				return;

			// The request code depends only on the first permission, so ["CAMERA", "RECORD_AUDIO"]
			// and ["CAMERA"] map to the same entry.
			var requestCode = System.Math.Abs(permissions[0].GetHashCode());

			var allPermissionsGranted = true;

			var permissionsToCheck = permissions;
			// Every permission is checked; a single ungranted one sends the whole array to the
			// system dialog.
			for (var i = 0; i < permissionsToCheck.Length; i++)
			{
				string permission = permissionsToCheck[i];
				Permission result = ContextCompat.CheckSelfPermission(EvviRel.PlatformAndroid.AApplication.Instance,
					permission);
				allPermissionsGranted = allPermissionsGranted && result == Permission.Granted;
			}

			// When all are granted, onGranted runs synchronously and any stale pending entry for
			// this code is dropped.
			if (allPermissionsGranted)
			{
				onGranted?.Invoke();
				PermissionRequestHandlers.Remove(requestCode);
				return;
			}

			// An existing entry is kept, not replaced, so while a request is pending, repeat calls
			// re-show the dialog but keep the first caller's callbacks.
			if (PermissionRequestHandlers.TryGetValue(requestCode, out var permissionData) == false)
			{
				Logger.info($"{this} - Add Permission Request: {string.Join(";", permissions)}");
				PermissionRequestHandlers.Add(requestCode,
					new PermissionInfoData(onGranted, onDenied, dontAskAgain, permissions, permissionsDescription));
			}

			ActivityCompat.RequestPermissions(this, permissions, requestCode);
		}

		/// <summary>
		/// Called by Android after the permission dialog. Codes not in the table are ignored, and
		/// the entry is removed before any callback so each request is answered once.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
			Permission[] grantResults)
		{
			Logger.info("Permissions: " + string.Join((string) ";", (IEnumerable<string>) (permissions ?? new string[] { })) + "Grant Result: " + string.Join(";", (IEnumerable<Permission>) (grantResults ?? new Permission[] { })));
			if (!PermissionRequestHandlers.TryGetValue(requestCode, out var permissionData))
			{
				return;
			}

			PermissionRequestHandlers.Remove(requestCode);

			// An empty result array, as when the dialog is dismissed, only logs and invokes no
			// callback.
			if (grantResults == null || !grantResults.Any())
			{
				Logger.info($"{this} - Permission result with no granted: {string.Join(";", permissionData.Perimissions)}");
			}
			else
			{
				// Only the first grant result decides the outcome, even when several permissions
				// were requested.
				switch (grantResults[0])
				{
					case Permission.Granted:
					{
						Logger.info("Permission granted: "
						            + string.Join(";", permissionData.Perimissions));
						var onGranted = permissionData?.Granted;
						if (onGranted == null)
						{
							break;
						}

						onGranted();

						break;
					}
					default:
					{
						string descriptor = permissionData?.Perimissions?[0];
						Logger.info("Permission denied: "
						            + string.Join(";", permissionData.Perimissions));

						// Rationale still advised means the user denied but can be asked again, so
						// onDenied runs. Otherwise the denial is permanent, and dontAskAgain runs
						// or, without it, the app details settings page opens.
						if (ActivityCompat.ShouldShowRequestPermissionRationale(this, descriptor))
						{
							var onDenied = permissionData?.Denied;
							if (onDenied != null)
							{
								onDenied();
							}
							else if (permissions != null && !permissions.Any())
							{
								MApplication.Instance.PostponeExecuteInUI(
									() => RequestPermissions(permissions,
										permissionData.PerimissionsDescription, permissionData?.Granted,
										null, permissionData?.DontAskAgain), null);
							}
						}
						else
						{
							var descriptions = string.Join(";", permissionData.PerimissionsDescription);
							Logger.info("Permission description: " + descriptions);
							if (!ActivityCompat.ShouldShowRequestPermissionRationale(this, descriptor))
							{
								var dontAskAgain = permissionData?.DontAskAgain;
								if (dontAskAgain != null)
								{
									dontAskAgain();
								}
								else
								{
									Logger.info("Open application settings");
									MApplication.Instance.ShowMessage(
										MApplication.Translate("PermissionRequired", "Permission required"),
										descriptions, MessageType.Info);
									var settingsIntent =
										new Intent(global::Android.Provider.Settings.ActionApplicationDetailsSettings);
									// NewTask is set because the settings activity is started
									// through the static Context, and NoHistory keeps the settings
									// screen off the back stack once left.
									settingsIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory);
									var packageUri = global::Android.Net.Uri.FromParts("package", this.PackageName, null);
									settingsIntent.SetData(packageUri);
									Context.StartActivity(settingsIntent);
								}
							}
						}

						break;
					}
				}
			}
		}

		/// <summary>
		/// Scans the permissions the package declares in its manifest. A missing permission logs
		/// the optional message plus a hint and returns false; any lookup exception is logged and
		/// also returns false.
		/// </summary>
		public bool CheckPermissionInManifest(string manifestPermission, string message = null)
		{
			try
			{
				var info = this.PackageManager.GetPackageInfo(this.PackageName ?? "", PackageInfoFlags.Permissions);
				bool permissionIsSet = false;
				if (info.RequestedPermissions != null)
				{
					foreach (string permission in info.RequestedPermissions)
					{
						if (permission == manifestPermission)
						{
							permissionIsSet = true;
							break;
						}
					}
				}

				if (!permissionIsSet)
				{
					Logger.error(message);
					Logger.error("Check Manifest! Permission \"" + manifestPermission + "\" is necessary!");
				}

				return permissionIsSet;
			}
			catch (System.Exception ex)
			{
				Logger.error(ex);
				return false;
			}
		}

		#endregion

		public event EventHandler OnResumeAppEvents
		{
			add => _ResumeAppEvents.Add(value);
			remove => _ResumeAppEvents.Remove(value);
		}

		#region Methods

		/// <summary>
		/// Resume subscribers run after the base call. Unlike in OnPause, an exception from a
		/// handler here propagates.
		/// </summary>
		protected override void OnResume()
		{
			Logger.info("On Resume");
			base.OnResume();
			foreach (var event1 in _ResumeAppEvents)
			{
				Logger.info("Raise" + event1.Method?.Name);
				event1(this, EventArgs.Empty);
			}

			// The lifecycle registry moves to resumed, and pending dialogs resume, only when
			// UIXStyleEnabled is false.
			if (!MApplication.Instance.UIXStyleEnabled)
			{
				XApplication.Instance.ResumePendingDialog();
				_lifecycleOwner.HandleLifecycleEvent(Lifecycle.Event.OnResume);
			}
		}

		public event EventHandler OnSuspendAppEvents
		{
			add => _SuspendAppEvents.Add(value);
			remove => _SuspendAppEvents.Remove(value);
		}

		protected override void OnStart()
		{
			Logger.info("OnStart");

			base.OnStart();
			Logger.info("Binding to GPS Location Service");

			{
				// AutoCreate starts the GPS service if needed; ServiceConnectionCallback completes
				// GpsLocationService once the binder arrives.
				BindService(new Intent(this, typeof(GpsLocationService)), _GpsServiceConnection, Bind.AutoCreate);
			}

			_lifecycleOwner.HandleLifecycleEvent(Lifecycle.Event.OnStart);
		}

		protected override void OnStop()
		{
			Logger.info("OnStop");

			// Pairs with the bind in OnStart using the same connection object.
			UnbindService(_GpsServiceConnection);
			_lifecycleOwner.HandleLifecycleEvent(Lifecycle.Event.OnStop);

			base.OnStop();
		}

		#endregion

		#region Methods

		protected override void OnPause()
		{
			_lifecycleOwner.HandleLifecycleEvent(Lifecycle.Event.OnPause);
			Logger.info("On Suspend");
			base.OnPause();
			// A throwing suspend handler is logged, stops the remaining handlers, and does not
			// interrupt the pause.
			try
			{
				foreach (var event1 in _SuspendAppEvents)
				{
					Logger.info("Raise " + event1.Method?.Name);
					event1(this, EventArgs.Empty);
				}
			}
			catch (System.Exception e)
			{
				Logger.error($"{this} - Exception: {e}");
				Logger.error(e);
			}
		}

		protected virtual void ShowMainMenu()
		{
		}


		protected virtual void OnRestartProcess()
		{
		}

		#endregion

		#region Create Methods

		protected virtual APlatform CreatePlatform()
		{
			return new APlatform();
		}

		/// <summary>
		/// Phones get the phone skin; every other device type gets the desktop skin.
		/// </summary>
		public virtual AbstractSkin CreateICSSkin([NotNull] APlatform APlatform)
		{
			if (!APlatform.IsPhone())
				return new ICSSkinDesktop(this);
			return new ICSSkinPhone(this);
		}

		/// <summary>
		/// Null by default; subclasses override it to supply core web view cache entries for
		/// OnCreate to install.
		/// </summary>
		protected virtual System.Collections.Generic.Dictionary<string, IWebViewCacheEntry>
			CreateCoreWebViewStaticCache()
		{
			return (System.Collections.Generic.Dictionary<string, IWebViewCacheEntry>) null;
		}

		protected abstract System.Collections.Generic.Dictionary<string, IWebViewCacheEntry>
			CreateWebViewStaticCache();

		protected abstract MApplication CreateApplication(APlatform platform);

		protected abstract XScreen CreateStartupScreen();

		public virtual void SetMOTTitle(string title)
		{
			this.AApplication.Skin.SetTitle(this, title);
		}

		public void SetTitleBarColor(uint value)
		{
			this.AApplication.Skin.SetTitleBarColor(value);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The keyboard is hidden first so it does not stay over the rebuilt layout; without a skin
		/// nothing is rebuilt.
		/// </summary>
		public void rebuildScreen()
		{
			this.HideSoftKeyboard();

			if (this.AApplication.Skin == null)
				return;
			this.AApplication.Skin.rebuildScreen(this);
		}

		/// <summary>
		/// Needs a focused view with a window token; without one there is no keyboard to hide and
		/// the method returns.
		/// </summary>
		public void HideSoftKeyboard()
		{
			var v = (InputMethodManager) GetSystemService(InputMethodService);

			if (CurrentFocus == null)
				return;
			if (CurrentFocus.WindowToken == null)
				return;
			v.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
		}

		#endregion

		AndroidX.Lifecycle.Lifecycle ILifecycleOwner.Lifecycle => _lifecycleOwner;

		private LifecycleRegistry _lifecycleOwner;

		#region Methods

		/// <summary>
		/// OverflowMenuOpened is true from menu open until OnPanelClosed.
		/// </summary>
		public override bool OnMenuOpened(int featureId, IMenu menu)
		{
			this.OverflowMenuOpened = true;
			return base.OnMenuOpened(featureId, menu);
		}

		public override void OnPanelClosed(int featureId, IMenu menu)
		{
			this.OverflowMenuOpened = false;
			base.OnPanelClosed(featureId, menu);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			return AApplication.Skin.OnPrepareOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The action bar home button goes to the skin's app-icon handler and is consumed.
			if ((int) item.ItemId == global::Android.Resource.Id.Home)
			{
				AApplication.Instance.Skin.OnAppIconClicked();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}


		/// <summary>
		/// Adds an extra menu item only when IsBasrcodeEnabled returns true, the current screen's
		/// content is a DroidWebView, and the web view's hit test reports an editable text field.
		/// In every other case the action mode is returned unchanged.
		/// </summary>
		private ActionMode ExtendActionMode(ActionMode a)
		{
			if (!this.IsBasrcodeEnabled())
				return a;
			if (!(((MAbstractScreen) this.APlatform.CurrentScreen).Proxy is AScreenProxy proxy))
				return a;
			if (!(proxy.Content is DroidWebView content))
				return a;
			WebView.HitTestResult hitTestResult = content.WebView.GetHitTestResult();
			if (hitTestResult != null && hitTestResult.Type == HitTestResult.EditTextType)
			{
				IMenuItem menuItem = a.Menu.Add("Google Translate");
				a.Invalidate();
				menuItem.SetOnMenuItemClickListener(
					(IMenuItemOnMenuItemClickListener) new ABarcodeMenuItemEventHandler(menuItem, content,
						a));
			}

			return a;
		}

		public override void OnActionModeStarted(ActionMode mode)
		{
			// The virtual keyboard is closed before the action mode is extended and shown.
			EvviRel.PlatformAndroid.APlatform.Instance.CloseVirtualKeyboard();
			mode = this.ExtendActionMode(mode);
			base.OnActionModeStarted(mode);
		}

		public virtual bool IsBasrcodeEnabled()
		{
			return false;
		}

		public virtual bool IsWebViewDbEnabled()
		{
			return false;
		}

		public virtual bool IsAppCacheEnabled()
		{
			return false;
		}

		public override bool OnKeyDown(Keycode keyCode, KeyEvent keyEvent)
		{
			// Back is always consumed and handed to the app's navigation handler, so the system
			// never finishes the activity on Back.
			if (keyCode == Keycode.Back)
			{
				this.APlatform.NavigationHandler.ManualBack();

				return true;
			}

			return base.OnKeyDown(keyCode, keyEvent);
		}

		#endregion

		public void UpdateCommDrawable()
		{
			AApplication.Skin.UpdateCommDrawable();
		}

		public int GetWidth()
		{
			// API 30 and above read the current window bounds; older versions use the deprecated
			// display size, with the warning suppressed only around that call.
			if ((int) Build.VERSION.SdkInt >= 30)
				return this.WindowManager.CurrentWindowMetrics.Bounds.Width();
#pragma warning disable CS0618
			Point outSize = new Point();
			this.WindowManager.DefaultDisplay.GetSize(outSize);
			return outSize.X;
#pragma warning restore CS0618
		}

		public int GetHeight()
		{
			if ((int) Build.VERSION.SdkInt >= 30)
				return this.WindowManager.CurrentWindowMetrics.Bounds.Height();

#pragma warning disable CS0618
			Point outSize = new Point();
			this.WindowManager.DefaultDisplay.GetSize(outSize);
			return outSize.Y;
#pragma warning restore CS0618
		}

		#region Methods

		/// <summary>
		/// Listeners and results are forwarded only when the Application object is an AApplication.
		/// </summary>
		public void RegisterActivityResultListener(IActivityResultListener l)
		{
			if (this.Application is AApplication application)
			{
				application.RegisterActivityResultListener(l);
			}
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			if (this.Application is AApplication application)
			{
				application.OnActivityResult(requestCode, resultCode, data);
			}
		}

		public event System.EventHandler<EventArgs> ConfigurationChanged
		{
			add => this._WEConfigurationChanged.Add(value);
			remove => this._WEConfigurationChanged.Remove(value);
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			// Raised with onlyInUi set to false, so delivery is not limited to the UI thread.
			this._WEConfigurationChanged.Raise(this, EventArgs.Empty, onlyInUi: false);
			_ = MApplication.Instance.Nls;
		}

		/// <summary>
		/// True switches the window to AdjustPan; false restores the mode saved in OnCreate.
		/// </summary>
		public void DisableKeyboardAdjustResize(bool value)
		{
			var softInputMode = SoftInput.AdjustPan;
			if (value == false)
			{
				softInputMode = this._SoftInputMode;
			}

			Window?.SetSoftInputMode(softInputMode);
		}

		public virtual void CustomizeAppIcon(bool customize, int resourceId)
		{
			if (customize)
			{
				ActionBar.SetIcon(resourceId);
			}
		}

		/// <summary>
		/// An intent without extras is ignored. Otherwise the extras become a notification that is
		/// handled and then removed.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
			Logger.info("New Intent");
			base.OnNewIntent(intent);

			if (intent.Extras == null)
				return;

			var notification = new EvviRel.AppBase.Notifications.Notification(EvviRel.PlatformAndroid.Utilities.Utils.ToDictionary(intent.Extras));
			LoNotificationManager.Instance.HandleNotification(notification);

			LoNotificationManager.Instance.RemoveNotification(notification);
		}

		#endregion

		/// <summary>
		/// Reports GPS service binding changes back to the owning activity.
		/// </summary>
		internal class ServiceConnectionCallback : Java.Lang.Object, IServiceConnection
		{
			private readonly MainActivity _Activity;

			public ServiceConnectionCallback(MainActivity activity)
			{
				this._Activity = activity;
			}

			public void OnServiceConnected(ComponentName name, IBinder service)
			{
				_Activity.GpsServiceBound = true;
				// The source is completed only once, since completing a finished source throws. A
				// binder of another type completes it with null.
				if (_Activity._gpsLocationService.Task.IsCompleted == false)
				{
					_Activity._gpsLocationService.SetResult(
						(service as GpsLocationService.GpsLocationServiceBinder)?.Service);
				}

				Logger.info("OnServiceConnected");
			}

			public void OnServiceDisconnected(ComponentName name)
			{
				_Activity.GpsServiceBound = false;
				// A new, uncompleted source lets the next OnServiceConnected deliver the
				// reconnected service.
				_Activity._gpsLocationService = new TaskCompletionSource<GpsLocationService>();
				Logger.info("OnServiceDisconnected");
			}
		}
	}
}
