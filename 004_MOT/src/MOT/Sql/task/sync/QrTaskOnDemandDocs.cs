/*
 * Maps one row of the on-demand task document query onto a record object and offers static helpers
 * that run that query. Properties store and read values under string keys through SetField and
 * GetField, with Deserializer converting on read. Every helper starts a new QueryRequest tagged
 * with this class's query id and SQL version 0, and adds the caller's named parameters and the
 * extra where and order clauses. The request is then executed with a callback, executed
 * synchronously with rows parsed into T, or handed back unsent.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.task.sync
{
    public class QrTaskOnDemandDocs : BaseClass
    {
        /* query parameter object definition */
        private const string Queryname = "MOT.Sql.task.sync.QrTaskOnDemandDocs";
        /// <summary>
        /// Goes out as SqlVersion alongside Queryname as QueryID in every request this class
        /// builds.
        /// </summary>
        private const int QuerySqlVersion = 0;


        /* query parameter member variable get/set method */
		public virtual int Cid { get=>Deserializer.Int(GetField("Cid")); set=>SetField("Cid", value); }
		public virtual string Description { get=>Deserializer.String(GetField("Description")); set=>SetField("Description", value); }
		public virtual int Id { get=>Deserializer.Int(GetField("Id")); set=>SetField("Id", value); }
		public virtual int master_id { get=>Deserializer.Int(GetField("master_id")); set=>SetField("master_id", value); }
		public virtual string Name { get=>Deserializer.String(GetField("Name")); set=>SetField("Name", value); }
		public virtual int TaskTemplateId { get=>Deserializer.Int(GetField("TaskTemplateId")); set=>SetField("TaskTemplateId", value); }
		/// <summary>
		/// Bound to the literal key "DOCHID". Like Cid, Id, master_id and TaskTemplateId, each
		/// property reads its own key, and the int ones read through Deserializer.Int, so they
		/// never return null.
		/// </summary>
		public virtual string DOCHID { get=>Deserializer.String(GetField("DOCHID")); set=>SetField("DOCHID", value); }


        /// <summary>
        /// Starts the query and returns immediately; results go only to handler, which is left
        /// unsubscribed when null. MaxRecord keeps the QueryRequest default here.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler=null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskOnDemandDocs.Queryname;
            request.SqlVersion = QrTaskOnDemandDocs.QuerySqlVersion;
            request.RetrieveCount = retrieveCount;


             // When additionalParameter is null, no parameters are added; otherwise each pair is
             // added by its key.
             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Synchronous single-record lookup: executeSync blocks, and ParseSingleResult builds one T
        /// from what comes back.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskOnDemandDocs.Queryname;
            request.SqlVersion = QrTaskOnDemandDocs.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            // Two rows are the most fetched, enough to see that a filter matched more than one
            // record.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Blocks until the query completes and turns every returned row into T with
        /// ParseResultList.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskOnDemandDocs.Queryname;
            request.SqlVersion = QrTaskOnDemandDocs.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            // Without maxRec the cap is BaseClass.NumRecordFetch; with maxRec 25 it is 25, and a 0
            // is kept as 0 rather than replaced.
            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Differs from the overload above only by forwarding ct to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskOnDemandDocs.Queryname;
            request.SqlVersion = QrTaskOnDemandDocs.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync(ct));
        }

        /// <summary>
        /// Asynchronous fill of the caller's collection: rows are added in the result callback, not
        /// returned.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Fails fast with a translated message when no collection is given, before any request
            // is created.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskOnDemandDocs.Queryname;
            request.SqlVersion = QrTaskOnDemandDocs.QuerySqlVersion;


             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Rows are taken only if the collection's Init accepts the result; otherwise the
            // callback does nothing further.
            request.onResult += (QueryResult qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Notifications stay off during the add loop and are raised once afterwards,
                    // so listeners react to the full batch.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                        result.Add(ParseResult<T>(qRes));

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Finishes the load by passing qRes.RowCount to LoadingComplete.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Produces a ready request without subscribing or executing it, so callers can attach
        /// their own handlers before choosing execute or executeSync.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskOnDemandDocs.Queryname;
            request.SqlVersion = QrTaskOnDemandDocs.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }
    }
}
