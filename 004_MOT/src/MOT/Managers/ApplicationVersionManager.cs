/*
 * Compares the running application's version with the version returned by the service and opens an
 * update dialog when a change is needed. Both Verify methods fetch the expected version through
 * GetVersion and pass it to VersionHandler. VersionHandler returns true when the app may go on,
 * and false after it has scheduled the dialog. IsDownloadNeeded turns the result of
 * CompareVersionNr into that decision, letting a downgrade through only when IsDowngradeAllowed
 * agrees. OpenUpdateDialog runs on the UI thread and will not open while an update screen is shown
 * or a download is under way.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Sync;
using MOT.Storage;
using MOT.ViewModel.AppUpdate;
using Log = EvviRel.AppBase.Log;

namespace MOT.Managers
{
    public class ApplicationVersionManager
    {
        private static ApplicationVersionManager _instance;

        protected ApplicationVersionManager()
        {
        }

        public static ApplicationVersionManager Instance
        {
            // The instance is created on first access without locking; the protected constructor
            // leaves room for subclasses while other code goes through Instance.
            get { return _instance ?? (_instance = new ApplicationVersionManager()); }
        }

        public virtual bool VerifyInitialMotVersion(bool fromLogin = false, Action onDeferred = null)
        {
            var result = GetVersion(MApplication.Instance.Platform.ApplicationType, MLApplication.MLInstance.ApplicationSubType,
                MApplication.Instance.Platform.ApplicationVersion);
            // A null answer is logged and the method returns true, so no update dialog opens.
            if (result == null)
            {
                Log.Logger.info("ApplicationManager.VerifyInitialMotVersion (MonoService.VerifyInitialMotVersion) return null!");
                return true;
            }

            // Only the initial check forwards onDeferred, which is passed on to the update view
            // model.
            return VersionHandler(result.MotVersion, result.MotDownloadUrl, true, fromLogin, onDeferred);
        }

        public virtual bool VerifyCurrentMotVersion(bool fromLogin = false)
        {
            var result = GetVersion(MApplication.Instance.Platform.ApplicationType, MLApplication.MLInstance.ApplicationSubType,
                MApplication.Instance.Platform.ApplicationVersion);
            if (result == null)
            {
                Log.Logger.info("ApplicationManager.VerifyCurrentMotVersion (MonoService.VerifyMotVersion) return null!");
                return true;
            }

            return VersionHandler(result.MotVersion, result.MotDownloadUrl, true, fromLogin);
        }

        private MApplicationVersionSyncResult GetVersion(int appType, int appSubType, string appVersion)
        {
            try
            {
                return MLApplication.MLInstance.MonoService.VerifyMotVersion(MApplication.Instance.Platform.ApplicationType,
                    MLApplication.MLInstance.ApplicationSubType, MApplication.Instance.Platform.ApplicationVersion);
            }
            catch
            {
                return MLApplication.MLInstance.MonoService.VerifyMotVersion(MApplication.Instance.Platform.ApplicationType,
                    MApplication.Instance.Platform.ApplicationVersion);
            }
        }

        public virtual bool VersionHandler(string motVersion, string motDownloadUrl, bool updateMandatory = true, bool fromLogin = false,
            Action onDeferred = null)
        {
            // Once the update has been deferred, no version comparison runs and true is returned.
            if (MLApplication.MLInstance.AppUpdateDeferred)
            {
                return true;
            }

            if (!IsDownloadNeeded(motVersion, fromLogin))
            {
                return true;
            }

            // The dialog is only queued here, so false tells the caller an update is pending
            // before the dialog has been shown.
            OpenUpdateDialog(motVersion, motDownloadUrl, updateMandatory, onDeferred);

            return false;
        }

        protected bool IsDownloadNeeded(string expectedVersion, bool fromLogin)
        {
            switch (CompareVersionNr(expectedVersion, MApplication.Instance.Platform.ApplicationVersion))
            {
                case CheckVersionResult.SameVersion:
                    return false;

                case CheckVersionResult.NeededUpdate:
                    return true;

                case CheckVersionResult.RequiredDowngrade:
                    return IsDowngradeAllowed(fromLogin);

                // Undefined comes from missing or unparsable versions; the exception is not caught
                // here or in VersionHandler, so it reaches callers of both Verify methods.
                case CheckVersionResult.Undefined:
                    throw new Exception("Undefined Mot Version");

                default:
                    return false;
            }
        }

        protected virtual bool IsDowngradeAllowed(bool fromLogin)
        {
            // Downgrades are never offered from login; otherwise the user's DOWNGRADE_ENABLED
            // grant decides, with false passed to CanDOWNGRADE_ENABLED.
            return !fromLogin && MLApplication.MLInstance.UserGrants.CanDOWNGRADE_ENABLED(false);
        }

        internal CheckVersionResult CompareVersionNr(string expectedVersion, string localVersion)
        {
            var success = true;

            if (expectedVersion.IsNullOrEmpty() || localVersion.IsNullOrEmpty())
            {
                Log.Logger.warn("ApplicationVersionSynchronizationHandler.IsDownloadNeeded: remoteVersion: {0} : localVersion: {1}",
                    expectedVersion, localVersion);
                return CheckVersionResult.Undefined;
            }

            var thisVersion = new Version();
            var otherVersion = new Version();

            try
            {
                // The non-short-circuit & makes both TryParse calls run, and if either fails the
                // InvalidCastException is caught below and Undefined is returned. For example,
                // expected "2.1.0" against local "2.0.5" gives NeededUpdate, while expected "1.2"
                // against local "1.2.0" gives RequiredDowngrade because the missing build part
                // compares lower than 0.
                if (!(success & Version.TryParse(expectedVersion, out thisVersion) & Version.TryParse(localVersion, out otherVersion)))
                    throw new InvalidCastException();
                if (thisVersion == otherVersion)
                    return CheckVersionResult.SameVersion;
                if (thisVersion > otherVersion)
                    return CheckVersionResult.NeededUpdate;
                if (thisVersion < otherVersion)
                    return CheckVersionResult.RequiredDowngrade;
            }
            catch (InvalidCastException e)
            {
                Log.Logger.error(e);
            }

            return CheckVersionResult.Undefined;
        }

        public static void OpenUpdateDialog(string motVersion, string motDownloadUrl, bool updateMandatory, Action onDeferred)
        {
            // The body is posted to the UI thread, so the checks below see the dialog and download
            // state at the moment it runs, not when OpenUpdateDialog was called.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                if (AppUpdateViewModel.ScreenCount > 0)
                {
                    Log.Logger.error("ApplicationVersionManager.OpenUpdateDialog: Update Dialog can not be open! " +
                                     "AppUpdateViewModel.ScreenCount == {0}", AppUpdateViewModel.ScreenCount);
                    return;
                }

                if (AppUpdateViewModel.DownloadStarted)
                {
                    Log.Logger.warn("ApplicationVersionManager.OpenUpdateDialogAlreadyDownloadStarted: Update Dialog can not be open! " +
                                    "AppUpdateViewModel.DownloadStarted == {0}", AppUpdateViewModel.DownloadStarted);

                    // For a mandatory update whose download IsDownloadedStartFromMoreThan reports
                    // as started longer ago than the value passed, the user is logged out and
                    // shown an error instead of a second dialog.
                    if (updateMandatory && AppUpdateViewModel.IsDownloadedStartFromMoreThan(3))
                    {
                        MLApplication.MLInstance.Logout();
                        MLApplication.MLInstance.ShowMessage
                        (
                            MApplication.Translate("Error", "Error"),
                            MApplication.Translate("ApplicationVersionManager.NewVersionCanNotBeDowload",
                                "Seems that something goes wrong trying to get the new MOT version..")
                            , EvviRel.AppBase.MessageType.Error
                        );
                    }

                    return;
                }

                var appUpdateModel = MLApplication.MLInstance.MLViewModelFactory.CreateAppUpdateViewModel(motVersion, motDownloadUrl, onDeferred);
                // MandatoryUpdate is set on the model before the dialog is created from it.
                appUpdateModel.MandatoryUpdate = updateMandatory;
                var appUpdateDialog = MLApplication.MLInstance.XViewFatory.CreateAppUpdateDialog(appUpdateModel);
                XApplication.Instance.NavigateToDialog(appUpdateDialog, appUpdateModel);
            });
        }
    }
}
