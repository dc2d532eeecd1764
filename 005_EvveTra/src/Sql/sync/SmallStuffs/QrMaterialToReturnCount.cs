/*
 * Wraps the server query named by Queryname (SQL version 1), which needs no fixed parameter and
 * returns rows with a single Counter column read as an integer. Each action method builds a fresh
 * QueryRequest with that QueryID and SqlVersion, adds only the caller's extra parameters, and
 * attaches the where and order lists. Execution is callback-based, blocking for one row or a list,
 * collection-filling on the result callback, or left to the caller via the returned request. No
 * state is shared between calls.
 */
#nullable enable
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading;

namespace EvveTra.Sql.sync.SmallStuffs
{
    /// <summary>
    /// Each instance holds one result row; Counter reads and writes the field named Counter on the
    /// base class.
    /// </summary>
    public class QrMaterialToReturnCount : MOT.Sql.BaseClass
    {
        /// <summary>
        /// All six action methods copy these two constants into their request, tying them to one
        /// statement and version.
        /// </summary>
        private const string Queryname = "EvveTra.Sql.sync.SmallStuffs.QrMaterialToReturnCount"; private const Int32 QuerySqlVersion = 1;
        #region properties
        /// <summary>
        /// Uses the qualified Deserializer.Int, since this file has no static using for
        /// Deserializer.
        /// </summary>
        public virtual Int32 Counter { get => Deserializer.Int(GetField("Counter")); set => SetField("Counter", value); }
        #endregion
        #region action methods
        /// <summary>
        /// Without a fixed parameter, additionalParameter is the only way to pass values to the
        /// query. With the default null handler, += subscribes nothing and the result goes unread
        /// here; MaxRecord keeps QueryRequest's default on this path.
        /// </summary>
        public static void Execute(
            QueryExecutionCompletedEventHandler handler = null,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Boolean retrieveCount = false)
        {
            // RetrieveCount is set in the initializer here, whereas the other methods assign it
            // after creation; the request ends up the same either way.
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                RetrieveCount = retrieveCount
            };
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.onResult += handler;
            query.execute(null);
        }
        /// <summary>
        /// Blocks on executeSync and returns one T built by ParseSingleResult, typically a row
        /// exposing Counter.
        /// </summary>
        public static T GetSingleSynchronous<T>(
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Boolean retrieveCount = false)
            where T : MOT.Sql.BaseClass, new()
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            // Requests at most two rows, whatever the filter matches.
            query.MaxRecord = 2;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            return MOT.Sql.BaseClass.ParseSingleResult<T>(query.executeSync(null));
        }
        /// <summary>
        /// Blocking list fetch without cancellation; null goes to executeSync.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Int32? maxRec = null,
            Boolean retrieveCount = false)
            where T : MOT.Sql.BaseClass, new()
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            // A null maxRec becomes 300; maxRec 5 becomes 5, with no check against zero or
            // negative values.
            query.MaxRecord = maxRec ?? 300;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return MOT.Sql.BaseClass.ParseResultList<T>(query.executeSync(null));
        }
        /// <summary>
        /// Same as the overload above, except that ct is handed to executeSync.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(
            CancellationToken? ct,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Int32? maxRec = null,
            Boolean retrieveCount = false)
            where T : MOT.Sql.BaseClass, new()
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.MaxRecord = maxRec ?? 300;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return MOT.Sql.BaseClass.ParseResultList<T>(query.executeSync(ct));
        }
        /// <summary>
        /// Returns right after starting the query; result fills later in the onResult callback.
        /// </summary>
        public static void GetListAsychrounous<T>(
            ch.evvirel.mlogistics.core.QueryObservableCollection<T> result,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Int32? maxRec = null,
            Boolean retrieveCount = false)
            where T : MOT.Sql.BaseClass, new()
        {
            // Fails fast with a translated message before any request exists when no collection is
            // given.
            if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.MaxRecord = maxRec ?? 300;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.onResult += (qRes) =>
            {
                // Rows are added and LoadingComplete called only if Init accepts this result.
                if (result.Init(qRes))
                {
                    // Notifications stay off while rows are appended and one
                    // NotifyCollectionChanged follows the loop.
                    result.CollectionChangedActive = false;
                    // Each getNext moves to the next row, which ParseResult<T> turns into one
                    // added T.
                    while (qRes.getNext())
                        result.Add(MOT.Sql.BaseClass.ParseResult<T>(qRes));
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            query.execute(null);
        }
        /// <summary>
        /// Produces the same request as the list methods, 300-row default included, without running
        /// it.
        /// </summary>
        public static QueryRequest GetQueryRequest(
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Int32? maxRec = null,
            Boolean retrieveCount = false)
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.MaxRecord = maxRec ?? 300;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return query;
        }
        #endregion
    }
}
