/*
 * Reports the running application version to the server during synchronization and hands the
 * server's answer to the version manager. CreateSyncRequest builds the request from platform and
 * application data, Accept passes the result to the platform as an event, and OnAppUpdate, the
 * event callback, reads it back and forwards version, download URL and mandatory flag.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage;
using MOT.Utils;
using System;

namespace MOT.Synchronization
{
    public class ApplicationVersionSynchronizationHandler : ISynchronizationHandler
    {
        private const string SyncKey = "APPUPDATE";

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.ApplicationVersion", "Application version");
        }

        public string GetKey()
        {
            return SyncKey;
        }

        public int Frequency() { return 1; }

        public MSyncRequest CreateSyncRequest()
        {
            // No request is built unless MLogAppVersionManaged is set.
            if (!MLApplication.MLInstance.MLogAppVersionManaged)
            {
                return null;
            }

            // A missing version, or one whose text begins with "0", also yields no request, so
            // such builds never report a version.
            if (MApplication.Instance.Platform.ApplicationVersion == null
                || MApplication.Instance.Platform.ApplicationVersion.StartsWith("0"))
            {
                return null;
            }

            MApplicationVersionSyncRequest request = new MApplicationVersionSyncRequest
            {
                Key = GetKey(),
                AppVersion = MApplication.Instance.Platform.ApplicationVersion,
                AppType = MApplication.Instance.Platform.ApplicationType,
                AppSubType=MLApplication.MLInstance.ApplicationSubType,
            };

            return request;
        }

        public MSyncRequest Accept(MSyncResult value)
        {
            // The result travels as the event argument; OnAppUpdate expects to find it in the
            // event's Additional property.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnAppUpdate), value);
            return null;
        }

        public EventResult OnAppUpdate(MEvent value, EventResult args)
        {
            // Anything other than an MApplicationVersionSyncResult, null included, ends the event
            // without calling the version manager.
            var syncinfo = value.Additional as MApplicationVersionSyncResult;
            if (syncinfo == null)
            {
                return EventResult.Canceled();
            }

            MLApplication.MLInstance.ApplicationVersionManager.VersionHandler(syncinfo.MotVersion, syncinfo.MotDownloadUrl, syncinfo.MandatoryUpdate,false);
            // Canceled is returned on both paths, here only after the update details have been
            // passed on.
            return EventResult.Canceled();
        }

    }
}
