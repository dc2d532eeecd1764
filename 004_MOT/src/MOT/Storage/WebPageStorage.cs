/*
 * Stores web view pages in a separate attached SQLite database named webpagesdb and serves them to
 * WebViewCacheManager on demand by name. The singleton is built in the static constructor, which
 * also shares its change event with WebViewHandler. Construction prepares the tables and
 * invalidates cached pages. Accept applies a sync result in one of two ways: it either downloads a
 * complete SQLite file and swaps it in as webpagesdb, or it applies per-page inserts and
 * deletions. Several failure paths reset the sync date so that the next synchronization refetches
 * the pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Synchronization;
using MOT.Storage.OM;
using EvviRel.AppBase.WebView;
using System.IO;
using MOT.DB;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    public class WebPageStorage : ISynchronizationHandler
    {
        /// <summary>
        /// Subscriptions are stored in _SyncEventNotification. WebViewHandler was handed this same
        /// object, so both raise events to the same subscribers.
        /// </summary>
        public event EventHandler<WebViewSynchronizedEvent> SyncEventNotification
        {
          add { this._SyncEventNotification.Add(value); }
          remove { this._SyncEventNotification.Remove(value); }
        }

        /// <summary>
        /// Runs before Instance is first used. It runs the private constructor, with all its
        /// database work, and then gives WebViewHandler the instance's event object.
        /// </summary>
        static WebPageStorage()
        {
            Instance = new WebPageStorage();
            WebViewHandler.SyncEventNotification = Instance._SyncEventNotification;
        }

        public static WebPageStorage Instance { get; set; }

        private EvviRel.AppBase.WeakEvents.SmartWeakEvent<WebViewSynchronizedEvent> _SyncEventNotification = new EvviRel.AppBase.WeakEvents.SmartWeakEvent<WebViewSynchronizedEvent>();

        private readonly object lockObj = new object();

        /// <summary>
        /// Read outside the lock in AcceptSQLiteUpdate. A call made while a file update is running
        /// therefore returns null immediately instead of waiting for the lock.
        /// </summary>
        private bool Updating = false;

        //No public constructors are allowed (Singleton..)
        private WebPageStorage()
        {
            // The on-demand loader is registered before the table is prepared and Load invalidates
            // the stored page names. Cache lines invalidated by Load can then be reloaded through
            // OnDemandLoad.
            WebViewCacheManager.Instance.OnDemandLoad = OnDemandLoad;
            InitializeDBTable();
            Load();
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBNotification;
        }

        private void OnDBNotification(object sender, DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DatabaseCreate)
            {
                InitializeDBTable();
            }
        }

        /// <summary>
        /// Drops any page table in MAIN and attaches webpagesdb. It then creates the page table and
        /// the version table if they are missing, and compares the stored application version with
        /// the running one. A newly created table, an attach failure or a version mismatch each
        /// reset the sync date, so the next sync fetches all pages.
        /// </summary>
        public void InitializeDBTable()
        {
            var db = MLApplication.MLInstance.DB;

            //***** remove old database *****
            try
            {
                // Any failure while dropping the table is ignored.
                MLApplication.MLInstance.DB.DropTable("MAIN." + TBWebPageStorageEntry.TableName);
            }
            catch (Exception) { }

            //***** create new database *****
            try
            {
                db.DatabasePool.AttachOrCleanup("webpagesdb", MApplication.Instance.Platform.GetDatabasePath("webpagesdb.database"));
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex);
                SynchronizationManager.ResetSynchronizationDate(GetKey());
            }

            var createCmd = "create table webpagesdb.tbwebpagestorage ( id integer, "
                    + "name text not null, "
                    + "content blob not null, "
                    + "postprocessing bool not null)";

            if (db.CreateTable("webpagesdb.tbwebpagestorage", createCmd, 10))
            {
                SynchronizationManager.ResetSynchronizationDate(GetKey());
            }

            CreateDBAppVersionInfo(true);
            // Only the first row's version is compared.
            using (IMCursor crs = db.ExecuteQuery("select version from webpagesdb.tbwebpagesversion"))
            {
                if (crs.Next())
                {
                    var dbAppversion = crs.GetString(0);
                    //Reset DB if app version changed, to force service call
                    if (MApplication.Instance.Platform.ApplicationVersion != dbAppversion)
                        SynchronizationManager.ResetSynchronizationDate(GetKey());
                }
            }
        }

        /// <summary>
        /// Creates the version table and inserts the current application version only when
        /// CreateTable reports a new table. A version row that already exists is never updated
        /// here.
        /// </summary>
        private void CreateDBAppVersionInfo(bool resetSyncDate)
        {
            var db = MLApplication.MLInstance.DB;
            var createCmd = "create table webpagesdb.tbwebpagesversion (version text not null)";
            if (db.CreateTable("webpagesdb.tbwebpagesversion", createCmd, 10))
            {
                db.ExecSql("insert into webpagesdb.tbwebpagesversion (version) values('" + MApplication.Instance.Platform.ApplicationVersion + "')");
                if (resetSyncDate)
                    SynchronizationManager.ResetSynchronizationDate(GetKey());
            }
        }

        /// <summary>
        /// Looks up one page by name, with quotes doubled. It returns null when no row matches.
        /// Postprocessing is true only when the column is non-null and equals 1.
        /// </summary>
        private IWebViewCacheEntry OnDemandLoad(string name)
        {
            using (IMCursor crs = MLApplication.MLInstance.DB.ExecuteQuery("select * from webpagesdb."+TBWebPageStorageEntry.TableName +" where name = '" + name?.Replace("'", "''") + "'"))
            {
                if (crs.Next())
                {
                    return new TBWebPageStorageEntry
                    {
                        Id = crs.GetInt("id"),
                        Name = crs.GetString("name"),
                        Content = crs.GetBlob("content"),
                        Postprocessing = (!crs.IsNull("postprocessing") && crs.GetInt("postprocessing") == 1)
                    };

                }
            }
            return null;
        }

        /// <summary>
        /// Invalidates the cache line of every page name stored in webpagesdb. If the query fails,
        /// the error is logged and the sync date is reset.
        /// </summary>
        protected void Load()
        {
            try
            {
                using (IMCursor pageCrs = MLApplication.MLInstance.DB.ExecuteQuery("select name from webpagesdb."+TBWebPageStorageEntry.TableName))
                {
                    while (pageCrs.Next())
                        WebViewCacheManager.Instance.InvalidateCacheLine(pageCrs.GetString("Name"));
                }
            }
            catch (Exception ex)
            {
                Log.Logger.error(ex);
                SynchronizationManager.ResetSynchronizationDate(GetKey());
            }
        }

        #region ISynchronizationHandler implementation

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.Screens", "Application screens");
        }

        public string GetKey()
        {
            //Do not change the key, to be synchronized use another key
            return "WebPages_SQLITE";
        }

        public int Frequency()
        {
            return 1;
        }

        public MSyncRequest CreateSyncRequest()
        {
            MWebPageSyncRequest wssr = new MWebPageSyncRequest();
            wssr.Key = GetKey();
            wssr.LastSyncDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey());
            if (wssr.LastSyncDate == DateTime.MinValue)
                wssr.LastSyncDate = null;
            wssr.AppVersion = MApplication.Instance.Platform.ApplicationVersion;
            var appVersion = Version.Parse(wssr.AppVersion);
            if (appVersion.Revision == 0)
                wssr.AppVersion = new Version(appVersion.Major, appVersion.Minor, appVersion.Build).ToString();
            wssr.Tag = MApplication.Instance.WebViewTag;
            wssr.AppType = MLApplication.MLInstance.Platform.ApplicationType;
            return wssr;
        }

        public MSyncRequest Accept(MOT.Communication.Datatypes.Sync.MSyncResult value)
        {
            // Results that are MWebPageSyncResult with a non-empty SqliteFile replace the whole
            // database. Every other result is applied as a per-page diff.
            return (value is MOT.Communication.Datatypes.Sync.MWebPageSyncResult && !string.IsNullOrEmpty(((MOT.Communication.Datatypes.Sync.MWebPageSyncResult)value).SqliteFile)) ? AcceptSQLiteUpdate(value as MOT.Communication.Datatypes.Sync.MWebPageSyncResult) : AcceptDiffUpdate(value);
        }

        /// <summary>
        /// Always returns null. It downloads the file into a temporary file, swaps it in as
        /// webpagesdb, stores the server's sync date and invalidates the cached pages. A failure
        /// while swapping resets the sync date instead. The finally block removes the temporary
        /// file, re-runs InitializeDBTable and clears Updating, whatever the outcome.
        /// </summary>
        public MSyncRequest AcceptSQLiteUpdate(MOT.Communication.Datatypes.Sync.MWebPageSyncResult value)
        {
            if (Updating) return null;
            lock (lockObj)
            {
                var sqlFilename = value.SqliteFile;
                Updating = true;
                try
                {
                    if (string.IsNullOrEmpty(sqlFilename))
                        return null;
                    Log.Logger.info("**************  Downloading file " + sqlFilename);
                    var userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
                    var serverAddress = MLApplication.MLInstance.Preferences.SelectedServerAddress;
                    // Any leftover temporary file with the same name is removed before a new one
                    // is created.
                    MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(sqlFilename);
                    using (MOTFileInfo motFileInfo = MApplication.Instance.Platform.FileSystemService.CreateTmpFile(sqlFilename))
                    {
                        MLApplication.MLInstance.CreateHttpFileDownloader(motFileInfo.Stream).Download(serverAddress, userInfo.Username, userInfo.Profile, userInfo.SessionToken, sqlFilename, "sync", OnServerFileDownloadProgress);
                        // The stream is disposed and cleared before motFileInfo.Path is handed to
                        // db.Replace, so the file has been fully written by then.
                        motFileInfo.Stream.Dispose();
                        motFileInfo.Stream = null;
                        MLApplication.MLInstance.SetProgressMessage(MApplication.Translate("PleaseWait", "Please wait..."), true);
                        Log.Logger.info("WebPages downloaded. Creating now local database");
                        DateTime tm = DateTime.Now;

                        MLDatabase db = MLApplication.MLInstance.DB;
                        try
                        {
                            db.Replace("webpagesdb", motFileInfo.Path);
                            // A replaced database may lack the version table. If it is created
                            // here, the current version is stored without resetting the sync date
                            // that is about to be refreshed.
                            CreateDBAppVersionInfo(false);
                            Log.Logger.info("WebPages local database created in " + (DateTime.Now - tm).TotalSeconds + " seconds");
                            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), value.LastSyncDate.Value);
                            //Notify webview
                            Load();
                        }
                        catch (Exception ex)
                        {
                            Log.Logger.error(ex);
                            SynchronizationManager.ResetSynchronizationDate(GetKey());
                        }
                    }
                } finally
                {
                    MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(sqlFilename);
                    // Runs even when the download or replace failed, so webpagesdb is attached
                    // again and its version is checked.
                    InitializeDBTable();
                    Updating = false;
                }
                return null;
            }
        }

        private void OnServerFileDownloadProgress(Int64 progress, Int64 total)
        {
            // A total of 0 is treated as 1 to avoid dividing by zero.
            if (total == 0)
                total = 1;

            // The division is done on Int64 values before conversion, so the percentage is
            // truncated. For example, 1023 of 2048 gives 102300 / 2048 = 49.
            decimal prog = progress * 100 / total;
            MApplication.Instance.SetProgressMessage(string.Format(MApplication.Translate("Synchronization.Info.DownloadWebPages", "Download WebPages") + " {0}%", Math.Round(prog, 0)), true);
        }

        /// <summary>
        /// A null or empty list returns null and leaves the sync date unchanged. Otherwise all
        /// deletions and inserts run in one transaction that reuses one compiled insert statement.
        /// After commit, subscribers get the updated names, and a failure in the web view
        /// notification is logged and followed by Load instead of failing the sync. Any other
        /// exception rolls back and is rethrown wrapped. The compiled statement is always closed.
        /// </summary>
        public MSyncRequest AcceptDiffUpdate(MOT.Communication.Datatypes.Sync.MSyncResult value)
        {
            if (value.SyncList == null || value.SyncList.Count == 0)
                return null;

            MLDatabase db = MLApplication.MLInstance.DB;

            db.StartTransaction();
            IMCompiledStatement pstmt = db.CompileSql("insert\r\n" + "                                  into webpagesdb."+TBWebPageStorageEntry.TableName +"(id, name, postprocessing, content)\r\n" + "                                  values(:id,:key,:postproc,:content)");
            try
            {
                bool needsReload = false;
                List<string> updatedKeys = new List<string>();

                foreach (MOT.Communication.Datatypes.Sync.MSyncObject mso in value.SyncList)
                {
                    if (mso.Deleted)
                    {
                        db.ExecSql("delete from webpagesdb."+TBWebPageStorageEntry.TableName +" where id=" + mso.Id.ToString());
                        needsReload = true;
                    }
                    else
                    {
                        MOT.Communication.Datatypes.Sync.MWebPageSyncObject wpso = (Communication.Datatypes.Sync.MWebPageSyncObject)mso.Value;
                        // The row with the same name is deleted before the insert, so a page that
                        // comes back under a different id replaces its old row instead of
                        // duplicating the name.
                        db.ExecSql("delete from webpagesdb." + TBWebPageStorageEntry.TableName + " where name='" + mso.Key?.Replace("'", "''") + "'");
                        pstmt.ClearBindings();
                        pstmt.BindInt("id", mso.Id);
                        pstmt.BindString("key", mso.Key);
                        pstmt.BindInt("postproc", wpso.Postprocessing == true ? 1 : 0);
                        pstmt.BindBlob("content", Convert.FromBase64String(wpso.Content));
                        pstmt.ExecuteInsert();
                        TBWebPageStorageEntry entry = new TBWebPageStorageEntry
                        {
                            Id = mso.Id,
                            Name = mso.Key,
                            Content = Convert.FromBase64String(wpso.Content),
                            Postprocessing = wpso.Postprocessing
                        };
                        WebViewCacheManager.Instance.InvalidateCacheLine(entry.Name);
                        updatedKeys.Add(entry.Name);
                    }
                }
                db.CommitTransaction();

                try
                {
                    _SyncEventNotification.Raise(this, new WebViewSynchronizedEvent(updatedKeys));
                    // Deleted pages are not listed in updatedKeys, so Load is run to invalidate
                    // every name still stored.
                    if (needsReload)
                    {
                        Load();
                    }
                }
                catch (Exception e)
                {
                    Log.Logger.error("Error updating WEBVIEW. Try to recover....");
                    Log.Logger.error(e);
                    Load();
                }

                // The server's sync date is stored only after the commit and the notification
                // steps.
                MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), value.LastSyncDate.Value);
            }
            catch (Exception e)
            {
                db.RollbackTransaction();
                throw new Exception(e.Message, e);
            }
            finally
            {
                pstmt.Close();
            }
            return null;
        }

        /// <summary>
        /// Raises the change event with a null list of names instead of specific keys.
        /// </summary>
        public void NotifyAllPagesChanged()
        {
            _SyncEventNotification.Raise(this, new WebViewSynchronizedEvent((IEnumerable<string>)null));
        }

        #endregion
    }

    /// <summary>
    /// One page row of webpagesdb.tbwebpagestorage, built by OnDemandLoad and handed to
    /// WebViewCacheManager as an IWebViewCacheEntry.
    /// </summary>
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class TBWebPageStorageEntry : IWebViewCacheEntry
    {
        public const string TableName = "tbwebpagestorage";

        public TBWebPageStorageEntry()
        {
        }

        private int _Id;

        public int Id
        {
            get { return this._Id; }
            set { this._Id = value; }
        }

        public string Name { get; set; }
        /// <summary>
        /// Holds the page's raw bytes, which AcceptDiffUpdate decodes from the base64 sent by the
        /// server.
        /// </summary>
        [BlobSerialized]
        public byte[] Content { get; set; }
        public bool Postprocessing { get; set; }

        //Do not save, not included in sync transaction
        [Transient(CommTransient = true, DBTransient = true)]
        public bool CanBeCached { get; set; } = true;
    }
}
