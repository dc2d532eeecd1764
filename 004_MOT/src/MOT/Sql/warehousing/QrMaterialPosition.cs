/*
 * Issues one server-side query whose rows hold a Defective flag and a Master_id, and turns them
 * into BaseClass objects. Each static method fills a QueryRequest with the query name, SqlVersion
 * 0, the caller's extra parameters, where and order-by clause lists and the count flag. Execute
 * and GetListAsychrounous complete through the onResult event after execute(),
 * GetSingleSynchronous and both GetListSynchrounous overloads block on executeSync, and
 * GetQueryRequest returns the configured request for the caller to run.
 */
namespace MOT.Sql.warehousing
{
    using System;
    using System.Collections.Generic;
    using MOT.Communication.Datatypes;
    using MOT.Communication.Datatypes.Warehousing.Materials;
    using core = ch.evvirel.mlogistics.core;
    using AppBase = EvviRel.AppBase;

    public class QrMaterialPosition: BaseClass, IMaterialPosition
    {
        /// <summary>
        /// Every request from this class carries this QueryID together with QuerySqlVersion.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.warehousing.QrMaterialPosition";
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// Values are read with GetField and converted by Query.Deserializer, and written with
        /// SetField under the same key, which must match between getter and setter.
        /// </summary>
        public virtual Boolean Defective { get { return Query.Deserializer.Boolean(this.GetField("Defective")); } set { this.SetField("Defective", value); } }
        public virtual Int32 Master_id { get { return Query.Deserializer.Int(this.GetField("Master_id")); } set { this.SetField("Master_id", value); } }
        /// <summary>
        /// Asynchronous and fire-and-forget: the handler is added to onResult before execute(), and
        /// a null handler adds nothing. MaxRecord is left at the request's own starting value
        /// because this method never sets it.
        /// </summary>
        public static void Execute(Query.QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null
                                   , List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false)
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.RetrieveCount = retrieveCount;
            // A null dictionary adds no parameters; otherwise each pair goes to AddParameter in
            // enumeration order.
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.onResult += handler;
            req.execute();
        }

        public static T GetSingleSynchronous<T> (List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            // Two rows at most are fetched, so ParseSingleResult works from no more than two rows
            // regardless of how many match.
            req.MaxRecord = 2;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            var qRes = req.executeSync();
            return BaseClass.ParseSingleResult<T>(qRes);
        }

        public static core.QueryList<T> GetListSynchrounous<T> (List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            // Only a null maxRec is replaced: null becomes NumRecordFetch, while 10 stays 10 and 0
            // stays 0.
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            var qRes = req.executeSync();
            return BaseClass.ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Passes the optional token to executeSync and otherwise behaves like the overload above.
        /// A bare null first argument fits both List&lt;String&gt; and CancellationToken?, so the
        /// compiler reports an ambiguous call; named arguments avoid that.
        /// </summary>
        public static core.QueryList<T> GetListSynchrounous<T> (System.Threading.CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            var qRes = req.executeSync(ct);
            return BaseClass.ParseResultList<T>(qRes);
        }

        public static void GetListAsychrounous<T> (core.QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // The null check comes first, so a missing collection throws the translated message
            // before any request is created or sent.
            if (result == null)
                throw new Exception(AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));

            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // Invoked when the query result arrives. Rows are filled in only if result.Init
            // accepts qRes; on false nothing is added and LoadingComplete is skipped.
            req.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Kept off for the whole while loop and switched back on before the single
                    // NotifyCollectionChanged call, after which LoadingComplete receives
                    // qRes.RowCount.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                        result.Add(BaseClass.ParseResult<T>(qRes));

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            req.execute();
        }

        /// <summary>
        /// Returns QueryRequest for use with task executor
        /// </summary>
        /// <param name="whereClause"></param>
        /// <param name="orderByClause"></param>
        /// <param name="additionalParameter"></param>
        /// <param name="maxRec"></param>
        /// <param name="retrieveCount"></param>
        /// <returns>QueryRequest</returns>
        public static Query.QueryRequest GetQueryRequest (List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Prepared like the synchronous list request but not executed and with no handler
            // attached; the caller runs it and consumes its result.
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return req;
        }
    }
}
