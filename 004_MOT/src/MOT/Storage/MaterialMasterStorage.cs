/*
 * Keeps a local SQLite copy of material master records in an attached database aliased matmastdb
 * and refreshes it as a synchronization handler. Accept routes each server result. If the result
 * names a sync file, the file is downloaded and either swapped in whole as the database (name ends
 * in ".db") or streamed record by record into the table. Otherwise the UPDATED and DELETED lists
 * from the result are applied in one transaction, and a follow-up request for the next page may be
 * returned. Initialize recreates the tables, clears the stored sync date and raises NeedFullResync
 * when attaching or creating fails or the table is new.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Serialization;
using Microsoft.Data.Sqlite;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.DB;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Sync;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage {
    /// <summary>
    /// Sync handler for material masters, with state kept in the attached matmastdb file and in the
    /// synchronization dates stored under GetKey().
    /// </summary>
    public class MaterialMasterStorage : ISynchronizationHandler {
        /// <summary>
        /// GetKey returns this same constant, so resetting GetKey() and SQLiteSyncKey resets one
        /// single stored date.
        /// </summary>
        internal const string SQLiteSyncKey = "MATERIAL_MASTER_SQLITE";

        /// <summary>
        /// Set to true on the failure paths and when Initialize finds a new or broken table. Accept
        /// clears it only after the last page of a list-based sync.
        /// </summary>
        public bool NeedFullResync { get; set; }

        /// <summary>
        /// Attaches the platform's matmastdb file under the alias "matmastdb", so later SQL can
        /// qualify the table as matmastdb.tbmaterialmaster.
        /// </summary>
        public MaterialMasterStorage() {
            MLApplication.MLInstance.DB.Attach("matmastdb", MApplication.Instance.Platform.GetDatabasePath("matmastdb.database"));
        }
        
        /// <summary>
        /// Every sync path calls this again before writing, and the SQLite replacement path calls
        /// it after swapping files, so it must be safe to call repeatedly.
        /// </summary>
        public void Initialize() {
            MLDatabase database = MLApplication.MLInstance.DB;

            try {
                // Any exception is swallowed, so a missing table in the MAIN schema does not stop
                // initialization.
                MLApplication.MLInstance.DB.DropTable("MAIN.TBMATERIALMASTER");
            } catch (Exception) {
            }

            // Holds the last failure from the attach or create steps. Any non-null value at the
            // end triggers a reset of the sync dates.
            Exception error = null;

            // AttachOrCleanup goes through the database pool rather than the plain Attach used in
            // the constructor.
            try {
                // It seems that Attach may not work in case the app was closed incorrectly lastime
                database.DatabasePool.AttachOrCleanup("matmastdb", MApplication.Instance.Platform.GetDatabasePath("matmastdb.database"));
            } catch (Exception e) {
                Log.Logger.error(e);
                error = e;
            }

            try {
                // A true result means the table has just been created. It is treated like a
                // failure so the stored date is cleared and the next sync downloads everything.
                if (MLApplication.MLInstance.DB.CreateTable(typeof(MOT.Storage.OM.MaterialMaster), 41)) {
                    error = new Exception("New table, reset sync date");
                }
            } catch (Exception e) {
                error = e;
            }


            // Both calls clear the same key, because GetKey() returns SQLiteSyncKey.
            if (error != null) {
                SynchronizationManager.ResetSynchronizationDate(GetKey());
                SynchronizationManager.ResetSynchronizationDate(SQLiteSyncKey);
                NeedFullResync = true;
            }

            // The local search table is created whatever happened above and does not affect the
            // resync flag.
            MLApplication.MLInstance.DB.CreateTable(typeof(MOT.Storage.OM.MaterialMasterLocalSearch), 3);
        }
        
        public string GetDisplayLabel() {
            return MApplication.Translate("Synchronization.Info.MaterialMasters", "Material masters");
        }
        
        public string GetKey() {
            return SQLiteSyncKey;
        }
        
        public int Frequency() {
            return 1;
        }

        #nullable enable
        /// <summary>
        /// Starts a fresh sync cycle with last id -1 and the stored sync date.
        /// </summary>
        public MSyncRequest CreateSyncRequest() {
            return CreateSyncRequest(lastId:-1);
        }

        /// <summary>
        /// When no date is given, the stored date for this key is read. Accept passes the server's
        /// LastId and LastSyncDate here to request the next page.
        /// </summary>
        private MSyncRequest CreateSyncRequest(int lastId, DateTime? lastDate = null) {
            if (!lastDate.HasValue)
                lastDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey());

            return new() {
                Key = GetKey(),
                LastSyncDate = lastDate,
                LastSyncId = lastId
            };
        }

        /// <summary>
        /// Static, so the value is shared by every instance. It starts at -1.
        /// </summary>
        public static int minLengthFilterForLocalSearch = -1;
        
        /// <summary>
        /// Runs through the platform event mechanism when Accept is called on the UI thread.
        /// ev.Additional is the MMaterialSyncResult that Accept passed to ExecuteEvent.
        /// </summary>
        private EventResult OnAcceptAsFileToBeDownloadedBack(MEvent ev, EventResult param) {
            MMaterialSyncResult syncResult = (MMaterialSyncResult)ev.Additional;

            if (syncResult.SyncFile.EndsWith(".db")) {
                AcceptAsSQLiteFileToBeDownloaded(syncResult);
            } else {
                AcceptAsFileToBeDownloaded(syncResult);
            }

            return null;
        }

        /// <summary>
        /// Replaces the whole matmastdb file with a prebuilt SQLite database downloaded from the
        /// server.
        /// </summary>
        private void AcceptAsSQLiteFileToBeDownloaded(MMaterialSyncResult syncResult) {
            if (!syncResult.SyncFile.EndsWith(".db")) {
                Log.Logger.info("Server has to be redeployed");
                return;
            }

            Log.Logger.info("**************  Downloading file " + syncResult.SyncFile);

            MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
            string serverAddress = MLApplication.MLInstance.Preferences.SelectedServerAddress;

            // Removes any temporary file left under the same name before a new one is created.
            MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(syncResult.SyncFile);

            try {
                // Downloads with the current user's name, profile and session token from the
                // selected server, and reports progress through OnServerFileDownloadProgress.
                using (var tmpFile = MApplication.Instance.Platform.FileSystemService.CreateTmpFile(syncResult.SyncFile)) {
                    // Download resource file
                    MLApplication.MLInstance.CreateHttpFileDownloader(tmpFile.Stream)
                        .Download(serverAddress, userInfo.Username, userInfo.Profile, userInfo.SessionToken, syncResult.SyncFile, "sync",
                            OnServerFileDownloadProgress);

                    // The write stream is closed and cleared before Replace receives the file
                    // path, so the download is finished on disk when the swap happens.
                    tmpFile.Stream.Dispose();
                    tmpFile.Stream = null;

                    Log.Logger.info("MaterialMasters downloaded. Creating now local database");
                    var ms3 = DateTime.Now;

                    var mldb = MLApplication.MLInstance.DB;
                    try {
                        // On success the stored date moves to the server's LastSyncDate, if one
                        // was sent. On failure the error is logged and the date is cleared so the
                        // next sync starts over.
                        mldb.Replace("matmastdb", tmpFile.Path);
                        if (syncResult.LastSyncDate != null) {
                            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(this.GetKey(), syncResult.LastSyncDate.Value);
                        }
                        Log.Logger.info("MaterialMasters local database created in " + (DateTime.Now - ms3).TotalSeconds + " seconds");
                    } catch (Exception ex) {
                        Log.Logger.error(ex);
                        SynchronizationManager.ResetSynchronizationDate(GetKey());
                    }
                }
            } finally {
                // Always deletes the temporary file and re-runs Initialize. If the swapped-in file
                // lacks the expected table, the table is created and the date is reset.
                MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(syncResult.SyncFile);
                this.Initialize();
            }
        }

        /// <summary>
        /// Streams a serialized record file into the existing table instead of replacing the
        /// database file.
        /// </summary>
        private void AcceptAsFileToBeDownloaded(MMaterialSyncResult syncResult) {
            // Runs first so the attachment and table exist before the insert path reads the index
            // list and writes rows.
            this.Initialize();

            MUserInfo userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
            string serverAddress = MLApplication.MLInstance.Preferences.SelectedServerAddress;
            MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(syncResult.SyncFile);

            try {
                using (var tmpFile = MApplication.Instance.Platform.FileSystemService.CreateTmpFile(syncResult.SyncFile)) {
                    // Download resource file
                    MLApplication.MLInstance.CreateHttpFileDownloader(tmpFile.Stream)
                        .Download(serverAddress, userInfo.Username, userInfo.Profile, userInfo.SessionToken, syncResult.SyncFile, "sync",
                            OnServerFileDownloadProgress);

                    MLDatabase mldb = MLApplication.MLInstance.DB;

                    // The download leaves the stream at its end, so it is rewound for the
                    // deserializer.
                    tmpFile.Stream.Position = 0;

                    IMCompiledStatement cs = null;
                    try {
                        // On failure the date is cleared and NeedFullResync is set, then the
                        // transaction is rolled back and the exception is rethrown. cs is only
                        // non-null when the insert returned, so only then is it closed here.
                        cs = insertFromFileToCache(mldb, syncResult.LastSyncDate, tmpFile);
                    } catch (Exception ex) {
                        Log.Logger.error(ex);
                        SynchronizationManager.ResetSynchronizationDate(SQLiteSyncKey);
                        NeedFullResync = true;
                        mldb.RollbackTransaction();
                        throw;
                    } finally {
                        cs?.Close();
                    }
                }
            } finally {
                MApplication.Instance.Platform.FileSystemService.RemoveTmpFile(syncResult.SyncFile);
            }
        }

        /// <summary>
        /// Starts a transaction, empties the target, drops every index on the table, and compiles
        /// one insert statement. It then deserializes the file, binding and inserting each record
        /// from a callback, and commits. The four indexes are rebuilt after the commit. The
        /// compiled statement is returned so the caller can close it.
        /// </summary>
        private IMCompiledStatement insertFromFileToCache(MLDatabase mldb, DateTime? lastSyncDate, MOTFileInfo fileInfo) {
            // Only the exact parameter value "1" selects the filtered mode.
            var useFilteredCache = "1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE"));
            IMCompiledStatement NativeCs = null;
            IDatabase sqliteDB = mldb.StartTransaction();
            try {
                // In filtered mode the material master manager's Clean runs instead of deleting
                // every row.
                if (useFilteredCache) {
                    MLApplication.MLInstance.MaterialMasterManager.Clean();
                } else {
                    sqliteDB.ExecSql("delete from matmastdb.tbmaterialmaster");
                }

                // Index names are collected first and dropped only after the cursor is disposed.
                var indexnames = new List<string>();
                using (IMCursor v = mldb.ExecuteQuery("PRAGMA index_list(tbmaterialmaster)")) {
                    while (v.Next()) {
                        indexnames.Add(v.GetString("name"));
                    }
                }

                foreach (var index in indexnames) {
                    // Single quotes in the index name are doubled so it can be written as a quoted
                    // SQL name.
                    mldb.ExecSql("drop index '" + index.Replace("'", "''") + "'");
                }

                // In filtered mode "insert or replace" lets incoming rows overwrite rows that
                // Clean kept. Otherwise a plain insert runs on the emptied table. The column list
                // and the :parameters must match name for name with the Bind calls in the
                // callback.
                NativeCs = sqliteDB.CompileSql((useFilteredCache ? "insert or replace into tbmaterialmaster (" : "insert into tbmaterialmaster (") + @"
                                            Id,
                                            BoId,
                                            SerialNumberManaged,
                                            Description,
                                            MaterialKey,
                                            ExternalId2,
                                            UnitPrice,
                                            UnitOfMeasure,
                                            Managed,
                                            Purchaseable,
                                            Consumable,
                                            StockOnly,
                                            Type,
                                            CustomerMainGroup,
                                            CustomerGroup,
                                            CustomerSubGroup,
                                            CurrentGroup,
                                            Value,
                                            addinfo1,
                                            addinfo2,
                                            addinfo3,
                                            addinfo4,
                                            addinfo5,
                                            addinfo6,
                                            addinfo7,
                                            addinfo9,
                                            addinfo10,
											addinfo13,
                                            active,
                                            BackflowTracing,
                                            BatchNrManaged,
                                            CentralWhAvailable,
                                            CreditCustomerNote,
                                            CustomerInventory,
                                            ErrorDescriptionRequired,
                                            FinancialTracking,
                                            FirmwareNumber,
                                            LocalWhAvailable,
                                            PriceGroupCurrency,
                                            ScrappingAllowed,
                                            SplitValueRequired,
                                            Substituted,
                                            ReplacementMatID,
                                            Expired,
                                            ActivateWhenNoStock,
                                            TagManaged,
                                            UnitOfMeasureId,
                                            PriceValue) 
                                        values (:Id,
                                            :BoId,
                                            :SerialNumberManaged,
                                            :Description,
                                            :MaterialKey,
                                            :ExternalId2,
                                            :UnitPrice,
                                            :UnitOfMeasure,
                                            :Managed,
                                            :Purchaseable,
                                            :Consumable,
                                            :StockOnly,
                                            :Type,
                                            :CustomerMainGroup,
                                            :CustomerGroup,
                                            :CustomerSubGroup,
                                            :CurrentGroup,
                                            :Value,
                                            :addinfo1,
                                            :addinfo2,
                                            :addinfo3,
                                            :addinfo4,
                                            :addinfo5,
                                            :addinfo6,
                                            :addinfo7,
                                            :addinfo9,
                                            :addinfo10,
											:addinfo13,
                                            :active,
                                            :BackflowTracing,
                                            :BatchNrManaged,
                                            :CentralWhAvailable,
                                            :CreditCustomerNote,
                                            :CustomerInventory,
                                            :ErrorDescriptionRequired,
                                            :FinancialTracking,
                                            :FirmwareNumber,
                                            :LocalWhAvailable,
                                            :PriceGroupCurrency,
                                            :ScrappingAllowed,
                                            :SplitValueRequired,
                                            :Substituted,
                                            :ReplacementMatID,
                                            :Expired,
                                            :ActivateWhenNoStock,
                                            :TagManaged,
                                            :UnitOfMeasureId,
                                            :PriceValue
                                    )");

                var ms2 = DateTime.Now;

                DateTime last = DateTime.Now;
                int progress = 0;
                int total = 0;
                // The deserializer starts with one MBinaryMaterialMaster in its pool and reports
                // both single records and the enclosing list to the callback.
                LowMemoryBinaryDeserialization binDeser = new LowMemoryBinaryDeserialization();
                binDeser.AddPoolItem(new MBinaryMaterialMaster());
                binDeser.AddNotificationCallbackType(typeof(MBinaryMaterialMaster));
                binDeser.AddNotificationCallbackType(typeof(List<MBinaryMaterialMaster>));
                // The list notification only sets the expected total. Each record notification
                // binds one row, inserts it and updates progress.
                binDeser.ObjectCreationCallback = (value) => {
                    if (value is List<MBinaryMaterialMaster>) {
                        // Capacity, not Count, is used as the expected number of records for the
                        // percentage.
                        total = ((List<MBinaryMaterialMaster>)value).Capacity;
                        return;
                    }

                    progress++;
                    MBinaryMaterialMaster mat = value as MBinaryMaterialMaster;
                    NativeCs.BindInt("Id", mat.Id);
                    NativeCs.BindInt("boId", mat.BoId);
                    NativeCs.BindInt("SerialNumberManaged", mat.SerialNumberManaged ? 1 : 0);
                    NativeCs.BindString("Description", mat.Description);
                    NativeCs.BindString("MaterialKey", mat.MaterialKey);
                    NativeCs.BindString("ExternalId2", mat.ExternalId2);
                    // A null unit price is stored as 0.
                    NativeCs.BindDecimal("UnitPrice", mat.Unitprice != null ? (decimal)mat.Unitprice : 0);
                    NativeCs.BindString("UnitOfMeasure", mat.UnitOfMeasure);
                    NativeCs.BindInt("Managed", mat.Managed ? 1 : 0);
                    NativeCs.BindInt("Purchaseable", mat.Purchaseable ? 1 : 0);
                    NativeCs.BindInt("Consumable", mat.Consumable ? 1 : 0);
                    NativeCs.BindInt("StockOnly", mat.StockOnly ? 1 : 0);
                    NativeCs.BindString("Type", mat.Type);
                    NativeCs.BindString("CustomerMainGroup", mat.MainGroup);
                    NativeCs.BindString("CustomerGroup", mat.Group);
                    NativeCs.BindString("CustomerSubGroup", mat.SubGroup);
                    NativeCs.BindString("CurrentGroup", mat.CurrentGroup);
                    NativeCs.BindBlob("Value", mat.SerializedValue);
                    NativeCs.BindString("addinfo1", mat.AddInfo1);
                    NativeCs.BindString("addinfo2", mat.AddInfo2);
                    NativeCs.BindString("addinfo3", mat.AddInfo3);
                    NativeCs.BindString("addinfo4", mat.AddInfo4);

                    NativeCs.BindInt("active", mat.Active ? 1 : 0);

                    // The SerializedValue blob is itself deserialized into an MMaterialMaster to
                    // fill the extended columns. If it is not one, those parameters stay unbound
                    // for this row.
                    var binaryDeserializer = new EvviRel.AppBase.Serialization.BinaryDeserialization();
                    using (var array_stream = new MemoryStream(mat.SerializedValue)) {
                        var twMat = binaryDeserializer.Deserialize(array_stream, null) as MMaterialMaster;

                        if (twMat != null) {
                            NativeCs.BindString("addinfo5", twMat.AddInfo5);
                            NativeCs.BindString("addinfo6", twMat.AddInfo6);
                            NativeCs.BindString("addinfo7", twMat.AddInfo7);
                            NativeCs.BindString("addinfo9", twMat.AddInfo9);
                            NativeCs.BindString("addinfo10", twMat.AddInfo10);
                            NativeCs.BindString("addinfo13", twMat.AddInfo13);
                            NativeCs.BindInt("BackflowTracing", twMat.BackflowTracing ? 1 : 0);
                            NativeCs.BindInt("BatchNrManaged", twMat.BatchNrManaged ? 1 : 0);
                            // Nullable flags keep their null as SQL NULL, so 1, 0 and unknown stay
                            // distinct.
                            if (twMat.CentralWhAvailable != null) {
                                NativeCs.BindInt("CentralWhAvailable", (bool)twMat.CentralWhAvailable ? 1 : 0);
                            } else {
                                NativeCs.BindNull("CentralWhAvailable");
                            }
                            NativeCs.BindInt("CreditCustomerNote", twMat.CreditCustomerNotice ? 1 : 0);
                            NativeCs.BindInt("CustomerInventory", twMat.CustomerInventoryRelevant ? 1 : 0);
                            NativeCs.BindInt("ErrorDescriptionRequired", twMat.ErrorDesc ? 1 : 0);
                            NativeCs.BindInt("FinancialTracking", twMat.FinancialTrack ? 1 : 0);
                            NativeCs.BindString("FirmwareNumber", twMat.FwNumber);
                            if (twMat.LocalWhAvailable != null) {
                                NativeCs.BindInt("LocalWhAvailable", (bool)twMat.LocalWhAvailable ? 1 : 0);
                            } else {
                                NativeCs.BindNull("LocalWhAvailable");
                            }
                            NativeCs.BindString("PriceGroupCurrency", twMat.PriceCurrency);
                            NativeCs.BindInt("ScrappingAllowed", twMat.ScrappingAllowed);
                            NativeCs.BindInt("SplitValueRequired", twMat.SplitValueManaged ? 1 : 0);
                            NativeCs.BindInt("Substituted", twMat.Substituted ? 1 : 0);
                            if (twMat.ReplacementMatID != null) {
                                NativeCs.BindInt("ReplacementMatID", (int)twMat.ReplacementMatID);
                            } else {
                                NativeCs.BindNull("ReplacementMatID");
                            }
                            NativeCs.BindInt("Expired", twMat.Expired ? 1 : 0);
                            NativeCs.BindInt("ActivateWhenNoStock", twMat.ActivateWhenNoStock ? 1 : 0);
                            NativeCs.BindInt("TagManaged", twMat.TagNumberManaged ? 1 : 0);
                            NativeCs.BindInt("UnitOfMeasureId", twMat.UnitOfMeasureId);
                            NativeCs.BindString("PriceValue", twMat.Unitprice2);
                        }
                    }

                    // The bindings are cleared after each insert so values from one record do not
                    // carry into the next. The object is then returned to the pool for the
                    // deserializer to reuse.
                    NativeCs.ExecuteInsert();
                    NativeCs.ClearBindings();
                    binDeser.AddPoolItem(value);

                    // Updates the message at most about every 100 ms. The percentage uses integer
                    // division before conversion, so 250 of 1000 gives 25 and 1 of 3 gives 33. A
                    // total of 0 becomes 1 to avoid dividing by zero.
                    if ((DateTime.Now - last).TotalMilliseconds > 100) {
                        last = DateTime.Now;
                        if (total == 0)
                            total = 1;
                        decimal p = 100 * progress / total;
                        MApplication.Instance.SetProgressMessage(string.Format("Locally store materials {0}%", Math.Round(p, 0)));
                    }
                };

                // Drives the whole callback loop and returns once the file has been read.
                binDeser.Deserialize(fileInfo.Stream, null);

                MApplication.Instance.SetProgressMessage(null);
                // The stored date moves forward only when the server sent one.
                if (lastSyncDate != null) {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(SQLiteSyncKey, lastSyncDate.Value);
                }
                Log.Logger.info("TIME NEEDED TO STORE " + progress + " MaterialMasters: " + (DateTime.Now - ms2).TotalMilliseconds);
            } finally {
                // The commit runs in the finally block, whether or not the body threw.
                sqliteDB.CommitTransaction();
            }

            // The indexes are rebuilt after the commit, outside the transaction, on id,
            // description, externalid2 and materialkey.
            mldb.ExecSql("CREATE INDEX matmastdb.MaterialMaster_ID on tbmaterialmaster(id);");
            mldb.ExecSql("CREATE INDEX matmastdb.MaterialMaster_Description on tbmaterialmaster(description);");
            mldb.ExecSql("CREATE INDEX matmastdb.MaterialMaster_ExternalId2 on tbmaterialmaster(externalid2);");
            mldb.ExecSql("CREATE INDEX matmastdb.MaterialMaster_MaterialKey on tbmaterialmaster(materialkey);");

            // The caller owns this statement and closes it.
            return NativeCs;
        }

        /// <summary>
        /// For example, 512 of 2048 bytes gives 100 * 512 / 2048 = 25, shown as "Download materials
        /// 25%". A total of 0 becomes 1.
        /// </summary>
        private void OnServerFileDownloadProgress(long progress, long total) {
            if (total == 0) {
                total = 1;
            }

            decimal p = (100 * progress) / total;

            MApplication.Instance.SetProgressMessage(MApplication.Translate("Synchronization.Info.DownloadMaterials", "Download materials") + " " +
                                                          Math.Round(p, 0) + "%");
        }

        /// <summary>
        /// Returns the next request to send, or null when this key needs no further page. Every
        /// file-based result returns null.
        /// </summary>
        public MSyncRequest Accept(MSyncResult syncResult) {
            MSyncRequest nextRequest = null;

            MMaterialSyncResult materialSyncResult = syncResult as MMaterialSyncResult;
            if (materialSyncResult == null) {
                return null;
            }

            if (materialSyncResult.SyncFile != null) {
                // On the UI thread the download is handed to the platform event mechanism. Off it,
                // the work runs directly, choosing the SQLite or stream path by the ".db" ending.
                if (MApplication.Instance.Platform.IsUIThread()) {
                    MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnAcceptAsFileToBeDownloadedBack, null), materialSyncResult);
                } else {
                    if (materialSyncResult.SyncFile.EndsWith(".db")) {
                        AcceptAsSQLiteFileToBeDownloaded(materialSyncResult);
                    } else {
                        AcceptAsFileToBeDownloaded(materialSyncResult);
                    }
                }

                return null;
            }

            // A result with no SyncList or an empty one ends the cycle without touching the stored
            // date.
            if (materialSyncResult == null || materialSyncResult.SyncList == null || materialSyncResult.SyncList.Count == 0) {
                return null;
            }

            ICollection updated = null;
            IEnumerable<int> deleted = null;

            // Only the "UPDATED" and "DELETED" keys are read, and any other key is ignored.
            // Cast<int> is lazy, so the ids are converted only when Any and Join enumerate them.
            foreach (var syncObject in materialSyncResult.SyncList) {
                switch (syncObject.Key) {
                    case "UPDATED":
                        updated = syncObject.Value as ICollection;
                        break;

                    case "DELETED":
                        deleted = ((IEnumerable)syncObject.Value).Cast<int>();
                        break;
                }
            }

            MLDatabase mldb = MLApplication.MLInstance.DB;
            CompiledInsertOrReplaceStatement cs = null;
            var ms1 = DateTime.Now;
            try {
                // Runs before the transaction starts. A newly created table clears the stored date
                // here.
                this.Initialize();
                cs = new CompiledInsertOrReplaceStatement(mldb.StartTransaction(), typeof(OM.MaterialMaster));
                if (deleted != null && deleted.Any()) {
                    // Deletions run before updates, so an id listed in both ends up present with
                    // the updated values.
                    mldb.ExecSql($"DELETE FROM matmastdb.tbmaterialmaster WHERE id IN ({string.Join(",", deleted.Select(id => id))})");
                }
                if (updated != null && updated.Count != 0) {
                    // One row object is reused and overwritten for each item before binding.
                    OM.MaterialMaster mm = new OM.MaterialMaster();
                    foreach (object mat in updated) {
                        // Each item is expected to be an MMaterialMaster, because its Id is read
                        // right away.
                        MMaterialMaster mat2 = mat as MMaterialMaster;
                        MApplication.Instance.SetProgressMessage(string.Format("Handling material master item {0}", mat2.Id));
                        mm.AssigMaterialMaster(mat2);
                        cs.BindValues(mm);
                        cs.ExecuteInsertOrReplace();
                    }

                    // A page with items and a positive LastId leads to another request. For
                    // example, LastId 500 yields a request with LastSyncId 500 and the same
                    // LastSyncDate. Otherwise the progress message is cleared.
                    if (updated.Count > 0 && materialSyncResult.LastId > 0) {
                        nextRequest = CreateSyncRequest(materialSyncResult.LastId, materialSyncResult.LastSyncDate);
                        MApplication.Instance.SetProgressMessage(string.Format("Loading next page of material masters..."));
                    } else {
                        MApplication.Instance.SetProgressMessage(null);
                    }
                }

                mldb.CommitTransaction();
                Log.Logger.info("TIME NEEDED TO STORE " + (updated != null ? updated.Count : 0) + " MaterialMasters: " + (DateTime.Now - ms1).TotalMilliseconds);
            } catch (DatabaseException dbe) {
                mldb.RollbackTransaction();
                if (dbe.ErrorCode == 11) {
                    SynchronizationManager.ResetSynchronizationDate(this.GetKey());
                    NeedFullResync = true;
                }

                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();

                throw new SilentException(dbe.Message);
            } catch (Exception ex) {
                mldb.RollbackTransaction();
                throw;
            } finally {
                cs?.Close();
            }

            // The stored date and NeedFullResync change only after the last page. If paging stops
            // in the middle, the next cycle starts again from the earlier stored date.
            if (nextRequest == null) {
                if (materialSyncResult.LastSyncDate != null) {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(this.GetKey(), materialSyncResult.LastSyncDate.Value);
                }
                NeedFullResync = false;
            }

            return nextRequest;
        }

        /// <summary>
        /// Applies locally supplied changes with the same delete-then-upsert steps as Accept. Null
        /// or empty arguments skip their step. Unlike Accept, it leaves the stored sync date
        /// unchanged on success.
        /// </summary>
        public void AddMaterialMasterListToMaterialDB(List<IMaterialMaster>? materialMastersToAdd, IEnumerable<int>? materialMasterToDelete) {
            MLDatabase mldb = MLApplication.MLInstance.DB;
            CompiledInsertOrReplaceStatement cs = null;
            var ms1 = DateTime.Now;
            try {
                this.Initialize();
                cs = new CompiledInsertOrReplaceStatement(mldb.StartTransaction(), typeof(MaterialMaster));
                if (materialMasterToDelete != null && materialMasterToDelete.Any()) {
                    mldb.ExecSql($"DELETE FROM matmastdb.tbmaterialmaster WHERE id IN ({string.Join(",", materialMasterToDelete.Select(id => id))})");
                }
                if (materialMastersToAdd != null && materialMastersToAdd.Count != 0) {
                    var centralMaterialMaster = new MaterialMaster();
                    foreach (var mat in materialMastersToAdd) {
                        MApplication.Instance.SetProgressMessage($"Handling material master item {mat.Id}");
                        centralMaterialMaster.AssigMaterialMaster(mat);
                        cs.BindValues(centralMaterialMaster);
                        cs.ExecuteInsertOrReplace();
                    }
                    MApplication.Instance.SetProgressMessage(null);
                }
                mldb.CommitTransaction();
                Log.Logger.info($"TIME NEEDED TO STORE {(materialMastersToAdd != null ? materialMastersToAdd.Count : 0)} MaterialMasters: {(DateTime.Now - ms1).TotalMilliseconds}");
            } catch (DatabaseException dbe) {
                mldb.RollbackTransaction();
                if (dbe.ErrorCode == 11) {
                    SynchronizationManager.ResetSynchronizationDate(this.GetKey());
                    NeedFullResync = true;
                }
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();
                throw new SilentException(dbe.Message);
            } catch (SqliteException sqliteException) {
                mldb.RollbackTransaction();
                Log.Logger.error($"{this}: {sqliteException}");
                SynchronizationManager.ResetSynchronizationDate(this.GetKey());
                NeedFullResync = true;
                MLApplication.MLInstance.PostponeExecuteBack(() => MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(GetKey()));
                throw new SilentException(sqliteException.Message);
            } catch (Exception ex) {
                mldb.RollbackTransaction();
                throw;
            } finally {
                cs?.Close();
            }
        }
    }
}
