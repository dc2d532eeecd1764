/*
 * Keeps an observable in-memory list of deliveries that mirrors the tbdelivery and tbdeliveryline
 * tables of the application database, and writes changes to both. Initialize must run first. It
 * creates or rebuilds the tables at their expected versions, subscribes to database-create
 * notifications so the tables are rebuilt and the list reloaded for a new database, and fills the
 * list through Load. Synchronize writes a server sync result in one transaction and then reloads.
 * Update, Delete and DeleteLine change single rows and patch the list directly, locking on the
 * collection itself.
 */
using System;
using System.Linq;
using MOT.Communication.Datatypes.Sync;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.DB;
using MOT.Storage.OM;
using EvviRel.AppBase.Utilities;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    public class DeliveriesStorage
    {
        /// <summary>
        /// Also serves as the lock object for list changes in this class. After Load it holds only
        /// deliveries whose statusonmot is below 300, ordered by id.
        /// </summary>
        public ObservableRangeCollection<Delivery> Deliveries { get; }


        public DeliveriesStorage()
        {
            Deliveries = new ObservableRangeCollection<Delivery>();
            // The value is discarded; the line only evaluates the DB property.
            var _ = MLApplication.MLInstance.DB;
        }

        private void OnDBEvent(object sender, DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DatabaseCreate)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Passed as the result-size limit to the delivery query in Load. It stays null until
        /// SetMaxNumberResult is called, and a new value takes effect only on the next Load.
        /// </summary>
        private int? _maxCountDeliveryList;
        public void SetMaxNumberResult(int maxNunmberResult)
        {
            _maxCountDeliveryList = maxNunmberResult;
        }

        /// <summary>
        /// Order matters: Load queries tables that InitializeDbTable has just ensured.
        /// </summary>
        public void Initialize()
        {
            InitializeDbTable();
            Load();
        }

        private void InitializeDbTable()
        {
            var db = MLApplication.MLInstance.DB;
            // Registered once: Initialize runs again on every DatabaseCreate (OnDBEvent), which
            // would otherwise add the handler once more each time.
            db.DatabaseEventNotification -= OnDBEvent;
            db.DatabaseEventNotification += OnDBEvent;

            // Both tables must match, tbdelivery at 8 and tbdeliveryline at 9, and the line table
            // is checked only when the delivery table matches. For example, tbdelivery at 7 or
            // missing (null) gives upToDate false, and both tables are dropped.
            int? v1 = db.TableVersion("tbdelivery");
            int v2 = 8;
            bool upToDate = false;
            if (v1 == v2)
            {
                v1 = db.TableVersion("tbdeliveryline");
                v2 = 9;
                upToDate = v1 == v2;
            }

            if (!upToDate)
            {
                db.DropTable("tbdeliveryline");
                db.DropTable("tbdelivery");
            }

            // CreateTable runs even when the versions match. These numbers must stay in step with
            // the 8 and 9 compared above.
            db.CreateTable(typeof(Delivery), 8);
            db.CreateTable(typeof(DeliveryLine), 9);
        }

        private void Load()
        {
            var db = MLApplication.MLInstance.DB;
            lock (Deliveries)
            {
                // Notifications stay off while the list is replaced and each delivery gets its
                // lines. One Changed is then posted through PostponeExecuteInUI instead of being
                // raised here.
                Deliveries.CollectionChangedActive = false;
                Deliveries.ReplaceRange(db.ExecuteQuery<Delivery>("Select * from tbdelivery where statusonmot <300 order by id", _maxCountDeliveryList, 0));

                foreach (var d in Deliveries)
                {
                    // The line query is appended starting with "and", so the built join select
                    // must already end in a where clause.
                    var selectQuery = db.BuildJoinSelect(typeof(DeliveryLine), typeof(MaterialMaster));
                    d.DeliveryLines = new ObservableRangeCollection<DeliveryLine>(db.ExecuteQuery<DeliveryLine>($"{selectQuery} and tbdeliveryline.deliveryid = {d.Id} order by tbdeliveryline.linenumber", MaxResultsetSize: null, offset: 0));
                }

                Deliveries.CollectionChangedActive = true;
                MApplication.Instance.PostponeExecuteInUI(() => { Deliveries.Changed(); });
            }
        }

        // DATABASE OPERATIONS

        public void Synchronize(MSyncResult sync)
        {
            // For a null or empty list, no transaction is started and no reload happens.
            if (sync.SyncList == null || sync.SyncList.Count == 0)
            {
                return;
            }

            var db = MLApplication.MLInstance.DB;

            try
            {
                db.StartTransaction();

                // Once set, the flag stays true for the rest of the loop. It is passed to
                // HasToBeDeleted and ContinueToNext for every later object and produces one
                // warning after the loop.
                bool deliveryAlreadyUpdated = false;

                foreach (var syncObject in sync.SyncList)
                {
                    var delivery = db.FindById<Delivery>(syncObject.Id);
                    if(delivery != null && delivery.StatusOnMOT != (int)DeliveryStatus.PDA )
                    {
                        deliveryAlreadyUpdated = true;
                    }

                    // With the base hooks, an object flagged Deleted has its row removed and is
                    // skipped. A subclass can return false from ContinueToNext to re-save the
                    // value after deleting it.
                    if (HasToBeDeleted(syncObject, deliveryAlreadyUpdated))
                    {
                        db.ExecSql($"DELETE FROM tbdelivery WHERE id IN ({syncObject.Id})");

                        if (ContinueToNext(deliveryAlreadyUpdated))
                        {
                            continue;
                        }
                    }
                    var mDelivery = syncObject.Value as MDelivery;

                    var dd = Delivery.fromMDelivery(mDelivery);

                    // The server hash is stored on the row, and Update later copies it back from
                    // the stored row.
                    dd.Hash = syncObject.Hash;

                    db.Save(dd);

                    if (dd.DeliveryLines != null)
                    {
                        foreach (var dl in dd.DeliveryLines)
                        {
                            // The line's material master is written before the line itself.
                            db.Create(dl.MaterialMaster, true);
                            db.Save(dl);
                        }
                    }
                }

                if(deliveryAlreadyUpdated)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Warn", "Warn"),
                        MApplication.Translate("DeliveryHasBeenUpdate.LocalDataWillBeLost",
                            "Deliveries Has Been Updated. All Local Data Will Be Lost!"),
                        MessageType.Info);
                }

                // Load runs only after the commit, so the list shows the committed rows.
                db.CommitTransaction();

                Load();
            } catch(Exception e)
            {
                // Any failure rolls back every object of this sync. The error is shown and logged
                // but not rethrown.
                db.RollbackTransaction();
                MLApplication.MLInstance.ShowMessage("Error", MApplication.Translate("DeliveryStorage.ProblemDuringSynchronization", "There was a problem during synchronization:") + e.Message, MessageType.Error);
                Log.Logger.error(e);
            }
        }

        protected virtual bool ContinueToNext(bool deliveryUpdated)
        {
            return true;
        }

        protected virtual bool HasToBeDeleted(MSyncObject mSyncObject, bool deliveryUpdated)
        {
            return mSyncObject.Deleted;
        }

        /// <summary>
        /// Replaces a delivery. It reads the stored row to keep its Hash, deletes the row, then
        /// saves d and each of its lines. d.DeliveryLines must not be null.
        /// </summary>
        internal void Update(Delivery d)
        {
            var db = MLApplication.MLInstance.DB;

            var dd = db.FindById<Delivery>(d.Id);

            db.ExecSql($"DELETE FROM tbdelivery WHERE id IN ({d.Id})");

            lock (Deliveries)
            {
                try
                {
                    Deliveries.CollectionChangedActive = false;
                    Deliveries.RemoveAll((del) => del.Id == d.Id);
                    d.Hash = dd.Hash;

                    db.Save(d);

                    foreach (var dl in d.DeliveryLines)
                    {
                        db.Save(dl);
                    }

                    // A delivery with StatusOnMOT 300 leaves the list. Any other delivery is
                    // re-added and the list is re-sorted by id.
                    if (d.StatusOnMOT != 300)
                    {
                        Deliveries.Add(d);
                    }

                    Deliveries.Sort(DeliveryComparsion);
                }
                finally
                {
                    // Runs even if a save throws, so notifications are re-enabled and Changed is
                    // raised.
                    Deliveries.CollectionChangedActive = true;
                    Deliveries.Changed();
                }
            }
        }

        /// <summary>
        /// If the line's delivery is not in the list, the method returns without saving anything.
        /// SingleOrDefault throws if two listed deliveries share the id.
        /// </summary>
        public void Update(DeliveryLine dl)
        {
            lock (Deliveries)
            {
                var delivery = Deliveries.SingleOrDefault(d => d.Id == dl.DeliveryId);
                if (delivery == null) { return; }

                delivery.DeliveryLines.RemoveAll(line => line.Id == dl.Id);
                // The replacement line is appended at the end, not placed by line number.
                delivery.DeliveryLines.Add(dl);
            }
            var db = MLApplication.MLInstance.DB;
            db.Save(dl);
        }

        /// <summary>
        /// Ascending by Id. For example, 5 against 9 gives -1, and 9 against 5 gives 1.
        /// </summary>
        private static int DeliveryComparsion(Delivery x, Delivery y)
        {
            if (x.Id == y.Id)
            {
                return 0;
            }

            return x.Id > y.Id ? 1 : -1;
        }

        internal void Delete(int deliveryId)
        {
            var db = MLApplication.MLInstance.DB;

            // ID is the primary key
            db.ExecSql($"DELETE FROM tbdelivery WHERE id IN ({deliveryId})");

            lock (Deliveries)
            {
                Deliveries.RemoveAll(d => d.Id == deliveryId);
            }
        }

        /// <summary>
        /// Removes the line from the in-memory delivery, then Update rewrites the delivery and its
        /// remaining lines. The nested lock in Update is on the same object and thread, which C#
        /// lock allows.
        /// </summary>
        internal void DeleteLine(Delivery d, DeliveryLine dl)
        {
            lock (Deliveries)
            {
                d.DeliveryLines.RemoveAll(dll => dll.Id == dl.Id);
                Update(d);
            }
        }
    }
}
