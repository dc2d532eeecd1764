/*
 * Wraps the server query named by Queryname (SQL version 1), which takes one fixed parameter,
 * vanID, and returns rows exposed through the typed properties below. Each action method builds
 * its own QueryRequest with the same QueryID and SqlVersion, adds vanID first and then any extra
 * parameters, and attaches the caller's where and order lists. The methods differ only in how the
 * request is run: asynchronously with a callback, blocking for one row or a list, filling an
 * observable collection from the result callback, or returned unexecuted. No state is shared
 * between calls.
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
    /// An instance stands for one result row; each property passes a column name to GetField and
    /// SetField, so that string must match the column the query returns.
    /// </summary>
    public class QrListMaterialToReturn : MOT.Sql.BaseClass
    {
        /// <summary>
        /// Every request built below copies Queryname and QuerySqlVersion, so changing either
        /// changes which statement all six action methods ask for.
        /// </summary>
        private const string Queryname = "EvveTra.Sql.SE.QrListMaterialToReturn"; private const Int32 QuerySqlVersion = 1;
        #region properties
        public virtual Int32 BinLocId { get => Int(GetField("BinLocId")); set => SetField("BinLocId", value); }
        /// <summary>
        /// String and Boolean are qualified with Deserializer because the bare names also denote
        /// the System types; Int needs no prefix thanks to the static using.
        /// </summary>
        public virtual String BinLocName { get => Deserializer.String(GetField("BinLocName")); set => SetField("BinLocName", value); }
        public virtual String Description { get => Deserializer.String(GetField("Description")); set => SetField("Description", value); }
        public virtual Int32 invId { get => Int(GetField("invId")); set => SetField("invId", value); }
        /// <summary>
        /// Unlike the other properties this one casts the raw field instead of going through
        /// Deserializer, so the getter only succeeds when the field holds a boxed DateTime.
        /// </summary>
        public virtual DateTime LastUpdateDate { get => (DateTime)GetField("LastUpdateDate"); set => SetField("LastUpdateDate", value); }
        public virtual String MaterialKey { get => Deserializer.String(GetField("MaterialKey")); set => SetField("MaterialKey", value); }
        public virtual Int32 matId { get => Int(GetField("matId")); set => SetField("matId", value); }
        public virtual Int32 Quantity { get => Int(GetField("Quantity")); set => SetField("Quantity", value); }
        public virtual Boolean ReturnPossible { get => Deserializer.Boolean(GetField("ReturnPossible")); set => SetField("ReturnPossible", value); }
        #endregion
        #region action methods
        /// <summary>
        /// Runs the query without blocking and delivers the result through onResult; with the
        /// default null handler, += adds no subscriber and this method never reads the result.
        /// MaxRecord is not set here, so the request keeps whatever limit QueryRequest has by
        /// default.
        /// </summary>
        public static void Execute(
            Int32 vanID,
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
            query.AddParameter("vanID", vanID);
            query.RetrieveCount = retrieveCount;
            // Extra parameters are added after vanID, in the dictionary's enumeration order.
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.onResult += handler;
            query.execute(null);
        }
        /// <summary>
        /// Blocks until the query returns and converts the outcome into a single T through
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(
            Int32 vanID,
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
            query.AddParameter("vanID", vanID);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            // Caps the fetch at two rows, so ParseSingleResult gets no more than two even if the
            // filter matches hundreds.
            query.MaxRecord = 2;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            return MOT.Sql.BaseClass.ParseSingleResult<T>(query.executeSync(null));
        }
        /// <summary>
        /// Blocking list fetch without cancellation: null is passed to executeSync, just as the
        /// overload below passes a null ct.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(
            Int32 vanID,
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
            query.AddParameter("vanID", vanID);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            // A null maxRec becomes 300 rows; maxRec 50 gives 50, and no check here rejects zero
            // or negative values.
            query.MaxRecord = maxRec ?? 300;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return MOT.Sql.BaseClass.ParseResultList<T>(query.executeSync(null));
        }
        /// <summary>
        /// Same request as the overload above, except that ct is handed to executeSync, which
        /// decides how cancellation is honoured.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(
            Int32 vanID,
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
            query.AddParameter("vanID", vanID);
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
        /// Returns as soon as the query is started; result is filled later from the onResult
        /// callback, not before this method returns.
        /// </summary>
        public static void GetListAsychrounous<T>(
            Int32 vanID,
            ch.evvirel.mlogistics.core.QueryObservableCollection<T> result,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            Int32? maxRec = null,
            Boolean retrieveCount = false)
            where T : MOT.Sql.BaseClass, new()
        {
            // Checked before any request is built, so a missing collection fails at once with a
            // translated message instead of inside the callback.
            if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            var query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("vanID", vanID);
            if (additionalParameter != null)
                foreach (var kv in additionalParameter)
                { query.AddParameter(kv.Key, kv.Value); }
            query.MaxRecord = maxRec ?? 300;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.onResult += (qRes) =>
            {
                // Init decides whether these rows are taken; when it returns false nothing is
                // added and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // The flag is off while rows are added one by one and a single
                    // NotifyCollectionChanged follows the loop, so a 120-row result ends with one
                    // explicit notification.
                    result.CollectionChangedActive = false;
                    // getNext moves to the next row and ParseResult<T> reads the current one, so
                    // each turn of the loop adds one T.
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
        /// Builds the same request the list methods use, with the same 300-row default, but does
        /// not execute it, leaving the caller to run or adjust it.
        /// </summary>
        public static QueryRequest GetQueryRequest(
            Int32 vanID,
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
            query.AddParameter("vanID", vanID);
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
