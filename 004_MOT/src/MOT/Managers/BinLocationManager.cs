/*
 * Static lookups of bin locations from the local database held by MLApplication.MLInstance.DB.
 * Each query puts its id value straight into the SQL text. GetAllWithMaterialQuantity reads its
 * own cursor so it can pair each bin with the quantity of one material stored there.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Db;
using MOT.Sql.warehousing;
using MOT.Storage.OM;
using MOT.DB;

namespace MOT.Managers
{
    public static class BinLocationManager
    {
        public static IBinLocation GetById(int blId)
        {
            return MLApplication.MLInstance.DB.FindByID<BinLocation>(blId);
        }
        
        public static List<IBinLocation> GetByStorageLocationId(int vsId)
        {
            var db = MLApplication.MLInstance.DB;
            var sqlQuery = $"SELECT * FROM tbbinlocation WHERE storagelocationid = {vsId}";

            // Rows are mapped to BinLocation and cast to the interface type the caller expects.
            return db.ExecuteQuery<BinLocation>(sqlQuery).Cast<IBinLocation>().ToList();
        }

        public static List<BinLocation> GetAll(int maxResults = 100)
        {
            var db = MLApplication.MLInstance.DB;
            var sqlQuery = "SELECT * FROM tbbinlocation";

            // Unlike the other queries, this one passes a row limit to ExecuteQuery, 100 unless
            // the caller gives another.
            return db.ExecuteQuery<BinLocation>(sqlQuery, maxResults);
        }

        public static List<KeyValuePair<IBinLocation, int>> GetAllWithMaterialQuantity(int materialId)
        {
            var result = new List<KeyValuePair<IBinLocation, int>>();
            var db = MLApplication.MLInstance.DB;
            // The implicit join gives one row per inventory item of the material, so a bin holding
            // several such items appears once for each item.
            var sqlQuery = "SELECT bl.*, inv.quantity FROM tbbinlocation bl, tbinventoryitem inv " +
                           $"WHERE bl.id = inv.binlocationid AND inv.materialmasterid = {materialId} ";

            var cursor = db.ExecuteQuery(sqlQuery);
            try
            {
                while (cursor.Next())
                {
                    var materialQuantity = cursor.GetInt("quantity");
                    // Only Id, Name and StorageLocationId are filled; every other BinLocation
                    // field keeps its default value.
                    var binLocation = new BinLocation
                    {
                        Id = cursor.GetInt("ID"),
                        Name = cursor.GetString("name"),
                        StorageLocationId = cursor.GetInt("storagelocationid")
                    };

                    result.Add(new KeyValuePair<IBinLocation, int>(binLocation, materialQuantity));
                }
            }
            finally
            {
                // The cursor is closed even when reading a column throws.
                cursor.Close();
            }

            return result;
        }
    }
}
