/*
 * Wraps the server query named by Queryname (SQL version 1), keyed by one fixed parameter,
 * old_materialId, whose rows carry a material key, description, quantity, price text and three
 * availability flags. Each action method creates a new QueryRequest with that QueryID and
 * SqlVersion, adds old_materialId ahead of any extra parameters and copies the caller's where and
 * order lists. From there the paths split: callback-driven execution, blocking single-row or list
 * retrieval, asynchronous filling of an observable collection, or returning the request
 * unexecuted. Nothing is kept between calls.
 */
#nullable enable
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading;
using static MOT.Query.Deserializer;

namespace EvveTra.Sql.SE
{
    /// <summary>
    /// One instance per returned row; each property reads and writes the base class field whose
    /// name it passes, so those strings must match the query's columns.
    /// </summary>
    public class QrMultiSubstitution : MOT.Sql.BaseClass
    {
        /// <summary>
        /// All six action methods stamp their requests with these two constants, so they always
        /// target the same statement and version.
        /// </summary>
        private const string Queryname = "EvveTra.Sql.SE.QrMultiSubstitution"; private const Int32 QuerySqlVersion = 1;
        #region properties
        /// <summary>
        /// Qualified as Deserializer.Boolean because a bare Boolean would also name System.Boolean.
        /// </summary>
        public virtual Boolean CentralWhAvailable { get => Deserializer.Boolean(GetField("CentralWhAvailable")); set => SetField("CentralWhAvailable", value); }
        public virtual String Description { get => Deserializer.String(GetField("Description")); set => SetField("Description", value); }
        public virtual Int32 Id { get => Int(GetField("Id")); set => SetField("Id", value); }
        public virtual Boolean LocalWhAvailable { get => Deserializer.Boolean(GetField("LocalWhAvailable")); set => SetField("LocalWhAvailable", value); }
        public virtual String MaterialKey { get => Deserializer.String(GetField("MaterialKey")); set => SetField("MaterialKey", value); }
        public virtual Int32 Quantity { get => Int(GetField("Quantity")); set => SetField("Quantity", value); }
        /// <summary>
        /// UnitPrice is read as text through Deserializer.String, not as a number, so callers must
        /// parse it themselves for arithmetic.
        /// </summary>
        public virtual String UnitPrice { get => Deserializer.String(GetField("UnitPrice")); set => SetField("UnitPrice", value); }
        public virtual Boolean VanstockAvailable { get => Deserializer.Boolean(GetField("VanstockAvailable")); set => SetField("VanstockAvailable", value); }
        #endregion
        #region action methods
        /// <summary>
        /// Starts the query and returns at once; results reach handler via onResult, and with the
        /// default null handler += adds no subscriber. No MaxRecord is assigned on this path, so
        /// QueryRequest's own default applies.
        /// </summary>
        public static void Execute(
            Int32 old_materialId,
            QueryExecutionCompletedEventHandler handler = null,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Boolean retrieveCount = false)
        {
            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("old_materialId", old_materialId);
            query.RetrieveCount = retrieveCount;
            // Extra parameters follow old_materialId in the order the dictionary enumerates them.
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.onResult += handler;
            query.execute(null);
        }
        /// <summary>
        /// Blocks on executeSync and hands the outcome to ParseSingleResult to produce one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(
            Int32 old_materialId,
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
            query.AddParameter("old_materialId", old_materialId);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            // Only two rows are requested here regardless of how many match the filter.
            query.MaxRecord = 2;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            return MOT.Sql.BaseClass.ParseSingleResult<T>(query.executeSync(null));
        }
        /// <summary>
        /// Blocking list variant without cancellation; it sends null to executeSync.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(
            Int32 old_materialId,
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
            query.AddParameter("old_materialId", old_materialId);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            // Falls back to 300 rows when maxRec is null; maxRec 10 yields a limit of 10, and
            // values of zero or below are not rejected here.
            query.MaxRecord = maxRec ?? 300;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return MOT.Sql.BaseClass.ParseResultList<T>(query.executeSync(null));
        }
        /// <summary>
        /// Identical to the overload above except that ct is forwarded to executeSync.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(
            Int32 old_materialId,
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
            query.AddParameter("old_materialId", old_materialId);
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
        /// Kicks off the query and returns; result is populated later when onResult fires, not by
        /// the time this method returns.
        /// </summary>
        public static void GetListAsychrounous<T>(
            Int32 old_materialId,
            ch.evvirel.mlogistics.core.QueryObservableCollection<T> result,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Int32? maxRec = null,
            Boolean retrieveCount = false)
            where T : MOT.Sql.BaseClass, new()
        {
            // The null check comes first, so no request is sent when there is no collection to
            // receive rows.
            if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("old_materialId", old_materialId);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.MaxRecord = maxRec ?? 300;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.onResult += (qRes) =>
            {
                // Only when Init accepts the result are rows added and LoadingComplete called;
                // otherwise the callback does nothing further.
                if (result.Init(qRes))
                {
                    // Notifications are switched off during the loop and one
                    // NotifyCollectionChanged follows, so e.g. 40 rows end with a single explicit
                    // notification rather than per-Add ones.
                    result.CollectionChangedActive = false;
                    // getNext advances the cursor and ParseResult<T> reads the current row, adding
                    // one T per turn.
                    while (qRes.getNext())
                        result.Add(MOT.Sql.BaseClass.ParseResult<T>(qRes));
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Reports qRes.RowCount to the collection after every row has been added.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            query.execute(null);
        }
        /// <summary>
        /// Returns the configured request without executing it, with the same 300-row default as
        /// the list methods.
        /// </summary>
        public static QueryRequest GetQueryRequest(
            Int32 old_materialId,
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
            query.AddParameter("old_materialId", old_materialId);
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
