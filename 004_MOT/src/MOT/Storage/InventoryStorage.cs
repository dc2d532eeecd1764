/*
 * Keeps the van's inventory rows in tbinventoryitem and answers stock questions by building SQL
 * text and running it through the application's database object. Checks compare summed inventory
 * quantities with summed quantities in tbusedmaterial, filtered by material, bin location, batch
 * or split value. Searches join inventory with material master and bin location and wrap the
 * result in an outer select that adds a constant vanstockavailable column. Writes go through
 * UpdateQuantity, which adds to a matching row or creates one with a new negative id, or subtracts
 * and deletes a row that reaches zero, then calls VanstockStorage's NotifyStorageChange.
 * ConsolidateInventoryCount replaces every row with counted items inside one transaction.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using MOT.Storage.OM;
using MOT.DB;
using MOT.Managers;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    /// <summary>
    /// Reached through the static Instance property. String arguments are put into SQL text only
    /// after EscapeSql; numeric ids are formatted straight into the text.
    /// </summary>
    public class InventoryStorage
    {
        /// <summary>
        /// Holds the object returned by Instance. It stays null until the first read of Instance.
        /// </summary>
        static InventoryStorage _Instance = null;

        static public InventoryStorage Instance
        {
            get
            {
                // The object comes from the application's CreateInventoryStorage, so the
                // application picks the concrete type; every later read returns that same object.
                if (_Instance == null)
                {
                    _Instance = _Instance = MLApplication.MLInstance.CreateInventoryStorage();
                }
                return _Instance;
            }
        }

        public void Initialize()
        {
            // Asks the database to create the table for the Inventory type, with the 7 passed
            // through as given.
            MLApplication.MLInstance.DB.CreateTable(typeof(Inventory), 7);
        }

        /// <summary>
        /// Throws StorageException when the usage record um cannot be covered by van stock, and
        /// returns normally when it can. The path depends on the material: serial-managed materials
        /// get an existence check only; materials without a bin location are checked against the
        /// whole van; materials with a bin location are checked against that bin, narrowed by batch
        /// and split value where the material manages them.
        /// </summary>
        public void CheckUsedMaterialconsistency(UsedMaterial um)
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            int totalQuantityInVan;
            int totalQuantityUsed;

            // A serial-managed usage that carries a serial number must have quantity 1; for
            // example serial S1 with quantity 2 throws before any query runs.
            if (um.MaterialMaster.SerialNumberManaged)
            {
                if (!string.IsNullOrWhiteSpace(um.SerialNumber) && um.Quantity > 1)
                {
                    throw new StorageException(
                        MApplication.Translate("MaterialConsumption_WrongQuantity", "Material {0} with SN {1} must have quantity 1", 
                            um.MaterialMaster.Description.ToUpper(), um.SerialNumber)
                    );
                }
                // No quantity sums are taken on this path. The first inventory row found for the
                // material must show a positive value in its first column; if there is no row, or
                // that value is not positive, "not found on van" is thrown.
                using (IMCursor cursor = db.ExecuteQuery(string.Format("select * from {0} where materialmasterid = {1}",
                    "tbinventoryitem", um.MaterialMasterId)))
                {
                    if (cursor.Next() && cursor.GetInt(0) > 0)
                    {
                        return;
                    }
                    throw new StorageException(MApplication.Translate("MaterialConsumption_NotEnoughtInVan", "Material {0} not found on van",
                        um.MaterialMaster.Description.ToUpper()));
                }
            }

            // Without a bin location, stock and usage are both summed over every bin on the van.
            if (!um.BinLocationId.HasValue)
            {
                // Van stock here is the total inventory quantity; the used total is subtracted
                // below.
                using (IMCursor cursor = db.ExecuteQuery(string.Format("select sum(quantity) from tbinventoryitem i " +
                        " where materialmasterid = {0}",
                    um.MaterialMasterId)))
                {
                    cursor.Next();
                    totalQuantityInVan = cursor.GetInt(0);
                }

                string sql = string.Format("select sum(quantity) from {0} where materialmasterid = {1}",
                    "tbusedmaterial", um.MaterialMasterId);

                // A record that is already saved (Id > 0) is left out of the used sum, so its old
                // quantity is not counted next to its new one. Example: stock 10, other usages 6,
                // this record saved as 3 and now changed to 4: used is 6, 6 + 4 = 10 is not above
                // 10, so it passes.
                if (um.Id > 0)
                {
                    sql = sql + " and id<>" + um.Id.ToString();
                }

                using (IMCursor cursor = db.ExecuteQuery(sql))
                {
                    cursor.Next();
                    totalQuantityUsed = cursor.GetInt(0);
                }

                // Fails when stock is below used plus requested. Example: stock 5, used 3,
                // requested 3 gives 5 < 6, so it throws "You can add only 5 materials".
                if (totalQuantityInVan < totalQuantityUsed + um.Quantity)
                {
                    var exception = new StorageException(
                            MApplication.Translate("MaterialConsumption_QuantityNotEnoughtInVan", 
                            "You can add only {0} materials",
                            totalQuantityInVan));
                    // The total stock also rides on the exception's Data under "StockOnVan", so
                    // callers can read the number without parsing the translated text.
                    exception.Data.Add("StockOnVan", totalQuantityInVan);
                    throw exception;
                }
            }
            else
            {
                // coalesce makes a bin with no matching rows count as 0 rather than NULL.
                string sql = string.Format("select coalesce(sum(i.quantity),0) from tbinventoryitem i " + 
                    " where i.materialmasterid = {0} and i.binlocationid = {1} ",
                    um.MaterialMasterId, 
                    um.BinLocationId);

                // The batch filter is added only for batch-managed materials; for all others every
                // row in the bin counts, whatever its batch.
                if (um.MaterialMaster.Value.BatchNrManaged)
                    sql += $" and {nameof(Inventory.BatchNumber)} = '{EscapeSql(um.BatchNumber)}'";

                // Likewise, the split value filter applies only when the material manages split
                // values.
                if (um.MaterialMaster.Value.SplitValueManaged)
                    sql += $" and {nameof(Inventory.SplitValue)} = '{um.SplitValue}'";

                using (IMCursor cursor = db.ExecuteQuery(sql))
                {
                    cursor.Next();
                    totalQuantityInVan = cursor.GetInt(0);
                }

                // The usage sum gets the same bin, batch and split filters as the stock sum, so
                // both sides count the same kind of rows.
                sql = string.Format("select sum(quantity) from {0} where materialmasterid = {1} and binlocationid = {2}",
                    "tbusedmaterial", um.MaterialMasterId, um.BinLocationId);

                if (um.MaterialMaster.Value.BatchNrManaged)
                    sql += $" and {nameof(UsedMaterial.BatchNumber)} = '{EscapeSql(um.BatchNumber)}'";

                if (um.MaterialMaster.Value.SplitValueManaged)
                    sql += $" and {nameof(UsedMaterial.SplitValue)} = '{um.SplitValue}'";

                // Same self-exclusion as in the path without a bin, so editing a saved record does
                // not count its old quantity.
                if (um.Id > 0)
                {
                    sql = sql + " and id<>" + um.Id.ToString();
                }

                using (IMCursor cursor = db.ExecuteQuery(sql))
                {
                    cursor.Next();
                    totalQuantityUsed = cursor.GetInt(0);
                }

                // Same test as the path without a bin, but per bin; the message also names the bin
                // by its BinLocationKey.
                if (totalQuantityInVan < totalQuantityUsed + um.Quantity)
                {
                    StorageException exception = new StorageException(
                            MApplication.Translate("MaterialConsumption_QuantityNotEnoughtInVan", "You can add only {0} materials from {1} BinLocation", 
                                totalQuantityInVan, 
                                um.BinLocationKey
                            )
                    );
                    exception.Data.Add("StockOnVan", totalQuantityInVan);
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Guards reporting material as missing: it throws while the van's remaining stock (all
        /// inventory minus all usage) still covers the missing quantity. Example: stock 8, used 5
        /// leaves 3; missing 2 throws "You can still add 3 materials", while missing 4 passes.
        /// </summary>
        public void CheckMissingMaterialOnVan(TaskMissingMaterial mm)
        {
            // A zero missing quantity needs no check.
            if (mm.Quantity == 0)
                return;

            MLDatabase db = MLApplication.MLInstance.DB;

            int totalQuantityInVan;
            int totalQuantityUsed;

            using (IMCursor cursor = db.ExecuteQuery(string.Format("select sum(quantity) from {0} where materialmasterid = {1}",
                "tbinventoryitem", mm.MaterialMasterId)))
            {
                cursor.Next();
                totalQuantityInVan = cursor.GetInt(0);
            }

            // Unlike CheckUsedMaterialconsistency, this sum ignores bin, batch and split value and
            // does not exclude any record.
            string sql = string.Format("select sum(quantity) from {0} where materialmasterid = {1} ",
                "tbusedmaterial", mm.MaterialMasterId);

            using (IMCursor cursor = db.ExecuteQuery(sql))
            {
                cursor.Next();
                totalQuantityUsed = cursor.GetInt(0);
            }

            var calcStock = totalQuantityInVan - totalQuantityUsed;
            if (calcStock >= mm.Quantity)
            {
                throw new StorageException(
                    MApplication.Translate("MaterialConsumption_QuantityStillEnoughtInVan", "You can still add {0} materials", calcStock)
                );
            }
        }

        /// <summary>
        /// Returns a map from material master id to its summed inventory quantity. Ids with no
        /// inventory rows get no entry, and because of the group by each id appears at most once.
        /// </summary>
        public Dictionary<int, int> CalculateMatQuantityOnVanstock(List<int> ids)
        {
            var db = MLApplication.MLInstance.DB;
            var list = new Dictionary<int, int>();

            string sql = string.Format("select sum(quantity),materialmasterid from {0} where materialmasterid IN ( {1} ) group by materialmasterid ",
                "tbinventoryitem", string.Join(",", ids));

            using (IMCursor cursor = db.ExecuteQuery(sql))
            {
                while (cursor.Next())
                {
                    // Column 0 is the sum and column 1 the material id, following the column order
                    // in the select.
                    list.Add(cursor.GetInt(1), cursor.GetInt(0));
                }
            }

            return list;
        }

        /// <summary>
        /// Loads one inventory row by id, joined with its material master. The id filter is
        /// appended with AND, which relies on the built join select already ending in a where
        /// clause.
        /// </summary>
        public Inventory FindInventoryById(int id)
        {
            var db = MLApplication.MLInstance.DB;

            string sql = db.BuildJoinSelect(typeof(Inventory), typeof(MaterialMaster));

            sql += string.Format(" AND {0}.id = {1}",
                "tbinventoryitem", id);

            // The outer select returns every joined column plus a constant 1 named
            // [tbmaterialmaster.vanstockavailable]; the other inventory searches wrap their SQL in
            // the same way.
            sql = string.Format("select *, 1 as [tbmaterialmaster.vanstockavailable] from ({0})", sql);

            return db.ExecuteQuerySingle<Inventory>(sql);
        }

        /// <summary>
        /// Finds inventory rows whose material has the exact key given, joined with material master
        /// and bin location.
        /// </summary>
        public IEnumerable<Inventory> FindByMaterialKey(string key)
        {
            var db = MLApplication.MLInstance.DB;
            string sql = db.BuildJoinSelects(typeof(Inventory), typeof(MaterialMaster), typeof(BinLocation));


            sql += string.Format(" AND {0}.MaterialKey = '{1}'", "matmastdb.tbmaterialmaster", EscapeSql(key));
            sql = string.Format("select *, 1 as [{0}.vanstockavailable] from ({1})", "matmastdb.tbmaterialmaster", sql);

            // Passes 100 in the argument position where GetInventories passes its maxResultSize.
            return db.ExecuteQuery<Inventory>(sql, 100, 0);
        }

        /// <summary>
        /// Builds the query shared by FindInventory and both list overloads of FindInventories.
        /// Each optional filter is added only when its argument is not null. The serial clause
        /// always applies unless skipSnClause is set or more than one id is given, so a null serial
        /// number still restricts the result to rows without a serial.
        /// </summary>
        private string BuildFindInventorySql(List<int> materialMasterIds, string serialNumber, int? binLocationId,
            string mainGroup = null, int? splitValue = null, string batchNr = null, bool skipSnClause = false)
        {
            var db = MLApplication.MLInstance.DB;
            string sql = db.BuildJoinSelect(typeof(Inventory), typeof(MaterialMaster));

            // With two or more ids the serial clause is always dropped, whatever the caller
            // passed.
            skipSnClause = skipSnClause || materialMasterIds.Count > 1;

            // Example: serial "A'1" becomes ='A''1'; null, empty or whitespace-only serials become
            // "is null".
            var snOpeator = string.IsNullOrWhiteSpace(serialNumber) ? " is null" : "='" + EscapeSql(serialNumber) + "'";

            sql += $" AND tbinventoryitem.{nameof(Inventory.MaterialMasterId)} in ({string.Join(",", materialMasterIds)})";

            if (!skipSnClause)
            {
                sql += " and tbinventoryitem.SerialNumber " + snOpeator;
            }

            if (binLocationId != null)
            {
                // binLocationId goes into the text as a plain number; a null value leaves rows in
                // every bin.
                sql += $" AND tbinventoryitem.{nameof(Inventory.BinLocationId)} = {binLocationId} ";
            }

            if (splitValue != null)
            {
                sql += $" AND tbinventoryitem.{nameof(Inventory.SplitValue)} = {splitValue} ";
            }

            if (mainGroup != null)
            {
                // The main group is matched against the joined material master's CustomerMainGroup
                // column, not against an inventory column.
                sql += $" AND matmastdb.tbmaterialmaster.{nameof(MaterialMaster.CustomerMainGroup)} = '{EscapeSql(mainGroup)}' ";
            }

            if (batchNr != null)
            {
                sql += $" AND tbinventoryitem.{nameof(Inventory.BatchNumber)} = '{EscapeSql(batchNr)}' ";
            }

            sql = "select *, 1 as [tbmaterialmaster.vanstockavailable] from (" + sql + ")";

            return sql;
        }

        /// <summary>
        /// Runs the shared query for a single material and returns one Inventory through
        /// ExecuteQuerySingle.
        /// </summary>
        public Inventory FindInventory(int materialMasterId, string serialNumber, int? binLocationId, string mainGroup = null, 
            int? splitValue=null, string batchNr = null, bool skipSnClause = false)
        {
            var db = MLApplication.MLInstance.DB;
            var sql = BuildFindInventorySql(new List<int> { materialMasterId }, serialNumber, binLocationId, mainGroup, splitValue, batchNr, skipSnClause);
            return db.ExecuteQuerySingle<Inventory>(sql);
        }

        /// <summary>
        /// Single-id convenience overload; skipSnClause is fixed to false, so the serial clause
        /// always applies.
        /// </summary>
        public List<Inventory> FindInventories(int materialMasterId, string serialNumber, int? binLocationId, string mainGroup = null,
            int? splitValue = null, string batchNr = null)
        {
            return FindInventories(new List<int> { materialMasterId }, serialNumber, binLocationId, mainGroup, splitValue, batchNr, skipSnClause: false);
        }

        /// <summary>
        /// The defaults mean no bin, split, group or batch filter, but serialNumber defaulting to
        /// null still adds "SerialNumber is null" when only one id is given and skipSnClause is
        /// false.
        /// </summary>
        public List<Inventory> FindInventories(List<int> materialMasterIds, string serialNumber=null, int? binLocationId=null, string mainGroup = null,
            int? splitValue = null, string batchNr = null, bool skipSnClause = false)
        {
            var db = MLApplication.MLInstance.DB;
            var sql = BuildFindInventorySql(materialMasterIds, serialNumber, binLocationId, mainGroup, splitValue, batchNr, skipSnClause);

            return db.ExecuteQuery<Inventory>(sql, 100, 0);
        }


        /// <summary>
        /// Sum of quantity over every inventory row on the van; 0 when the cursor yields no row.
        /// </summary>
        public int TotalInventories
        {
            get
            {
                var db = MLApplication.MLInstance.DB;
                using (IMCursor cursor = db.ExecuteQuery("select sum(quantity) from tbinventoryitem"))
                {

                    if (cursor.Next())
                        return cursor.GetInt(0);

                    return 0;
                }
            }
        }

        /// <summary>
        /// Summed stock value, quantity times the material master's unitprice, over all rows joined
        /// to their material.
        /// </summary>
        public double TotalInventoryValue
        {
            get
            {
                var db = MLApplication.MLInstance.DB;

                // Any exception from the query is swallowed, and the property then returns 0.
                try
                {
                    using (IMCursor cursor = db.ExecuteQuery("select sum(ii.quantity*unitprice) \n" +
                                           "from tbinventoryitem ii, tbmaterialmaster mm\n" +
                                           "where ii.materialMasterId=mm.id"))
                    {

                        if (cursor.Next())
                            return cursor.GetDouble(0);
                    }
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        /// <summary>
        /// Sums quantity over every inventory row whose material has the exact key given. The sum
        /// is read as an int and widened to double.
        /// </summary>
        public double GetTotalInventoriesByMaterialKey(string materialKey)
        {
            var db = MLApplication.MLInstance.DB;

            string sql = " select sum(ii.quantity) \n" +
                          "from  tbinventoryitem ii, tbmaterialmaster mm \n" +
                          "where \n" +
                            "ii.materialMasterId=mm.id and \n" +
                            "mm.materialKey='" + EscapeSql(materialKey) + "'";

            using (IMCursor cursor = db.ExecuteQuery(sql))
            {

                if (cursor.Next())
                    return cursor.GetInt(0);

                return 0;
            }
        }
        public double GetTotalInventoriesByMaterialId(int materialId)
        {
            // Passes a null batch number, so every batch of the material counts.
            return GetTotalInventories(materialId, null);
        }

        /// <summary>
        /// Sums a material's quantity over all bins and serials; a batch number narrows the sum to
        /// that batch.
        /// </summary>
        public double GetTotalInventories(int materialId, string batchNr=null)
        {
            var db = MLApplication.MLInstance.DB;

            string sql = $"select sum(quantity) from tbinventoryitem " +
                         $"where {nameof(Inventory.MaterialMasterId)}={materialId}";

            if (batchNr != null)
            {
                sql = sql + $" and {nameof(Inventory.BatchNumber)}='{EscapeSql(batchNr)}'";
            }



            using (IMCursor cursor = db.ExecuteQuery(sql))
            {
                if (cursor.Next())
                    return cursor.GetInt(0);

                return 0;
            }
        }

        /// <summary>
        /// Returns every inventory row joined with its material master, ordered by material
        /// description.
        /// </summary>
        [Obsolete("Avoid using this call. Dangerous to return all inventories!!")]
        public IEnumerable<Inventory> Inventories
        {
            get
            {
                var db = MLApplication.MLInstance.DB;
                string sql = db.BuildJoinSelect(typeof(Inventory), typeof(MaterialMaster));

                sql += string.Format(" order by {0}.Description ",
                    "matmastdb.tbmaterialmaster");

                sql = string.Format("select *, 1 as [tbmaterialmaster.vanstockavailable] from ({0})", sql);

                // Passes null where the other queries pass a result limit.
                return db.ExecuteQuery<Inventory>(sql, null, 0);
            }
        }

        /// <summary>
        /// Searches inventory joined with material master and bin location, returning at most
        /// maxResultSize rows. The filter text is split into words; every word must match (the
        /// words are joined with AND), and each word matches as a substring anywhere in the chosen
        /// columns. A filter type the switch does not list adds no text clause.
        /// </summary>
        public List<Inventory> GetInventories(InventorySearchFilter filter, int maxResultSize)
        {
            var db = MLApplication.MLInstance.DB;
            string sql = db.BuildJoinSelects(typeof(Inventory), typeof(MaterialMaster), typeof(BinLocation));

            string[] words = null;

            // Split with an empty separator array splits on whitespace, so "pump  12" gives the
            // two words "pump" and "12"; a null, empty or whitespace-only filter adds no text
            // clause.
            if (filter.Filter != null)
                words = filter.Filter.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);

            if (words != null && words.Length > 0)
            {
                switch (filter.InventorySearchFilterType)
                {
                    // Each word must occur somewhere in the serial number.
                    case InventorySearchFilterType.Serial:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("tbinventoryitem.serialNumber like '%{0}%' \n", EscapeSql(word));
                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                    // Each word must occur somewhere in the material key.
                    case InventorySearchFilterType.InvNr:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("tbmaterialmaster.MaterialKey like '%{0}%' \n", EscapeSql(word));
                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                    // Each word must occur in the lowered description or in ExternalId2.
                    case InventorySearchFilterType.DescriptinAndKey:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("( lower(tbmaterialmaster.description) like '%{0}%' or mlower(tbmaterialmaster.ExternalId2) like '%{0}%') \n",
                                    EscapeSql(word));
                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                    // Each word may match any one of serial number, material key, description or
                    // ExternalId2, but every word must match at least one of them.
                    case InventorySearchFilterType.All:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("(tbinventoryitem.serialNumber like '%{0}%' ", EscapeSql(word));
                                sql = sql + string.Format("or lower(tbmaterialmaster.MaterialKey) like '%{0}%' ", EscapeSql(word));
                                sql = sql + string.Format("or lower(tbmaterialmaster.description) like '%{0}%' \n", EscapeSql(word));
                                sql = sql + string.Format("or lower(tbmaterialmaster.ExternalId2) like '%{0}%') \n", EscapeSql(word));

                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                }
            }

            // Only a positive bin id narrows the result; null, 0 or a negative id leaves rows from
            // all bins.
            if (filter.BinlocationId != null)
                if (filter.BinlocationId.Value > 0)
                    sql += " and binlocationid=" + filter.BinlocationId.Value.ToString();

            sql = $"select *, 1 as [tbmaterialmaster.vanstockavailable] from ({sql})";

            return db.ExecuteQuery<Inventory>(sql, maxResultSize, 0);
        }

        /// <summary>
        /// Like GetInventories, but it shows what is still available. When a van stock is set, the
        /// quantity column is rewritten to subtract matching usage on that van. Serial rows already
        /// used anywhere are left out, the results are sorted by description, and rows whose
        /// quantity is 0 or below are dropped after loading.
        /// </summary>
        public List<Inventory> GetUnusedMaterials(InventorySearchFilter filter, int maxResultSize)
        {
            var db = MLApplication.MLInstance.DB;
            string sql = db.BuildJoinSelects(typeof(Inventory), typeof(MaterialMaster), typeof(BinLocation));

            if (VanstockStorage.Instance.Vanstock != null)
            {
                // The whole statement is lowercased so the search for the quantity alias below
                // matches whatever case the join builder used.
                sql = sql.ToLowerInvariant();
                var f = "[tbinventoryitem.quantity]";
                var idx = sql.IndexOf(f);
                // The insert point is the " as" just before the alias [tbinventoryitem.quantity],
                // so the subtraction lands right after the quantity column expression, giving
                // "quantity - (select ...) as [tbinventoryitem.quantity]".
                idx = sql.LastIndexOf(" as", idx);



                // Sums usage on the same bin, van storage location and material. The serial must
                // match unless the material is not serial-managed. Batch and split must match,
                // with NULL equal to NULL. Example: 10 in bin 3 batch B1, with usage of 4 in bin 3
                // batch B1 and 2 in batch B2, shows 6.
                var q = $@" - (
	                        select coalesce(sum(quantity),0) 
	                        from tbusedmaterial u
	                        where u.binlocationid = tbinventoryitem.binlocationid and " +
                              $" u.storagelocationid={VanstockManager.Instance.Vanstock.Id}  and u.materialmasterid=tbinventoryitem.materialmasterid and (\n" +
                    $" tbmaterialmaster.serialnumbermanaged=0 or " +
                    $" (tbinventoryitem.serialnumber is null and u.serialnumber is null) or " +
                    $" tbinventoryitem.serialnumber=u.serialnumber) and \n" +
                     $"       ( (tbinventoryitem.batchnumber is null and u.batchnumber is null) \n" +
                     $"           or (tbinventoryitem.batchnumber = u.batchnumber) \n" +
                     $"       ) and \n" +
                     $"       ( (tbinventoryitem.splitvalue is null and u.splitvalue is null) \n" +
                     $"           or (tbinventoryitem.splitvalue = u.splitvalue) \n" +
                     $"       )\n" +
                    $"    )";

                // Inserted before the serial exclusion and the filters are appended, because those
                // go on the end of the string while this goes in the middle.
                sql = sql.Insert(idx, q);
            }

            // sort out SN items already used.
            sql = sql + String.Format(@" and (
                                        tbinventoryitem.SerialNumber is null or 
		                                tbinventoryitem.SerialNumber not in (
		                                   select serialnumber
		                                   from tbusedmaterial um,  tbmaterialmaster ummm
		                                   where um.materialmasterid=ummm.id
		                                   and serialnumber is not null
		                                   and ummm.serialnumbermanaged=1
		                                )
                                    )", "tbinventoryitem");


            // The text filter is the same as in GetInventories.
            string[] words = null;

            if (filter.Filter != null)
                words = filter.Filter.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);

            if (words != null && words.Length > 0)
            {
                switch (filter.InventorySearchFilterType)
                {
                    case InventorySearchFilterType.Serial:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("tbinventoryitem.serialNumber like '%{0}%' \n", EscapeSql(word));
                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                    case InventorySearchFilterType.InvNr:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("tbmaterialmaster.MaterialKey like '%{0}%' \n", EscapeSql(word));
                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                    case InventorySearchFilterType.DescriptinAndKey:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("( lower(tbmaterialmaster.description) like '%{0}%' or mlower(tbmaterialmaster.ExternalId2) like '%{0}%') \n",
                                    EscapeSql(word));
                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                    case InventorySearchFilterType.All:
                        {
                            sql = sql + " and (\n";
                            bool isFirst = true;
                            foreach (string word in words)
                            {
                                if (!isFirst)
                                    sql = sql + " and ";
                                sql = sql + string.Format("(tbinventoryitem.serialNumber like '%{0}%' ", EscapeSql(word));
                                sql = sql + string.Format("or lower(tbmaterialmaster.MaterialKey) like '%{0}%' ", EscapeSql(word));
                                sql = sql + string.Format("or lower(tbmaterialmaster.description) like '%{0}%' \n", EscapeSql(word));
                                sql = sql + string.Format("or lower(tbmaterialmaster.ExternalId2) like '%{0}%') \n", EscapeSql(word));

                                isFirst = false;
                            }
                            sql = sql + ")";
                            break;
                        }
                }
            }

            if (filter.BinlocationId != null)
                if (filter.BinlocationId.Value > 0)
                    sql += " and binlocationid=" + filter.BinlocationId.Value.ToString();

            // The order by goes inside the inner select, before the outer wrapper is added.
            sql += string.Format(" order by {0}.Description ",
                    "matmastdb.tbmaterialmaster");

            sql = $"select *, 1 as [tbmaterialmaster.vanstockavailable] from ({sql})";



            var inventories = db.ExecuteQuery<Inventory>(sql, maxResultSize, 0);

            // The removal runs after the row limit has been applied, so fewer than maxResultSize
            // rows can come back even when more available rows exist.
            inventories.RemoveAll(r => r.Quantity <= 0);

            return inventories;
        }

		/// <summary>
		/// Checks whether applying diffQty leaves the material's stock at zero or above, using only
		/// the first inventory row findData returns, whatever its bin or serial. Example: row
		/// quantity 3 with diffQty -4 gives -1, so false. Unknown materials throw StorageException
		/// from findData.
		/// </summary>
		public bool CheckConsistencyOk(int diffQty, int materialMasterId, string _serialNumber)
		{
			var respArr = findData(materialMasterId);
			var materialMaster = respArr.Value;
			var inventory = respArr.Key;
			if (inventory != null)
			{
				return diffQty + inventory.Quantity >= 0;
			}
			else
			{// dein material nicht im fahrzeuglager
				// With no row only a positive change passes, so 0 returns false.
				return diffQty > 0;
			}
		}


        /// <summary>
        /// Throws SerialNrAlreadyExistForMaterialException when a row with the same material and
        /// serial exists in the given bin (a null bin means any bin) and it is not
        /// excludeInventory. Ids are compared, so an edited row finding itself passes. A blank
        /// serial matches rows without a serial.
        /// </summary>
        public void checkMaterialAndSerialNrUniqueness(MaterialMaster materialMaster, string serialNumber, Inventory excludeInventory, int? binLocId=null)
        {
            Inventory invForSerial = this.FindInventory(materialMaster.Id, serialNumber, binLocId);
            if (invForSerial != null)
            {
                if (excludeInventory == null || excludeInventory.Id != invForSerial.Id)
                {
                    throw new SerialNrAlreadyExistForMaterialException(MApplication.Translate("SerialNumberAlreadyExistsError",
                        "Serial number {0} for material {1} already exists",
                        serialNumber,
                        materialMaster.Description
                    ));
                }
            }
        }

        /// <summary>
        /// Returns up to 100 joined rows for one material, with no serial filter and without the
        /// vanstockavailable wrapper the other searches add.
        /// </summary>
        public List<Inventory> FindInventories(int materialMasterId)
        {
            MLDatabase db = MLApplication.MLInstance.DB;

            string sql = db.BuildJoinSelect(typeof(Inventory), typeof(MaterialMaster));

            sql += string.Format(" and materialmasterid = {0}", materialMasterId);

            var result = db.ExecuteQuery<Inventory>(sql, 100, 0);

            return result;
        }

        /// <summary>
        /// Pairs the first inventory row of a material (Key, null when there is none) with its
        /// material master (Value). An unknown material id throws StorageException before any
        /// inventory query runs.
        /// </summary>
        private KeyValuePair<Inventory, MaterialMaster> findData(int materialMasterId)
        {
            MaterialMaster material = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(materialMasterId);
            if (material == null)
            {
                throw new StorageException("Unknown MaterialMaster " + materialMasterId.ToString());
            }

            var db = MLApplication.MLInstance.DB;
            string query = string.Format("select * from {0} where materialmasterid = {1}",
                "tbinventoryitem",
                materialMasterId);

            List<Inventory> list = db.ExecuteQuery<Inventory>(query, 100, 0);
            // assume we only get one result
            if (list == null || list.Count == 0)
            {
                return new KeyValuePair<Inventory, MaterialMaster>(null, material);
            }
            return new KeyValuePair<Inventory, MaterialMaster>(list[0], material);
        }

		// increases or decrease inventory
		// serial provides uniqueness for material entered on vehicle stock
		public void UpdateQuantity(int materialMasterId, int difference, string serialNumber = null, int? binLocId = null, bool searchInAggregates=false, int? splitValue=null, string batchNr=null)
		{
			// Unknown materials throw DoesNotExistException. Materials that are not Managed are
			// left untouched, and no notification is sent for them.
			MaterialMaster material = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(materialMasterId);
			if (material == null)
			{
				throw new DoesNotExistException(typeof(MaterialMaster), materialMasterId);
			}
			if (!material.Managed)
				return;

		    // Runs before the zero check, so a serial with difference 0 also throws, since |0| is
		    // not 1.
		    CheckSNQuantity(difference, serialNumber, material);

            if (difference == 0)
                return;

            // The notification sits in finally, so listeners hear of the change even when adding
            // or subtracting throws.
            try
            {
                if (difference > 0){
                    AddMaterial(materialMasterId, difference, serialNumber, binLocId, splitValue, batchNr);
                }
                else{
                    // Negated so SubMaterial gets a positive amount; -3 becomes 3.
                    SubMaterial(materialMasterId, -difference, serialNumber, binLocId, splitValue, batchNr, searchInAggregates);
                }
            }
            finally
            {
                VanstockStorage.Instance.NotifyStorageChange();
            }
		}

        /// <summary>
        /// A non-empty serial number allows only +1 or -1. The method is virtual, so a subclass
        /// from CreateInventoryStorage can change this rule.
        /// </summary>
        protected virtual void CheckSNQuantity(int difference, string serialNumber, MaterialMaster materialMaster)
        {
            if (!string.IsNullOrEmpty(serialNumber) && Math.Abs(difference) != 1)
            {
                throw new WrongQuantityForSerialManagedMaterialException(materialMaster.Description);
            }
        }

        /// <summary>
        /// A serial number always creates a new row, even if a matching one exists. Otherwise the
        /// first row matching material, bin and "no serial" receives the amount; a null split or
        /// batch is not filtered, so the row may have any batch.
        /// </summary>
        private void AddMaterial(int materialMasterId, int quantity, string serialNumber, int? binLocId = null, int? splitValue = null, string batchNr = null)
        {
            var db = MLApplication.MLInstance.DB;
            var inventory = this.FindInventory(materialMasterId, serialNumber, binLocId, splitValue: splitValue, batchNr: batchNr);

            var useSerial = !string.IsNullOrEmpty(serialNumber);

            if (inventory == null || useSerial)
            {
                // A null bin is passed on as -1, which BuildInventory keeps, because -1 is not
                // null.
                CreateNewInventory(materialMasterId, quantity, serialNumber, blId: binLocId ?? -1, splitValue: splitValue, batchNr: batchNr);
            }
            else
            {
                inventory.Quantity += quantity;
                db.Save(inventory);
            }
        }

        /// <summary>
        /// Takes the first row matching material, serial (null meaning rows without a serial), bin,
        /// split and batch. With searchInAggregates it retries while ignoring split and batch; even
        /// then only rows without a serial match.
        /// </summary>
        private void SubMaterial(int materialMasterId, int quantity, string serialNumber, int? binLocId = null, int? splitValue = null, string batchNr = null, bool searchInAggregates=false)
        {
            Inventory inventory = this.FindInventories(materialMasterId, serialNumber, binLocationId: binLocId, splitValue: splitValue, batchNr: batchNr).FirstOrDefault();

            if (inventory == null)
            {
                if (searchInAggregates)
                    inventory = this.FindInventories(materialMasterId, null, binLocationId: binLocId, splitValue: null, batchNr: null).FirstOrDefault();

                if (inventory == null)
                    throw new StorageException("Inventory not found");
            }

            // The material loaded with the row can still veto the change when it is not Managed,
            // in which case the method returns with nothing changed.
            if (inventory.MaterialMaster != null && !inventory.MaterialMaster.Value.Managed)
                return;

            // Only this one row is checked; stock in other rows or bins is not combined. Example:
            // row 2, subtract 3 throws even if another bin holds 5.
            if (inventory.Quantity < quantity)
            {
                throw new NegativeQuantityException();
            }
            if (!string.IsNullOrEmpty(serialNumber) && quantity != 1)
            {
                throw new WrongQuantityForSerialManagedMaterialException(inventory.MaterialMaster.Description);
            }

            // A serial number given by the caller must equal the row's serial when both are set.
            if (serialNumber != null && inventory.SerialNumber != null && serialNumber != inventory.SerialNumber)
            {
                throw new SerialNumberDoesNotMatchException(serialNumber, inventory.SerialNumber);
            }

            inventory.Quantity -= quantity;

            MLDatabase db = MLApplication.MLInstance.DB;
            // A row that reaches zero is deleted, so this path leaves no empty rows behind.
            if (inventory.Quantity == 0)
            {
                db.Delete(typeof(Inventory), inventory.Id);
            }
            else
            {
                db.Save(inventory);
            }
        }

		/// <summary>
		/// Changes one row chosen by its id. A difference of 0 takes the add path. The negative
		/// difference is passed unchanged, because the subtract path adds it. There is no Managed
		/// check, and a row that reaches 0 is saved rather than deleted.
		/// </summary>
		public void UpdateQuantityByInvId(int inventoryId, int difference, string serialNumber)
		{
			if (difference >= 0){
				AddMaterialByInvId(inventoryId, difference, serialNumber);
			}
            else{
				SubMaterialByInvId(inventoryId, difference, serialNumber);
            }
        }

		/// <summary>
		/// The serial argument replaces the row's SerialNumber, even when it is null.
		/// </summary>
		private void AddMaterialByInvId(int inventoryId, int difference, string serialNumber)
		{
            var inventory = FindInventoryById(inventoryId);
            if (inventory == null)
            {
                throw new StorageException("Inventory not found " + inventoryId.ToString());
            }

            // A serial-managed row given a serial may not go above 1: quantity 0 plus 1 passes,
            // but 1 plus 1 throws.
            if (!string.IsNullOrEmpty(serialNumber) && inventory.MaterialMaster.SerialNumberManaged && inventory.Quantity + difference > 1)
            {
                throw new StorageException("Quantity for serialmanaged must be 1, invId: " + inventoryId.ToString());
            }



            var db = MLApplication.MLInstance.DB;

            try
            {
                inventory.Quantity += difference;
                inventory.SerialNumber = serialNumber;
                db.Save(inventory);
            }
            finally
            {
                // Only failures inside the try reach this notification; the earlier checks throw
                // without one.
                VanstockStorage.Instance.NotifyStorageChange();
            }
        }

		private void SubMaterialByInvId(int inventoryId, int difference, string serialNumber)
		{
			var inventory = FindInventoryById(inventoryId);
            if (inventory == null)
            {
                throw new StorageException("Inventory not found " + inventoryId.ToString());
            }

            // A serial-managed row given a serial must land exactly on 0: quantity 1 with
            // difference -1 passes, but 2 with -1 throws.
            if (!string.IsNullOrEmpty(serialNumber) && inventory.MaterialMaster.SerialNumberManaged && (inventory.Quantity + difference != 0))
            {
                throw new StorageException("Quantity for serialmanaged can only be decremented to 0, invId: " + inventoryId.ToString());
            }



            var db = MLApplication.MLInstance.DB;

            try
            {
                inventory.Quantity += difference;
                inventory.SerialNumber = serialNumber;
                db.Save(inventory);
            }
            finally
            {
                VanstockStorage.Instance.NotifyStorageChange();
            }
        }

        /// <summary>
        /// New local rows get ids below every existing id. When the smallest id is 0 or above the
        /// new id is -1, and otherwise it is one less. Example: ids {2, 7} give -1, and ids {-3, 5}
        /// give -4.
        /// </summary>
        private void CreateNewInventory(int materialMasterId, int quantity, string serialNumber, int blId = -1, int? splitValue = null, string batchNr = null)
        {
            var db = MLApplication.MLInstance.DB;

            string query = string.Format("select min(id) from {0} ",
                "tbinventoryitem");

            using (IMCursor cursor = db.ExecuteQuery(query))
            {
                int id = 0;

                if (cursor.Next())
                    id = cursor.GetInt(0);

                if (id >= 0)
                    id = -1;
                else
                    id--;


                var inventory = BuildInventory(materialMasterId, quantity, serialNumber, blId, splitValue, id, batchNr);

                db.Save(inventory);
                // UpdateQuantity notifies again in its finally, so a create through that path
                // notifies twice.
                VanstockStorage.Instance.NotifyStorageChange();
            }
        }

        /// <summary>
        /// Builds an unsaved row from the given values. A null bin becomes 0 and a null split value
        /// becomes 0, and the caller supplies the id.
        /// </summary>
        public static Inventory BuildInventory(int materialMasterId, int quantity, string serialNumber, int? blId, int? splitValue, int inventoryId, string batchNr)
        {
            var inventory = new Inventory()
            {
                Id = inventoryId,
                MaterialMasterId = materialMasterId,
                Quantity = quantity,
                SerialNumber = serialNumber,
                BinLocationId = blId ?? 0/*Carriers default bin location*/,
                SplitValue = splitValue ?? 0,
                BatchNumber = batchNr
            };
            return inventory;
        }

        /// <summary>
        /// Replaces the whole table with the counted items: each count item becomes one row with
        /// ids -1, -2 and so on. A null quantity becomes 0, and a null bin becomes the van's first
        /// bin location. The count storage is then cleared and the transaction committed.
        /// </summary>
        public void ConsolidateInventoryCount()
        {
            var db = MLApplication.MLInstance.DB;


            try
            {
                db.StartTransaction();

                db.ExecSql(string.Format("DELETE FROM {0}", "tbinventoryitem"));

                int id = -1;

                foreach (InventoryCountItem inventory in InventoryCountStorage.Instance.Inventories)
                {
                    db.Save(new Inventory()
                    {
                        Id = id--,
                        MaterialMasterId = inventory.MaterialMasterId,
                        Quantity = inventory.Quantity ?? 0,
                        SerialNumber = inventory.SerialNumber,
                        BatchNumber = inventory.BatchNumber,
                        BinLocationId = inventory.BinLocationId ?? VanstockManager.Instance.Vanstock.BinLocations[0].Id
                    });
                }

                InventoryCountStorage.Instance.Clear();

                db.CommitTransaction();
            }
            catch (Exception e)
            {
                Log.Logger.error(e);
                db.RollbackTransaction();
            }
        }

        /// <summary>
        /// Returns each inventory row's id mapped to its stored hash column.
        /// </summary>
        public Dictionary<int, long> GetCrc()
        {
            var result = new Dictionary<int, long>();

            MLDatabase db = MLApplication.MLInstance.DB;
            string sql = string.Format("SELECT id, hash FROM {0}",
                "tbinventoryitem");
            using (IMCursor cursor = db.ExecuteQuery(sql))
            {
                while (cursor.Next())
                {
                    result.Add(cursor.GetInt(0), cursor.GetLong(1));
                }
            }
            return result;
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil; null stays null.
            return value?.Replace("'", "''");
        }
    }
}
