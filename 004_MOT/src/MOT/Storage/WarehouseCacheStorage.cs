/*
 * Keeps a local cache of the server's warehouse list in tbwarehouse and plugs it into
 * synchronization under the key "WAREHOUSES". Initialize must be called first: it creates the
 * table, registers the key and subscribes to database events, so the table is recreated whenever
 * the database is created. Sync fetches the list through the logistics manager and replaces the
 * whole table in one transaction. GetWarehouses and the lookup methods then query the cached rows
 * with SQL built from their parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.DB;
using MOT.Sql.warehousing;
using MOT.Storage.OM;
using MOT.Synchronization;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    public class WarehouseCacheStorage : IQuerySyncHandler
    {
        public const string SyncKey = "WAREHOUSES";

        //singleton
        private static WarehouseCacheStorage _instance = null;

        public static WarehouseCacheStorage Instance
        {
            // The instance is created lazily, on first access.
            get { return _instance == null ? (WarehouseCacheStorage._instance = new WarehouseCacheStorage()) : _instance; }
        }

        protected WarehouseCacheStorage()
        { }

        public void Initialize()
        {
            this.CreateTables();
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RegisterSynchronizationKey(WarehouseCacheStorage.SyncKey);
            MLApplication.MLInstance.DB.DatabaseEventNotification += OnDBEvent;
        }
        
        protected void CreateTables()
        {
            // When CreateTable reports true, the sync date is reset so the next Sync pulls the
            // full warehouse list.
            if (MLApplication.MLInstance.DB.CreateTable(typeof(Warehouse), 13)) MOT.Synchronization.SynchronizationManager.ResetSynchronizationDate(WarehouseCacheStorage.SyncKey);
        }

        private void OnDBEvent(object sender, DatabaseEvent e)
        {
            if (e.EventType == DatabaseEventType.DatabaseCreate) this.CreateTables();
        }
        
        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.Warehouses", "Warehouses");
        }

        public string GetKey()
        {
            return WarehouseCacheStorage.SyncKey;
        }

        public void Sync(bool forced, object pars)
        {
            // Users without the logistics grant skip synchronization entirely.
            if (!MLApplication.MLInstance.UserGrants.CanLOGISTICS_ENABLED(false)) return;
            var serverData = MLApplication.MLInstance.LogisticsManager.GetWarehouseList();
            // Item1 is the warehouse list and Item2 is the sync date to store. An empty list
            // leaves the cached rows and the stored sync date unchanged.
            WarehouseCacheStorage.Synchronize(serverData.Item1);
            if (serverData.Item1.Any())
            {
                MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(WarehouseCacheStorage.SyncKey, serverData.Item2.Value);
            }
        }
        
        /// <summary>
        /// A null or empty list returns without touching the table. Otherwise every row is deleted
        /// and each warehouse is saved inside one transaction. On any failure the error is logged,
        /// the transaction is rolled back so the old rows remain, and the exception is rethrown.
        /// </summary>
        public static void Synchronize(List<IWarehouse> warehouses)
        {
            if (warehouses == null || !warehouses.Any()) return;
            MLDatabase db = MLApplication.MLInstance.DB;
            try
            {
                db.StartTransaction();
                db.DeleteAll<Warehouse>();
                foreach (var whs in warehouses)
                {
                    db.Save(new Warehouse(whs));
                }
                db.CommitTransaction();
            }
            catch(Exception ex)
            {
                Log.Logger.error(ex.Message);
                db.RollbackTransaction();
                throw;
            }
        }

        public List<Warehouse> Find(int[] ids)
        {
            return MLApplication.MLInstance.DB.ExecuteQuery<Warehouse>(ids, 200, 0);
        }

        public static IEnumerable<Warehouse> GetWarehouses(string filter, bool? managed = null, bool? purchaseEbabled = null, bool? consumptionEnabled = null, bool defaultFirstValue = false, int? boid = null, int? maxResult = 100, int? offset = 0 ,string slDirection = null,string slRestriction = null,string orderByField = null)
        {
            var db = MLApplication.MLInstance.DB;
            if (!db.TableExists("tbwarehouse"))
            {
                return Enumerable.Empty<Warehouse>();
            }
            var sb = new StringBuilder();
            // The first condition handles the tri-state managed flag. With null it becomes "1 = 1
            // OR managed = 0", which matches every row. With true it becomes "0 = 1 OR managed =
            // 1", and with false "0 = 1 OR managed = 0".
            sb.AppendFormat("SELECT * FROM {0} WHERE ({1} = 1 OR managed = {2})", "tbwarehouse", (managed == null ? 1 : 0), ((managed ?? false) ? 1 : 0));
            if (!string.IsNullOrEmpty(filter))
                sb.AppendFormat(" AND (upper(name1) LIKE upper('%{0}%') OR upper(description) LIKE upper('%{0}%'))", filter.Replace("'", "''"));
            if (boid != null)
                sb.AppendFormat(" AND boid = {0} ", boid);
            if (purchaseEbabled.HasValue)
                sb.AppendFormat(" AND PurchasingEnabled = {0} ", purchaseEbabled.Value ? 1 : 0);
            if (consumptionEnabled.HasValue)
                sb.AppendFormat(" AND ConsumptionEnabled = {0} ", consumptionEnabled.Value ? 1 : 0);

            // slRestriction and slDirection are inserted verbatim after IN, so callers must pass a
            // complete SQL list such as "(1,2)".
            if(!slRestriction.IsNullOrEmpty())
                sb.Append($" AND stockrestriction in {slRestriction} ");

            if (!slDirection.IsNullOrEmpty())
                sb.Append($" AND sldirection in {slDirection} ");

            // orderByField is appended as raw SQL. When it is null, rows are ordered by sequence.
            if (orderByField != null)
                sb.AppendFormat(" ORDER BY " + orderByField);
            else
                sb.AppendFormat(" ORDER BY sequence");

            var sql = sb.ToString();
            // maxResult and offset are passed through for paging, with defaults of 100 and 0.
            List<Warehouse> warehouses = db.ExecuteQuery<Warehouse>(sql, maxResult, offset);

            // The placeholder entry is inserted after paging, so the result can hold up to
            // maxResult + 1 items, with the placeholder at index 0.
            if (defaultFirstValue)
            {
                warehouses.Insert(0, new DefaultWarehouseEntry());
            }

            return warehouses;
        }

        /// <summary>
        /// Passing default leaves the purchasing and consumption filters as null, so neither column
        /// is constrained.
        /// </summary>
        public static IEnumerable<Warehouse> GetWarehouses(string filter, bool? managed = null, bool defaultFirstValue = false, int? boid = null, int? maxResult = 100)
        {
            return GetWarehouses(filter, managed, default, default, defaultFirstValue, boid, maxResult);
        }

        public static IEnumerable<Warehouse> GetWarehouses(string filter)
        {
            return GetWarehouses(filter, null, null, null, false, null, null);
        }

        public Warehouse GetWarehouseByExternalId(string externalId)
        {
            // Quotes are doubled. A null externalId yields "externalid = ''".
            string sql = string.Format("SELECT * FROM {0} WHERE externalid = '{1}'", "tbwarehouse", externalId?.Replace("'", "''"));
            return MLApplication.MLInstance.DB.ExecuteQuerySingle<Warehouse>(sql);
        }

        public Warehouse GetWarehouseById(string id)
        {
            // The id is compared as a quoted string literal, with its quotes doubled.
            string sql = string.Format("SELECT * FROM {0} WHERE ID = '{1}'", "tbwarehouse", id?.Replace("'", "''"));
            return MLApplication.MLInstance.DB.ExecuteQuerySingle<Warehouse>(sql);
        }
    }

    /// <summary>
    /// Placeholder warehouse with Id -1 and a translated "Select warehouse" description.
    /// GetWarehouses puts it first when defaultFirstValue is set.
    /// </summary>
    [IgnoreAsBean]
    public class DefaultWarehouseEntry : Warehouse
    {
        public DefaultWarehouseEntry()
        {
            Id = -1;
            Description = MApplication.Translate("DefaultWarehouseEntry", "Select warehouse");
        }
    }
}
