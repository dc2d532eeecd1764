/*
 * Tracks whether the device can supply location and prompts the user to grant location permission
 * or switch location on. A lazily created shared instance reads the system location manager. Once
 * the UI is ready, it builds a reusable "turn location on" dialog and, after 30 seconds, runs the
 * permission check. CheckAndEnable either calls back at once when a GPS or network provider is on,
 * or requests coarse and fine location permission and routes the outcome to a recheck, a retry
 * dialog or an app-settings dialog. GPSAlertShown and firstTime are shared by these dialogs to
 * stop two showing together and to limit repeats when location is not mandatory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using EvviRel.AppBase;
using EvviRel.PlatformAndroid;

namespace EvviRel.PlatformAndroid.Utilities.GPS
{
    public class GPSAndroidUtil
    {
        /// <summary>
        /// Obtained once in the constructor from the main activity; IsGeolocationAvailable treats a
        /// null manager as no location.
        /// </summary>
        readonly LocationManager locationManager;
        /// <summary>
        /// Built once by CreateGpsOnAlert and reused; it is also the lock object in ShowGpsOnAlert
        /// and DismissSwitchGpsOnAlertDialog, so those need it created first.
        /// </summary>
        Android.App.AlertDialog alertDialog;
        bool gpsMandatory;
        public bool GPSMandatory { get => gpsMandatory; set => gpsMandatory = value; }
        /// <summary>
        /// Set when any of the three dialogs is shown and cleared by their positive buttons; while
        /// true, the settings and retry dialogs and a non-forced ShowGpsOnAlert do nothing.
        /// </summary>
        public bool GPSAlertShown;
        
        static GPSAndroidUtil instance;
        /// <summary>
        /// Static, so it applies process-wide; when false, the denial dialogs are skipped unless
        /// the call marks location as mandatory.
        /// </summary>
        static bool showGPSAlertIfDenied = true;
        public static bool ShowGPSAlertIfDenied { get => showGPSAlertIfDenied; set => showGPSAlertIfDenied = value; }
        public bool IsGeolocationAvailable
        {
            get
            {
                if (locationManager == null)
                    return false;

                // Either provider is enough: with GPS off but network on this returns true.
                return locationManager.IsProviderEnabled(LocationManager.GpsProvider)
                    || locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
        }

        public bool IsGeolocationEnabled
        {
            // Uses the filter below, so with only GPS switched on this is false even though
            // IsGeolocationAvailable is true.
            get => Providers.Any(IsProviderEnabled);
        }

        private bool IsProviderEnabled(string provider)
        {
            return !LocationManager.GpsProvider.Equals(provider)
                   && locationManager.IsProviderEnabled(provider);
        }

        /// <summary>
        /// Created on first read; the constructor reads MainActivity.Instance, so that must exist
        /// before this is used.
        /// </summary>
        public static GPSAndroidUtil Instance
        {
            get
            {
                if (instance == null)
                    instance = new GPSAndroidUtil();
                return instance;
            }
        }


        /// <summary>
        /// GetProviders(true) returns only enabled providers, while Providers below passes false to
        /// list all known ones.
        /// </summary>
        public string[] EnabledProviders
        {
            get
            {
                var allProviders = locationManager.GetProviders(true);
                return allProviders.ToArray();
            }
        }

        public string[] Providers
        {
            get
            {
                var allProviders = locationManager.GetProviders(false);
                return allProviders.ToArray();
            }
        }
        
        readonly HashSet<string> requestedPermissions = new HashSet<string>();
        /// <summary>
        /// Cleared when the settings or retry dialog is shown; after that those dialogs appear
        /// again only for mandatory calls.
        /// </summary>
        bool firstTime = true;
        public GPSAndroidUtil()
        {
            locationManager = (LocationManager)MainActivity.Instance.GetSystemService(Context.LocationService);
            // Dialog creation and the delayed check are handed to MApplication's UI scheduling
            // instead of running inside the constructor.
            MApplication.Instance.PostponeExecuteInUI( MainActivityAfterInit, null);
        }

        void PostGpsOnCheck(bool force)
        {
            // Rechecks later through the UI scheduler; if neither provider is on yet it shows the
            // shared switch-on dialog, and force lets it past GPSAlertShown.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                if (IsGeolocationAvailable == false)
                {
                    AppBase.Log.Logger.info(StringLookup.a(32106));
                    ShowGpsOnAlert(force);
                    return;
                }
                AppBase.Log.Logger.info(StringLookup.a(32012));
            }, null);
        }

        void MainActivityAfterInit()
        {
            CreateGpsOnAlert();
            DelayNotificationNeeded();
        }
        async void DelayNotificationNeeded()
        {
            // Waits 30 seconds, then checks with no callbacks, using GPSMandatory as it stands at
            // that moment.
            await Task.Delay(30000);
            this.CheckAndEnable(null, null, this.GPSMandatory);
        }

        public void CheckAndEnable( Action onPermissionGranted, Action denied)
        {
            CheckAndEnable(onPermissionGranted, denied, this.GPSMandatory);
        }
        /// <summary>
        /// When a provider is on, onPermissionGranted runs synchronously. Otherwise three callbacks
        /// go to RequestPermissions: success rechecks providers and then reports granted, failure
        /// reports denied and offers the retry dialog, and okAction reports denied and offers the
        /// app-settings dialog. The same translated text is passed for both permissions.
        /// </summary>
        public void CheckAndEnable(Action onPermissionGranted, Action denied, bool gpsMandatory)
        {
            if (IsGeolocationAvailable)
            {
                AppBase.Log.Logger.info("Geolocation not available.");
                if (onPermissionGranted == null)
                    return;
                onPermissionGranted();
            }
            else
            {
                var successAction = new Action(() =>
                {
                    PostGpsOnCheck(gpsMandatory);
                    onPermissionGranted?.Invoke();
                });
                var failureAction = new Action(() =>
                {
                    denied?.Invoke();
                    ShowSwitchGpsOnAlert(onPermissionGranted, gpsMandatory);
                });
                var okAction = new Action(() =>
                {
                    denied?.Invoke();
                    ShowAppSettingsAlert(gpsMandatory);
                });
                MainActivity.Instance.RequestPermissions(new string[]{ Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation }
                    , new string[] { MApplication.Translate("geolocationnoaccess", "geolocationnoaccess"), MApplication.Translate("geolocationnoaccess", "geolocationnoaccess") }
                    , successAction, failureAction, okAction ); 
            }
        }

        void ShowAppSettingsAlert(bool gpsMandatory)
        {
            // Example: with the static flag true and a non-mandatory call, the first call shows
            // the dialog; later calls return here once firstTime is false; a mandatory call shows
            // it unless a dialog is already up.
            if (ShowGPSAlertIfDenied == false && gpsMandatory == false)
                return;
            if (firstTime == false && gpsMandatory == false)
                return;
            if (this.GPSAlertShown == true)
                return;
            MEventHandler eventSettings = null;
            // The dialog is shown from inside an MEventHandler delegate run by ExecuteEvent, which
            // returns EventResult.Canceled after showing; IsEqual treats any handler with the same
            // EventType as equal.
            eventSettings = new MEventHandler(new MEventHandler.EventDelegatePre((x) =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.Context);
                alert.SetMessage(MApplication.Translate(StringLookup.a(32179), StringLookup.a(31767))).SetCancelable(false)
                    .SetPositiveButton(MApplication.Translate(StringLookup.a(31890), StringLookup.a(31890)), (p, args) => OpenAppSettings(p, args));
                alert.Create();
                alert.Show();
                GPSAlertShown = true;
                firstTime = false;
                return EventResult.Canceled();
            }), null, null);
            eventSettings.EventType = StringLookup.a(25012);
            eventSettings.IsEqual = ((eventHandlerx) => { return eventHandlerx.EventType == eventSettings.EventType; });

            MApplication.Instance.ExecuteEvent(eventSettings, null);
        }

        private void OpenAppSettings(object sender, DialogClickEventArgs e)
        {
            // Builds a settings intent whose data URI is formed from a scheme and this app's
            // package name; it is then started as a new task with no history.
            var intent = new Intent(StringLookup.a(32629));
            var uri = Android.Net.Uri.FromParts(StringLookup.a(32754), MainActivity.Instance.PackageName, null);
            intent.SetData(uri);
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory);
            MainActivity.Context.StartActivity(intent);
            (sender as Dialog)?.Dismiss();
            // Reset after the dialog is dismissed so a later denial can show a dialog again.
            GPSAlertShown = false;
        }

        void ShowSwitchGpsOnAlert(Action onPermissionGranted, bool gpsMandatory)
        {
            if (ShowGPSAlertIfDenied == false && gpsMandatory == false)
                return;
            if (firstTime == false && gpsMandatory == false)
                return;
            if (this.GPSAlertShown == true)
                return;
            MEventHandler eventGpsOn = null;
            eventGpsOn = new MEventHandler(new MEventHandler.EventDelegatePre((x) =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.Context);
                alert.SetMessage(MApplication.Translate(StringLookup.a(25641), StringLookup.a(25624))).SetCancelable(false)
                    .SetPositiveButton(MApplication.Translate(StringLookup.a(25819), StringLookup.a(25819)), (p, args) =>
                    {
                        (p as Dialog)?.Dismiss();
                        // Retrying re-enters CheckAndEnable with denied set to null, so a further
                        // denial reached through this path does not call the caller's denied
                        // action.
                        CheckAndEnable(onPermissionGranted, null, gpsMandatory);
                        GPSAlertShown = false;
                    });
                alert.Create();
                alert.Show();
                firstTime = false;
                GPSAlertShown = true;
                return EventResult.Canceled();
            }), null, null);
            eventGpsOn.EventType = "application.gps.on";
            eventGpsOn.IsEqual = ((eventHandlerx) => { return eventHandlerx.EventType == eventGpsOn.EventType; });

            MApplication.Instance.ExecuteEvent(eventGpsOn, null);
        }

        private void CreateGpsOnAlert()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.Context);
            // The positive button opens the system location settings; the negative button only
            // closes the dialog.
            alert.SetMessage(MApplication.Translate("LocationSettings", "AreYouSureToTurnOn")).SetCancelable(false).SetPositiveButton(MApplication.Translate("YesOk", "YesOk"), (p, args) => ShowNotify(p, args))
                .SetNegativeButton(MApplication.Translate("UseOnlyContextLocation", "UseOnlyContextLocation"), (p, args) => DismissSwitchGpsOnAlert(p, args));
            alertDialog = alert.Create();
        }

        bool ShowGpsOnAlert(bool force=false)
        {
            // IsShowing prevents a second Show on the shared dialog; force bypasses only the
            // GPSAlertShown check, not IsShowing.
            lock (this.alertDialog)
            { 
                if (this.alertDialog.IsShowing == true)
                    return false;
                if (force == false)
                    {
                        if (GPSAlertShown == true)
                            return false;
                    }
                this.alertDialog.Show();
            }
            GPSAlertShown = true;
            return true;
        }

        private void ShowNotify(object sender, DialogClickEventArgs e)
        {
            // Closes the prompt first, then opens the system location-source settings screen as a
            // new task.
            DismissSwitchGpsOnAlertDialog();
            AppBase.Log.Logger.info(StringLookup.a(25139));
            var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.FromBackground);
            MainActivity.Context.StartActivity(intent);
        }

        private void DismissSwitchGpsOnAlert(object sender, DialogClickEventArgs e)
        {
            DismissSwitchGpsOnAlertDialog();
            AppBase.Log.Logger.info("GpsOn dismissed");
        }
        /// <summary>
        /// Cancels only a dialog that is showing and leaves GPSAlertShown untouched, so a later
        /// non-forced ShowGpsOnAlert stays suppressed until a positive button clears the flag.
        /// </summary>
        public void DismissSwitchGpsOnAlertDialog()
        {
            lock (this.alertDialog)
            { 
                if (this.alertDialog.IsShowing == false)
                    return;
                this.alertDialog.Cancel();
            }
        }
    }
}
