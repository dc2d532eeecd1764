/*
 * Runs several independent QueryRequests concurrently, one task each, and keeps their results for
 * lookup by result type. AddParallelRequest registers a request under its QueryID and under T.
 * ExecuteSync starts a task per request that calls executeSync, waits for all of them, then copies
 * each task's result into results. GetQueryList and GetResult map T to a QueryID and return the
 * stored result, or an empty list or null.
 */
using System;
using ch.evvirel.mlogistics.core;
using System.Collections.Generic;
using EvviRel.AppBase;
using MOT.Sql;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using System.Threading.Tasks;

namespace MOT.Query
{
    public class ParallelQueryRequest
    {
        public bool IgnoreUserSerialization { get; set; }
        /// <summary>
        /// Carries the request into its task and the result back out through AsyncState, so results
        /// are matched to their QueryID after waiting.
        /// </summary>
        private class CustomData
        {
            public QueryRequest QueryRequest;
            public QueryResult QueryResult;
        }

        private Dictionary<string, QueryRequest> parallelRequests
            = new Dictionary<string, QueryRequest>();
        private Dictionary<Type, string> requestType = new Dictionary<Type, string>();
        private Dictionary<string, QueryResult> results = new Dictionary<string, QueryResult>();

        public ParallelQueryRequest()
        {
        }

        ~ParallelQueryRequest()
        {
        }

        /// <summary>
        /// A repeated QueryID or a repeated type makes Dictionary.Add throw.
        /// </summary>
        public void AddParallelRequest<T>(QueryRequest qr)
        {
            parallelRequests.Add(qr.QueryID, qr);
            requestType.Add(typeof(T), qr.QueryID);
        }

        public virtual void ExecuteSync()
        {
            var tasks = new List<Task>(parallelRequests.Count);
            foreach (var request in parallelRequests.Values)
            {
                tasks.Add(Task.Factory.StartNew(obj =>
                {
                    var t = obj as CustomData;
                    var qRequest = t.QueryRequest;
                    Logger.info("Query " + qRequest.QueryID + " started");
                    t.QueryResult = qRequest.executeSync();
                    Logger.info("Query " + qRequest.QueryID + " finished");
                }, new CustomData() { QueryRequest = request }));
            }
            try
            {
                // If any task faults, WaitAll throws an AggregateException, so the copying loop
                // below is skipped and no results are stored.
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception e)
            {
                throw;
            }

            foreach (var task in tasks)
            {
                var t = task.AsyncState as CustomData;
                if (t != null) results.Add(t.QueryRequest.QueryID, t.QueryResult);
            }
        }

        public QueryList<T> GetQueryList<T>() where T : BaseClass, new()
        {
            QueryResult result = GetResult<T>();
            if (result == null)
            {
                return new QueryList<T>();
            }

            return result.ParseResultList<T>();
        }

        public QueryResult GetResult<T>() where T : BaseClass, new()
        {
            string queryID = null;
            if (!requestType.TryGetValue(typeof(T), out queryID))
            {
                return null;
            }

            QueryResult result = null;
            if (!results.TryGetValue(queryID, out result))
            {
                return null;
            }

            return result;
        }
    }
}
