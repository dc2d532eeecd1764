/*
 * Keeps the device's current vanstock and its inventory in step with the server, and answers
 * material quantity questions from the local database. Sync fetches the vanstock with its
 * replenishment entries and their material masters; outside new logistics mode it also fetches bin
 * locations. It attaches these children to their parent, gathers stock or inventory records, and
 * hands everything to VanstockStorage.Synchronize. Storage change notifications are re-raised
 * through this manager's event, which SetCurrentVanstock also raises after a committed
 * replacement. A single shared instance is created on first use.
 */
using System;
using System.Collections.Generic;
using MOT.Sql.warehousing;
using MOT.Sql.materialmaster;
using System.Linq;
using MOT.Storage;
using MOT.Query;
using MOT.Sql.sync;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Warehousing;
using ch.evvirel.mlogistics.core;
using MOT.Storage.OM;
using MOT.Synchronization;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.Db;

namespace MOT.Managers
{
    public class VanstockManager: IQuerySyncHandler
    {
        public const string SyncKey = "VANSTOCK";
        /// <summary>
        /// Backing store for StorageEventNotification; raised when VanstockStorage reports a change
        /// and after SetCurrentVanstock commits.
        /// </summary>
        private readonly SmartWeakEvent<EventArgs> StorageEventNotificationEvt = new SmartWeakEvent<EventArgs>();
        private static VanstockManager _Instance;

        public event EventHandler<EventArgs> StorageEventNotification
        {
            add
            {
                StorageEventNotificationEvt.Add(value);
            }
            remove
            {
                StorageEventNotificationEvt.Remove(value);
            }
        }

        /// <summary>
        /// Created lazily through MLApplication's factory method rather than the constructor, so
        /// the application decides which class serves as the instance.
        /// </summary>
        public static VanstockManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = MLApplication.MLInstance.CreateVanstockManager();
                }
                return _Instance;
            }
        }

        public VanstockManager()
        {
            // Relays each storage notification to this manager's subscribers, with this manager as
            // sender and null arguments.
            VanstockStorage.Instance.StorageEventNotification += (object sender, EventArgs args) => { StorageEventNotificationEvt?.Raise(this, null); };
        }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.Vanstock", "Vanstock");
        }

        public string GetKey()
        {
            return SyncKey;
        }

        public int Frequency()
        {
            return 4;
        }

        public virtual void Sync(bool forced, object pars)
        {
            var newLogistics = MLApplication.MLInstance.MOTModel.NewLogistics;
            var vsRequest = new MultipleQueryRequest();
            vsRequest.MasterRequest = QrVanStock.GetQueryRequest();
            // Replenishment entries and their material masters are each requested with a cap of
            // 10000 records.
            var rep = QrReplenishmentEntry.GetQueryRequest(maxRec: 10000);
            rep.GenerateIDParameter = true;
            vsRequest.AddSubRequest<QrReplenishmentEntry>(rep);
            vsRequest.AddSubRequest<QrReplenishmentMaterialMaster>(QrReplenishmentMaterialMaster.GetQueryRequest(0, maxRec: 10000));
            if (!newLogistics)
            {
                vsRequest.AddSubRequest<QrBinLocation>(QrBinLocation.GetQueryRequest());
            }
            vsRequest.Execute();

            // The first key of the CRC response is taken as the vanstock id. With an empty
            // response FirstOrDefault returns a default pair, so the id is 0 and no stock or
            // inventory sync happens below.
            var vanstockId = vsRequest.CrcResponse.FirstOrDefault().Key;

            var vs = vsRequest.GetMasterResult<QrVanStock>();


            List<MSyncObject> invSerialized = null;
            if (vs.Any())
            {
                // Child lists are rebuilt when no CRC was sent, or when the first sent CRC entry
                // differs in id or value from the first received one. Otherwise the vanstock
                // objects keep the lists they arrived with.
                if (!vsRequest.CrcRequest.Any() ||
                    !(vsRequest.CrcRequest.First().Key == vanstockId &&
                     vsRequest.CrcRequest.First().Value == vsRequest.CrcResponse.First().Value))
                {
                    foreach (var stockLoc in vs)
                    {
                        ((IVanstock)stockLoc).ReplenishmentList = new List<IReplenishmentEntry>();
                        ((IVanstock)stockLoc).BinLocations = new List<IBinLocation>();
                    }
                    // Material masters keyed by id; an entry whose material is absent gets a null
                    // MMaterialMaster from TryGetValue.
                    var matMasters = vsRequest.GetQueryList<QrReplenishmentMaterialMaster>().ToDictionary(x => x.Id);
                    foreach (var re in vsRequest.GetQueryList<QrReplenishmentEntry>())
                    {
                        // Children are matched to a parent by Master_id; entries without a parent
                        // are logged and skipped.
                        IVanstock stockLoc = vs.FirstOrDefault(x => x.Id == re.Master_id);
                        if (stockLoc == null)
                        {
                            Logger.error("Synchronized ReplenishmentEntry without corresponding StorageLocation");
                            continue;
                        }
                        matMasters.TryGetValue(re.MaterialMasterId, out var mat);
                        re.MMaterialMaster = mat;
                        stockLoc.ReplenishmentList.Add(re);
                    }
                    foreach (var bl in vsRequest.GetQueryList<QrBinLocation>())
                    {
                        IVanstock stockLoc = vs.FirstOrDefault(x => x.Id == bl.Master_id);
                        if (stockLoc == null)
                        {
                            Logger.error("Synchronized BinLocation without corresponding StorageLocation");
                            continue;
                        }
                        stockLoc.BinLocations.Add(bl);
                    }
                }
            }
            // New logistics syncs stock records for every vanstock id in the CRC response;
            // otherwise only the inventory of the first id is synced. When the id is 0,
            // invSerialized stays null.
            if (vanstockId > 0)
            {
                if (newLogistics)
                {
                    invSerialized = StockStorage.Instance.SyncStocks(vsRequest.CrcResponse.Keys);
                }
                else
                {
                    invSerialized = SyncInventories(vanstockId);
                }
            }

            IVanstock vss = vs.FirstOrDefault();
            // If the server returned no vanstock but one is stored locally and the CRC still named
            // an id, the stored vanstock is passed on instead of null.
            if(vss == null && VanstockStorage.Instance.Vanstock != null && vanstockId > 0)
            {
                vss = VanstockStorage.Instance.Vanstock.ToIVanstock();
            }

            VanstockStorage.Instance.Synchronize(vss, invSerialized);
        }

        /// <summary>
        /// Returns sync objects for a storage location's inventory: one deletion marker per id the
        /// server reported deleted, then one entry per returned inventory with its hash from the
        /// CRC response. Material masters come from MaterialMasterManager first; the ids it cannot
        /// find are fetched together in a single query, with synchAlsoThumb passed through.
        /// </summary>
        protected List<MSyncObject> SyncInventories(int storageLocationId, int synchAlsoThumb = 0)
        {
            var invRequest = new MultipleQueryRequest();
            invRequest.MasterRequest = QrInventory.GetQueryRequest(storageLocationId, maxRec: 10000);
            invRequest.CrcRequest = InventoryStorage.Instance.GetCrc();
            invRequest.ExecuteSync();
            var inv = invRequest.GetMasterResult<QrInventory>();

            var missingMatMasters = new Set<int>();
            foreach (var i in inv)
            {
                var matMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(i.MaterialMasterId);
                if (matMaster != null)
                {
                    i.MaterialMaster = matMaster.Value;
                }
                else
                {
                    missingMatMasters.Add(i.MaterialMasterId);
                }
            }

            //in case that some of the material masters missing we have to query material masters by ids
            if(missingMatMasters.Any())
            {
                GetQrMatMaster(synchAlsoThumb, inv, missingMatMasters);
            }

            var retVal = new List<MSyncObject>();
            foreach (var delId in invRequest.Deleted)
            {
                retVal.Add(new MSyncObject() { Deleted = true, Id = delId });
            }
            foreach (var i in inv)
            {
                retVal.Add(new MSyncObject() { Id = i.Id, Value = i, Hash = invRequest.CrcResponse[i.Id] });
            }

            return retVal;
        }

        /// <summary>
        /// Fills only inventories that still lack a material master; one with no match in the
        /// fetched list stays null.
        /// </summary>
        protected virtual void GetQrMatMaster(int synchAlsoThumb, QueryList<QrInventory> inv, Set<int> missingMatMasters)
        {
            var matMasters = QrMaterialMasterById.GetListSynchrounous<QrMaterialMaster>(ids: missingMatMasters.toArray(), synchAlsoThumb: synchAlsoThumb);
            foreach(var i in inv)
            {
                if(i.MaterialMaster == null)
                {
                    i.MaterialMaster = matMasters.FirstOrDefault(x =>
                                        x.Id == i.MaterialMasterId);
                }
            }
        }

        public Vanstock Vanstock
        {
            get
            {
                return VanstockStorage.Instance.Vanstock;
            }
        }

        /// <summary>
        /// Null when no vanstock is current.
        /// </summary>
        public int? VanstockBoId
        {
            get
            {
                if (VanstockStorage.Instance.Vanstock != null)
                {
                    return VanstockStorage.Instance.Vanstock.BoId;
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces the stored current vanstock inside a database transaction; a null argument
        /// stores null. Listeners are notified only after the commit. On an exception the error is
        /// logged, the transaction is rolled back and no notification is raised.
        /// </summary>
        public void SetCurrentVanstock(IVanstock mvs)
        {
            var mlDatabase = MLApplication.MLInstance.DB;
            try
            {
                mlDatabase.StartTransaction();
                var vanstock = mvs == null ? null : new Vanstock(mvs);
                VanstockStorage.Instance.ReplaceCurrentVanstock(MLApplication.MLInstance.DB, vanstock);
                mlDatabase.CommitTransaction();
                StorageEventNotificationEvt.Raise(this, null);
            }
            catch (Exception ex)
            {
                Logger.error(ex);
                mlDatabase.RollbackTransaction();
            }
        }

        public bool VanInventoryCountStarted()
        {
            return VanstockStorage.Instance.VanInventoryCountStarted();
        }

        /// <summary>
        /// Returns 0 when no vanstock is current or when no inventory item matches, since SUM over
        /// no rows gives NULL. Only the single aggregate row is read.
        /// </summary>
        public int GetMaterialQuantity(int matId)
        {
            if (Vanstock == null)
            {
                return 0;
            }

            var mlDatabase = MLApplication.MLInstance.DB;
            var sql = $@"SELECT sum(i.Quantity) as Quantity from tbinventoryitem i, tbmaterialmaster mm where i.materialmasterid = mm.id and mm.id={matId}";
            using (var cursor = mlDatabase.ExecuteQuery(sql))
            {
                while (cursor.Next())
                {
                    return cursor.IsNull("Quantity") ? 0 : cursor.GetInt("Quantity");
                }
            }

            return 0;
        }

        /// <summary>
        /// Maps material id to total quantity on the van, adding inventory item rows and stock rows
        /// together. For example, 3 in tbinventoryitem and 2 in tbstock for material 7 gives 7 → 5.
        /// Returns an empty dictionary when no vanstock is current; null ids and null sums both
        /// become 0.
        /// </summary>
        public virtual Dictionary<int,int> GetMaterialQuantityOnVan()
        {
            var retVal = new Dictionary<int, int>();
            var mlDatabase = MLApplication.MLInstance.DB;
            if (Instance.Vanstock != null)
            {
                var sql = @"select id as MatId ,sum(quantity) as Quantity
                        from (select i.quantity,mm.id  from tbinventoryitem i, tbmaterialmaster mm where i.materialmasterid = mm.id
                        union all
                        select s.quantity,mm.id from tbstock s, tbmaterialmaster mm  where s.materialmasterid = mm.id)
                        group by MatId";
                using (var cursor = mlDatabase.ExecuteQuery(sql))
                {
                    while (cursor.Next())
                    {
                        var qty = cursor.IsNull("Quantity") ? 0 : cursor.GetInt("Quantity");
                        var matId = cursor.IsNull("MatId") ? 0 : cursor.GetInt("MatId");
                        // Fix for HHM-3921 :: handle duplicate keys correctly
                        try
                        {
                            // Dictionary.Add throws on a repeated id; the catch keeps the first
                            // quantity read for that id and goes on with the next row.
                            retVal.Add(matId, qty);
                        }
                        catch
                        {
                            // nothing to do here
                        }
                    }
                }
            }
            return retVal;
        }
    }
}
