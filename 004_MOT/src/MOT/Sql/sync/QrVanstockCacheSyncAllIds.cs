using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using Newtonsoft.Json;

namespace MOT.Sql.sync
{
    /// <summary>
    /// Read-side record for one server query. Each row exposes a single ID; the static methods send
    /// the same named query with the same SQL version and differ only in how the rows come back.
    /// </summary>
    public class QrVanstockCacheSyncAllIds : BaseClass
    {
        /// <summary>
        /// The server finds the query by this name together with QuerySqlVersion, so renaming the
        /// class or namespace does not change it.
        /// </summary>
        private const String Queryname = "MOT.Sql.sync.QrVanstockCacheSyncAllIds";
        /// <summary>
        /// Sent with every request so client and server agree on which revision of the SQL to run.
        /// Raise it only together with the server-side query.
        /// </summary>
        private const int QuerySqlVersion = 2;
        
        public virtual int ID
        {
            // Stored under the key "ID" in upper case. The lookup goes by this exact string, so it
            // must match the column name the server returns.
            get { return MOT.Query.Deserializer.Int(GetField("ID")); }
            set { SetField("ID", value); }
        }
        
        /// <summary>
        /// Fetch data from Server. The result will be given to handler
        /// </summary>
        /// <param name="handler">the execution completed eventhandler listener</param>
        ///        <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false)
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            // Set before the parameters and the handler are attached. Only the flag value matters
            // to the request, not the order it is set in.
            qr.RetrieveCount = retrieveCount;
            
            // A null dictionary means no extra parameters. Each pair is added under its key as the
            // query parameter name.
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }

            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The handler is subscribed with +=. A null handler adds nothing, so the query still
            // runs and its result is dropped.
            qr.onResult += handler;
            qr.execute();
        }
        
        /// <summary>
        /// Send QueryRequest for synchronous execution
        /// </summary>
        /// <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        /// <returns><T>the queried object</T></returns>
        public static T GetSingleSynchronous<T>(List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            // Two rows are fetched, not one, so that ParseSingleResult can tell "exactly one"
            // apart from "more than one" if it checks for that.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            return BaseClass.ParseSingleResult<T>(qr.executeSync());
        }
        
        /// <summary>
        /// Send QueryRequest for synchronous execution
        /// </summary>
        /// <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="maxRec">maximum records to fetch</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        /// <returns>result as <T>QueryList<T></returns>
        public static QueryList<T> GetListSynchrounous<T>(List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            // Without maxRec the page size falls back to NumRecordFetch from BaseClass, not to an
            // unlimited fetch.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T>(qr.executeSync());
        }
        
        
        /// <summary>
        /// Send QueryRequest for synchronous execution
        /// </summary>
        /// <param name="ct">add cancellation token</param>
        /// <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="maxRec">maximum records to fetch</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        /// <returns>result as <T>QueryList<T></returns>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T>(qr.executeSync(ct));
        }
        
        /// <summary>
        /// Send QueryRequest for asynchronous execution
        /// </summary>
        /// <param name="result">result is saved to list as collection with notifiation</param>
        ///<param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="maxRec">maximum records to fetch</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a missing target list fails at once rather
            // than inside the callback.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.onResult += delegate(QueryResult qRes)
            {
                // Rows are added only when Init accepts the result. Otherwise the collection is
                // left as it is and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Change notifications are off while rows are added. A bound view then gets
                    // one refresh after the batch instead of one event per row.
                    result.CollectionChangedActive = false;
                    
                    while(qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }

                    result.CollectionChangedActive = true;
                    // Notifications are turned back on before the single refresh. The order
                    // matters: notifying while they are still off would not reach the view.
                    result.NotifyCollectionChanged();
                    // Reports RowCount from the result, which comes from the server and can be
                    // larger than the rows added when MaxRecord cuts the page.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            
            qr.execute();
        }
        
        /// <summary>
        /// Builds the same request as the list methods but neither runs it nor attaches a handler.
        /// The caller runs it and owns its result.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false)
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return qr;
        }

    }
}
