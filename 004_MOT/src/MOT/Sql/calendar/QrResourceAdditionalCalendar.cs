/*
 * Builds and runs requests for the named query that selects additional resource calendar entries
 * between a start and an end time, and holds each returned row as a field-backed record. All
 * static methods assemble a new QueryRequest the same way: query id, SQL version, the two time
 * parameters, any extra parameters, then the optional where and order clauses and the count flag.
 * They differ only in execution: with a handler, synchronously for one row or a list (optionally
 * cancellable), asynchronously into an observable collection, or returned unexecuted.
 * ToCalendarInfos maps one row, including its location, to calendar display data.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using MOT.ViewModel.ResourceStatus;
using System;
using System.Threading;
namespace MOT.Sql.calendar
{
    public class QrResourceAdditionalCalendar : BaseClass, ICalendarItem
    {
        /// <summary>
        /// Sent as QueryID by every method here; it selects which query the request runs.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrResourceAdditionalCalendar";
        /// <summary>
        /// Sent as SqlVersion on every request in this class; both list methods and the single-row
        /// method use the same value.
        /// </summary>
        private const int QuerySqlVersion = 2;
        /// <summary>
        /// A direct cast: a null field yields a null date, a boxed DateTime its value, anything
        /// else InvalidCastException. End works the same way.
        /// </summary>
        public virtual DateTime? Begin { get { return (DateTime?)GetField("Begin"); } set { SetField("Begin", value); } }
        public virtual int Cid { get { return Deserializer.Int(GetField("Cid")); } set { SetField("Cid", value); } }
        public virtual string Color { get { return Deserializer.String(GetField("Color")); } set { SetField("Color", value); } }
        /// <summary>
        /// Description and Location are kept on the row, but only Location reaches ToCalendarInfos.
        /// </summary>
        public virtual string Description { get { return Deserializer.String(GetField("Description")); } set { SetField("Description", value); } }
        public virtual DateTime? End { get { return (DateTime?)GetField("End"); } set { SetField("End", value); } }
        public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }
        public virtual string Location { get { return Deserializer.String(GetField("Location")); } set { SetField("Location", value); } }
        public virtual string Title { get { return Deserializer.String(GetField("Title")); } set { SetField("Title", value); } }

        /// <summary>
        /// Execute query.
        /// </summary>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <param name="handler">Query result handler</param>
        public static void Execute(DateTime startTime, DateTime endTime, QueryExecutionCompletedEventHandler handler = null, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // Each call builds its own request; the class holds no static state besides the two
            // constants.
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            // Only the time window is fixed here. Extra filters come in through
            // additionalParameter, which is added afterwards in enumeration order.
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            qreq.RetrieveCount = retrieveCount;
            // Skipped entirely when the dictionary is null.
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }
            // No MaxRecord is set on this path, so the limit is whatever QueryRequest starts with.
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // The default null handler subscribes nothing, since combining a delegate with null in
            // C# returns it unchanged, so the result is then not read by anyone.
            qreq.onResult += handler;
            // Non-blocking: the handler is called later, when onResult is raised.
            qreq.execute();
        }

        /// <summary>
        /// Execute query. Retrieve single result only.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        ///  <returns>Query result</returns>
        public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }

            // At most two rows are fetched for the single-row parse, rather than exactly one.
            qreq.MaxRecord = 2;
            qreq.RetrieveCount = retrieveCount;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            // Blocks in executeSync, then parses into T, which may be any BaseClass type with a
            // parameterless constructor.
            return BaseClass.ParseSingleResult<T>(qreq.executeSync());
        }

        /// <summary>
        /// Execute query synchronous. Retrieve result as Query list.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <returns>Query list with result</returns>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
            if (additionalParameter != null)
            {
                foreach (var item in additionalParameter)
                {
                    qreq.AddParameter(item.Key, item.Value);
                }
            }

            // Given maxRec = 10, at most 10 rows are fetched; with null, the inherited
            // NumRecordFetch is used instead.
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.RetrieveCount = retrieveCount;
            // All returned rows are parsed into T and collected into a QueryList.
            return ParseResultList<T>(qreq.executeSync());
        }

        /// <summary>
        /// Execute query synchronous with cancellation token. Retrieve result as Query list.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        /// <param name="ct">cancellation token</param>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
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
            // The only difference from the overload above is that ct goes to executeSync; a null
            // ct is passed on as null.
            return ParseResultList<T>(qreq.executeSync(ct));
        }

        /// <summary>
        /// Execute query asynchronous. Retrieve result as QueryObservableCollection.
        /// </summary>
        /// <typeparam name="T">Class type which will be filled with result.</typeparam>
        /// <param name="startTime">Start of the search interval</param>
        /// <param name="endTime">End of the search interval</param>
        ///  <param name="result">QueryObservableCollection with result</param>
        public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Validated first, so no request is built or sent when there is nowhere to put the
            // rows.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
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
            // The caller's collection is captured and filled when the result arrives, after this
            // method has returned.
            qreq.onResult += (qRes) =>
            {
                // Init decides whether this result is taken; when it returns false the collection
                // gets no rows and LoadingComplete is skipped.
                if (result.Init(qRes))
                {
                    // Suppresses per-row notifications while adding, then re-enables them and
                    // raises a single notification for the whole batch.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Reports the result's RowCount once the batch is in.
                    result.LoadingComplete(qRes.RowCount);

                }
            };
            qreq.execute();
        }
        /// <summary>
        /// Same request as GetListAsychrounous builds, row limit included, handed back unexecuted
        /// for the caller to run.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.AddParameter("startTime", startTime);
            qreq.AddParameter("endTime", endTime);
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
        /// Unlike the project task allocation mapping, Region comes from Location; PartitionName is
        /// still fixed to "--", and Cid, Color, Description and Id are dropped.
        /// </summary>
        public CalendarInfos ToCalendarInfos() => new CalendarInfos()
        {
            Activity = this.Title,
            Start = this.Begin,
            End = this.End,
            Region = this.Location,
            PartitionName = "--"
        };

    }
}
