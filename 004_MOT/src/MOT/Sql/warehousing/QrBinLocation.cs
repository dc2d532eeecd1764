/*
 * Builds and runs requests for one server-side query whose rows carry an Id, a Master_id and a
 * Name, and turns those rows into BaseClass objects. Every static method starts the same way: it
 * sets QueryID from Queryname and SqlVersion from QuerySqlVersion, then copies the caller's extra
 * parameters, where-clause list, order-by list and count flag onto the request. The methods differ
 * only in how the request finishes. Execute and GetListAsychrounous run it with execute() and get
 * rows through onResult, the synchronous methods block on executeSync() and parse the result, and
 * GetQueryRequest returns the request without running it.
 */
namespace MOT.Sql.warehousing
{
    using System;
    using System.Collections.Generic;
    using MOT.Communication.Datatypes;
    using MOT.Communication.Datatypes.Warehousing.Materials;
    using core = ch.evvirel.mlogistics.core;
    using AppBase = EvviRel.AppBase;

    public class QrBinLocation: BaseClass, IBinLocation
    {
        /// <summary>
        /// Sent as QueryID by every method here, always together with QuerySqlVersion, so changing
        /// either one changes what every call in this class asks for.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.warehousing.QrBinLocation";
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// Each property reads its value through GetField and converts it with Query.Deserializer,
        /// then writes it back with SetField under the same key string, so a property's getter and
        /// setter must keep an identical key.
        /// </summary>
        public virtual Int32 Id { get { return Query.Deserializer.Int(this.GetField("Id")); } set { this.SetField("Id", value); } }
        public virtual Int32 Master_id { get { return Query.Deserializer.Int(this.GetField("Master_id")); } set { this.SetField("Master_id", value); } }
        public virtual String Name { get { return Query.Deserializer.String(this.GetField("Name")); } set { this.SetField("Name", value); } }
        /// <summary>
        /// Fires the request and returns at once, and rows arrive later through handler. The
        /// handler is subscribed before execute(), so no result can be raised before it is
        /// attached, and a null handler adds nothing to onResult. MaxRecord is not set here, so the
        /// request keeps whatever limit QueryRequest starts with.
        /// </summary>
        public static void Execute(Query.QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null
                                   , List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false)
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.RetrieveCount = retrieveCount;
            // Extra parameters go to AddParameter in dictionary enumeration order, and a null
            // dictionary adds none.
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
            // Caps the fetch at two rows, so ParseSingleResult is handed at most two rows however
            // many match the clauses.
            req.MaxRecord = 2;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            var qRes = req.executeSync();
            return BaseClass.ParseSingleResult<T>(qRes);
        }

        /// <summary>
        /// Blocks until executeSync returns, then converts the returned rows into a QueryList of T.
        /// A bare null as first argument fits both List&lt;String&gt; and CancellationToken?, so
        /// the compiler rejects it as ambiguous between this overload and the next; named arguments
        /// avoid that.
        /// </summary>
        public static core.QueryList<T> GetListSynchrounous<T> (List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            // The ?? replaces only a missing limit: maxRec null gives NumRecordFetch, maxRec 50
            // gives 50, and maxRec 0 stays 0 rather than falling back.
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            var qRes = req.executeSync();
            return BaseClass.ParseResultList<T>(qRes);
        }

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
            // Checked before any request is built, so a missing collection fails with the
            // translated message and no query is sent.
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
            // Runs when the result arrives, not during this call. Rows are added only when
            // result.Init accepts qRes; if Init returns false, the collection gets no rows and
            // LoadingComplete is not called.
            req.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // The flag stays cleared while the rows are added. It is set again before the
                    // single NotifyCollectionChanged call and before LoadingComplete receives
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
            // Configures the request exactly as GetListSynchrounous does but neither subscribes a
            // handler nor executes it; the caller runs it and reads its result.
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
