/*
 * Downloads a SQLite database file named by a sync result from the selected server and installs it
 * as a local database. The file is written to a temporary file, the stream is closed, the database
 * is replaced from that path, and the sync date for the key is refreshed. A failed replace is
 * logged and the sync date is reset instead. The temp file is removed before and after, and the
 * init callback runs after every attempt that reaches the download.
 */
using System;
using MOT.Synchronization;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using System.Diagnostics;
using System.IO;
using EvviRel.AppBase.Log;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;

namespace MOT.Managers
{
    public static class UtilityManager
    {
        public static void GetSQLiteDBFromServer(MSyncResult syncResult, string syncKey, String dbName, System.Action<long, long> onServerFileDownloadProgress, System.Action initCallback)
        {
            // These early returns happen before the try block, so initCallback is not called in
            // these cases.
            if (syncResult.SyncList.IsNullOrEmpty())
            {
                Logger.info($"{syncKey}: nothing to be synchronized");
                return;
            }
            var filename = syncResult.SyncList[0].Value as string;
            if (filename == null)
            {
                Logger.info($"{syncKey} SYNC: unexpected sync result");
                return;
            }
            // A first entry whose value is not a .db file name is logged and ignored.
            if (!filename.EndsWith(".db"))
            {
                Logger.info("Server has to be redeployed");
                return;
            }

            Logger.info("**************  Downloading file " + filename);
            var info = MLApplication.MLInstance.ResourceModel.UserInfo;
            var serverAddress = MLApplication.MLInstance.Preferences.SelectedServerAddress;

            // Clears any leftover temp file with the same name before creating a fresh one.
            MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(filename);
            try
            {
                using (var mof = MApplication.Instance.Platform.FileSystemService.CreateTmpFile(filename))
                {
                    MLApplication.MLInstance
                        .CreateHttpFileDownloader(mof.Stream)
                        .Download(
                            serverAddress, info.Username, info.Profile,
                            info.SessionToken, filename, "sync",
                            onServerFileDownloadProgress
                        );
                    // The stream is closed before DB.Replace reads the file at mof.Path, so all
                    // downloaded bytes are written out first.
                    mof.Stream.Dispose();
                    mof.Stream = null;

                    Logger.info("Downloaded. Creating now local database");
                    try
                    {
                        var stopwatch = Stopwatch.StartNew();
                        MLApplication.MLInstance.DB.Replace(
                            dbName, mof.Path
                        );
						if (syncResult.LastSyncDate != null)
						{
                            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(syncKey, syncResult.LastSyncDate.Value);
                        }
                        stopwatch.Stop();
                        // Integer division truncates: 2500 ms is logged as 2 seconds.
                        Logger.info(syncKey + " local database created in " + (stopwatch.ElapsedMilliseconds / 1000).ToString() + " seconds");
                    }
                    catch (Exception exc)
                    {
                        Logger.error(exc);
                        // After a failed replace, the stored sync date for this key is reset
                        // rather than left at its earlier value.
                        SynchronizationManager.ResetSynchronizationDate(syncKey);
                    }
                }
            }
            finally
            {
                // Runs even when the download throws; the exception still reaches the caller once
                // the callback has run.
                MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(filename);

                if(initCallback != null)
                {
                    initCallback();
                }
            }
        }
    }
}
