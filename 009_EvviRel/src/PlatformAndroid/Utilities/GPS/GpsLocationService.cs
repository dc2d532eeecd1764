/*
 * Runs an Android location service that clients bind to, reach through its binder, and ask to
 * start or stop location updates. Each fix goes to the app's GPS locator when that locator is a
 * NewGpsAndroidLocator. While a client is bound, the service runs as an ordinary bound service. On
 * unbind, if it is listening and permissions allow, it promotes itself to a foreground service
 * with a low-importance notification, and binding again drops that foreground state. OnCreate gets
 * the LocationManager, creates the notification channel and starts a background loop that runs
 * until OnDestroy sets the finished flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using AndroidX.Core.App;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils.GPS;


namespace EvviRel.PlatformAndroid.Utilities.GPS
{

    /// <summary>
    /// Exported is false, so only this app can start or bind it. The location foreground type
    /// matches the type passed to StartForeground in OnUnbind.
    /// </summary>
    [Service(Label = "GpsLocationService",
        Enabled = true,
        Exported = false,
        Name = ServiceName,
        ForegroundServiceType = ForegroundService.TypeLocation)]
    public class GpsLocationService: Service, ILocationListener
    {
        public const string ServiceName = "ch.evvirel.GpsLocationService";

        public const string ExtraLocation = ServiceName + ".location";

        /// <summary>
        /// Handed to bound clients by OnBind and exposes the running service instance itself, so
        /// clients call its methods directly.
        /// </summary>
        public class GpsLocationServiceBinder: Binder
        {
            readonly GpsLocationService service;

            public GpsLocationService Service { get { return this.service; } }
            internal GpsLocationServiceBinder( GpsLocationService service)
            {
                this.service = service;
            }
        }



        /// <summary>
        /// Created once in the constructor and returned from every OnBind.
        /// </summary>
        readonly GpsLocationServiceBinder? binder;

        /// <summary>
        /// Set in OnCreate. If it is null, the null-conditional calls in
        /// RequestLocationUpdatesInternal register nothing.
        /// </summary>
        LocationManager? locationManager;



        /// <summary>
        /// True from RequestLocationUpdates until RemoveLocationUpdates. It blocks a second
        /// registration, decides whether OnUnbind goes foreground, and decides whether the loop
        /// runs its checks.
        /// </summary>
        bool m_IsLocationListening;
        /// <summary>
        /// Set by OnDestroy and read by the background loop, which exits at its next check after
        /// the current ten-second wait.
        /// </summary>
        bool m_Finished;



        /// <summary>
        /// The same channel id is used to create the channel, to build the notification and to
        /// check the channel in the loop.
        /// </summary>
        const string channelIdString = "channel_01";

        const string channelName = "GpsLocationNotificationChannel";
        const int NotificationId = 564625328;



        public GpsLocationService()
        {
            this.binder = new GpsLocationServiceBinder(this);
        }



        public override void OnCreate()
        {
            this.locationManager = GetSystemService(LocationService) as LocationManager;

            if( this.locationManager == null)
            {
                AppBase.Log.Logger.error( "locationManager == null");
            }

            CreateNotificationChannel();

            // Fire-and-forget on the thread pool; the task ends only when m_Finished becomes true.
            Task.Run(loop);
        }



        /// <summary>
        /// Reads the LocationManager through MainActivity rather than this service's field, and
        /// returns false if there is no activity instance or no manager. It returns true only when
        /// the provider list contains the GPS provider and that provider is enabled.
        /// </summary>
        public bool IsGPSEnabled
        {
            get
            {
                LocationManager? lm = (LocationManager?) MainActivity.Instance?.GetSystemService(LocationService);

                if (lm == null)
                    return false;
      
                var x = lm.AllProviders.Any(
                    y => y.Equals(LocationManager.GpsProvider)
                    && lm.IsProviderEnabled(y));

                return x;
            }
        }



        public override void OnDestroy()
        {
            base.OnDestroy();

            this.m_Finished = true;
        }



        /// <summary>
        /// StopForeground(true) also removes the notification posted by an earlier OnUnbind, so a
        /// bound client sees no foreground notification.
        /// </summary>
        public override IBinder? OnBind(Intent? intent)
        {
            AppBase.Log.Logger.info( "service.OnBind");

            StopForeground( true);

            return this.binder;
        }



        public override void OnRebind(Intent? intent)
        {
            AppBase.Log.Logger.info( "service.OnRebind");

            StopForeground( true);
        }



        /// <summary>
        /// Promotion needs three things: active listening, ACCESS_BACKGROUND_LOCATION declared in
        /// the manifest, and fine or coarse location granted. If StartForeground throws, the
        /// failure is logged and the service stays in the background. Returning true makes Android
        /// call OnRebind instead of OnBind when a client binds again.
        /// </summary>
        public override bool OnUnbind( Intent? intent)
        {
            if( this.m_IsLocationListening && MainActivity.Instance.CheckPermissionInManifest( "android.permission.ACCESS_BACKGROUND_LOCATION")
                && (MainActivity.Instance.PermissionGranted( "android.permission.ACCESS_FINE_LOCATION")
                    || MainActivity.Instance.PermissionGranted( "android.permission.ACCESS_COARSE_LOCATION")))
            {
                try
                {
                    StartForeground( NotificationId, getNotification(), ForegroundService.TypeLocation);
                }
                catch (System.Exception)
                {
                    AppBase.Log.Logger.warn( "StartForeground failed");
                    AppBase.Log.Logger.warn( "missing location permissions");
                }
            }

            AppBase.Log.Logger.info( "service.OnUnbind");

            return true;
        }



        /// <summary>
        /// Sticky asks the system to recreate the service after killing it, and then OnStartCommand
        /// may receive a null intent.
        /// </summary>
        public override StartCommandResult OnStartCommand( Intent? intent, StartCommandFlags flags, int startId)
        {
            AppBase.Log.Logger.info( "OnStartCommand");

            return StartCommandResult.Sticky;
        }



        /// <summary>
        /// Notification channels exist only from API 26. This one is low importance, with sound and
        /// vibration turned off.
        /// </summary>
        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationChannel = new NotificationChannel(channelIdString, channelName, NotificationImportance.Low)
                {
                    Description = channelName
                };

                notificationChannel.SetSound(null, null);

                notificationChannel.EnableVibration(false);

                var notificationManager = (NotificationManager?)GetSystemService(NotificationService);

                notificationManager?.CreateNotificationChannel(notificationChannel);
            }
        }



        /// <summary>
        /// Cached after the first build, so the translated title and text are computed once and
        /// reused on every later promotion.
        /// </summary>
        Notification? notification;

        /// <summary>
        /// Tapping the notification opens the app's launch activity through an immutable pending
        /// intent. The small icon is the application's own icon, read from its ApplicationInfo.
        /// </summary>
        Notification? getNotification()
        {
            if( this.notification == null)
            {
                var title = MApplication.Translate( $"{ MApplication.AppName}: App Service is running", nameof( getNotification));
                var text = MApplication.Translate( "GPS location tracking proceeding in background.", nameof( getNotification));

                var pm = PackageManager;
                Intent? launchIntent = pm!.GetLaunchIntentForPackage( PackageName);
                launchIntent!.SetAction( "Main");
                launchIntent.AddFlags(ActivityFlags.NewTask);
                var pendLaunchIntent = PendingIntent.GetActivity( this, 0, launchIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

                int resId = pm.GetApplicationInfo( PackageName, PackageInfoFlags.MetaData)!.Icon;

                var builder = new NotificationCompat.Builder(this, channelIdString)
                    .SetContentTitle( title)
                    .SetContentText( text)

                    .SetStyle(new NotificationCompat.BigTextStyle().BigText( text))

                    .SetSound( null)
                    .SetPriority( NotificationCompat.PriorityLow)
                    .SetSmallIcon( resId)
                    .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                    .SetContentIntent( pendLaunchIntent);

                this.notification = builder.Build();
            }

            return this.notification;
        }



        /// <summary>
        /// Returns at once while already listening, so a second call with other values is ignored
        /// until RemoveLocationUpdates. StartService makes the service started as well as bound, so
        /// it keeps running after clients unbind. For example, (5000, 10.0) asks each provider for
        /// updates at most every 5000 ms and after 10 m of movement.
        /// </summary>
        public void RequestLocationUpdates( int minTime, double minDistance)
        {
            if(this.m_IsLocationListening)
            {
                return;
            }

            // Set before permission is known, so the flag stays true even if the user refuses.
            this.m_IsLocationListening = true;

            StartService( new Intent( ApplicationContext, typeof( GpsLocationService)));

            RequestPermission(
                ()=>
                {
                    RequestLocationUpdatesInternal( minTime, minDistance);
                }
            );
        }

        
        /// <summary>
        /// GetProviders(false) lists disabled providers too, so this listener is registered with
        /// every provider. Callbacks arrive on the calling thread's looper, or on the main looper
        /// when that thread has none.
        /// </summary>
        void RequestLocationUpdatesInternal( int minTime, double minDistance)
        {
            var locationManager = this.locationManager;

            var providerNames = locationManager?.GetProviders( false) as IEnumerable<string>;

            providerNames ??= Enumerable.Empty<string>();

            var looper = Looper.MyLooper()
                ?? Looper.MainLooper;

            foreach( var providerName in providerNames)
            {
                this.locationManager?.RequestLocationUpdates( providerName, minTime, (float) minDistance, this, looper);
            }
        }



        /// <summary>
        /// RemoveUpdates unregisters this listener from all providers in one call. StopSelf ends
        /// only the started state, so the service stays alive while clients are bound.
        /// </summary>
        public void RemoveLocationUpdates()
        {
            this.locationManager!.RemoveUpdates( this);

            this.m_IsLocationListening = false;

            StopSelf();
        }



        /// <summary>
        /// Runs the action at once when fine location is already granted. Otherwise it passes the
        /// action, with a translated explanation, to MainActivity.RequestPermissions.
        /// </summary>
        public static void RequestPermission( Action onPermissionGranted)
        {
            if (MainActivity.Instance.PermissionGranted(Android.Manifest.Permission.AccessFineLocation))
            {
                onPermissionGranted();

                return;
            }

#pragma warning disable CA1416
            MainActivity.Instance.RequestPermissions
                (
                    new string[]
                    {
                        Android.Manifest.Permission.AccessFineLocation
                    }
                    ,new string[]
                    {
                        MApplication.Translate( "This app requires permission to access the GPS daemon in order to determine the current location.", nameof( RequestPermission))
                    }
                    ,onPermissionGranted
                    ,null
                    ,null
                );
#pragma warning restore CA1416

        }

        
        /// <summary>
        /// A fix is dropped when the platform's locator is missing or is not a
        /// NewGpsAndroidLocator.
        /// </summary>
        void ILocationListener.OnLocationChanged(Location location)
        {
            var gpsLocator = MApplication.Instance?.Platform?.GPSLocator;

            if (gpsLocator is NewGpsAndroidLocator x)
                x.OnNewLocation( location);
        }



        void ILocationListener.OnProviderDisabled(string provider)
        {
            AppBase.Log.Logger.error( "GPS provider disabled");
            AppBase.Log.Logger.warn( "provider = {0}", provider);
        }

        

        void ILocationListener.OnProviderEnabled(string provider)
        {
            AppBase.Log.Logger.error( "GPS provider enabled");
            AppBase.Log.Logger.warn( "provider = {0}", provider);
        }


        /// <summary>
        /// Only logs the provider and its status name; the service's state is unchanged.
        /// </summary>
        void ILocationListener.OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            AppBase.Log.Logger.error( "provider status changed");
            AppBase.Log.Logger.error( "provider = {0}, status = {1}", provider, status.ToString( "G"));
        }



        /// <summary>
        /// Every ten seconds while listening, it logs any prerequisite that is missing: an enabled
        /// notification channel, background location permission, or GPS. It only logs and changes
        /// no state. Exceptions are logged and the loop continues.
        /// </summary>
        void loop()
        {
            while( ! this.m_Finished)
            {
                try
                {
                    // Blocks a thread-pool thread for the full ten seconds on each iteration.
                    Task.Delay(10000).Wait();

                    if( this.m_IsLocationListening)
                    {
                        if (!Utils.IsNotificationChannelEnabled(this, channelIdString))
                            AppBase.Log.Logger.info( "IsNotificationChannelEnabled: GpsLocationNotificationChannel");

                        if( !MainActivity.Instance.PermissionGranted( "android.permission.ACCESS_BACKGROUND_LOCATION"))
                            AppBase.Log.Logger.info( "Android.Manifest.Permission.AccessBackgroundLocation");

                        if (!IsGPSEnabled)
                            AppBase.Log.Logger.info( "IsGPSEnabled");
                    }
                    
                }
                catch (System.Exception x)
                {
                    AppBase.Log.Logger.error(x);
                }
            }
        }
    }
}
