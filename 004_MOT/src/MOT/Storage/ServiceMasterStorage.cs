/*
 * Pulls changed service masters from the server since the last stored synchronization date and
 * writes them into the local service master table. Initialize creates the table and registers the
 * handler, resetting the synchronization date if the table was rebuilt. Sync runs the query
 * synchronously and parses the results. Inside a transaction it deletes the inactive ids, inserts
 * or replaces the active ones and moves the synchronization date forward. A database error rolls
 * everything back and forces a new synchronization round.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Db;
using ch.evvirel.mlogistics.core;
using MOT.DB;
using MOT.Synchronization;
using MOT.Query;
using MOT.Sql;
using MOT.Sql.servicemaster;
using MOT.Storage.OM;
using MOT.Query;

namespace MOT.Storage
{
    public class ServiceMasterStorage : IQuerySyncHandler
    {
        internal const string SyncKey = "ServiceMaster";

        public void Initialize()
        {
            // CreateTable reports whether the table was rebuilt; a rebuilt table is empty, so the
            // synchronization date is reset below to fetch every row again.
            bool rebuilt = MLApplication.MLInstance.DB.CreateTable(typeof(ServiceMaster), 13);

            MLApplication.MLInstance.MOTModel.SynchronizationManager.RegisterQueryHandler(this);

            if (rebuilt)
            {
                SynchronizationManager.ResetSynchronizationDate(SyncKey);
            }
        }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.ServiceMasters", "Service masters");
        }

        public string GetKey()
        {
            return SyncKey;
        }

        public int Frequency()
        {
            return 1;
        }

        /// <summary>
        /// Virtual so a subclass can build another query; this one asks for changes since the
        /// stored synchronization date, passing 10000 as a limit.
        /// </summary>
        protected virtual QueryRequest GetQueryRequest()
        {
            return QrServiceMaster.GetQueryRequest(MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(SyncKey), null, null, null, 10000, false);
        }

        public void Sync(bool forced, object pars)
        {
            MOT.Communication.Datatypes.Sync.MSyncResult result = new MOT.Communication.Datatypes.Sync.MSyncResult();
            result.SyncList = new System.Collections.Generic.List<MOT.Communication.Datatypes.Sync.MSyncObject>();

            var qr = GetQueryRequest();
            var m = qr.executeSync();

            QueryList<QrServiceMaster> queryList = BaseClass.ParseResultList<QrServiceMaster>(m);
            // On an empty result the method returns before any transaction, so the synchronization
            // date stays unchanged.
            if (queryList == null || !queryList.Any())
            {
                return;
            }
            MLDatabase db = MLApplication.MLInstance.DB;
            try
            {
                IDatabase transaction = db.StartTransaction();

                var deleted = queryList.Where(x => !x.Active);
                if (deleted.Any())
                {
                    // Inactive rows are deleted by their ids in one statement, for example ids 4
                    // and 9 give "id IN (4,9)".
                    db.ExecSql(string.Format("DELETE FROM {0} WHERE id IN ({1})", "tbservicemaster", string.Join(",", deleted.Select(x => x.Id))));
                }
                // Compiled once against the transaction and reused for every active row, binding
                // new values before each execution.
                CompiledInsertOrReplaceStatement insertOrReplaceStatement = new CompiledInsertOrReplaceStatement(transaction, typeof(ServiceMaster));
                var created = queryList.Where(x => x.Active);
                if (created.Any())
                {
                    foreach (QrServiceMaster e in created)
                    {
                        insertOrReplaceStatement.BindValues(new ServiceMaster(e));
                        insertOrReplaceStatement.ExecuteInsertOrReplace();
                    }
                }

                // Takes the SyncDate of the last result row, so the next query continues from that
                // point; the date is saved before the commit and only takes effect if no exception
                // follows.
                MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), queryList.Last().SyncDate);

                db.CommitTransaction();
            }
            catch (DatabaseException ex)
            {
                db.RollbackTransaction();
                // For error code 11 only, the synchronization date is also reset, so the next run
                // fetches everything from the start.
                if (ex.ErrorCode == 11)
                {
                    SynchronizationManager.ResetSynchronizationDate(GetKey());
                }
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();
                // Wrapped in a SilentException that carries only the message of the database
                // error.
                throw new SilentException(ex.Message);
            }
            catch (Exception)
            {
                db.RollbackTransaction();
                throw;
            }
        }

        public void ResetSyncDateTime()
        {
            // Setting the date to DateTime.MinValue makes the next query ask for all service
            // masters.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), DateTime.MinValue);
        }
    }
}
