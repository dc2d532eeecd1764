/*
 * Runs the "MOT.Sql.task.QrTaskHid" query with a "taskId" parameter and maps each row to two
 * properties, THID as a string and TID as an int. The static methods build their QueryRequest the
 * same way as QrPulledTask does, with "taskId" in place of "ordering" as the fixed parameter. Each
 * method then layers on extra parameters, clauses, RetrieveCount and, except Execute, a row limit.
 * Finally it either executes the request, returns it, or fills a caller-supplied collection from
 * it.
 */
using System.Collections.Generic;
using System;
using System.Threading;

namespace MOT.Sql.task {
    /// <summary>
    /// Unlike QrPulledTask and QrWorkTasks, this class does not implement ITaskListItem; it derives
    /// only from BaseClass.
    /// </summary>
    public class QrTaskHid : BaseClass
    {
        // Query name
        private const string Queryname = "MOT.Sql.task.QrTaskHid";
        // Version for internal use
        private const int QuerySqlVersion = 0;
        // ************************************************
        //  Result properties
        // ************************************************
        public virtual string THID
        {
            // The key "THID" is also read through Deserializer.String by QrPulledTask and
            // QrWorkTasks.
            get { return MOT.Query.Deserializer.String(this.GetField("THID")); }
            set {  SetField("THID", value); }
        }
        public virtual int TID
        {
            // TID is a non-nullable int, so a missing value shows up as whatever Deserializer.Int
            // returns, never as null.
            get { return MOT.Query.Deserializer.Int(this.GetField("TID")); }
            set {  SetField("TID", value); }
        }

        // ************************************************
        //  Asynchrone interface
        // ************************************************
        public static void Execute(int taskId
            , MOT.Query.QueryExecutionCompletedEventHandler handler = null
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , bool retrieveCount = false)
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            // taskId is always sent. If additionalParameter repeats the "taskId" key, that copy is
            // passed to AddParameter afterwards.
            rq.AddParameter("taskId", taskId);
            rq.RetrieveCount = retrieveCount;
            
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            // With the default null handler, the query still runs, but this call delivers no
            // result to the caller.
            rq.onResult += handler;
            // Execute returns before any result is exposed to the caller; rows arrive only through
            // the subscribed onResult handler.
            rq.execute();
        }

        // ************************************************
        //  Synchron method to get single item from query
        // ************************************************
        public static T GetSingleSynchronous<T>(int taskId
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("taskId", taskId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            // The fixed cap of 2 cannot be raised by the caller. It bounds what ParseSingleResult
            // sees, whatever the task id matches.
            rq.MaxRecord = 2;
            rq.RetrieveCount = retrieveCount;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            // executeSync blocks until the result is available, and ParseSingleResult turns it
            // into one T.
            return ParseSingleResult<T>(rq.executeSync());
        }
        // ************************************************
        //  Synchron method to get list of items from query
        // ************************************************
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int taskId
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("taskId", taskId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            // A caller wanting only the first row passes maxRec 1. Passing null falls back to
            // NumRecordFetch.
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.RetrieveCount = retrieveCount;
            // The parsed rows come back as a QueryList<T> once the blocking executeSync call
            // returns.
            return ParseResultList<T>(rq.executeSync());
        }
        // ************************************************
        //  Synchron method to get list of items from query
        // ************************************************
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int taskId
            , CancellationToken? ct
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("taskId", taskId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.RetrieveCount = retrieveCount;
            // This is the same request as the overload above, with ct handed to executeSync.
            // Because ct has no default, GetListSynchrounous<T>(5, null) matches both overloads
            // and is rejected as ambiguous.
            return ParseResultList<T>(rq.executeSync(ct));
        }

        // ************************************************
        //  Asynchron method to get list of items from query
        // ************************************************
        public static void GetListAsychrounous<T>(int taskId
            , ch.evvirel.mlogistics.core.QueryObservableCollection<T> result
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            if (result == null)
            {
                // Throwing here, before the request exists, means a missing collection never
                // triggers a query.
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("taskId", taskId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.RetrieveCount = retrieveCount;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.onResult += delegate (MOT.Query.QueryResult qRes)
            {
                // Only a result accepted by Init is copied. Otherwise the collection is left as
                // Init left it, and LoadingComplete is skipped.
                if (result.Init(qRes))
                {
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        // ParseResult<T> converts the current row after each successful getNext.
                        // An empty result adds nothing but still reaches the notify and
                        // LoadingComplete calls.
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // The count comes from qRes.RowCount, not from the number of items added.
                    result.LoadingComplete(qRes.RowCount);
                } 
            };
            rq.execute();
        }

        /// <summary>
        /// Returns the configured request without a handler or execution, so the caller decides how
        /// and when it runs.
        /// </summary>
        public static MOT.Query.QueryRequest GetQueryRequest(int taskId
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false)
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("taskId", taskId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.RetrieveCount = retrieveCount;
            return rq;
        }
    }
}
