/*
 * Reads service-master rows from the tbservicemaster table through the application database by
 * building SQL text. Callers can run free-text searches, filter by type and customer group, look
 * up by id or key, and list the distinct main groups, groups and subgroups. The group lists form a
 * cascade: a main group narrows the groups, and a main group plus a group narrow the subgroups.
 * Each string value is single-quoted after EscapeSqlString doubles any quotes inside it. The
 * singleton owns a ServiceMasterStorage that is initialized once, when the instance is first
 * requested.
 */
using MOT.Storage;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Db;
using OM = MOT.Storage.OM;

namespace MOT.Managers
{
    public class ServiceMasterManager
    {
        /// <summary>
        /// Column names of the three-level customer hierarchy and the type column, shared by the
        /// group queries and the row mapping.
        /// </summary>
        private const string CUSTOMER_MAIN_GROUP = "customermaingroup";
        private const string CUSTOMER_GROUP = "customergroup";
        private const string CUSTOMER_SUB_GROUP = "customersubgroup";
        private const string TYPE = "type";
        private const string TABLENAME = "tbservicemaster";
        private const string COL_SERVICEMASTER_KEY = "Key";
        /// <summary>
        /// Row cap used as the default maxResult for Search and as the limit in
        /// SearchServiceMasterByFilter and FindKeys.
        /// </summary>
        public const int MAX_NUM_VALUES = 100;

        static ServiceMasterManager _Instance;

        /// <summary>
        /// The first access creates and initializes the storage before storing the instance, so
        /// every later caller gets the same already-initialized storage.
        /// </summary>
        public static ServiceMasterManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    ServiceMasterStorage storage = new ServiceMasterStorage();
                    storage.Initialize();
                    _Instance = new ServiceMasterManager() { _Storage = storage };
                }
                return _Instance;
            }
        }

        protected ServiceMasterManager()
        {
        }

        protected MOT.Storage.ServiceMasterStorage _Storage;
        public MOT.Storage.ServiceMasterStorage Storage
        {
            get { return _Storage; }
        }

        /// <summary>
        /// Doubles embedded single quotes so the value can sit inside a quoted SQL literal, e.g.
        /// it's becomes it''s. Null passes through as null.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only the comma-separated tokens that parse as integers and rejoins them, e.g. "3,
        /// x,7" becomes "3,7". Null or empty input is returned unchanged.
        /// </summary>
        private static string ToIdList(string ids)
        {
            if (string.IsNullOrEmpty(ids))
                return ids;
            var parsed = new List<int>();
            foreach (var tok in ids.Split(','))
            {
                int id;
                if (int.TryParse(tok.Trim(), out id))
                    parsed.Add(id);
            }
            return string.Join(",", parsed);
        }

        /// <summary>
        /// A null ids array returns an empty list without touching the database.
        /// </summary>
        public List<MOT.Storage.OM.ServiceMaster> Find(int[] ids)
        {
            if (ids != null)
            {
                return MLApplication.MLInstance.DB.ExecuteQuery<MOT.Storage.OM.ServiceMaster>(ids);
            }
            return new List<MOT.Storage.OM.ServiceMaster>();
        }

        public MOT.Storage.OM.ServiceMaster FindById(int id)
        {
            // Because id is an int, the interpolation always produces a plain number in the WHERE
            // clause.
            return MLApplication.MLInstance.DB.ExecuteQuerySingle<MOT.Storage.OM.ServiceMaster>($"select * from {TABLENAME} where id={id}");

        }

        /// <summary>
        /// User can search coma/space/semicolon separated terms.
        /// </summary>
        /// <param name="onlyFavourite"> if true, returns list of assets with column Favourite = true for those found in the list of favourites</param>
        /// <param name="favouriteIds"> list of favourites Ids</param>
        public  IEnumerable<MOT.Storage.OM.ServiceMaster> Search(string filter=null, string type=null, ICollection<string> maingroups=null, string group=null, int maxResult=MAX_NUM_VALUES , string orderExp = null, bool onlyFavourite= false, string favouriteIds= null, int[] allowedIds = null, int[] forbiddenIds = null)
        {
            // The query is assembled in steps: a Favourite flag for each row, then "WHERE 1=1" so
            // every later condition can simply start with "and", then id, favourite, text, type
            // and customer filters, then optional ordering, and finally the row cap.
            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;
            filter = StringUtils.EscapeSqliteSearchString(filter);
            favouriteIds = ToIdList(favouriteIds);
            // Favourite is computed for each row as whether its Id appears in the cleaned
            // favourite id list.
            string sqlSearch = $"SELECT *, ( Id IN (" + favouriteIds + "))  as Favourite FROM tbservicemaster";

            sqlSearch += "\n WHERE 1=1 ";
            if(allowedIds != null)
            {
                sqlSearch += " and (id in (" + string.Join(",", allowedIds) + "))";
            }
            if (forbiddenIds != null)
            {
                sqlSearch += " and (id not in (" + string.Join(",", forbiddenIds) + "))";
            }

            // With onlyFavourite, rows are limited to the same id list that drives the Favourite
            // column.
            if (onlyFavourite)
            {
                sqlSearch += " and (id in (" + favouriteIds + "))";
            }

            


            if (!string.IsNullOrEmpty(filter))
            {
                // Splits on commas, semicolons and spaces, dropping empty pieces, so "pump;
                // valve,12" becomes pump, valve and 12.
                string[] toks = filter.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (toks.Length > 0)
                {                   
                    sqlSearch += $"\n AND (";
                    for (int i = 0; i < toks.Length; i++)
                    {
                        var tokFixed = toks[i];
                        // Tokens that already contain % are used as the caller's own LIKE pattern.
                        // Any other token is wrapped as %tok% so it matches anywhere, in either
                        // description or key, with case ignored.
                        if (!tokFixed.Contains("%"))
                        {
                            tokFixed = $"%{tokFixed}%";
                        }
                        sqlSearch += $"\n    (upper({"description"}) LIKE upper('{tokFixed}') OR upper({"key"}) LIKE upper('{tokFixed}')) OR";
                    }
                    // Each token clause ends with OR, so the always-false 1<>1 closes the chain. A
                    // row matches if any single token matches.
                    sqlSearch += $"    1<>1";
                    sqlSearch += "\n )";
                }
            }

            if (!string.IsNullOrEmpty(type))
            {
                sqlSearch += $" AND type = '{EscapeSqlString(type)}'";
            }

            #region CUSTOMER FILTER
            // Several main groups are combined into one IN list, each value quoted and escaped.
            if (!maingroups.IsNullOrEmpty())
            {
                sqlSearch += $" AND {CUSTOMER_MAIN_GROUP} in ('{string.Join("','", maingroups.Select(EscapeSqlString))}')";
            }
            if (!string.IsNullOrEmpty(group))
            {
                sqlSearch += $" AND {CUSTOMER_GROUP} = '{EscapeSqlString(group)}'";
            }
            #endregion

            if (!string.IsNullOrEmpty(orderExp))
            {
                // orderExp is appended verbatim, so it must already be a valid SQL ordering
                // expression.
                sqlSearch += $" order by {orderExp}";
            }

            return db.ExecuteQuery<OM.ServiceMaster>(sqlSearch, maxResult);
        }

        /// <summary>
        /// Runs the given query and reads one string column from every row, in query order. The
        /// cursor is closed in finally even if reading fails.
        /// </summary>
        public List<string> SearchGenericGroups(string query, string customerGroup)
        {
            List<string> list = new List<string>();

            IMCursor cursor = MLApplication.MLInstance.DB.ExecuteQuery(query);

            try
            {
                while (cursor.Next())
                {
                    list.Add(cursor.GetString(customerGroup));
                }
            }
            finally
            {
                cursor.Close();
            }

            return list;
        }

        public List<string> SearchMainGroups(string type = null)
        {
            // Distinct main groups, optionally only for one type. This is the first level of the
            // group cascade.
            string query = $"SELECT DISTINCT {CUSTOMER_MAIN_GROUP} FROM {TABLENAME}";
            if (!String.IsNullOrWhiteSpace(type))
                query += $" WHERE type='{EscapeSqlString(type)}'";
            return SearchGenericGroups(query, CUSTOMER_MAIN_GROUP);
        }

        public List<string> SearchGroups(string selectedMainGroup, string type = null)
        {
            // Distinct groups under one main group. The == operator is SQLite's equality.
            string query = $"SELECT DISTINCT {CUSTOMER_GROUP} FROM {TABLENAME} WHERE {CUSTOMER_MAIN_GROUP} == '{EscapeSqlString(selectedMainGroup)}'";
            if (!String.IsNullOrWhiteSpace(type))
                query += $" AND type='{EscapeSqlString(type)}'";
            return SearchGenericGroups(query, CUSTOMER_GROUP);
        }

        public List<string> SearchSubGroups(string selectedMainGroup, string selectedGroup, string type = null)
        {
            // Distinct subgroups under a given main group and group pair.
            string query = $"SELECT DISTINCT {CUSTOMER_SUB_GROUP} FROM {TABLENAME} WHERE {CUSTOMER_MAIN_GROUP} == '{EscapeSqlString(selectedMainGroup)}'" +
                $" AND {CUSTOMER_GROUP} == '{EscapeSqlString(selectedGroup)}'";
            if (!String.IsNullOrWhiteSpace(type))
                query += $" AND type='{EscapeSqlString(type)}'";
            return SearchGenericGroups(query, CUSTOMER_SUB_GROUP);
        }

        public static List<ServiceMaster> SearchServiceMasterByFilter(string filter, string type)
        {
            // Returns null, not an empty list, when filter or type is missing. A whitespace-only
            // type passes this check but is then left out of the WHERE clause.
            if (filter.IsNullOrEmpty() || type.IsNullOrEmpty())
                return null;

            List<ServiceMaster> list = new List<ServiceMaster>();

            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;

            // Matches the filter as a substring of description, with case ignored, and LIMIT caps
            // the rows at MAX_NUM_VALUES.
            string query = $"SELECT * FROM {TABLENAME} WHERE (UPPER(description) LIKE UPPER('{"%" + EscapeSqlString(filter) + "%"}'))";
            if (!String.IsNullOrWhiteSpace(type))
                query += $" AND type='{EscapeSqlString(type)}'";
            query += $" LIMIT {MAX_NUM_VALUES}";

            IMCursor cursor = db.ExecuteQuery(query);

            try
            {
                while (cursor.Next())
                {
                    ServiceMaster serviceMaster = new ServiceMaster();

                    // Rows are mapped column by column rather than through the generic
                    // ExecuteQuery<T>. UnitPrice is read as a string.
                    serviceMaster.Id = cursor.GetInt("ID");
                    serviceMaster.Key = cursor.GetString("key");
                    serviceMaster.Description = cursor.GetString("description");
                    serviceMaster.UnitOfMeasure = cursor.GetString("unitofmeasure");
                    serviceMaster.UnitPrice = cursor.GetString("unitprice");
                    serviceMaster.PriceCurrency = cursor.GetString("pricecurrency");
                    serviceMaster.CustomerMaingroup = cursor.GetString(CUSTOMER_MAIN_GROUP);
                    serviceMaster.CustomerGroup = cursor.GetString(CUSTOMER_GROUP);
                    serviceMaster.CustomerSubgroup = cursor.GetString(CUSTOMER_SUB_GROUP);
                    serviceMaster.Type = cursor.GetString(TYPE);

                    list.Add(serviceMaster);
                }
            }
            finally
            {
                cursor.Close();
            }

            return list;
        }

        public static List<ServiceMaster> SearchServiceMaster(string selectedMainGroup, string selectedGroup, string selectedSubGroup, string type)
        {
            // Returns null when any level of the hierarchy is missing. The type filter is
            // optional, and no row limit is applied here.
            if (selectedMainGroup.IsNullOrEmpty() || selectedGroup.IsNullOrEmpty() || selectedSubGroup.IsNullOrEmpty())
                return null;

            List<ServiceMaster> list = new List<ServiceMaster>();

            MOT.DB.MLDatabase db = MLApplication.MLInstance.DB;

            string query = $"SELECT * FROM {TABLENAME} WHERE {CUSTOMER_MAIN_GROUP} == '{EscapeSqlString(selectedMainGroup)}'" +
                $" AND {CUSTOMER_GROUP} == '{EscapeSqlString(selectedGroup)}' AND {CUSTOMER_SUB_GROUP} == '{EscapeSqlString(selectedSubGroup)}'";
            if (!String.IsNullOrWhiteSpace(type))
                query += $" AND type='{EscapeSqlString(type)}'";
            
            IMCursor cursor = db.ExecuteQuery(query);

            try
            {
                while (cursor.Next())
                {
                    ServiceMaster serviceMaster = new ServiceMaster();

                    serviceMaster.Id = cursor.GetInt("ID");
                    serviceMaster.Key = cursor.GetString("key");
                    serviceMaster.Description = cursor.GetString("description");
                    serviceMaster.UnitOfMeasure = cursor.GetString("unitofmeasure");
                    serviceMaster.UnitPrice = cursor.GetString("unitprice");
                    serviceMaster.PriceCurrency = cursor.GetString("pricecurrency");
                    serviceMaster.CustomerMaingroup = cursor.GetString(CUSTOMER_MAIN_GROUP);
                    serviceMaster.CustomerGroup = cursor.GetString(CUSTOMER_GROUP);
                    serviceMaster.CustomerSubgroup = cursor.GetString(CUSTOMER_SUB_GROUP);
                    serviceMaster.Type = cursor.GetString(TYPE);

                    list.Add(serviceMaster);
                }
            }
            finally
            {
                cursor.Close();
            }

            return list;
        }


        public IEnumerable<OM.ServiceMaster> FindKey(string key)
        {
            return FindKeys(new List<string>() { key });
        }

        public IEnumerable<OM.ServiceMaster> FindKeys(IEnumerable<string> keys)
        {
            // Drops null or empty keys and uppercases the rest, so matching against upper(Key)
            // ignores case.
            IEnumerable<string> ks = keys.Where(k => !string.IsNullOrEmpty(k))?.Select(k => k.ToUpper());
            if(ks.IsNullOrEmpty())
            {
                // When no usable key remains, an empty sequence is returned without running a
                // query.
                return Enumerable.Empty<OM.ServiceMaster>();
            }

            return MLApplication.MLInstance.DB.ExecuteQuery<OM.ServiceMaster>(
                $"SELECT * FROM {TABLENAME} " +
                $"WHERE upper({COL_SERVICEMASTER_KEY}) in ('{string.Join("','", ks.Select(EscapeSqlString))}')", 
                MAX_NUM_VALUES);
        }
    }
}
