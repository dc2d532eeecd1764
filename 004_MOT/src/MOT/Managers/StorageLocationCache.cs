/*
 * Returns warehouse data: it loads warehouses by id from the database, or gets them from
 * WarehouseCacheStorage, optionally filtered.
 */
using System.Collections.Generic;
using System.Linq;
using MOT.Storage.OM;
using OM = MOT.Storage.OM;

namespace MOT.Managers
{
    public class StorageLocationCache
    {
        public StorageLocationCache()
        {

        }


        public static List<OM.Warehouse> Find(int[] ids)
        {
            return MLApplication.MLInstance.DB.ExecuteQuery<OM.Warehouse>(ids);
        }

        /// <summary>
        /// With defaultFirstValue, a DefaultWarehouseEntry is placed at index 0, ahead of the
        /// filtered warehouses.
        /// </summary>
        public IEnumerable<Warehouse> GetWarehouses(string filter = null, bool defaultFirstValue = false)
        {
            List<Warehouse> whlist = MOT.Storage.WarehouseCacheStorage.GetWarehouses(filter).ToList<Warehouse>();
            if(defaultFirstValue)
            {
                whlist.Insert(0, new Storage.DefaultWarehouseEntry());
            }
            return whlist;
        }
    }
}
