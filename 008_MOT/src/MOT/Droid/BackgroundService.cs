/*
 * Keeps the app running in the background as an Android data-sync service. A loop started at
 * construction repeats every ten seconds: it asks for exemption from battery optimization, sends a
 * local keep-alive broadcast and logs when the notification channel is disabled. While an activity
 * is bound, the service stays out of the foreground. When the activity unbinds and SynchMgrActive
 * holds, the service is promoted to the foreground with a cached ongoing notification, and binding
 * again demotes it. SynchMgrActive gates this work on app settings, the awake-in-doze grant, doze
 * mode and manifest permissions.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.LocalBroadcastManager.Content;

using Java.Lang;

using EvviRel.AppBase;
using EvviRel.PlatformAndroid;
using EvviRel.PlatformAndroid.Utilities;

using FileProvider = AndroidX.Core.Content.FileProvider;
using Uri = Android.Net.Uri;
using Log = EvviRel.AppBase.Log;

namespace MOT.Droid
{
    [Service(Label = "BackgoundService", Enabled = true, Exported = false, Name = ServiceName,
       ForegroundServiceType =
          global::Android.Content.PM.ForegroundService.TypeDataSync
    )]
    public class BackgroundService : Android.App.Service
    {
        /// <summary>
        /// Also serves as the service's registered name and as the prefix of the broadcast action
        /// and extra key, which keeps them specific to this service.
        /// </summary>
        public const string ServiceName = "ch.evvirel.BackgroundService";
        public const string ActionBroadcast = ServiceName + ".broadcast";
        public const string ExtraKeepALive = ServiceName + ".keepalive";
        const string ChannelId = "foreground_channel";
        const string NotificationChannelName = "BackgroundServiceNotificationChannel";
        /// <summary>
        /// Both StartForeground calls in OnUnbind pass this fixed ID.
        /// </summary>
        const int NotificationId = 222476863;

        /// <summary>
        /// Time of the last HasGrants log line. It is set when the type loads, so the first such
        /// line appears only after five minutes.
        /// </summary>
        static long lastNotification = DateTime.Now.Ticks;

        /// <summary>
        /// Reports the awake-in-doze grant and returns false when there is no app instance. Logging
        /// is throttled: with calls every ten seconds, only about one call in five minutes writes a
        /// line.
        /// </summary>
        static bool HasGrants()
        {
            var log = DateTime.Now.Ticks - lastNotification > TimeSpan.FromMinutes(5).Ticks;
            if( log )
                lastNotification = DateTime.Now.Ticks;

            if( MLApplication.MLInstance != null && MLApplication.MLInstance.UserGrants.IsAwakeInDoze() )
            {
                if( log )
                    Log.Logger.info("Android MonoMOT.AWAKE_IN_ANDROID_DOZE available.");
                return true;
            }
            if( log )
                Log.Logger.info("Android MonoMOT.AWAKE_IN_ANDROID_DOZE role is MISSING");
            return false;
        }

        /// <summary>
        /// OnBind returns this binder, so clients in the same process can reach this service
        /// instance directly.
        /// </summary>
        public class BackgroundServiceBinder : Android.OS.Binder
        {
            public BackgroundService Service { get; }

            internal BackgroundServiceBinder(BackgroundService service)
            {
                Service = service;
            }
        }

        readonly BackgroundServiceBinder _binder;
        bool destroyed = false;

        PowerManager.WakeLock wl;
        Notification notification = null;

        /// <summary>
        /// Optional icon override, used only on Lollipop or older and only when set above zero.
        /// </summary>
        public static int NotificationIconResId { get; set; }

        /// <summary>
        /// False if the background service is disabled and the grant is missing, if there is no app
        /// instance, or if the app is not active in doze mode. Otherwise the result comes from
        /// manifest permission checks chosen by SDK level.
        /// </summary>
        public bool SynchMgrActive
        {
            get
            {
                if( !MOT.Droid.Droid.MLMainActivity.EnableBackgroundService && !HasGrants() )
                    return false;

                if( MLApplication.MLInstance == null )
                    return false;
                if( !MLApplication.MLInstance.IsActiveInDozeMode() )
                    return false;

                // Check manifest!
                var errorMsg =
                    "App has background mode enabled but all of following permissions are mandatory in manifest:\r\n" +
                    "REQUEST_IGNORE_BATTERY_OPTIMIZATIONS\r\n" +
                    "FOREGROUND_SERVICE\r\n" +
                    "WAKE_LOCK\r\n" +
                    "FOREGROUND_SERVICE_DATA_SYNC\r\n" +
                    "POST_NOTIFICATIONS";

                var permissionsOk = true;
                // Each group runs only while permissionsOk is still true, so the first failing
                // group skips the groups after it.
                if( permissionsOk && (int)Android.OS.Build.VERSION.SdkInt <= (int)BuildVersionCodes.P )
                    permissionsOk &= MainActivity.Instance.CheckPermissionInManifest(Manifest.Permission.ForegroundService, errorMsg) &&
                        MainActivity.Instance.CheckPermissionInManifest(Manifest.Permission.RequestIgnoreBatteryOptimizations, errorMsg) &&
                        MainActivity.Instance.CheckPermissionInManifest(Manifest.Permission.WakeLock, errorMsg);

                if( permissionsOk && (int)Android.OS.Build.VERSION.SdkInt <= (int)BuildVersionCodes.Tiramisu )
                    permissionsOk &= MainActivity.Instance.CheckPermissionInManifest(Manifest.Permission.PostNotifications, errorMsg) &&
                        MainActivity.Instance.CheckPermissionInManifest(Manifest.Permission.PostNotifications, errorMsg);

                if( permissionsOk && (int)Android.OS.Build.VERSION.SdkInt <= (int)BuildVersionCodes.UpsideDownCake )
                    permissionsOk &= MainActivity.Instance.CheckPermissionInManifest(Manifest.Permission.ForegroundServiceDataSync, errorMsg);   //      Required for API 34+

                // On an SDK level above all three thresholds no group is checked, and the result
                // is true.
                return permissionsOk;
            }
        }

        /// <summary>
        /// The loop starts before OnCreate and checks destroyed only at the top of each pass, so it
        /// can finish one more pass after OnDestroy.
        /// </summary>
        public BackgroundService()
        {
            _binder = new BackgroundServiceBinder(this);
            Task.Run(() =>
            {
                while( !destroyed )
                {

                    // Because this runs on every pass, the battery-optimization prompt reappears
                    // every ten seconds until the app is exempt or SynchMgrActive turns false.
                    RequestSuspendBatteryOptimization();     // Try each 10 second to suspend ....
                    Task.Delay(10 * 1000).Wait();

                    SendKeepAlive("ForegroundSvc STILL ALIVE!");

                    if( !EvviRel.PlatformAndroid.Utilities.Utils.IsNotificationChannelEnabled(this, ChannelId) )
                        Log.Logger.info("[BackgroundService] BackgroundServiceNotificationChannel IS DISABLED");
                }
            });
        }

        /// <summary>
        /// Takes a partial wake lock tagged with the class name. Failures are logged and ignored
        /// and may leave wl null or not held, and OnDestroy checks for both before releasing.
        /// </summary>
        protected void AcquireWakeLock()
        {
            try
            {
                PowerManager pm = (PowerManager)GetSystemService(Context.PowerService);
                wl = pm.NewWakeLock(WakeLockFlags.Partial,
                  GetType().Name);

                // A partial wake lock keeps the CPU running with the screen off; it is acquired
                // here and released in OnDestroy.
                wl.Acquire();
            }
            catch
            {
                Log.Logger.info($"OnReceive Problem acquiring Wake lock. (Ignored)");
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();

            RegisterNotificationChannel();
            AcquireWakeLock();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            destroyed = true;
            if( wl != null && wl.IsHeld )
                wl.Release();
        }


        /// <summary>
        /// On Android 6.0 (M) and later, if the package is not on the power whitelist, opens the
        /// system prompt that asks the user to exempt it. Does nothing while SynchMgrActive is
        /// false.
        /// </summary>
        protected void RequestSuspendBatteryOptimization()
        {
            if( !SynchMgrActive )
                return;

            if( (int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.M )
            {
                var packageName = PackageName;
                PowerManager pm = (PowerManager)base.GetSystemService(PowerService);

                if( !pm.IsIgnoringBatteryOptimizations(packageName) )
                {
                    Log.Logger.info($"{packageName} is not on the device's power whitelist!");
                    // required to set a battery optimization, in order to be running in the doze mode.
                    var intent = new Intent();
                    intent.SetAction(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
                    intent.SetData(Uri.Parse("package:" + packageName));
                    intent.AddFlags(ActivityFlags.NewTask);
                    MainActivity.Instance.StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Check notifications in Background
        /// </summary>
        public void CheckNotifications()
        {
            // If notifications are disabled, logs this and asks through the main activity for the
            // post-notifications permission, giving a translated explanation.
            if( !NotificationManagerCompat.From(this).AreNotificationsEnabled() )
            {
                Log.Logger.info($"[BackgroundService] NOTIFICATIONS ARE NOT ACTIVE! THEY ARE MANDATORY TO ALLOW MOT BACKGROUND ACTIVITY");

                // Send muessage, since notification are OFF
                var message = MApplication.Translate("Background.Info.Message", "To be able to receive notifications this app must stay live also in background. This is possible only if notifications are enabled. Please enable them.");
                MainActivity.Instance.RequestPermissionAsync(Manifest.Permission.PostNotifications, message);
            }
        }


        /// <summary>
        /// A bound activity means the app is in use, so any foreground state left from an earlier
        /// unbind is dropped along with its notification.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            Log.Logger.info($"[BackgroundService] activity bound");

            StopForeground(true);

            if( SynchMgrActive )
                CheckNotifications();

            return _binder;
        }

        /// <summary>
        /// Reached on later binds because OnUnbind returns true. It demotes the service as OnBind
        /// does but skips the notification check.
        /// </summary>
        public override void OnRebind(Intent intent)
        {
            Log.Logger.info($"[BackgroundService] activity rebound");

            StopForeground(true);
        }

        /// <summary>
        /// Does nothing while sync is inactive. Otherwise the service goes to the foreground with
        /// the cached notification, and the data-sync type is passed from Android 13 (Tiramisu) on.
        /// Returning true makes Android call OnRebind on the next bind.
        /// </summary>
        public override bool OnUnbind(Intent intent)
        {
            if( !SynchMgrActive )
                return true;

            Log.Logger.info($"[BackgroundService] activity unbound");

            CheckNotifications();

            if( (int)Android.OS.Build.VERSION.SdkInt < (int)BuildVersionCodes.Tiramisu )
                StartForeground(NotificationId, GetNotification());
            else
                StartForeground(NotificationId, GetNotification(), ForegroundService.TypeDataSync);

            return true;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Logger.info($"[BackgroundService] service started");

            // Sticky asks Android to recreate the service after the system kills it.
            return StartCommandResult.Sticky;
        }

        //
        // BroadcastReceiver to ensure that app still alive.
        //
        void SendKeepAlive(string msg)
        {
            // Sent through LocalBroadcastManager, so only receivers in this app process that are
            // registered for ActionBroadcast get the message under ExtraKeepALive.
            Intent intent = new Intent(ActionBroadcast);
            intent.PutExtra(ExtraKeepALive, msg);
            LocalBroadcastManager.GetInstance(this.ApplicationContext).SendBroadcast(intent);
        }

        /// <summary>
        /// On Android 8.0 (O) and later, creates the channel the notification posts to, at maximum
        /// importance and with no sound. It must exist before the first foreground start.
        /// </summary>
        void RegisterNotificationChannel()
        {
            if( (int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.O )
            {
                var channel = new NotificationChannel(ChannelId, NotificationChannelName, NotificationImportance.Max);
                channel.Description = NotificationChannelName;
                channel.SetSound(null, null);
                var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        /// <summary>
        /// Builds the notification once and reuses it. Tapping it launches the app's launcher
        /// activity through an immutable pending intent, and it is ongoing, silent and alerts only
        /// once.
        /// </summary>
        Notification GetNotification()
        {
            if( notification == null )
            {
                Intent notificationIntent = new Intent(this,
                   typeof(BackgroundService));

                var text = MApplication.Translate("BackgroundNotification_ActiveStatus", "MOT is still active in background");

                PackageManager pm = this.PackageManager;
                Intent LaunchIntent = pm.GetLaunchIntentForPackage(PackageName);
                LaunchIntent.SetAction(Intent.ActionMain);
                LaunchIntent.AddFlags(ActivityFlags.NewTask);

                PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, LaunchIntent, PendingIntentFlags.Immutable);


                var iconResId = pm.GetApplicationInfo(PackageName, PackageInfoFlags.MetaData).Icon;

                if( (int)Android.OS.Build.VERSION.SdkInt <= (int)BuildVersionCodes.Lollipop && NotificationIconResId > 0 )
                {
                    iconResId = NotificationIconResId;
                }

                NotificationCompat.Builder notificationCompatBuilder =
                    new NotificationCompat.Builder(this, ChannelId)
                        .SetContentTitle(MApplication.Translate("BackgroundNotification_Title", "MOT"))
                        .SetContentText(text)
                        .SetContentInfo(text)
                        .SetTicker(text)
                        .SetOngoing(true)
                        .SetOnlyAlertOnce(true)
                        .SetSound(null)
                        .SetPriority((int)NotificationPriority.Low)
                        .SetSmallIcon(iconResId)
                        .SetWhen(JavaSystem.CurrentTimeMillis())
                        .SetContentIntent(pendingIntent);

                notification = notificationCompatBuilder.Build();
            }
            return notification;
        }
    }
}
