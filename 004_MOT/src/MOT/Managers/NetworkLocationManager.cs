/*
 * Reads network location records from the application database held by
 * MLApplication.MLInstance.DB. Instance creates one shared manager with a NetworkLocationStorage
 * the first time it is read. Find, FindById, Search and FindStation hand SQL or ids to the
 * database's typed ExecuteQuery methods to get NetworkLocation objects back. The two static
 * methods instead walk a raw cursor and copy four columns into each object by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MOT.Storage.OM;
using System.Text.RegularExpressions;
using MOT.Storage;
using EvviRel.AppBase.Utils;

namespace MOT.Managers
{
    /// <summary>
    /// provee los metodos para operaciones con NetworkLocation
    /// </summary>
    public class NetworkLocationManager
    {
        #region Fields
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static NetworkLocationManager _Instance;
        protected MOT.Storage.NetworkLocationStorage _Storage;
        /// <summary>
        /// Row cap used by SearchNetworkLocationByFilter and FindStation.
        /// </summary>
        public static readonly int MAX_NUM_VALUES = 100;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the singleton instance of NetworkLocationManager
        /// </summary>
        public static NetworkLocationManager Instance
        {
            get
            {
                // The manager and its storage are built once, on first access, and later reads
                // return the same object.
                if (_Instance == null)
                {
                    MOT.Storage.NetworkLocationStorage storage = new MOT.Storage.NetworkLocationStorage();
                    _Instance = new NetworkLocationManager() { _Storage = storage };
                }

                return _Instance;
            }
        }

        /// <summary>
        /// NetworkLocations storage container
        /// </summary>
        public MOT.Storage.NetworkLocationStorage Storage
        {
            get { return _Storage; }
        }
        #endregion

        /// <summary>
        /// Protected so that code outside the class hierarchy gets the manager only through
        /// Instance.
        /// </summary>
        protected NetworkLocationManager()
        { }

        public List<NetworkLocation> Find(int[] ids)
        {
            // A null array gives an empty list, so callers never get null back.
            if (ids != null)
                return MLApplication.MLInstance.DB.ExecuteQuery<NetworkLocation>(ids, 200, 0);

            return new List<NetworkLocation>();
        }

        public NetworkLocation FindById(int id)
        {
            return MLApplication.MLInstance.DB.ExecuteQuerySingle<NetworkLocation>($"select * from {NetworkLocation.TableName} where id={id}");
        }

        /// <summary>
        /// Busca ubicaciones de red por filtro
        /// </summary>
        /// <param name="filter">filtro de busqueda</param>
        /// <param name="maxResult">maximo de resultados</param>
        public IEnumerable<NetworkLocation> Search(string filter = null, int maxResult = 100, string orderExp = null, bool onlyFavourite = false, string favouriteIds = null, int[] allowedIds = null, int[] forbiddenIds = null)
        {
            var db = MLApplication.MLInstance.DB;

            // The filter is escaped before it is split into terms below.
            filter = StringUtils.EscapeSqliteSearchString(filter);
            // Removes every character that is not a digit, comma, whitespace or minus sign, so
            // only a list of ids reaches the SQL. A null value becomes an empty string.
            favouriteIds = Regex.Replace(favouriteIds ?? string.Empty, @"[^0-9,\s-]", string.Empty);

            // Favourite comes out true for rows whose id is in favouriteIds; for example "3,7"
            // flags ids 3 and 7.
            var sql = "SELECT *, ( Id IN (" + favouriteIds + "))  as Favourite FROM " + NetworkLocation.TableName;
            // A condition that is always true, so each later filter can start with "and" no matter
            // which ones are added.
            sql += "\n WHERE 1=1 ";

            if (allowedIds != null)
                sql += " and (id in (" + string.Join(",", allowedIds) + "))";

            if (forbiddenIds != null)
                sql += " and (id not in (" + string.Join(",", forbiddenIds) + "))";

            if (onlyFavourite)
                sql += " and (id in (" + favouriteIds + "))";

            if (!string.IsNullOrEmpty(filter))
            {
                // Commas, semicolons and spaces all split terms. Empty terms between adjacent
                // separators are dropped.
                var filters = filter.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (filters.Length > 0)
                {
                    // Each term adds one LIKE clause, and the clauses are joined by OR, so a row
                    // that matches any single term is kept.
                    sql += "\n AND (";
                    foreach (var f in filters)
                    {
                        var fdata = f;
                        // A term the caller has not wrapped becomes a contains-match; "ab" turns
                        // into "%ab%". A term that already holds % is used as written.
                        if (!fdata.Contains("%"))
                            fdata = '%' + fdata + '%';
                        // Matching ignores case because both the column and the pattern are passed
                        // through upper().
                        sql += string.Format("\n    (upper(locationName) LIKE upper('{0}') OR upper(station) LIKE upper('{0}')) OR", fdata);
                    }
                    // Closes the trailing OR with a condition that is always false. For "ab cd"
                    // this gives (...'%ab%'...) OR (...'%cd%'...) OR 1<>1.
                    sql += "    1<>1";
                    sql += "\n )";
                }
            }
            if (!string.IsNullOrEmpty(orderExp))
                sql += " order by " + Regex.Replace(orderExp, @"[^\w\s,.]", string.Empty);

            return db.ExecuteQuery<NetworkLocation>(sql, maxResult, 0);
        }

        /// <summary>
        /// Busca ubicaciones de red por filtro
        /// </summary>
        /// <param name="filter">filtro de busqueda</param>
        public static List<NetworkLocation> SearchNetworkLocationByFilter(string filter)
        {
            // Empty input returns null, not an empty list.
            if (filter.IsNullOrEmpty())
                return null;

            List<NetworkLocation> NetworkLocationLst = new List<NetworkLocation>();
            var db = MLApplication.MLInstance.DB;

            // Unlike Search, this matches the description column, and quotes are doubled inside
            // the literal.
            string sql = string.Format("SELECT * FROM {0} WHERE (UPPER(description) LIKE UPPER('{1}'))",
                                        NetworkLocation.TableName,
                                        "%" + filter.Replace("'", "''") + "%");

            // Caps the result at MAX_NUM_VALUES rows, which is 100.
            sql = sql + " LIMIT " + NetworkLocationManager.MAX_NUM_VALUES.ToString();
            var dbcursor = db.ExecuteQuery(sql);
            try
            {
                while (dbcursor.Next())
                {
                    // Only Id, LocationName, Station and Active are filled in; any other
                    // properties keep their default values.
                    var NetworkLocation = new NetworkLocation
                    {
                        Id = dbcursor.GetInt("ID"),
                        LocationName = dbcursor.GetString("locationname"),
                        Station = dbcursor.GetString("station"),
                        Active = Convert.ToBoolean(dbcursor.GetInt("active"))
                    };
                    NetworkLocationLst.Add(NetworkLocation);
                }
            }
            finally { dbcursor.Close(); }

            return NetworkLocationLst;
        }

        // Cargar NetworkLocation totales
        public static List<NetworkLocation> SearchNetworkLocation()
        {
            List<NetworkLocation> NetworkLocationLst = new List<NetworkLocation>();
            var db = MLApplication.MLInstance.DB;

            // No WHERE clause and no LIMIT, so every row in the table is read.
            string sql = string.Format("SELECT * FROM {0}",
                                        NetworkLocation.TableName);

            var dbcursor = db.ExecuteQuery(sql);
            try
            {
                while (dbcursor.Next())
                {
                    var NetworkLocation = new NetworkLocation
                    {
                        Id = dbcursor.GetInt("ID"),
                        LocationName = dbcursor.GetString("locationname"),
                        Station = dbcursor.GetString("station"),
                        Active = Convert.ToBoolean(dbcursor.GetInt("active"))
                    };
                    NetworkLocationLst.Add(NetworkLocation);
                }
            }
            finally { dbcursor.Close(); }

            return NetworkLocationLst;
        }

        /// <summary>
        /// Busca ubicaciones de red por estacion
        /// </summary>
        /// <param name="station">estacion buscada</param>
        public IEnumerable<NetworkLocation> FindStation(string station)
        {
            // Matches the whole station name, ignoring case. A null station is treated as an empty
            // string.
            string sql = string.Format("SELECT * FROM {0} WHERE upper(station) = upper('{1}')",
                                        NetworkLocation.TableName, (station ?? string.Empty).Replace("'", "''"));

            return MLApplication.MLInstance.DB.ExecuteQuery<NetworkLocation>(sql, MAX_NUM_VALUES, 0);
        }
    }
}
