/*
 * Builds and runs requests for the named query that selects project task allocations between two
 * times for a set of integer statuses, and holds each returned row as a field-backed record. Every
 * static method fills a new QueryRequest in the same order: query id and SQL version, the three
 * fixed parameters, any extra parameters, then the caller's where and order clauses and the count
 * flag. The methods differ only in how they run that request: with a caller handler, synchronously
 * for one row or a list, asynchronously into an observable collection, or not at all.
 * ToCalendarInfos then turns one row into calendar display data.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using MOT.ViewModel.ResourceStatus;
using System;
using System.Threading;
namespace MOT.Sql.calendar
{
    public class QrProjectTaskAlloc : BaseClass, ICalendarItem
    {
        /// <summary>
        /// Every method below sends this as QueryID, so changing the text changes which query is
        /// requested.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrProjectTaskAlloc";
        /// <summary>
        /// Sent as SqlVersion together with Queryname on every request built in this class.
        /// </summary>
        private const int QuerySqlVersion = 0;
        /// <summary>
        /// Each property reads and writes the inherited field store under its own key string. Here
        /// the direct cast turns a null field into a null date and a boxed DateTime into its value,
        /// and any other stored type throws InvalidCastException.
        /// </summary>
        public virtual DateTime? Begin { get { return (DateTime?)GetField("Begin"); } set { SetField("Begin", value); } }
        /// <summary>
        /// Cid, Color, Id and Title go through Deserializer instead of a raw cast, unlike Begin and
        /// End.
        /// </summary>
        public virtual int Cid { get { return Deserializer.Int(GetField("Cid")); } set { SetField("Cid", value); } }
        public virtual string Color { get { return Deserializer.String(GetField("Color")); } set { SetField("Color", value); } }
        public virtual DateTime? End { get { return (DateTime?)GetField("End"); } set { SetField("End", value); } }
        public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }
        public virtual string Title { get { return Deserializer.String(GetField("Title")); } set { SetField("Title", value); } }

        /// <summary>
        /// Execute query.
        /// </summary>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <param name="statusList">Status as int</param>
        /// <param name="handler">Query result handler</param>
        public static void Execute(DateTime startTime, DateTime endTime, int[] statusList, QueryExecutionCompletedEventHandler handler = null, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {

            // A fresh request per call, so nothing is shared between calls or threads through this
            // class.
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            // The fixed parameters are added first and any entries from additionalParameter after
            // them, in the dictionary's enumeration order.
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            qreq.AddParameter("statusList", statusList);
            qreq.RetrieveCount = retrieveCount;
            // A null dictionary adds nothing; an empty one behaves the same.
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }
            // Null clause lists are passed through unchanged. No MaxRecord is set here, so this
            // request keeps whatever limit QueryRequest starts with, unlike every other method in
            // this class.
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // With the default null handler nothing is subscribed, because adding null to a
            // delegate in C# leaves it unchanged, so the query runs with no one reading its
            // result.
            qreq.onResult += handler;
            // Starts the query and returns at once; the handler runs when the request raises
            // onResult.
            qreq.execute();
        }

        /// <summary>
        /// Execute query. Retrieve single result only.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <param name="statusList">Status as int</param>
        ///  <returns>Query result</returns>
        public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, int[] statusList, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            qreq.AddParameter("statusList", statusList);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }

            // Caps the fetch at two rows rather than one, so ParseSingleResult is handed at most
            // two rows from which to take its single result.
            qreq.MaxRecord = 2;
            qreq.RetrieveCount = retrieveCount;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // executeSync blocks until the result is in; the result is then parsed into T, which
            // may be any BaseClass type, not only this one.
            return BaseClass.ParseSingleResult<T>(qreq.executeSync());
        }

        /// <summary>
        /// Execute query synchronous. Retrieve result as Query list.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <param name="statusList">Status as int</param>
        /// <returns>Query list with result</returns>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, int[] statusList, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            qreq.AddParameter("statusList", statusList);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }

            // A given maxRec wins, so 50 fetches at most 50 rows; null falls back to the inherited
            // NumRecordFetch.
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.RetrieveCount = retrieveCount;
            // Every returned row is parsed into T and gathered in the returned QueryList.
            return ParseResultList<T>(qreq.executeSync());
        }

        /// <summary>
        /// Execute query synchronous with cancellation token. Retrieve result as Query list.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <param name="statusList">Status as int</param>
        /// <param name="ct">cancellation token</param>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, int[] statusList, CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            qreq.AddParameter("statusList", statusList);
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
            // Built exactly like the overload above; the only difference is that ct is handed to
            // executeSync, with null passed through as it is.
            return ParseResultList<T>(qreq.executeSync(ct));
        }

        /// <summary>
        /// Execute query asynchronous. Retrieve result as QueryObservableCollection.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <param name="statusList">Status as int</param>
        ///  <param name="result">QueryObservableCollection with result</param>
        public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, int[] statusList, QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request exists, so a missing collection fails immediately in the
            // caller's thread rather than later inside the result callback.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            qreq.AddParameter("statusList", statusList);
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
            // The lambda captures result, so the caller's collection is filled when the query
            // completes, after this method has already returned.
            qreq.onResult += (qRes) =>
            {
                // Rows are added only when Init accepts this result. If it returns false, nothing
                // is added, no notification is raised and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Notifications are turned off for the bulk add and back on afterwards, so
                    // listeners get one change notification for all rows instead of one per row.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Passes the result's RowCount on to the collection once every row has been
                    // added.
                    result.LoadingComplete(qRes.RowCount);

                }
            };
            qreq.execute();
        }
        /// <summary>
        /// Returns the same request the list methods build, row limit included, without executing
        /// it, so the caller chooses how and when to run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, int[] statusList, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            qreq.AddParameter("statusList", statusList);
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


        /// <summary>
        /// Title becomes the activity and Begin and End the span. Region and PartitionName are
        /// fixed to "--", and Cid, Color and Id are not carried over.
        /// </summary>
        public CalendarInfos ToCalendarInfos() => new CalendarInfos()
        {
            Activity = this.Title,
            Start = this.Begin,
            End = this.End,
            Region = "--",
            PartitionName = "--"
        };

    }
}
