/*
 * Base Android activity for the MOT app that ties the application's models to a persistent status
 * notification and to a bound background service. OnCreate subscribes to preference,
 * resource-model and task-storage events and registers a battery receiver and a local keep-alive
 * receiver, and OnDestroy removes each of these again. OnStart binds BackgroundService through
 * BackgroundServiceConnection, which writes the bound state back onto the activity, and OnStop
 * unbinds it, while OnResume also starts the service. Model changes all end in CreateNotification,
 * which posts or cancels a single notification built from the active task and the resource status.
 * A stored preference flag records whether the device was reported compromised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.LocalBroadcastManager.Content;
using EvviRel.AppBase;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using FENTEVEX;
using EvviRel.PlatformAndroid;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Oidc;
using MOT.ViewModel;
using _Microsoft.Android.Resource.Designer;
using Log = EvviRel.AppBase.Log;
using Resource = EvviRel.PlatformAndroid.Resource;

namespace MOT.Droid.Droid
{
    /// <summary>
    /// Subclasses must supply the startup screen; other code reaches the running instance through
    /// MLInstance.
    /// </summary>
    [Activity(Label = "MLMainActivity")]
    public abstract class MLMainActivity : EvviRel.PlatformAndroid.MainActivity
    {
        /// <summary>
        /// Built once in the constructor and reused for every bind in OnStart and unbind in OnStop.
        /// </summary>
        private readonly BackgroundServiceConnection _bgSvcConnection;
        private BatteryBroadcastReceiver batteryBroadcastReceiver;
        private KeepALiveReceiver _keepALiveReceiver;


        /// <summary>
        /// Off by default; while it is false CreateNotification returns at once, so nothing is
        /// posted or cancelled.
        /// </summary>
        protected bool EnableNotification { get; set; } = false;
        /// <summary>
        /// Static, so it applies to every instance; IsActiveInDozeMode treats it as an alternative
        /// to the user's doze grant.
        /// </summary>
        public static bool EnableBackgroundService { get; set; }
        public bool BGServiceBound { get; set; }

        /// <summary>
        /// Null when the base Instance is not an MLMainActivity, because the cast uses "as".
        /// </summary>
        public static MLMainActivity MLInstance => EvviRel.PlatformAndroid.MainActivity.Instance as MLMainActivity;

        /// <summary>
        /// Preference key shared by DisableIfCompromised (write) and IsDisabled (read).
        /// </summary>
        private const string DisabledPropertyKey = "AppStatus";

        public MLMainActivity()
        {
            _bgSvcConnection = new BackgroundServiceConnection(this);
        }

        protected abstract override XScreen CreateStartupScreen();

        /// <summary>
        /// In UIX style the Android cache is merged over the shared one, so an Android entry
        /// replaces a shared entry with the same key.
        /// </summary>
        protected override Dictionary<string, IWebViewCacheEntry> CreateCoreWebViewStaticCache()
        {
            if (EvviRel.AppBase.MApplication.Instance.UIXStyleEnabled)
            {
                var cache = WebViewStaticCache_uix.Load();

                var cacheAndroid = WebViewStaticCacheAndroid_uix.Load();

                foreach (var keyValuePair in cacheAndroid)
                {
                    cache[keyValuePair.Key] = keyValuePair.Value;
                }

                return cache;
            }
            return base.CreateCoreWebViewStaticCache();
        }

        public static void DisableIfCompromised(bool wasCompromised)
        {
            // Only a true result is stored, so this method never switches a stored true back to
            // false.
            if (!wasCompromised)
            {
                return;
            }

            MLApplication.MLInstance.Preferences.StoreValue(DisabledPropertyKey, wasCompromised.ToString());
        }

        public static bool IsDisabled
        {
            get
            {
                bool val = false;
                // The default is the string form of false; an unparsable stored value also leaves
                // val false, so IsDisabled then reports not disabled.
                bool.TryParse(MLApplication.MLInstance.Preferences.GetStoredValue(DisabledPropertyKey, val.ToString()), out val);
                return val;
            }
        }

        /// <summary>
        /// Checks if the application stays active in doze mode, either enabled by flag or by the battery optimization exemption.
        /// </summary>
        public virtual bool IsActiveInDozeMode()
        {
            // Without a grants object nothing can be decided, so doze activity is reported as
            // false.
            if (MLApplication.MLInstance?.UserGrants == null)
            {
                return false;
            }

            // Example: flag false and no doze grant gives false here; if either is true, the
            // application's own check decides.
            if (!EnableBackgroundService && !MLApplication.MLInstance.UserGrants.IsAwakeInDoze())
            {
                Log.Logger.info("Android skip battery optimization nor granted neither enabled by flag");
                return false;
            }

            return MLApplication.MLInstance.IsActiveInDozeMode();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //initial call as APlatform does not respond if theres no UserSetSkin triggered
            AApplication.Instance.Skin.SetHeaderTitle();

            // These handlers are added here and removed in OnDestroy, so each created
            // activity holds only its own subscription on the long-lived models.
            MLApplication.MLInstance.Preferences.PropertyChanged += OnPreferencesPropertyChanged;
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnMotTaskModelPropertyChanged;
            MLApplication.MLInstance.ResourceModel.PropertyChanged += OnMotModelPropertyChanged;

            //register recources
            AIconProvider.SetUpIcon("NEW_TASK_NOTIFICATION", Resource.Drawable.mail);

            //battery status
            batteryBroadcastReceiver = new BatteryBroadcastReceiver();
            // Battery changes are delivered while the activity lives; the receiver is unregistered
            // in OnDestroy.
            RegisterReceiver(batteryBroadcastReceiver, new IntentFilter(Intent.ActionBatteryChanged));

            // Also done in OnResume, so a pending OIDC callback is notified whichever of the two
            // runs.
            if (OidcContext.Instance.OidcFirstResponseCallback != null)
            {
                OidcContext.Instance.NotifyOidcFirstResponse();
            }

            // Runs logcat with the current process id as an argument and blocks OnCreate until
            // that process exits.
            int pid = Android.OS.Process.MyPid();
            string cm = "logcat -P '" + pid + "'";
            Java.Lang.Process psLogCat = Java.Lang.Runtime.GetRuntime().Exec(cm);
            psLogCat.WaitFor(); 

            // The receiver must exist before StartKeepAliveListener registers it, and OnDestroy
            // unregisters it only when it is non-null.
            _keepALiveReceiver = new KeepALiveReceiver();
            StartKeepAliveListener();

            // The main menu is shown directly only when both user info and user are already set.
            if (MLApplication.MLInstance.ResourceModel.UserInfo != null && MLApplication.MLInstance.ResourceModel.User != null)
            {
                ShowMainMenu();
            }
        }

        protected void StartKeepAliveListener ()
        {
            try
            {
                // Registered with LocalBroadcastManager, so only broadcasts sent inside this app
                // with exactly this action reach the receiver.
                var filter = new IntentFilter("ch.evvirel.BackgroundService.broadcast");
                LocalBroadcastManager.GetInstance(this).RegisterReceiver(_keepALiveReceiver, filter);
                Log.Logger.info("BackroundService Listener started");
            } catch (System.Exception e)
            {
                Log.Logger.error("Cannot initialize the BackroundService listener");
                Log.Logger.error(e);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            Log.Logger.info("[OnStart] Binding BackgroundService...");
            // AutoCreate creates the service if it is not running; the connection callback then
            // sets BGServiceBound.
            BindService(new Intent(this, typeof(BackgroundService)), _bgSvcConnection, Bind.AutoCreate);
        }

        protected override void ShowMainMenu()
        {
            MLApplication.MLInstance.ShowMainMenu();
        }

        protected override void OnRestartProcess()
        {
            Log.Logger.info("MLMainActivity.OnRestartProcess");

            try
            {
                // remove tabs  
                XApplication.Instance.SetMainMenu(null, null);

                MLApplication.MLInstance.StartNavigation(false);
            }
            catch (System.Exception e)
            {
                Log.Logger.error(e);
                // restart does not work. Just logout.
                MLApplication.MLInstance.Logout();
                MLApplication.MLInstance.ClearAll();
            }
        }

        protected override void OnStop()
        {
            // Pairs with the bind in OnStart; the service itself can keep running because OnResume
            // also starts it.
            UnbindService (_bgSvcConnection);

            base.OnStop();
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                // Failures are only logged so that resuming the activity is not interrupted.
                StartService(new Intent(this, typeof(BackgroundService)));
            }
            catch (System.Exception e)
            {
                Log.Logger.error(e);
            }


            // Refreshes the notification on every resume so it reflects any changes made while the
            // activity was paused.
            CreateNotification();

            if (OidcContext.Instance.OidcFirstResponseCallback != null)
            {
                OidcContext.Instance.NotifyOidcFirstResponse();
            }
        }

        protected override void OnDestroy()
        {
            // Detaching from the long-lived models keeps them from calling into a destroyed
            // activity.
            MLApplication.MLInstance.Preferences.PropertyChanged -= OnPreferencesPropertyChanged;
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnMotTaskModelPropertyChanged;
            MLApplication.MLInstance.ResourceModel.PropertyChanged -= OnMotModelPropertyChanged;

            if (batteryBroadcastReceiver != null)
            {
                UnregisterReceiver(batteryBroadcastReceiver);
                batteryBroadcastReceiver = null;
            }

            if (_keepALiveReceiver != null)
            {
                LocalBroadcastManager.GetInstance(this).UnregisterReceiver(_keepALiveReceiver);
                _keepALiveReceiver = null;
            }


            base.OnDestroy();
            // The alarm repeat is stopped after base.OnDestroy has run.
            APlatform.AudioManager.StopAlarmRepeat();
        }



        protected virtual void OnPreferencesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ManagePropertyChanged(e.PropertyName);
        }

        private void OnMotModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ManagePropertyChanged(e.PropertyName);
        }

        private void ManagePropertyChanged(string proportyName)
        {
            // Only server address and user-related changes refresh the header title.
            if (proportyName == nameof(Preferences.SelectedServerAddress) || proportyName == nameof(ResourceModel.FullUserInfo) || proportyName == nameof(ResourceModel.User) || proportyName == nameof(ResourceModel.UserInfo))
            {
                EvviRel.PlatformAndroid.AApplication.Instance.Skin.SetHeaderTitle();
            }

            // Every change, relevant or not, rebuilds or cancels the notification.
            CreateNotification();
        }

        private void OnMotTaskModelPropertyChanged(object sender, TaskStorageEvent e)
        {
            CreateNotification();
        }

        internal class BackgroundServiceConnection : Java.Lang.Object, IServiceConnection
        {
            private readonly MLMainActivity _activity;

            public BackgroundService BackgroundService { get; private set; }

            public BackgroundServiceConnection(MLMainActivity activity)
            {
                _activity = activity;
            }

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                // A binder of another type gives a null service, so BGServiceBound becomes false.
                var binder = service as BackgroundService.BackgroundServiceBinder;
                BackgroundService = binder?.Service;
                _activity.BGServiceBound = BackgroundService != null;
                Log.Logger.info("Background Service connected");
            }

            public void OnServiceDisconnected(ComponentName name)
            {
                _activity.BGServiceBound = false;
                BackgroundService = null;
                Log.Logger.info("Background Service disconnected");
            }
        }

        [BroadcastReceiver(Exported = false)]
        internal class KeepALiveReceiver : BroadcastReceiver
        {
            /// <summary>
            /// Starts at zero on construction, so the constructor always sets it to the current
            /// time.
            /// </summary>
            private long lastNotification;
            public KeepALiveReceiver()
            {
                if (lastNotification == 0)
                {
                    lastNotification = System.DateTime.Now.Ticks;
                }
            }

            public override void OnReceive(Context context, Intent intent)
            {
                string message = intent.Extras.GetString("ch.evvirel.BackgroundService.keepalive");

                // Ticks are 100 ns, so five minutes is 3,000,000,000 ticks; keep-alive messages
                // are logged at most once per five minutes.
                if ((System.DateTime.Now.Ticks - lastNotification) > System.TimeSpan.FromMinutes(5).Ticks)
                {
                    lastNotification = System.DateTime.Now.Ticks;
                    Log.Logger.info(message);
                }
            }
        }

        /// <summary>
        /// Create or delete Notification icon on particular conditions.
        /// </summary>
        public void CreateNotification()
        {
            // With notifications disabled an existing notification is left in place as well.
            if (!EnableNotification)
            {
                return;
            }

            ScreenStack screenStack = Instance.APlatform.NavigationHandler.ScreenStack;
            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            // A fixed id means each call replaces or cancels the same single notification.
            int id = 0;

            if (screenStack.MainMenu != null && MLApplication.MLInstance.ResourceModel.UserInfo != null)
            {
                // A notification is shown only with a main menu, user info, and either a password
                // or a session token.
                if (MLApplication.MLInstance.ResourceModel.UserInfo.Password != null || MLApplication.MLInstance.ResourceModel.UserInfo.SessionToken != null)
                {
                    var notificationLayout = new Android.Widget.RemoteViews(PackageName, Resource.Layout.customnotificationtext);
                    notificationLayout.SetImageViewResource(Resource.Id.notification_image, GetNotificationIcon());

                    GetTaskInfo(notificationLayout);

                    GetResourceInfo(notificationLayout);

                    Intent resultIntent = PackageManager.GetLaunchIntentForPackage(PackageName);
                    // SingleTop with ClearTop brings an existing instance to the front instead of
                    // stacking a new one.
                    resultIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                    // CancelCurrent replaces any earlier pending intent with this fresh one.
                    PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, resultIntent, PendingIntentFlags.CancelCurrent);

                    Notification notification = new Notification.Builder(this)
                        .SetContentIntent(pendingIntent)
                        .SetContent(notificationLayout)
                        .SetContentTitle("")
                        .SetContentText("")
                        .SetSmallIcon(GetNotificationIcon())
                        .Build();

                    // NoClear stops the user from dismissing the notification with clear-all.
                    notification.Flags |= NotificationFlags.NoClear;

                    notificationManager.Notify(id, notification);
                    return;
                }
            }
            // Reached when any condition above fails, which removes a previously posted
            // notification.
            notificationManager.Cancel(id);
        }

        private void GetResourceInfo(Android.Widget.RemoteViews remoteViews)
        {
            string status = MLApplication.MLInstance.ResourceModel.StatusString;

            // The converter returns the status colour as a number, cast to uint for comparison and
            // to int for Color.
            uint resdourceColor = (uint)new MOT.Converters.ResourceStatusColorConverter().Convert(MLApplication.MLInstance.ResourceModel.Status, null, null, null);

            string resourceStatusLabel = MLApplication.Translate("MLMainActivity_Notification_Resource_Status_Label", "Resource Status: ");

            remoteViews.SetTextViewText(Resource.Id.notification_text, resourceStatusLabel + status);

            // A white status colour is replaced by black text; any other colour is used as is.
            if (Android.Graphics.Color.White == resdourceColor)
            {
                remoteViews.SetTextColor(Resource.Id.notification_text, Android.Graphics.Color.Black);
                return;
            }

            remoteViews.SetTextColor(Resource.Id.notification_text, new Android.Graphics.Color((int)resdourceColor));
        }

        private void GetTaskInfo(Android.Widget.RemoteViews remoteViews)
        {
            MTask currentTask = null;
            string taskStatus = MLApplication.Translate("MLMainActivity_Notification_No_Active_Task", "No Active Task");
            string taskStatusLabel = MLApplication.Translate("MLMainActivity_Notification_Task_Status_Label", "Task Status: ");

            // With an active task the title shows its translated status in the task colour;
            // otherwise it shows the "No Active Task" text in black.
            if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
            {
                currentTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;

                uint taskColor = (uint)new MOT.Converters.TaskStatusColorConverter().Convert(currentTask.Status, null, null, null);

                // The status is cast to the view-model TaskStatus enum so AsString can render it.
                taskStatus = ((MOT.ViewModel.TaskStatus)MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Status).AsString();
                
                remoteViews.SetTextViewText(Resource.Id.notification_title, taskStatusLabel + taskStatus);

                remoteViews.SetTextColor(Resource.Id.notification_title, new Android.Graphics.Color((int)taskColor));
                return;
            }

            remoteViews.SetTextViewText(Resource.Id.notification_title, taskStatusLabel + taskStatus);
            remoteViews.SetTextColor(Resource.Id.notification_title, Android.Graphics.Color.Black);
            return;
        }


        ///<summary>
        ///Returns the default icon for the Notification Bar. If a task is active, its icon is shown. Otherwise, the resource icon is returned.
        ///</summary>
        protected virtual int GetNotificationIcon()
        {
            // An active task takes priority over the resource status when choosing the icon.
            if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null)
            {
                return new NotificationTaskStatusIconColorConverter().Convert(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Status);
            }
            else if (MLApplication.MLInstance.ResourceModel != null)
            {
                return new NotificationResourceStatusIconColorConverter().Convert(MLApplication.MLInstance.ResourceModel.Status);
            }
            // Reached only when there is no active task and ResourceModel is null.
            return Resource.Drawable.ic_action_person;
        }




        public override EvviRel.PlatformAndroid.Skin.AbstractSkin CreateICSSkin(EvviRel.PlatformAndroid.APlatform APlatform)
        {
            // UIX style takes precedence; otherwise the phone or desktop skin is chosen by device
            // type.
            if (EvviRel.AppBase.MApplication.Instance.UIXStyleEnabled)
            {
                return new EvviRel.PlatformAndroid.Skin.UIXSkin(this, new MOT.ViewModel.XApp.MLXAppViewModel());
            }
            if (APlatform.IsPhone())
            {
                return new EvviRel.PlatformAndroid.Skin.MLICSSkinPhone(this);
            }
            else
            {
                return new EvviRel.PlatformAndroid.Skin.MLICSSkinDesktop(this);
            }
        }

        public override bool IsBasrcodeEnabled()
        {
            // Barcode scanning requires both a camera and the user's barcode grant.
            return base.APlatform.IsCameraAvailable() && MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING(false);
        }
    }
}
