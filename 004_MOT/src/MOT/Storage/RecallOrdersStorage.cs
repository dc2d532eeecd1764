/*
 * Keeps a local database copy and an in-memory, Id-sorted list of recall orders with their lines,
 * shared through one instance. Initialize creates the two tables and fills the list from them
 * once. A cleared database empties the list and makes the next Initialize reload. Sync asks the
 * server for orders and lines changed since the last sync date, saves orders with state 10,
 * deletes the others inside one transaction, and then moves the sync date forward. Update,
 * FinishRecallOrder and SetActiveRecallOrder change single orders locally. The nested result
 * handler resets the sync date and forces a new sync when an asynchronous call reports an error.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.DB;
using MOT.Query;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.Sql.sync;
using MOT.Storage;
using System;
using System.Linq;
using MOT.Communication.Datatypes;
using MOT.Communication;

namespace MOT.Storage
{
    /// <summary>
    /// Synchronization for Recall orders (recall pickings)
    /// </summary>
    public class RecallOrdersStorage : IQuerySyncHandler
    {
        /// <summary>
        /// Provides generic application Sync menu UI with texts for this store
        /// </summary>
        /// <returns></returns>
        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.RecallOrders", "Recall orders");
        }
        /// <summary>
        /// Returns store identification string
        /// </summary>
        /// <returns></returns>
        public string GetKey()
        {
            // This key ties the store to its own synchronization date in the
            // SynchronizationManager; InitializeDbTable, Sync and the result handler all read or
            // reset that date through it.
            return "RECALL_ORDERS";
        }
        /// <summary>
        /// Creates the tables and loads the recall orders if not yet done
        /// </summary>
        public void Initialize()
        {
            // When Load returns false, _initialized stays false, so a later call tries again, for
            // example once the user has the recall grant or the material master table exists.
            if (!_initialized)
            {
                InitializeDbTable();
                _initialized = Load();
            }
        }
        private bool _initialized = false;

        private static RecallOrdersStorage _Instance;

        /// <summary>
        /// Singleton accessor
        /// </summary>
        public static RecallOrdersStorage Instance
        {
            get
            {
                // Created on first access; the constructor also subscribes to database events, so
                // a database clear reaches this instance.
                if (_Instance == null)
                {
                    _Instance = new RecallOrdersStorage();
                }
                return _Instance;
            }
        }

        private RecallOrdersStorage()
        {
            RecallOrders = new ObservableRangeCollection<RecallOrder>();
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBEvent;
        }

        private void OnDBEvent(object sender, DatabaseEvent e)
        {
            // Resetting _initialized makes the next Initialize recreate the tables and reload,
            // instead of keeping orders from before the clear.
            if (e.EventType == MOT.DB.DatabaseEventType.DBCleared)
            {
                RecallOrders.Clear();
                _initialized = false;
            }
        }
        private void InitializeDbTable()
        {
            var db = MLApplication.MLInstance.DB;
            // The non-short-circuit | runs both CreateTable calls even when the first returns
            // true; if either returns true, the sync date goes back to DateTime.MinValue so the
            // next Sync requests everything instead of only changes.
            if (db.CreateTable(typeof(RecallOrder), 3) | db.CreateTable(typeof(RecallOrderLine), 4))
            {
                MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), DateTime.MinValue);
            }
        }

        private bool Load()
        {
            // Without the recall grant the list is emptied and false is returned, so the store
            // counts as not loaded and Initialize will try again.
            if (!MLApplication.MLInstance.UserGrants.CanRECALL_ORDERS(false))
            {
                RecallOrders?.Clear();
                return false;
            }
            MLDatabase db = MLApplication.MLInstance.DB;
            // Lines are read with a join on the material master, so that table must exist first;
            // otherwise nothing is loaded and the store stays uninitialized.
            if (!db.TableExists("matmastdb.tbmaterialmaster"))
            {
                return false;
            }
            lock (RecallOrders)
            {
                // Notifications are paused while the list is rebuilt, and Changed raises them once
                // at the end.
                RecallOrders.CollectionChangedActive = false;
                // Load orders
                RecallOrders.Set(db.ExecuteQuery<RecallOrder>($"Select * from tbrecallorder order by id",100,0));
                // Load order lines
                var sql = db.BuildJoinSelect(typeof(RecallOrderLine), typeof(MaterialMaster));
                var lines = db.ExecuteQuery<RecallOrderLine>(sql, 100, 0);
                foreach (var ro in RecallOrders)
                {
                    // Each order gets its own collection of the lines whose RecallOrderId matches
                    // its Id, sorted by LineNr; an order with no lines gets an empty collection.
                    ro.Lines = new ObservableRangeCollection<RecallOrderLine>(lines.Where(x => x.RecallOrderId == ro.Id).OrderBy(x => x.LineNr));
                }
                RecallOrders.Set(RecallOrders.OrderBy(x => x.Id).ToList());
                RecallOrders.CollectionChangedActive = true;
                RecallOrders.Changed();
            }
            return true;
        }

        /// <summary>
        /// Sync method using MultiQueryRequest as all other
        /// </summary>
        /// <param name="forced"></param>
        /// <param name="pars"></param>
        public void Sync(bool forced, object pars)
        {
            if (!MLApplication.MLInstance.UserGrants.CanRECALL_ORDERS(false))
            {
                return;
            }

            Instance.Initialize();


            MLDatabase db = MLApplication.MLInstance.DB;
            // This is DateTime.MinValue right after the tables were created, which makes the
            // requests cover all data.
            DateTime sinceDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey());
            MultipleQueryRequest mqr = new MultipleQueryRequest();
            mqr.MasterRequest = global::MOT.Sql.QrFakeMultipleMaster.sql.QrFakeMultipleMaster.GetQueryRequest();
            var recalls = RecallOrders.Select(x => x.Id).ToList();
            // With no local orders, -1 is sent as the only id, so the order request never gets an
            // empty id list.
            if (!recalls.Any()) recalls.Add(-1);
            mqr.AddSubRequest<QrRecallOrderNew>(QrRecallOrderNew.GetQueryRequest(sinceDate, recalls.ToArray()));
            mqr.AddSubRequest<QrRecallOrderLine>(QrRecallOrderLine.GetQueryRequest(sinceDate));
            // Both sub-requests run in one synchronous call, and their results are then read back
            // by query type.
            mqr.ExecuteSync();
            var allRecall = mqr.GetQueryList<QrRecallOrderNew>();
            var allRecallLines = mqr.GetQueryList<QrRecallOrderLine>();
            try
            {
                db.StartTransaction();
                RecallOrders.CollectionChangedActive = false;
                foreach (QrRecallOrderNew qrRO in allRecall)
                {
                    // Any state other than 10 removes the order row, its lines and the list entry;
                    // for example, an order returned with state 20 is deleted locally even if it
                    // was never stored.
                    if (qrRO.STATE != 10)
                    {
                        // Not open, delete
                        db.ExecSql(string.Format("delete from {0} where id={1}", "tbrecallorder", qrRO.ID));
                        db.ExecSql(string.Format("delete from {0} where RecallOrderId={1}", "tbrecallorderline", qrRO.ID));
                        RecallOrders.RemoveAll(x => x.Id == qrRO.ID);
                    }
                    else
                    {
                        var ro = new RecallOrder();
                        ro.Id = qrRO.ID;
                        ro.Address = qrRO.ADDRESS;
                        // ExpectedFulfillDateTime is set only when the server sends a value;
                        // otherwise it keeps the new object's default.
                        if (qrRO.EXPECTEDFULFILTIME.HasValue)
                        {
                            ro.ExpectedFulfillDateTime = qrRO.EXPECTEDFULFILTIME.Value;
                        }
                        db.Save(ro);
                        // Lines
                        ro.Lines = new ObservableRangeCollection<RecallOrderLine>();
                        // Only lines contained in this sync's response are attached to the rebuilt
                        // order and saved.
                        foreach (var line in allRecallLines.Where(x => x.RECALLORDER_ID == ro.Id))
                        {
                            var lineR = new RecallOrderLine();
                            ro.Lines.Add(lineR);
                            lineR.Id = line.ID;
                            lineR.RecallOrderId = line.RECALLORDER_ID;
                            lineR.LineNr = line.LINENUMBER;
                            lineR.Quantity = line.QUANTITY;
                            lineR.SerialNr = line.SERIALNUMBER;
                            lineR.BatchNr = line.BATCHNR;
                            lineR.MaterialMasterId = line.MATERIAL_ID;
                            db.Save(lineR);
                        }

                        // Remove then Add replaces any older in-memory copy with the same Id, so
                        // each order appears once; the sort after the loop restores Id order.
                        RecallOrders.RemoveAll(x => x.Id == ro.Id);
                        RecallOrders.Add(ro);
                    }
                }
                RecallOrders.Set(RecallOrders.OrderBy(x => x.Id).ToList());
                RecallOrders.CollectionChangedActive = true;
                // Changed is queued for the UI thread rather than raised on the syncing thread.
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    RecallOrders.Changed();
                });
                db.CommitTransaction();

            }
            catch (Exception e)
            {
                // The store is marked uninitialized so the next Initialize reloads the list from
                // the rolled-back database, discarding the in-memory edits made before the
                // failure.
                _initialized = false;
                db.RollbackTransaction();
                EvviRel.AppBase.Log.Logger.error(e);
                throw;
            }
            // This line is reached only after a successful commit, because the catch rethrows; a
            // failed sync therefore keeps the old date and retries the same range.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), DateTime.Now);
        }


        /// <summary>
        /// After adding or removing orders, Load, Sync, Update and FinishRecallOrder re-sort this
        /// list by Id.
        /// </summary>
        public ObservableRangeCollection<RecallOrder> RecallOrders { get; private set; }


        /// <summary>
        /// Completes a RecallOrder. Deletes it locally
        /// </summary>
        public void FinishRecallOrder(RecallOrder ro)
        {
            var db = MLApplication.MLInstance.DB;
            // Lines are deleted before their order, both by ro.Id; this method itself makes no
            // server call.
            db.ExecSql($"DELETE FROM {"tbrecallorderline"} WHERE RecallOrderId IN ({ro.Id})");
            db.ExecSql($"DELETE FROM {"tbrecallorder"} WHERE id IN ({ro.Id})");
            RecallOrders.RemoveAll(x => x.Id == ro.Id);
            RecallOrders.CollectionChangedActive = true;
            RecallOrders.Set(RecallOrders.OrderBy(x => x.Id).ToList());
            MApplication.Instance.PostponeExecuteInUI(RecallOrders.Changed);
        }
        /// <summary>
        /// Sets whether a Recall order is active or not
        /// </summary>
        /// <param name="ro"></param>
        public void SetActiveRecallOrder(RecallOrder ro)
        {
            var db = MLApplication.MLInstance.DB;
            // Only the chosen row is written with Active=1. In memory every other order gets
            // Active false, so at most one loaded order is active afterwards.
            db.ExecSql("update tbrecallorder set Active=1 where id = " + ro.Id);
            foreach (var item in RecallOrders)
            {
                item.Active = item.Id == ro.Id;
            }
        }
        /// <summary>
        /// A successful result does nothing. An error resets the recall sync date to
        /// DateTime.MinValue and forces an immediate sync so the full order set is fetched again,
        /// then logs the error and shows its message.
        /// </summary>
        public class FinishRecallOrderResultHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
            {
                if (exception != null)
                {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(Instance.GetKey(), DateTime.MinValue);
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(SynchSetParameter.FromKey(Instance.GetKey()));
                    EvviRel.AppBase.Log.Logger.error(exception);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                }
            }
        }

        /// <summary>
        /// Replaces one order: its rows in both tables are deleted, then ro and each of its lines
        /// are saved in the same transaction, and the list entry with that Id is swapped for ro.
        /// </summary>
        internal void Update(RecallOrder ro)
        {
            var db = MLApplication.MLInstance.DB;
            try
            {
                db.StartTransaction();
                lock (RecallOrders)
                {
                    try
                    {
                        // Delete
                        db.ExecSql($"DELETE FROM {"tbrecallorderline"} WHERE RecallOrderId IN ({ro.Id})");
                        db.ExecSql($"DELETE FROM {"tbrecallorder"} WHERE id IN ({ro.Id})");
                        RecallOrders.CollectionChangedActive = false;
                        RecallOrders.RemoveAll(x => x.Id == ro.Id);
                        // Store
                        db.Save(ro);
                        foreach (var line in ro.Lines)
                            db.Save(line);
                        RecallOrders.Add(ro);
                        RecallOrders.Set(RecallOrders.OrderBy(x => x.Id).ToList());
                    }
                    finally
                    {
                        // Notifications are turned back on and Changed is raised even when a save
                        // throws, so the list is never left with notifications off.
                        RecallOrders.CollectionChangedActive = true;
                        RecallOrders.Changed();
                    }
                }

                db.CommitTransaction();

            }
            catch (Exception e)
            {
                db.RollbackTransaction();
                EvviRel.AppBase.Log.Logger.error(e);
                throw;
            }

        }
    }
}
