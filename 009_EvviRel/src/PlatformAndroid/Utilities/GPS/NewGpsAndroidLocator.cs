/*
 * Connects the shared GPSLocator base to Android location services. Continuous tracking starts and
 * stops through the location service that MainActivity exposes as an awaitable. Single fixes come
 * from a one-shot GeolocationSingleListener. Android Location objects are turned into Position
 * values and raised as position or error events. The GPSMandatory flag is copied into the
 * GPSAndroidUtil singleton, which is asked to check and enable location whenever the flag is set.
 */
using Android;
using Android.Content;
using Android.Locations;
using Android.OS;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils.GPS;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRel.PlatformAndroid.Utilities.GPS
{
    public partial class NewGpsAndroidLocator : GPSLocator
    {
        private static readonly DateTime GpsEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public NewGpsAndroidLocator()
        {
        }

        /// <summary>
        /// Fire-and-forget: because the method is async void, callers cannot await it, and failures
        /// in the try block are only logged.
        /// </summary>
        protected override async void StartListener(int minTime, double minDistance)
        {
            // get the service
            if (GPSAndroidUtil.Instance == null)
            {
                // The code below reads Instance right after this, so constructing the object is
                // expected to fill that static.
                var _ = new GPSAndroidUtil();
            }
            _ = GPSAndroidUtil.Instance;
            GPSAndroidUtil.Instance.GPSMandatory = GPSMandatory;

            try
            {
                // Waits until MainActivity's service task completes before it requests updates
                // with the given time and distance thresholds.
                var srv = await MainActivity.Instance.GpsLocationService;
                srv.RequestLocationUpdates(minTime, minDistance);
                Logger.info("RequestLocationUpdate Done ~~~~");
            }
            catch (System.Exception e)
            {
                Logger.error("***** RequestLocationUpdate Failed! *****");
                Logger.error(e);
            }
        }

        protected override async void StopListener()
        {
            // get the service
            if (MainActivity.Instance.GpsServiceBound)
            {
                // Guarded by GpsServiceBound, so removal is only attempted while the service is
                // bound.
                try
                {
                    var srv = await MainActivity.Instance.GpsLocationService;

                    srv.RemoveLocationUpdates();
                    Logger.info("RemoveLocationUpdates Done !");
                }
                catch (System.Exception e)
                {
                    Logger.error("***** RemoveLocationUpdates Failed! *****");
                    Logger.error(e);
                }
            }
        }

        protected override void RequestSinglePositionUpdate(float accuracy, CancellationToken ct, bool mandatory)
        {
            // The fix is requested only from the grant callback, so nothing happens if permission
            // is refused.
            GpsLocationService.RequestPermission(GrantSuccess);

            void GrantSuccess()
            {
                // The mandatory argument is stored in the singleton, but the check below reads
                // this locator's own GPSMandatory property.
                GPSAndroidUtil.Instance.GPSMandatory = mandatory;
                if (GPSMandatory)
                {
                    GPSAndroidUtil.Instance.CheckAndEnable(null, null);
                }
                // Each request builds a new one-shot listener on the system LocationManager, and
                // the caller's token can cancel it.
                var getter = new GeolocationSingleListener((LocationManager)MainActivity.Instance.GetSystemService(Context.LocationService), null);
                getter.Start(ct, accuracy, OnLocated);
            }

            void OnLocated(Position p)
            {
                // A null Position means no usable fix was obtained, so it is reported as an error
                // with default arguments.
                if (p is null)
                {
                    FirePositionErrorEvent(this, new PositionErrorEventArgs(default));
                }
                else
                {
                    FirePositionChangedEvent(this, new PositionEventArgs(p));
                }
            }
        }

        public override bool IsGeolocationEnabled
        {
            get
            {
                // Reading this property has a side effect: when location is mandatory, it first
                // runs the check-and-enable step.
                if (GPSMandatory)
                {
                    GPSAndroidUtil.Instance.CheckAndEnable(null, null, GPSMandatory);
                }

                return GPSAndroidUtil.Instance.IsGeolocationEnabled;
            }
        }

        public void OnNewLocation(Location location)
        {
            OnNewLocation(PositionFromAndroidPosition(location));
        }

        public void OnNewLocation(Position position)
        {
            FirePositionChangedEvent(this, new PositionEventArgs(position));
        }

        public void OnError()
        {
            FirePositionErrorEvent(this, new PositionErrorEventArgs(default));
        }

        /// <summary>
        /// Returns null for a null location. Optional fields are copied only when their Has flag is
        /// set, so missing values keep Position's defaults. Latitude, longitude and timestamp are
        /// always copied.
        /// </summary>
        private static Position PositionFromAndroidPosition(Location a_location)
        {
            Position result = null;

            if (a_location != null)
            {
                result = new Position();

                if (a_location.HasAccuracy)
                {
                    result.Accuracy = a_location.Accuracy;
                }

                if (a_location.HasAltitude)
                {
                    result.Altitude = a_location.Altitude;
                }

                if (a_location.HasBearing)
                {
                    result.Heading = a_location.Bearing;
                }

                if (a_location.HasSpeed)
                {
                    result.Speed = a_location.Speed;
                }

                result.Longitude = a_location.Longitude;
                result.Latitude = a_location.Latitude;
                result.Timestamp = ConvertTime(a_location);
            }

            return result;
        }

        /// <summary>A location's time is in milliseconds since 1970 (UTC).</summary>
        private static System.DateTimeOffset ConvertTime(Location a_location)
        {
            return System.DateTimeOffset.FromUnixTimeMilliseconds(a_location.Time);
        }

        protected override async Task<GpsPermission> RequestPermissionAsync()
        {
            // Fast path that skips the prompt when fine location is already granted.
            if (MainActivity.Instance.PermissionGranted(Manifest.Permission.AccessFineLocation))
            {
                return GpsPermission.Granted;
            }

            // Bridges the callback-based permission prompt into a task that completes when either
            // Success or Denied runs.
            TaskCompletionSource<GpsPermission> tcs = new TaskCompletionSource<GpsPermission>();
            MainActivity.Instance.RequestPermission(Manifest.Permission.AccessFineLocation, MApplication.Translate("Permission not granted", "Permission_not_granted")
                , Success, Denied, null);
            return await tcs.Task;

            void Denied()
            {
                tcs.SetResult(GpsPermission.Denied);
            }

            void Success()
            {
                tcs.SetResult(GpsPermission.Granted);
            }
        }

        protected override void MandatoryChanged()
        {
            // Pushes the new flag into the singleton so its later checks see it; becoming
            // mandatory triggers an immediate check-and-enable.
            GPSAndroidUtil.Instance.GPSMandatory = GPSMandatory;
            if (GPSMandatory)
            {
                GPSAndroidUtil.Instance.CheckAndEnable(null, null);
            }
        }
    }
}
