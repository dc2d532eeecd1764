/*
 * Adapts Android's LocationManager to the shared GPSLocator base, covering continuous tracking,
 * one-shot fixes, the mandatory-GPS setting and the runtime permission request. StartListener
 * waits for GPSAndroidUtil's enable check to succeed. It then refreshes the provider list, creates
 * or retimes one PositionTracker and registers it with every provider. It also seeds the base with
 * each provider's last known fix. StopListener detaches and unregisters that tracker and drops it,
 * so the next start builds a new one. A single fix uses a throwaway GeolocationSingleListener,
 * whose result becomes either a position event or an error event.
 */
using System;
using System.Linq;
using Android;
using Android.Content;
using Android.Locations;
using Android.Runtime;
using Java.Lang;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using System.Threading;
using Android.App;
using System.Threading.Tasks;
using EvviRel.AppBase.Utils.GPS;

namespace EvviRel.PlatformAndroid.Utilities.GPS
{
    public class GPSAndroidLocator : GPSLocator
    {
        /// <summary>
        /// Provider names from LocationManager, replaced as a whole by UpdateProviders before each
        /// start or single request.
        /// </summary>
        private string[] Providers;
        private readonly LocationManager _locationService;
        private PositionTracker _locListener;
        private double _desiredAccuracy;

        public GPSAndroidLocator(Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            _locationService = (LocationManager)context.GetSystemService(Context.LocationService);
            // Fills Providers at construction so the array is never null when the listener methods
            // loop over it.
            UpdateProviders();
        }
        protected void UpdateProviders(bool enabledOnly = false)
        {
            // With the default enabledOnly of false, disabled providers are listed too.
            Providers = _locationService.GetProviders(enabledOnly).ToArray();
        }
        public double DesiredAccuracy
        {
            get { return _desiredAccuracy; }
            set { _desiredAccuracy = value; }
        }

        public bool IsGeolocationAvailable
        {
            get { return GPSAndroidUtil.Instance.IsGeolocationAvailable; }
        }

        public override bool IsGeolocationEnabled
        {
            get { return GPSAndroidUtil.Instance.IsGeolocationEnabled; }
        }

        protected override void StartListener(int minTime, double minDistance)
        {
            // The tracking setup runs only as CheckAndEnable's success action, and no failure
            // action is passed.
            GPSAndroidUtil.Instance.CheckAndEnable(() =>
            {
                UpdateProviders();
                // Reusing an existing tracker keeps exactly one set of handlers attached. Only its
                // period changes on a restart.
                if (_locListener == null)
                {
                    // minTime is in seconds. For example, 5 becomes 5000 ms here and in
                    // RequestLocationUpdates below.
                    _locListener = new PositionTracker(_locationService,
                        TimeSpan.FromMilliseconds(minTime * 1000), Providers);

                    _locListener.PositionChanged += this.FirePositionChangedEvent;
                    _locListener.PositionError += this.FirePositionErrorEvent;
                }
                else
                {
                    _locListener.SetTimePeriod(TimeSpan.FromMilliseconds(minTime * 1000));
                }
                // Copied on every start, so the tracker follows the base's current GPSMandatory
                // value.
                _locListener.Mandatory = this.GPSMandatory;

                for (var i = 0; i < Providers.Length; i++)
                {
                    Logger.info("Listen for GPS on provider " + Providers[i]);
                    _locationService.RequestLocationUpdates(Providers[i], minTime * 1000, (float)minDistance, _locListener);
                    // Location.Time is milliseconds since the Unix epoch in UTC, so a value of
                    // 60000 becomes the epoch plus one minute. Each provider's cached fix is
                    // pushed through UpdateLastPosition, so the last one found wins.
                    var lastKnownLocation = _locationService.GetLastKnownLocation(Providers[i]);
                    if (lastKnownLocation != null)
                    {
                        this.UpdateLastPosition(this, new PositionEventArgs(new EvviRel.AppBase.Utils.GPS.Position()
                        {
                            Accuracy = lastKnownLocation.Accuracy,
                            Latitude = lastKnownLocation.Latitude,
                            Longitude = lastKnownLocation.Longitude,
                            Timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(lastKnownLocation.Time)
                        }));
                    }
                }
            }, null);
        }

        protected override void StopListener()
        {
            if (_locListener == null)
                return;

            _locListener.PositionChanged -= this.FirePositionChangedEvent;
            _locListener.PositionError -= this.FirePositionErrorEvent;
            // RemoveUpdates takes the listener rather than a provider name, so each pass
            // unregisters the tracker from every provider.
            for (int i = 0; i < Providers.Length; i++)
            {
                _locationService.RemoveUpdates(_locListener);
            }

            // Clearing the field makes the next StartListener build a new tracker and subscribe
            // its events again.
            _locListener = null;
        }

        protected override void RequestSinglePositionUpdate(float accuracy, CancellationToken ct, bool mandatory)
        {
            Action requestSingleUpdate = () =>
            {   
                UpdateProviders();
                // Each request gets its own listener. It is not stored, so StopListener does not
                // affect it.
                var singleListener = new GeolocationSingleListener(_locationService, null);

                singleListener.Start(ct, accuracy, (pos) =>
                {
                    // A null result is reported as a PositionUnavailable error rather than as a
                    // position.
                    if (pos != null)
                    {
                        this.FirePositionChangedEvent(this, new PositionEventArgs(pos));
                    }
                    else
                    {
                        this.FirePositionErrorEvent(this, new PositionErrorEventArgs(GeolocationError.PositionUnavailable));
                    }
                });
            };

            // Thrown directly when geolocation is not available on the device, and passed as the
            // failure callback when CheckAndEnable cannot enable location.
            Action showAlert = () => throw new UnauthorizedAccessException("Location access is not available");

            // When geolocation is unavailable, the exception reaches the caller synchronously, and
            // the enable check is skipped.
            if (!IsGeolocationAvailable)
                showAlert();
            else
                GPSAndroidUtil.Instance.CheckAndEnable(requestSingleUpdate, showAlert);
        }

        protected override void MandatoryChanged()
        {
            // Mirrors the flag into GPSAndroidUtil. When it is turned off, CheckAndEnable runs
            // with no follow-up actions.
            GPSAndroidUtil.Instance.GPSMandatory = this.GPSMandatory;
            if (!GPSMandatory)
            {
                GPSAndroidUtil.Instance.CheckAndEnable(null, null);
            }
        }

        protected override async Task<GpsPermission> RequestPermissionAsync()
        {
            // Only fine location counts as granted. The request below asks for both coarse and
            // fine location, with the same rationale text for each.
            if (MainActivity.Instance.PermissionGranted(Manifest.Permission.AccessFineLocation))
            {
                return GpsPermission.Granted;
            }

            // Bridges the callback-based permission prompt to an awaitable result. The grant or
            // deny callback completes the task.
            TaskCompletionSource<GpsPermission> tcs = new TaskCompletionSource<GpsPermission>();
            MainActivity.Instance.RequestPermissions(
                new string[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation },
                new string[] { MApplication.Translate("ModGPS", "PermissionLocationText"), MApplication.Translate("ModGPS", "PermissionLocationText") },
                () => tcs.SetResult(GpsPermission.Granted),
                () => tcs.SetResult(GpsPermission.Denied),
                null);

            return await tcs.Task;
        }

        private void ShowGpsSettingsDialog()
        {
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.Context);
                alert.SetMessage(MApplication.Translate("ModGPS", "GPSTurnOn")).SetCancelable(false).SetPositiveButton(MApplication.Translate("Yes", "Yes"), OpenAppSettings);
                alert.Create();
                alert.Show();
            }, null);
        }

        private static void OpenAppSettings(object sender, DialogClickEventArgs e)
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
            Android.Net.Uri uri = Android.Net.Uri.FromParts("package", MainActivity.Instance.PackageName, null);
            intent.SetData(uri);
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory);
            MainActivity.Context.StartActivity(intent);
            if (sender is Dialog dialog)
            {
                dialog.Dismiss();
            }
        }
    }
}
