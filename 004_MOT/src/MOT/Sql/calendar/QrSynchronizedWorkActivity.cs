/*
 * Builds and runs requests for the named query that lists synchronized work activities for one
 * string parameter, and holds each returned row as a field-backed record. Every static method
 * fills a new QueryRequest in the same order: query id, SQL version, the single parameter, any
 * extra parameters, then optional where and order clauses and the count flag. The methods differ
 * only in how the request runs: with a handler, synchronously for one row or a list (one overload
 * cancellable), asynchronously into an observable collection, or returned without running. Unlike
 * the other calendar query classes, it has no calendar mapping method.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Threading;
namespace MOT.Sql.calendar
{
    public class QrSynchronizedWorkActivity : BaseClass, IWorkActivity
    {
        /// <summary>
        /// Sent as QueryID by every method below.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrSynchronizedWorkActivity";
        /// <summary>
        /// Sent as SqlVersion on every request this class builds.
        /// </summary>
        private const int QuerySqlVersion = 0;
        /// <summary>
        /// Properties store values in the inherited field store under their key strings, so a key
        /// must match on both get and set.
        /// </summary>
        public virtual string Activity { get { return Deserializer.String(GetField("Activity")); } set { SetField("Activity", value); } }
        /// <summary>
        /// Read through NullableInt, so this property can be null, unlike Status and CALENDARID,
        /// which are read through Int.
        /// </summary>
        public virtual int? CalendarActivityId { get { return Deserializer.NullableInt(GetField("CalendarActivityId")); } set { SetField("CalendarActivityId", value); } }
        public virtual string Info { get { return Deserializer.String(GetField("Info")); } set { SetField("Info", value); } }
        public virtual int Status { get { return Deserializer.Int(GetField("Status")); } set { SetField("Status", value); } }
        /// <summary>
        /// Cast straight to a non-nullable DateTime, so reading it when the field is null throws
        /// NullReferenceException, and when it holds another type throws InvalidCastException.
        /// </summary>
        public virtual DateTime Time { get { return (DateTime)GetField("Time"); } set { SetField("Time", value); } }
        public virtual int CALENDARID { get { return Deserializer.Int(GetField("CALENDARID")); } set { SetField("CALENDARID", value); } }

        /// <summary>
        /// Execute query.
        /// </summary>
        /// <param name="parameterName">Synchronized</param>
        /// <param name="handler">Query result handler</param>
        public static void Execute(string parameterName, QueryExecutionCompletedEventHandler handler = null, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // A new request per call; nothing is kept between calls.
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            // parameterName is the only fixed parameter. Entries from additionalParameter follow
            // it in enumeration order, and a null dictionary adds none.
            qreq.AddParameter("parameterName", parameterName);
            qreq.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }
            // The clause lists go through unchanged, and no MaxRecord is set on this path.
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // A null handler subscribes nothing, because adding null to a C# delegate leaves it as
            // it was.
            qreq.onResult += handler;
            // Returns right away; any handler runs when onResult is raised.
            qreq.execute();
        }

        /// <summary>
        /// Execute query. Retrieve single result only.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="parameterName">Synchronized</param>
        ///  <returns>Query result</returns>
        public static T GetSingleSynchronous<T>(string parameterName, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("parameterName", parameterName);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }

            // The single-row path fetches at most two rows and leaves picking the result to
            // ParseSingleResult.
            qreq.MaxRecord = 2;
            qreq.RetrieveCount = retrieveCount;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // Blocks in executeSync, then parses into T.
            return BaseClass.ParseSingleResult<T>(qreq.executeSync());
        }

        /// <summary>
        /// Execute query synchronous. Retrieve result as Query list.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="parameterName">Synchronized</param>
        /// <returns>Query list with result</returns>
        public static QueryList<T> GetListSynchrounous<T>(string parameterName, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("parameterName", parameterName);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }

            // maxRec = 25 limits the fetch to 25 rows; with null, the inherited NumRecordFetch
            // applies.
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.RetrieveCount = retrieveCount;
            // Parses every row into T and returns them in a QueryList.
            return ParseResultList<T>(qreq.executeSync());
        }

        /// <summary>
        /// Execute query synchronous with cancellation token. Retrieve result as Query list.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="parameterName">Synchronized</param>
        /// <param name="ct">cancellation token</param>
        public static QueryList<T> GetListSynchrounous<T>(string parameterName, CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("parameterName", parameterName);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }

            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.RetrieveCount = retrieveCount;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // Identical to the overload above except that ct is handed to executeSync.
            return ParseResultList<T>(qreq.executeSync(ct));
        }

        /// <summary>
        /// Execute query asynchronous. Retrieve result as QueryObservableCollection.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="parameterName">Synchronized</param>
        ///  <param name="result">QueryObservableCollection with result</param>
        public static void GetListAsychrounous<T>(string parameterName, QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Fails before building the request, so nothing is sent without a target collection.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("parameterName", parameterName);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.RetrieveCount = retrieveCount;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // The captured collection is filled later, when the result arrives.
            qreq.onResult += (qRes) =>
            {
                // Only an accepted result is loaded. If Init returns false, nothing is added and
                // LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // With notifications off during the loop, listeners see one change for the
                    // whole batch, raised after they are turned back on.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);

                }
            };
            qreq.execute();
        }
        /// <summary>
        /// Builds the same request as the list methods, limit included, and returns it without
        /// running it.
        /// </summary>
        public static QueryRequest GetQueryRequest(string parameterName, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("parameterName", parameterName);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.RetrieveCount = retrieveCount;
            return qreq;

        }

    }
}
