/*
 * Maps one row of the task-notice attachment query onto a record object and runs that query
 * through static helpers. Properties are bound to string field keys through GetField and SetField
 * and converted on read with Deserializer, so every int property yields a number, never null. Each
 * helper creates a fresh QueryRequest with this class's query id and SQL version 1, and copies in
 * the optional named parameters and the extra where and order clauses. It then either runs the
 * request with a callback, runs it synchronously and parses the rows into T, or returns it unsent.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace MOT.Sql.task.sync
{
    public class QrTaskNoticeAttachs : BaseClass
    {
        /* query parameter object definition */
        private const string Queryname = "MOT.Sql.task.sync.QrTaskNoticeAttachs";
        /// <summary>
        /// Sent as SqlVersion with every request, next to Queryname as QueryID. This query uses
        /// version 1, while the notice and on-demand document queries send 0.
        /// </summary>
        private const int QuerySqlVersion = 1;


        /* query parameter member variable get/set method */
		public virtual int AttachCid { get=>Deserializer.Int(GetField("AttachCid")); set=>SetField("AttachCid", value); }
		/// <summary>
		/// Each property passes its key as a string literal, so renaming a property keeps the key
		/// unchanged, while editing the literal detaches the property from the stored field.
		/// </summary>
		public virtual string Comments { get=>Deserializer.String(GetField("Comments")); set=>SetField("Comments", value); }
		public virtual int Id { get=>Deserializer.Int(GetField("Id")); set=>SetField("Id", value); }
		public virtual int master_id { get=>Deserializer.Int(GetField("master_id")); set=>SetField("master_id", value); }
		public virtual string Name { get=>Deserializer.String(GetField("Name")); set=>SetField("Name", value); }
		public virtual string PathURL { get=>Deserializer.String(GetField("PathURL")); set=>SetField("PathURL", value); }
		public virtual int Size { get=>Deserializer.Int(GetField("Size")); set=>SetField("Size", value); }
		public virtual int TaskNoticeId { get=>Deserializer.Int(GetField("TaskNoticeId")); set=>SetField("TaskNoticeId", value); }
		public virtual int Type { get=>Deserializer.Int(GetField("Type")); set=>SetField("Type", value); }
		public virtual string TypeName { get=>Deserializer.String(GetField("TypeName")); set=>SetField("TypeName", value); }
		public virtual string AHID { get=>Deserializer.String(GetField("AHID")); set=>SetField("AHID", value); }


        /// <summary>
        /// Fire-and-forget run: the handler is attached to onResult and execute is called, and the
        /// method returns at once. MaxRecord is left at the QueryRequest default, and a null
        /// handler leaves nothing subscribed.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler=null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNoticeAttachs.Queryname;
            request.SqlVersion = QrTaskNoticeAttachs.QuerySqlVersion;
            request.RetrieveCount = retrieveCount;


             // Skipped entirely when additionalParameter is null; otherwise every entry is added
             // as a named parameter.
             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Builds a capped request, waits on executeSync and lets ParseSingleResult turn the result
        /// into a single T.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNoticeAttachs.Queryname;
            request.SqlVersion = QrTaskNoticeAttachs.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            // At most two rows are fetched, which is enough to tell one match from several without
            // loading the full set.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Waits for the query and converts all returned rows into T through ParseResultList.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNoticeAttachs.Queryname;
            request.SqlVersion = QrTaskNoticeAttachs.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            // Null maxRec means BaseClass.NumRecordFetch rows; a supplied value, including 0,
            // replaces it, e.g. maxRec 10 fetches at most 10 rows.
            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Same steps as the overload above; the only difference is that ct goes to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNoticeAttachs.Queryname;
            request.SqlVersion = QrTaskNoticeAttachs.QuerySqlVersion;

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
        /// Loads rows into a caller-owned observable collection when the query completes; the
        /// method itself returns right after execute.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Rejects a null collection up front with a translated message, before any request
            // exists.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNoticeAttachs.Queryname;
            request.SqlVersion = QrTaskNoticeAttachs.QuerySqlVersion;


             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Result callback. The collection's Init gates the load, and a false return leaves the
            // collection untouched and skips LoadingComplete.
            request.onResult += (QueryResult qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Per-item change events are suppressed during the add loop, then re-enabled
                    // and raised once, so bindings refresh a single time for the whole batch.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                        result.Add(ParseResult<T>(qRes));

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Signals that loading has finished, passing qRes.RowCount.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Returns a configured but unexecuted request, so the caller controls subscription and the
        /// choice between execute and executeSync.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNoticeAttachs.Queryname;
            request.SqlVersion = QrTaskNoticeAttachs.QuerySqlVersion;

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
