/*
 * Loads storage locations and material demands for logistics screens, reading warehouses from
 * WarehouseCacheStorage and the van stock from VanstockStorage. Location lists put the van first
 * when asked and order warehouses by Name1. LoadMaterialDemands runs one MultipleQueryRequest,
 * then links lines to material masters and demands in memory. The virtual validators and hooks let
 * subclasses change behavior; in this class the validators accept everything and the hooks do
 * nothing.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.ViewModel;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Query;
using MOT.Sql;
using MOT.Sql.sync;
using MOT.Sql.warehousing;
using MOT.Sql.warehousing.delivery;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Utils;
using MOT.ViewModel;
using MOT.ViewModel.AvailabilityCheck;
using System;
using System.Collections.Generic;
using System.Linq;
using Log = EvviRel.AppBase.Log;
using MOT.Synchronization;

namespace MOT.Managers
{
    public class LogisticsManager
    {
        public bool UserCanCreateInventoryTask { get; set; }

        public LogisticsManager()
        {
        }

        /// <summary>
        /// Accepts every used material here; subclasses override this to reject entries.
        /// </summary>
        public virtual bool ValidateUsedMaterial(UsedMaterial used)
        {
            return true;
        }

        public virtual bool ValidateReturnedMaterial(ReturnedMaterial returned)
        {
            return true;
        }

        /// <summary>
        /// Delegate slot set from outside; this class never invokes it.
        /// </summary>
        public Func<MReturnedMaterial, bool> CheckReturnedMaterialValidity { get; set; }

        public virtual ObservableRangeCollection<StorageLocation> GetStorageLocations(string filter = null, bool includeVan = false, int? boId = default(int?))
        {
            ObservableRangeCollection<StorageLocation> locations = new ObservableRangeCollection<StorageLocation>();
            // The van goes first and is outside the sort, which orders only warehouses by Name1
            // using a culture-sensitive, case-sensitive comparison.
            if (includeVan)
            {
                if (VanstockStorage.Instance.Vanstock != null)
                    locations.Add(VanstockStorage.Instance.Vanstock);
            }
            List<Warehouse> warehouses = WarehouseCacheStorage.GetWarehouses(filter, boid: boId, offset: 0).ToList();
            warehouses.Sort((w1, w2) => string.Compare(w1.Name1, w2.Name1));
            locations.AddRange(warehouses);

            return locations;
        }

        public virtual ObservableRangeCollection<StorageLocation> GetStorageLocationsByDirectionAndRestriction(string filter = null, int? boId = default(int?), string slDirection = null, string slRestriction = null)
        {
            ObservableRangeCollection<StorageLocation> locations = new ObservableRangeCollection<StorageLocation>();

            // No van here; inactive warehouses are dropped after the query and before sorting.
            List<Warehouse> warehouses = WarehouseCacheStorage.GetWarehouses(filter, boid: boId, slDirection: slDirection, slRestriction: slRestriction).Where(w => w.Active).ToList();
            warehouses.Sort((w1, w2) => string.Compare(w1.Name1, w2.Name1));
            locations.AddRange(warehouses);

            return locations;
        }

        public virtual ObservableRangeCollection<WarehouseSummary> GetStorageLocationsAsWarehouseSummary
           (string filter = null, bool includeVan = false, int? boId = default(int?), int? maxResult= 100, int? offset = 0, string orderByField = null)
        {
            ObservableRangeCollection<WarehouseSummary> locations = new ObservableRangeCollection<WarehouseSummary>();
            if (includeVan)
            {
                if (VanstockStorage.Instance.Vanstock != null)
                    locations.Add(new WarehouseSummary(VanstockStorage.Instance.Vanstock));
            }
            // Paging happens in the query, then only that page is re-sorted by Name1. So
            // orderByField decides which rows land on a page but not their final order. With
            // includeVan set, the van comes on top of up to maxResult warehouses.
            List<Warehouse> warehouses = WarehouseCacheStorage.GetWarehouses(filter, boid: boId, maxResult: maxResult, offset: offset, orderByField: orderByField).ToList();
            warehouses.Sort((w1, w2) => string.Compare(w1.Name1, w2.Name1));
            locations.AddRange(warehouses.Select(x => new WarehouseSummary(x)));

            return locations;
        }

        public virtual int GetStorageLocationsAsWarehouseSummaryCount
           (string filter = null, bool includeVan = false, int? boId = default(int?))
        {
            int total = 0;
            if (includeVan)
            {
                if (VanstockStorage.Instance.Vanstock != null)
                    total++;
            }
            // A very large maxResult counts every matching warehouse, plus one for the van, giving
            // the unpaged size of the summary list for the same filter and boId.
            List<Warehouse> warehouses = WarehouseCacheStorage.GetWarehouses(filter, boid: boId, maxResult: 9999999, offset: 0).ToList();
            total += warehouses.Count;
            return total;
        }

        public virtual int? GetDefaultStorageLocationId()
        {
            int? dwarehousenumber = SmallStuffStorage.Instance.Get<int?>("DEFAULT_WAREHOUSE");
            // Both null and 0 mean no default warehouse, so 0 becomes null.
            if (dwarehousenumber != null && dwarehousenumber != 0)
            {
                return Convert.ToInt32(dwarehousenumber);
            }
            return null;
        }

        /// <summary>
        /// Synchronous call that loads the warehouse list and returns it together with its last synchronization date
        /// </summary>
        public virtual (List<IWarehouse> Warehouses, DateTime? LastSyncDate) GetWarehouseList()
        {
            // Passes the stored WAREHOUSES synchronization date and no row limit. The returned
            // date is that of the last row, or null when no rows come back.
            QueryList<QrWarehouses> data = QrWarehouses.GetListSynchrounous<QrWarehouses>(MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate("WAREHOUSES"),maxRec:int.MaxValue);
            return (data.ToList<IWarehouse>(), data.LastOrDefault()?.SynchronizationDate);
        }

        public List<IMaterialDemand> LoadMaterialDemands(int? srcSlId, int? destSlId = null, int synchAlsoThumb = 0)
        {
            MultipleQueryRequest qr = new MultipleQueryRequest();
            // Master rows are filtered by source and optional destination storage location. The
            // sub-requests fetch the lines, their material masters and delivery task info.
            qr.MasterRequest = QrMaterialDemand.GetQueryRequest(srcSlId, destSl: destSlId);
            QueryRequest subReq = QrMaterialDemandLine.GetQueryRequest(maxRec: int.MaxValue);
            subReq.GenerateIDParameter = true;
            qr.AddSubRequest<QrMaterialDemandLine>(subReq);
            qr.AddSubRequest<QrDemandLineMaterialMaster>(QrDemandLineMaterialMaster.GetQueryRequest(synchAlsoThumb: synchAlsoThumb, maxRec: int.MaxValue));
            qr.AddSubRequest<QrDeliveryLineTaskInfo>(QrDeliveryLineTaskInfo.GetQueryRequest(maxRec: int.MaxValue));
            // This hook runs before Execute, so a subclass can add its own sub-requests to the
            // same request.
            AddMaterialDemandSubRequst(qr);
            qr.Execute();
            List<IMaterialDemand> list = new List<IMaterialDemand>();
            QueryList<QrMaterialDemand> masterResult = qr.GetMasterResult<QrMaterialDemand>();
            QueryList<QrMaterialDemandLine> demandResults = qr.GetQueryList<QrMaterialDemandLine>();
            QueryList<QrDemandLineMaterialMaster> materialMasterResults = qr.GetQueryList<QrDemandLineMaterialMaster>();
            QueryList<QrDeliveryLineTaskInfo> taskInfoResults = qr.GetQueryList<QrDeliveryLineTaskInfo>();
            // Walks backwards because lines without a material master are removed inside the loop;
            // a forward index would skip the element after each removal.
            for (int i = demandResults.Count - 1; i >= 0; i--)
            {
                QrMaterialDemandLine dr = demandResults[i];
                QrDemandLineMaterialMaster mm = materialMasterResults.FirstOrDefault(x => x.Id == dr.MaterialMasterId);
                dr.MaterialMaster = mm;

                if (dr.MaterialMaster == null)
                {
                    Log.Logger.error("no material master for demand line " + dr.Id);
                    demandResults.Remove(dr);
                }
                else
                    dr.Manufacturer = mm.Manufacturer;
            }

            foreach (IMaterialDemand md in masterResult)
            {
                // Lines are matched by master_id, with a linear search per demand. A demand
                // without lines is not given a new DemandLines list.
                var linesQuery = demandResults.Where(x => x.master_id == md.Id);
                if (linesQuery.Any())
                {
                    md.DemandLines = new List<IMaterialDemandLine>();
                    md.DemandLines.AddRange(linesQuery.Select(x => (IMaterialDemandLine)x));
                }
                // The first task info row for this demand, or null.
                md.TaskInfo = taskInfoResults.FirstOrDefault(x => x.master_id == md.Id);
                list.Add(md);

                // Runs once per demand after it is linked and added, and gets the executed request
                // so it can read extra sub-results.
                UpdateMaterialDemand(md, qr);
            }

            return list;
        }

        /// <summary>
        /// Empty here; an override adds sub-requests before execution.
        /// </summary>
        protected virtual void AddMaterialDemandSubRequst(MultipleQueryRequest mqr)
        {
            return;
        }

        /// <summary>
        /// Empty here; an override adjusts each loaded demand.
        /// </summary>
        protected virtual void UpdateMaterialDemand(IMaterialDemand d, MultipleQueryRequest mqr)
        {
            return;
        }

    }
}
