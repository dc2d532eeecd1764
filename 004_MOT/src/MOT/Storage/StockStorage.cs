/*
 * Keeps the local stock table in line with material use and with the server. Consumption checks
 * compare summed stock quantities against summed used quantities. Searches build SQL over tbstock,
 * and remote loads join stock, stock type, position and material master sub-results by stock id.
 * Adjustments and upserts write rows back through the shared application database. Each method
 * that changes rows calls VanstockStorage.Instance.NotifyStorageChange, and rows created locally
 * get negative ids.
 */
using MOT.Communication;
using MOT.Query;
using MOT.Storage.OM;
using MOT.Sql.warehousing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Sync;
using System.Text.RegularExpressions;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
    /// <summary>
    /// Several members are virtual, so the instance returned by the application factory can swap in
    /// its own queries for consumption checks, remote search and sync sub-requests.
    /// </summary>
    public class StockStorage
    {
        /// <summary>
        /// Key under which CheckUsedMaterialconsistency stores the van stock total in the thrown
        /// exception's Data, so callers can read the number without parsing the message.
        /// </summary>
        public const string StockOnVanKey = "StockOnVan";
        private static StockStorage _Instance;
        /// <summary>
        /// Created on first access through the application's factory method rather than with new,
        /// so the factory decides the concrete type; later reads return the same instance.
        /// </summary>
        public static StockStorage Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = MLApplication.MLInstance.CreateStockStorage();
                return _Instance;
            }
        }

        /// <summary>
        /// Takes one of two paths: serial-managed materials need a matching stock row, while other
        /// materials are checked by comparing summed stock with summed consumption plus the new
        /// quantity.
        /// </summary>
        public virtual void CheckUsedMaterialconsistency(UsedMaterial um)
        {
            var db = MLApplication.MLInstance.DB;
            if (um.MaterialMaster.SerialNumberManaged)
            {
                // Only a set serial number forces quantity 1; a serial-managed material with a
                // blank serial skips this quantity check and is only looked up against rows with a
                // null serial.
                if (!string.IsNullOrWhiteSpace(um.SerialNumber) && um.Quantity > 1) //quantity must be 1
                    throw new StorageException(MApplication.Translate("MaterialConsumption_WrongQuantity", "Material {0} with SN {1} must have quantity 1", um.MaterialMaster.Description.ToUpper(), um.SerialNumber));

                // The id is an integer and goes in as is; the serial is quoted with single quotes
                // doubled so it stays one SQL literal.
                string qry = $"select * from tbstock where materialmasterid = {um.MaterialMasterId} ";
                if (string.IsNullOrEmpty(um.SerialNumber))
                    qry += " and serialnumber is null";
                else qry += " and serialnumber = '" + um.SerialNumber.Replace("'", "''") + "'";
                using (var cursor = db.ExecuteQuery(qry))
                {
                    if (!cursor.Next())
                        throw new StorageException(MApplication.Translate("MaterialConsumption_NotEnoughtInVan", "Material {0} not found on van", um.MaterialMaster.Description.ToUpper()));
                }
                // The serial-managed path ends here, so quantities already used are not counted
                // for these materials.
                return;
            }

            int onvanNum;
            var qStockOnVan = _checkUsedMaterialconsistencyQueryBuilder(um);
            using (var cursor = db.ExecuteQuery(qStockOnVan))
            {
                var i = cursor.Next();
                onvanNum = cursor.GetInt(0);
            }

            var qUsedNum = getUsedMatQryCode(um);
            // A positive Id means the used material is already stored; leaving out its own row
            // avoids counting its old quantity next to the new one. Example: stock 5, used 3 of
            // which this row holds 2, edited to 4: used becomes 1 and 1+4 fits in 5, while
            // counting the row gives 3+4=7 and would fail.
            if (um.Id > 0)
                qUsedNum += " and id<>" + um.Id.ToString(); // exclude itself in resonsistency check
            int usedNum;
            using (var cursor = db.ExecuteQuery(qUsedNum))
            {
                var i = cursor.Next();
                usedNum = cursor.GetInt(0);
            }

            // Example: on van 5, already used 3, now 3 gives 6 > 5 and throws. The message reports
            // the whole van total (5), not the remaining 2.
            if (onvanNum < usedNum + um.Quantity)
            {
                Log.Logger.warn("Tried to use material " + um.MaterialMaster.Id + ":" + um.MaterialMaster.Description + ". Stock on van:" + onvanNum + ", already used:" + usedNum + ", now used: " + um.Quantity);
                var ex = new StorageException(MApplication.Translate("MaterialConsumption_QuantityNotEnoughtInVan", "You can add only {0} materials", onvanNum));
                ex.Data.Add(StockOnVanKey, onvanNum);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a sum over tbusedmaterial with no ordering or grouping, so the caller can append
        /// further "and" conditions such as the self-exclusion.
        /// </summary>
        protected virtual string getUsedMatQryCode(UsedMaterial um)
        {
            return string.Format(
                "select sum(quantity) from {0} where materialmasterid = {1} ",
                "tbusedmaterial", um.MaterialMasterId);
        }

        /// <summary>
        /// Sums every tbstock row of the material master whatever the quantity's sign, unlike
        /// NumMaterialOnVan, which keeps only positive rows.
        /// </summary>
        protected virtual string _checkUsedMaterialconsistencyQueryBuilder(UsedMaterial um)
        {
            return $"select sum(Quantity) from tbstock where MaterialMasterId = {um.MaterialMasterId}";
        }

        /// <summary>
        /// Counts only rows with positive quantity; CheckMissingMaterialOnVan relies on this total.
        /// </summary>
        public int NumMaterialOnVan(int materialMasterId)
        {
            using (var cursor = MLApplication.MLInstance.DB.ExecuteQuery(
                    string.Format(
                        "select sum(quantity) from {0} where materialmasterid = {1} and quantity > 0",
                        "tbstock", materialMasterId)))
            {
                cursor.Next();
                return cursor.GetInt(0);
            }
        }

        /// <summary>
        /// Matches rows by material key instead of master id; the key is quoted with single quotes
        /// doubled.
        /// </summary>
        public int NumMaterialOnVanMaterialKey(string materialKey)
        {
            using (var cursor = MLApplication.MLInstance.DB.ExecuteQuery(
                    string.Format(
                        "select sum(quantity) from {0} where materialkey = '{1}'",
                        "tbstock", materialKey?.Replace("'", "''"))))
            {
                cursor.Next();
                return cursor.GetInt(0);
            }
        }

        /// <summary>
        /// Same sum as getUsedMatQryCode but not overridable and with nothing appended.
        /// </summary>
        public int NumUsedMaterial(int materialMasterId)
        {
            var db = MLApplication.MLInstance.DB;
            var query = string.Format(
                    "select sum(quantity) from {0} where materialmasterid = {1} ",
                    "tbusedmaterial", materialMasterId);
            using (var cursor = db.ExecuteQuery(query))
            {
                cursor.Next();
                return cursor.GetInt(0);
            }
        }

        /// <summary>
        /// The opposite of the consumption check: missing material may only be reported when the
        /// van cannot cover it. Example: on van 4, used 1, available 3; a request for 2 throws
        /// "still add 3", a request for 5 passes. Zero quantity always passes.
        /// </summary>
        public virtual void CheckMissingMaterialOnVan(TaskMissingMaterial mm)
        {
            if (mm.Quantity == 0)
                return;
            int onvanNum = NumMaterialOnVan(mm.MaterialMasterId);
            int usedNum = NumUsedMaterial(mm.MaterialMasterId);
            int available = onvanNum - usedNum;
            if (available >= mm.Quantity)
                throw new StorageException(MApplication.Translate("MaterialConsumption_QuantityStillEnoughtInVan", "You can still add {0} materials", available));
        }

        /// <summary>
        /// Loads at most maxResultSize rows first and filters afterwards, so fewer rows than the
        /// limit may come back even when more unused stock exists.
        /// </summary>
        public IEnumerable<IStock> GetUnusedStocks(string filter, bool exact, string orderingExp = null, MStockType stockType = null, int maxResultSize = 100)
        {
            var stocks = GetStocks(filter, exact, orderingExp, stockType, maxResultSize: maxResultSize);
            var unusedStocks = FilterUnusedStocks(stocks);
            return unusedStocks;
        }

        /// <summary>
        /// Same as the single-type overload but with any of several stock types allowed.
        /// </summary>
        public IEnumerable<IStock> GetUnusedStocks(string filter, bool exact, string orderingExp = null, List<MStockType> stockTypes = null, int maxResultSize = 100)
        {
            var stocks = GetStocks(filter, exact, orderingExp, stockTypes, maxResultSize: maxResultSize);
            var unusedStocks = FilterUnusedStocks(stocks);
            return unusedStocks;
        }

        /// <summary>
        /// Filters stocks removing the ones already used in TaskMaterials
        /// </summary>
        /// <param name="stocks">Stocks to be filtered</param>
        /// <returns>Returns the unused stocks</returns>
        public IEnumerable<IStock> FilterUnusedStocks(IEnumerable<IStock> stocks, bool useStorageLocation = false)
        {
            var taskMaterials = TaskMaterialsStorage.Instance;
            var usedMaterials = taskMaterials.GetUsedMaterials();
            foreach (var stock in stocks)
            {
                // A null FreeQuantity starts from the full Quantity; a value already set is
                // reduced further from where it stands.
                if (stock.FreeQuantity == null)
                    stock.FreeQuantity = stock.Quantity;

                // A used material matches when material master ids agree (null-safe), serials are
                // equal (two nulls match), stock types are equal or both null, and, only when
                // useStorageLocation is set, storage locations agree.
                UsedMaterial foundUsedMat = usedMaterials.FirstOrDefault(x => x.MaterialMaster?.Id == stock.MaterialMaster?.Id && x.SerialNumber == stock.SerialNumber && (x.StockType != null && x.StockType.Equals(stock.StockType) || x.StockType == null && stock.StockType == null) && (!useStorageLocation || stock.StorageLocationId == x.StorageLocationId));
                if (foundUsedMat != null)
                    stock.FreeQuantity -= foundUsedMat.Quantity;
            }
            // Stocks whose free quantity is zero or below are dropped, and so are stocks whose
            // FreeQuantity is still null, because a null compared with > 0 is false.
            return stocks.Where(x => x.FreeQuantity > 0);
        }

        /// <summary>
        /// Finds a stock by material master's id and serial number's value. A state can also be indicated.
        /// </summary>
        /// <param name="materialMasterId">Material's id</param>
        /// <param name="serialNumber">Serial number's value</param>
        /// <param name="stockType">Material's stock type, it can be null</param>
        /// <returns>IStock</returns>
        public IStock FindStock(int materialMasterId, string serialNumber, IStockType stockType = null, int? slId = null)
        {
            var db = MLApplication.MLInstance.DB;

            var sqlString = "SELECT * FROM tbstock";

            // A blank serial matches only rows whose serial is SQL NULL, not rows holding an empty
            // string.
            var serialCondition = string.IsNullOrWhiteSpace(serialNumber) ? " is null" : $"='{serialNumber.Replace("'", "''")}'";
            sqlString += $" WHERE tbstock.MaterialMasterId = {materialMasterId} and tbstock.SerialNumber {serialCondition}";

            var results = db.ExecuteQuery<Stock>(sqlString).Select(x => x.MStock);
            if (results != null)
            {
                if (slId != null)
                    results = results.Where(x => x.StorageLocationId == slId.Value);

                if (stockType != null)
                    return results.FirstOrDefault(stock => stockType.Equals(stock.StockType));

                if (results.Any())
                    return results.ElementAt(0);
            }
            return null;
        }

        /// <summary>
        /// Returns every row for the material, including rows with zero or negative quantity.
        /// </summary>
        public List<IStock> FindStocksByMaterialMaster(int materialMasterId)
        {
            var db = MLApplication.MLInstance.DB;

            var sqlString = "SELECT * FROM tbstock";

            sqlString += $" WHERE tbstock.MaterialMasterId = {materialMasterId}";

            return db.ExecuteQuery<Stock>(sqlString).Select(x => x.MStock).ToList();
        }

        /// <summary>
        /// Reads the row limit from the MATERIALS_LIST_MAX_ELEM parameter; if it is missing or
        /// empty there is no limit (int.MaxValue). If it is not a valid int, the error is logged
        /// and int.MaxValue is kept because the failed conversion never assigns.
        /// </summary>
        public (List<IStock>, bool maxRowExceeded) SearchStocksRemote(int locationId, string filter, IStockType stockType)
        {
            int maxRec = int.MaxValue;
            string maxRecParam = null;
            try
            {
                maxRecParam = ParametersStorage.Instance.Get("MATERIALS_LIST_MAX_ELEM");
                if (!String.IsNullOrEmpty(maxRecParam))
                    maxRec = Convert.ToInt32(maxRecParam);
            }
            catch (Exception)
            {
                Log.Logger.error("expected int for param {0}: {1}", "MATERIALS_LIST_MAX_ELEM", maxRecParam ?? "null");
            }
            var masterRequest = GetRemoteMasterQuery(locationId, filter, stockType, maxRec);

            return LoadStocksRemote(masterRequest);
        }

        /// <summary>
        /// Reads every field of stockType, so the caller must pass a non-null stock type.
        /// </summary>
        protected virtual QueryRequest GetRemoteMasterQuery(int locationId, string filter, IStockType stockType, int maxRec)
        {
            return QrStockSearch.GetQueryRequest(locationId, filter, stockType.Used, stockType.Defective, stockType.Returned,
                stockType.Discriminator, stockType.Qualifier, maxRec: maxRec);
        }

        /// <summary>
        /// Sends the master request together with the stock sub-requests in one synchronous
        /// execution, then joins the results and reports whether the server hit the row limit.
        /// </summary>
        public (List<IStock>, bool maxRowExceeded) LoadStocksRemote(QueryRequest masterRequest)
        {
            MultipleQueryRequest mqr = new MultipleQueryRequest();
            mqr.MasterRequest = masterRequest;
            AddStockQueries(mqr);
            mqr.ExecuteSync();
            return (QueryResultToStocks(mqr), mqr.MasterResult.MaxRowExceeded);
        }

        /// <summary>
        /// Pages through the server's stock set for the given storage locations and sends the local
        /// id-to-hash map each time. It gathers changed stocks with their hashes, ids the server
        /// still knows, and deleted ids, then adds deletion entries at the end.
        /// </summary>
        public virtual List<MSyncObject> SyncStocks(IEnumerable<int> storageLocationIds)
        {
            var pageSize = 10000;
            var recordNum = 1;
            List<MSyncObject> syncResponse = new List<MSyncObject>();
            List<int> deleted = new List<int>();
            List<int> existingStocks = new List<int>();

            while (true)
            {
                MultipleQueryRequest mqr = new MultipleQueryRequest();
                mqr.MasterRequest = QrStockSyncSet.GetQueryRequest(storageLocationIds.ToArray()); //request frequently changed stockss
                // GetCrc reads the whole local tbstock table again on every page.
                mqr.CrcRequest = StockStorage.Instance.GetCrc(); //request slowly changing tables
                AddStockQueries(mqr, pageSize);
                // MinRecord and MaxRecord form an inclusive 1-based window: the first page asks
                // for 1..10000, the second for 10001..20000.
                mqr.MasterRequest.MinRecord = recordNum;
                mqr.MasterRequest.MaxRecord = recordNum + pageSize - 1;
                mqr.ExecuteSync();

                if (mqr.CrcResponse.Any())
                {
                    existingStocks.AddRange(mqr.CrcResponse.Select(x => x.Key));
                }
                if (mqr.Deleted.Any())
                {
                    deleted.AddRange(mqr.Deleted);
                }

                var stockQrList = QueryResultToStocks(mqr);

                if (stockQrList.Any())
                {
                    // Each returned stock takes its hash from CrcResponse by id, so every stock
                    // the server returns must also have an entry there.
                    syncResponse.AddRange(stockQrList.Select(s => new MSyncObject
                    {
                        Id = s.Id,
                        Value = s,
                        Hash = mqr.CrcResponse[s.Id]
                    }));
                }

                // The loop ends on the first page whose CrcResponse holds fewer than pageSize
                // entries; a final page of exactly pageSize entries costs one more request that
                // comes back short.
                if (mqr.CrcResponse.Count < pageSize)
                    break;

                recordNum += pageSize;
            }
            // An id reported deleted on one page but listed as existing on any page is not sent as
            // a deletion.
            syncResponse.AddRange(deleted.Where(x => !existingStocks.Contains(x)).Select(s => new MSyncObject { Deleted = true, Id = s }));

            return syncResponse;
        }

        /// <summary>
        /// Adds four sub-requests in the same order every time: stock, stock type, material
        /// position (overridable) and stock material master, each limited to pageSize when one is
        /// given.
        /// </summary>
        protected virtual void AddStockQueries(MultipleQueryRequest mqr, int? pageSize = null)
        {
            mqr.AddSubRequest<QrStock>(QrStock.GetQueryRequest(null, null, null, pageSize)); //add subrequest to mqr
            mqr.AddSubRequest<QrStockType>(QrStockType.GetQueryRequest(null, null, null, pageSize));
            AddMaterialPositionQuery(mqr, pageSize);
            mqr.AddSubRequest<QrStockMaterialMaster>(QrStockMaterialMaster.GetQueryRequest(0, null, null, null, pageSize));
        }

        protected virtual void AddMaterialPositionQuery(MultipleQueryRequest mqr, int? pageSize = null)
        {
            mqr.AddSubRequest<QrMaterialPosition>(QrMaterialPosition.GetQueryRequest(null, null, null, pageSize));
        }

        /// <summary>
        /// Joins the sub-results onto the stock rows by matching each child's Master_id with a
        /// stock Id; children without a stock are logged and dropped. ToDictionary throws if the
        /// stock list holds the same id twice.
        /// </summary>
        protected List<IStock> QueryResultToStocks(MultipleQueryRequest request)
        {
            var resultList = request.GetQueryList<QrStock>().ToList<IStock>();
            var stockDict = resultList.ToDictionary(x => x.Id);
            foreach (QrStockType st in request.GetQueryList<QrStockType>())
            {
                stockDict.TryGetValue(st.Master_id, out var stock);
                if (stock == null)
                    Log.Logger.error($"Synchronized StockType without corresponding Stock  ({st.Master_id})");
                else stock.StockType = st;
            }

            GetQrMaterialPosition(request, stockDict);
            GetQrStockMaterialMaster(request, stockDict);
            return resultList;
        }

        /// <summary>
        /// Attaches each position to its stock by Master_id; an orphan is only logged.
        /// </summary>
        protected virtual void GetQrMaterialPosition(MultipleQueryRequest request, Dictionary<int, IStock> stockDict)
        {
            foreach (QrMaterialPosition p in request.GetQueryList<QrMaterialPosition>())
            {
                stockDict.TryGetValue(p.Master_id, out var stock);
                if (stock == null)
                    Log.Logger.error($"Synchronized MaterialPosition without corresponding Stock ({p.Master_id})");
                else stock.Position = p;
            }
        }

        /// <summary>
        /// Attaches each material master to its stock by Master_id; an orphan is logged with its
        /// key fields.
        /// </summary>
        protected virtual void GetQrStockMaterialMaster(MultipleQueryRequest request, Dictionary<int, IStock> stockDict)
        {
            foreach (QrStockMaterialMaster st in request.GetQueryList<QrStockMaterialMaster>())
            {
                stockDict.TryGetValue(st.Master_id, out var stock);
                if (stock == null)
                    Log.Logger.error($"Synchronized MaterialPosition without corresponding Stock {st.Master_id} - Material {st.Id} - Key: {st.MaterialKey} - Desc: {st.Description} - Active {st.Active} - ActivateWhenInStock {st.ActivateWhenNoStock}");
                else stock.MaterialMaster = st;
            }
        }

        /// <summary>
        /// Runs a new full-table query on every read of the property; nothing is cached.
        /// </summary>
        public IEnumerable<IStock> Stocks
        {
            get
            {
                var db = MLApplication.MLInstance.DB;
                var sqlString = "SELECT * FROM tbstock";
                var results = db.ExecuteQuery<Stock>(sqlString, null, 0);
                return results.Select(x => x.MStock);
            }
        }

        /// <summary>
        /// Returns the stock with this id, or null when no row has it.
        /// </summary>
        public IStock GetStock(int id)
        {
            var db = MLApplication.MLInstance.DB;

            var sqlString = $"SELECT * FROM tbstock WHERE id = {id}";

            var stock = db.ExecuteQuery<Stock>(sqlString).FirstOrDefault();
            return stock?.MStock;
        }

        /// <summary>
        /// Gets a list of stocks matching to the specified parameter. It allows a barcode scanning mode to be used. 
        /// It should be used when this call is used when de value comes from a user barcode scan or input.
        /// </summary>
        public IEnumerable<IStock> GetStocks(string key, MStockType stockType = null, bool fromBarcodeScan = false)
        {
            // Wraps a single stock type into a list and asks for an exact match on material key or
            // externalId2.
            return GetStocks(key, true, null, stockType != null ? new List<MStockType> { stockType } : null, fromBarcodeScan: fromBarcodeScan);
        }

        public IEnumerable<IStock> GetStocks(string key, List<MStockType> stockTypes = null)
        {
            return GetStocks(key, true, null, stockTypes);
        }

        /// <summary>
        /// Only turns the single stock type into a list for the main overload.
        /// </summary>
        public virtual IEnumerable<IStock> GetStocks(string filter, bool exact, string sorting = null, MStockType stockType = null, int maxResultSize = 100, int? slid = null, bool fromBarcodeScan = false)
        {
            return GetStocks(filter, exact, sorting, stockType != null ? new List<MStockType> { stockType } : null, maxResultSize: maxResultSize, slid: slid, fromBarcodeScan: fromBarcodeScan);
        }

        /// <summary>
        /// Builds the WHERE clause step by step: first the text filter, then OR-ed stock-type
        /// groups, then the storage location. Each part starts with "where" or "and" depending on
        /// what came before it.
        /// </summary>
        public virtual IEnumerable<IStock> GetStocks(string filter, bool exact, string sorting = null, List<MStockType> stockTypes = null, int maxResultSize = 100, int? slid = null, bool fromBarcodeScan = false)
        {
            var sb = new StringBuilder();

            var db = MLApplication.MLInstance.DB;

            sb.Append("SELECT * FROM tbstock");

            if (!string.IsNullOrWhiteSpace(filter))
            {
                // Doubling single quotes happens before both branches, so every later
                // interpolation of filter uses the quoted text.
                filter = filter.Replace("'", "''");
                if (exact)
                {
                    sb.Append($" where (tbstock.MaterialKey = '{filter}'");
                    sb.Append($" OR externalId2='{filter}')");
                }
                else
                {
                    // Each non-ASCII character becomes "_", which LIKE treats as a one-character
                    // wildcard, so accented input still matches any single character at that
                    // place.
                    filter = Regex.Replace(filter, @"[^\u0000-\u007F]", "_");

                    sb.Append($" where ((");
                    var firstItem = true;
                    // Every space-separated word must appear in the description. Example "red
                    // pump" gives (Description like '%red%' and Description like '%pump%'), or the
                    // whole "red pump" inside the key, externalId2 or serial. Double spaces yield
                    // an empty word, and '%%' matches any non-null description.
                    foreach (var key in filter.Split(new[] { ' ' }, StringSplitOptions.None))
                    {
                        if (!firstItem)
                            sb.Append(" and ");

                        sb.Append($"tbstock.Description like '%{key.Trim()}%'");
                        firstItem = false;
                    }
                    sb.Append(")");
                    sb.Append($" or tbstock.MaterialKey like '%{filter}%'");
                    sb.Append($" or tbstock.externalId2 like '%{filter}%'");
                    sb.Append($" or tbstock.SerialNumber like '%{filter}%')");
                }
            }

            // A row passes when it fits any one group. Within a group the Used, Defective and
            // Returned flags must match exactly, the Discriminator must be equal (or unequal when
            // used exclusively), and the Qualifier must be equal; a blank discriminator or
            // qualifier adds no condition.
            if (!stockTypes.IsNullOrEmpty())
            {
                sb.Append(string.IsNullOrWhiteSpace(filter) ? " where " : " and ");
                sb.Append("(");
                foreach (var st in stockTypes)
                {
                    sb.Append($"(");
                    sb.Append($" tbstock.Used = {(st.Used ? "1":"0")}");
                    sb.Append($" and tbstock.Defective = {(st.Defective ? "1" : "0")}");
                    sb.Append($" and tbstock.Returned = {(st.Returned ? "1" : "0")}");
                    if (!string.IsNullOrWhiteSpace(st.Discriminator))
                    {
                        if (st.UseDiscriminatorInExclusiveWay)
                            sb.Append($" and tbstock.Discriminator != '{st.Discriminator.Replace("'", "''")}'");
                        else sb.Append($" and tbstock.Discriminator = '{st.Discriminator.Replace("'", "''")}'");
                    }
                    if (!string.IsNullOrWhiteSpace(st.Qualifier))
                    {
                        sb.Append($" and tbstock.Qualifier = '{st.Qualifier.Replace("'", "''")}'");
                    }
                    sb.Append($")");
                    if (stockTypes.Last() != st)
                        sb.Append(" OR ");
                }
                sb.Append($") ");
            }

            if (slid != null)
            {
                // Uses "and" when a filter or stock-type clause already opened the WHERE clause,
                // otherwise opens it here.
                sb.Append(string.IsNullOrWhiteSpace(filter) && stockTypes.IsNullOrEmpty()? " where " : " and ");
                sb.Append($" tbstock.storagelocationid = {slid.Value}");
            }

            // The sorting text is appended as is, so it must be a valid SQL ordering expression.
            if (!string.IsNullOrWhiteSpace(sorting))
                sb.Append($" order by {sorting}");

            // maxResultSize is passed along with the SQL to the query call, so searches are capped
            // at 100 rows unless the caller says otherwise.
            var results = db.ExecuteQuery<Stock>(sb.ToString(), maxResultSize, 0);
            return results.Select(x => x.MStock);
        }

        /// <summary>
        /// Applies an adjustment with three outcomes. If the type changes or the stock moves, the
        /// source row loses the adjusted quantity, and unless moving, that quantity is merged into
        /// or created as a row of the destination type. If there is no stored row, the stock is
        /// created. If the type is the same, the quantity is overwritten.
        /// </summary>
        public void UpdateStock(IStock stock, MStockAdjustmentRequest adj, StorageLocation destinationSL = null)
        {
            // A destination equal to the adjustment's own storage location counts as no move.
            if (adj.StorageLocationId == destinationSL?.Id)
                destinationSL = null;

            if (stock.MaterialMaster == null)
            {
                var mm = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(stock.MaterialMasterId);
                stock.MaterialMaster = mm?.Value;
            }
            var dbStock = GetStock(stock.Id);

            var db = MLApplication.MLInstance.DB;

            // stock.StockType must be non-null here and in the last branch, because Equals is
            // called on it.
            if (dbStock != null && (!stock.StockType.Equals(adj.DestinationStockType) || destinationSL != null))
            {
                // Example: stored 5, adjusted 2 leaves 3 and updates the row; adjusted 5 leaves 0
                // and deletes the row.
                int result = dbStock.Quantity - adj.Quantity;
                if (result == 0)
                {
                    var s = new Stock(dbStock, 0);
                    db.Delete(s.GetType(), dbStock.Id);
                }
                else
                {
                    dbStock.Quantity = result;
                    db.Update(new Stock(dbStock, 0));
                }

                // When moving to another storage location, this method only reduces the source; it
                // writes no row for the destination.
                if (destinationSL == null)
                {
                    stock.Quantity = adj.Quantity;
                    stock.StockType = adj.DestinationStockType;
                    // The search passes no storage location, so a matching destination-type row
                    // from any location can receive the quantity.
                    IStock resultStock = FindStock(stock.MaterialMaster.Id, stock.SerialNumber, stock.StockType);
                    if (resultStock != null)
                    {
                        resultStock.Quantity += adj.Quantity;
                        db.Update(new Stock(resultStock, 0));
                    }
                    else CreateStock(stock);
                }

                VanstockStorage.Instance.NotifyStorageChange();
            }

            else if (dbStock == null)
            {
                CreateStock(stock);
                VanstockStorage.Instance.NotifyStorageChange();
            }

            else if (stock.StockType.Equals(adj.DestinationStockType))
            {
                // Sets the quantity to the adjustment amount outright instead of adding it to the
                // stored value.
                dbStock.Quantity = adj.Quantity;
                db.Update(new Stock(dbStock, 0));
                VanstockStorage.Instance.NotifyStorageChange();
            }
        }

        /// <summary>
        /// Saves a stock by merging it into the row with the same material, serial, type and
        /// location. Materials that are not managed are ignored, negative quantities are rejected,
        /// and a serial allows only 0 or 1.
        /// </summary>
        public void UpdateStock(IStock stock)
        {
            if (!stock.MaterialMaster.Managed)
                return;

            if (stock.Quantity < 0)
                throw new NegativeQuantityException();

            if (!String.IsNullOrEmpty(stock.SerialNumber) && stock.Quantity != 0 && stock.Quantity != 1)
                throw new WrongQuantityForSerialManagedMaterialException(stock.MaterialMaster.Description);

            try
            {
                IStock dbStock = FindStock(stock.MaterialMaster.Id, stock.SerialNumber, stock.StockType, stock.StorageLocationId);
                var db = MLApplication.MLInstance.DB;
                if (dbStock == null)
                    CreateStock(stock);
                else if (stock.Quantity == 0)
                {
                    // Zero quantity deletes the row by the given stock's own id.
                    db.Delete(typeof(Stock), stock.Id);
                }
                else
                {
                    // When another row already has the same key, the quantities are added into
                    // that row and the given row is removed. Example: stored id 7 with 2 and given
                    // id -3 with 1 leave id 7 with 3 and no row -3.
                    if (stock.Id != dbStock.Id)
                    {
                        dbStock.Quantity += stock.Quantity;
                        db.Update(new Stock(dbStock, 0));
                        DeleteStockById(stock.Id);
                    }
                    else db.Update(new Stock(stock, 0));
                }
            }
            finally
            {
                // Runs in finally, so listeners are told even when the lookup or write throws.
                VanstockStorage.Instance.NotifyStorageChange();
            }
        }

        public void DeleteStockById(int stockId)
        {
            MLApplication.MLInstance.DB.Delete(typeof(Stock), stockId);
        }

        /// <summary>
        /// New ids go one below the smaller of the current minimum id and zero. Example: ids 5 and
        /// 12 give -1; ids -4 and 3 give -5.
        /// </summary>
        private void CreateStock(IStock stock)
        {
            //setting negative when  saving locally to avoid conflict with server ids
            int minLocalId = 0;
            var db = MLApplication.MLInstance.DB;

            string localIdQuery = string.Format(
                "select min(id) from {0} ",
                "tbstock");

            using (var cursor = db.ExecuteQuery(localIdQuery))
            {
                if (cursor.Next())
                    minLocalId = Math.Min(cursor.GetInt(0), 0);
            }
            minLocalId--;
            stock.Id = minLocalId;
            db.Create(new Stock(stock, 0));

            // Callers such as UpdateStock also notify after calling this, so one change can raise
            // more than one notification.
            VanstockStorage.Instance.NotifyStorageChange();
        }

        /// <summary>
        /// Maps each local stock id to its stored hash; SyncStocks sends this map as its CRC
        /// request. A repeated id would make Add throw.
        /// </summary>
        public Dictionary<int, Int64> GetCrc()
        {
            var dict = new Dictionary<int, Int64>();
            var db = MLApplication.MLInstance.DB;
            var qry = string.Format(
                "SELECT id, hash FROM {0}",
                "tbstock");

            using (var cursor = db.ExecuteQuery(qry))
            {
                while (cursor.Next())
                {
                    dict.Add(cursor.GetInt(0), cursor.GetLong(1));
                }
            }

            return dict;
        }
    }
}
