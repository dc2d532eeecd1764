/*
 * Keeps the code map table in a separate database file attached under the name codemapdb, and
 * plugs it into synchronization under the key CODE_MAP. CreateSyncRequest sends the stored sync
 * date. Accept takes the server's answer naming a .db file, downloads it to a temporary file,
 * swaps it in as codemapdb with db.Replace and records the new date. Initialize reattaches the
 * file and makes sure the table exists; it runs at construction, after each DBCleared event and at
 * the end of every Accept that reaches the download. The query methods read rows back as
 * CodeMapRow, CodeMapEntry or MLOVEntry lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.DB;
using MOT.Synchronization;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    public class CodeMapStorage : ISynchronizationHandler
    {
        public CodeMapStorage()
        {
            Initialize();
            // From here on, every DBCleared event reattaches the file and resets the CODE_MAP sync
            // date through OnDBEvent.
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBEvent;
        }


        public string GetKey()
        {
            return "CODE_MAP";
        }
                

        /// <summary>
        /// Other event types are ignored; after a clear, the next CreateSyncRequest carries the
        /// reset date instead of the one stored before the clear.
        /// </summary>
        private void OnDBEvent(object sender, DatabaseEvent e)
        {
            if (e.EventType != DatabaseEventType.DBCleared)
                return;
            Initialize();
            SynchronizationManager.ResetSynchronizationDate(GetKey());
        }

        public void Initialize()
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            // An attach failure is only logged, so InitializeDbTable still runs and table creation
            // is attempted either way.
            try
            {
                const string attachedDBKey = "codemapdb";
                db.DatabasePool.AttachOrCleanup(attachedDBKey, MApplication.Instance.Platform.GetDatabasePath($"{attachedDBKey}.database"));
            }
            catch (Exception ex) 
            {
                Log.Logger.error(ex);
            }

            InitializeDbTable();
        }

        private void InitializeDbTable()
        {
            // The codemapdb prefix places the table in the attached file rather than in the main
            // database.
            const string attachedTableName = "codemapdb.tbcodemap";

            MLDatabase db = MLApplication.MLInstance.DB;

            try
            {
                string sql = $@"CREATE TABLE {attachedTableName}
                       (id  INTEGER NOT NULL,
                        logicname VARCHAR2(100 ) NOT NULL,
                        field1 VARCHAR2(100 ),
                        field2 VARCHAR2(100 ), 
                        field3 VARCHAR2(100 ),
                        field4 VARCHAR2(100 ),
                        field5 VARCHAR2(100 ),
                        field6 VARCHAR2(100 ),
                        field7 VARCHAR2(100 ),
                        field8 VARCHAR2(100 ),
                        field9 VARCHAR2(100 ),
                        field10 VARCHAR2(100 ),
                        codevalue VARCHAR2(100 ) NOT NULL,
                        caption VARCHAR2(1000 ) NOT NULL,
                        additionalinfo VARCHAR2(1000 ) NOT NULL,
                        additionalinfo2 VARCHAR2(1000 ) NOT NULL,
                        additionalinfo3 VARCHAR2(1000 ) NOT NULL,
                        showsequence NUMBER(1) DEFAULT 0 NOT NULL)";

                // CreateTable is given schema version 5; when it returns true, or when it throws,
                // the CODE_MAP sync date is reset.
                if (db.CreateTable(attachedTableName, sql, 5))
                {
                    SynchronizationManager.ResetSynchronizationDate(GetKey());
                }
            }
            catch (Exception)
            {
                SynchronizationManager.ResetSynchronizationDate(GetKey());
            }
        }

        /// <summary>
        /// Runs the full SELECT built by SearchFilter.GetSQL, so the rows carry caption, codevalue
        /// and the filtered columns.
        /// </summary>
        public List<CodeMapRow> GetFiltered(SearchFilter filter)
        {

            var sql = filter.GetSQL();

            return GetFiltered(sql);

        }
        /// <summary>
        /// Any SQL string is accepted; each result row becomes a CodeMapRow, and a null cursor
        /// gives an empty list.
        /// </summary>
        public List<CodeMapRow> GetFiltered(string sql)
        {


            MLDatabase db = MLApplication.MLInstance.DB;

            List<CodeMapRow> result = new List<CodeMapRow>();

            using (var cursor = db.ExecuteQuery(sql))
            {
                if (cursor != null)
                    while (cursor.Next())
                    {

                        result.Add(new CodeMapRow(cursor));
                    }

            }

            return result;

        }

        /// <summary>
        /// Lists the distinct values of one column under the filter's WHERE clause, with that
        /// column used as both caption and code; fieldName goes into the SQL as given.
        /// </summary>
        public List<CodeMapEntry> GetDistinct(string fieldName, SearchFilter filter)
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            var values = new List<CodeMapEntry>();

            var sql = $"select distinct {fieldName} as caption, {fieldName}  as code from tbcodemap {filter.GetWhereClause()}  order by showSequence, caption ";

            using (var cursor = db.ExecuteQuery(sql))
            {
                if (cursor != null)
                {

                    while (cursor.Next())
                    {
                        values.Add(new CodeMapEntry(cursor));
                    }

                }
            }


            return values;
        }

        /// <summary>
        /// Same filter and ordering as GetDistinct, but returns id, caption, codevalue as code and
        /// the three additional info columns for every matching row.
        /// </summary>
        public List<CodeMapEntry> GetLastLOV(SearchFilter filter)
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            var values = new List<CodeMapEntry>();

            var sql = "select id, caption, codevalue  as code,additionalinfo,additionalinfo2,additionalinfo3 from tbcodemap " + filter.GetWhereClause() + "  order by showSequence, caption ";

            using (var cursor = db.ExecuteQuery(sql))
            {
                if (cursor != null)
                {

                    while (cursor.Next())
                    {
                        values.Add(new CodeMapEntry(cursor));
                    }

                }
            }


            return values;
        }


        /// <summary>
        /// Maps each row of the filter's query to an MLOVEntry, taking caption as Text, codevalue
        /// as Code and additionalinfo as Additionalinfo.
        /// </summary>
        public List<MLOVEntry> GetAsLOVEntry(SearchFilter filter)
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            var values = new List<MLOVEntry>();

            var sql = filter.GetSQL();

            using (var cursor = db.ExecuteQuery(sql))
            {
                if (cursor != null)
                {

                    while (cursor.Next())
                    {
                        values.Add(new MLOVEntry
                        {
                            Text = cursor.GetString("caption"),
                            Code = cursor.GetString("codevalue"),                            
                            Additionalinfo = cursor.GetString("additionalinfo")
                        });

                    }

                }
            }

            return values;
        }


        /// <summary>
        /// The date comes from the synchronization manager's store for CODE_MAP, which is the value
        /// the methods above reset and Accept refreshes.
        /// </summary>
        public MSyncRequest CreateSyncRequest()
        {
            return new MSyncRequest
            {
                Key = GetKey(),
                LastSyncDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey())
            };
        }

        private void OnServerFileDownloadProgress(long progress, long total)
        {
            // A zero total is raised to 1 so the division cannot fail.
            if (total == 0) total = 1;

            // The division runs on long integers before conversion, so 512 of 2048 bytes gives 25
            // and any fraction is dropped.
            decimal percentage = 100 * progress / total;

            MApplication.Instance.SetProgressMessage($"Download CodeMap {Math.Round(percentage, 0)} %", true);
        }

        /// <summary>
        /// Every path returns null or throws, so no follow-up request is produced.
        /// </summary>
        public MSyncRequest Accept(MSyncResult syncResult)
        {

            if (syncResult.SyncList == null || syncResult.SyncList.Count == 0)
            {
                Log.Logger.info("CODEMAP SYNC: nothing to be synchronized");
                return null;
            }

            // Only the first sync item is used, and its value must be the name of the file on the
            // server.
            string fileOnServer = syncResult.SyncList[0].Value as string;

            if (fileOnServer == null)
            {
                Log.Logger.info("LOV SYNC: unexpected sync result");
                return null;
            }


            if (!fileOnServer.EndsWith(".db"))   // all other extensions are error message
            {
                Log.Logger.info("Server has to be redeployed");
                return null;
            }


            Log.Logger.info("**************  Downloading file " + fileOnServer);

            var ui = MLApplication.MLInstance.ResourceModel.UserInfo;
            var host = MLApplication.MLInstance.Preferences.SelectedServerAddress;

            // A leftover temporary file with the same name is removed before a new one is created.
            MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(fileOnServer);

            try
            {

                using (MOTFileInfo fileInfo = MApplication.Instance.Platform.FileSystemService.CreateTmpFile(fileOnServer))
                {

                    // Downloads the server file into the temporary file's stream and reports
                    // progress through OnServerFileDownloadProgress.
                    MLApplication.MLInstance.CreateHttpFileDownloader(fileInfo.Stream).Download(host, ui.Username, ui.Profile, ui.SessionToken, fileOnServer, "sync", OnServerFileDownloadProgress);
                    // The stream is closed and cleared before db.Replace opens the file by its
                    // path.
                    fileInfo.Stream.Dispose();
                    fileInfo.Stream = null;

                    Log.Logger.info("LOV downloaded. Creating now local database");

                    DateTime start = DateTime.Now;

                    MLDatabase db = MLApplication.MLInstance.DB;


                    try
                    {

                        // The downloaded file takes the place of the codemapdb database.
                        db.Replace("codemapdb", fileInfo.Path);

                        // The sync date only moves forward when the server sent one; otherwise the
                        // old date stays.
                        if (syncResult.LastSyncDate != null)
                            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), (DateTime) syncResult.LastSyncDate);


                        Log.Logger.info("CodeMap local database created in " + (DateTime.Now - start).TotalSeconds + " seconds");

                    }
                    catch (Exception ex)
                    {
                        Log.Logger.error(ex);
                        // A failed replace is logged and resets the CODE_MAP sync date.
                        SynchronizationManager.ResetSynchronizationDate(GetKey());
                    }
                }


            }
            finally
            {
                // Whether the download and replace succeeded or not, the temporary file is removed
                // and Initialize runs, so codemapdb is attached again and the table is checked.
                MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(fileOnServer);
                Initialize();
            }

            return null;
        }


        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.CodeMap", "Code Map");
        }


        public int Frequency()
        {
            return 1;

        }
    }
}
