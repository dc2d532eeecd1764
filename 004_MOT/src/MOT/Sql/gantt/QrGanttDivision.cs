/*
 * Holds the data shapes for a Gantt view and the QrGanttDivision query row. GanttItem carries a
 * division with its resources. Each GanttResource carries calendar items directly and also a list
 * of GanttCalendarRow entries, each with its own calendar items. GanttCalendarComparer orders
 * calendar items by Begin and puts items without a Begin last. QrGanttDivision reads DivisionId,
 * DivisionName and master_id from its field map. Its static helpers each build a QueryRequest with
 * the same query id and SQL version, and differ only in how it is run: with a handler, blocking
 * for one row or a list, filling an observable collection when results arrive, or returned
 * unexecuted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.gantt
{
	/// <summary>
	/// A division node with its id, name, parent id, two sequence numbers and the list of its
	/// resources.
	/// </summary>
	public class GanttItem
	{
		public int DivisionId { get; set; }
		public string DivisionName { get; set; }
		public int ParentDivisionId { get; set; }
		public int DivisionSequenceNr { get; set; }
		public int DivisionGlobalSequenceNr { get; set; }

		public List<GanttResource> Resources { get; set; }
	}

	public class GanttResource
	{
		public int ResourceId { get; set; }
		public string ResourceName { get; set; }
		public string ResourceDescription { get; set; }
		public bool IsHuman { get; set; }
		public int PositionRank { get; set; }
		public int CategoryShowSequence { get; set; }
		/// <summary>
		/// Calendars holds items on the resource itself, while CalendarRows holds row objects that
		/// each carry their own Calendars list, so the same item type appears at two levels.
		/// </summary>
		public List<IGanttCalendarItem> Calendars { get; set; }
		public List<GanttCalendarRow> CalendarRows { get; set; }
	}

	public class GanttCalendarRow
	{
		public int ResourceId { get; set; }
		public string Name { get; set; }
		public bool NameVisible { get; set; }
		public string Description { get; set; }
		public bool BorderBottomVisible { get; set; }
		public DateTime FirstStart { get; set; }
		public int TotDuration { get; set; }
		public List<IGanttCalendarItem> Calendars { get; set; }
	}

	/// <summary>
	/// Sorts IGanttCalendarItem instances in ascending order of their nullable Begin, with a null
	/// Begin after every set value; two null values compare equal.
	/// </summary>
	public class GanttCalendarComparer: Comparer<IGanttCalendarItem>
	{
		public override int Compare(IGanttCalendarItem gx, IGanttCalendarItem gy)
		{
			// Example: Begin values [null, 09:00, 07:30] sorted with this comparer come out as
			// [07:30, 09:00, null].
			if(gx.Begin == null && gy.Begin == null)
			{
				return 0;
			} else if(gx.Begin == null)
			{
				// A null Begin on the left is ranked greater, which is what pushes it to the end.
				return 1;
			} else if (gy.Begin == null)
			{
				return -1;
			} else
			{
				return gx.Begin.Value.CompareTo(gy.Begin.Value);
			}
		}
	}
}

namespace MOT.Sql.gantt
{
    /// <summary>
    /// QrGanttDivision SQL-Query.
    /// </summary>
    public class QrGanttDivision : BaseClass
    {
        /// <summary>
        /// Sent as QueryID on every request this class builds.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.gantt.QrGanttDivision";
        /// <summary>
        /// Sent as SqlVersion together with the query id on each request.
        /// </summary>
        private const int QuerySqlVersion = 3;

        /// <summary>
        /// Typed view over the DivisionId field: the getter converts the stored raw value with
        /// Deserializer.Int, and the setter writes it back under the same key.
        /// </summary>
        public virtual int DivisionId
        {
            get
            {
                return Deserializer.Int(this.GetField("DivisionId"));
            }
            set
            {
                this.SetField("DivisionId", value);
            }
        }
        public virtual string DivisionName
        {
            get
            {
                return Deserializer.String(this.GetField("DivisionName"));
            }
            set
            {
                this.SetField("DivisionName", value);
            }
        }
        public virtual int master_id
        {
            get
            {
                return Deserializer.Int(this.GetField("master_id"));
            }
            set
            {
                this.SetField("master_id", value);
            }
        }

        /// <summary>
        /// Starts the query without waiting, and results go to handler. Unlike the other helpers it
        /// sets no MaxRecord, so the request keeps the default limit of QueryRequest.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.RetrieveCount = retrieveCount;
            // Extra parameters are copied one by one, and null means none are added.
            if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            // The handler is attached before execute so it is already in place when results come
            // back; with the default null, the request runs with no caller callback.
            q.onResult += handler;
            q.execute();
        }
        /// <summary>
        /// Blocks until the query finishes and turns the result into a single T through
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            // Fetches at most two rows, so ParseSingleResult receives at most two records however
            // many match.
            q.MaxRecord = 2;
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(q.executeSync());
        }

        /// <summary>
        /// Blocks on executeSync and maps each returned row to T through ParseResultList.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            // A null maxRec falls back to NumRecordFetch; maxRec = 50 fetches at most 50 rows.
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;
            return ParseResultList<T>(q.executeSync());
        }

        /// <summary>
        /// Same as the overload above, except that the nullable cancellation token is passed on to
        /// executeSync(ct).
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;
            return ParseResultList<T>(q.executeSync(ct));
        }

        /// <summary>
        /// Rows are not returned here; the onResult callback registered below writes them into
        /// result.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
            where T : BaseClass, new()
        {
            // result is checked before any request is built, so a null list fails at once with a
            // translated message and no query runs.
            if (result == null) { throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); }
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.onResult += delegate (QueryResult qRes)
            {
                // Rows are added only when result.Init accepts this result. When Init returns
                // false, the collection is left as it was and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // The flag stays off while rows are added and is switched back on before the
                    // single NotifyCollectionChanged call, so that notification is raised once,
                    // after the whole batch.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // The value passed is qRes.RowCount from the result, not a count kept by the
                    // add loop.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            q.execute();
        }
        /// <summary>
        /// Builds the same request as the list helpers but leaves running it, and attaching any
        /// handler, to the caller.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
if (additionalParameter != null)
            {
                foreach(var kvpar in additionalParameter)
                {
                    q.AddParameter(kvpar.Key, kvpar.Value);
                }
            }
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;
            return q;
        }

        /// <summary>
        /// Checked is kept in the field map like the query columns, but Initialize resets it.
        /// </summary>
        public bool Checked
        {
            get
            {
                return Deserializer.Boolean(this.GetField("Checked"));
            }
            set
            {
                this.SetField("Checked", value);
            }
        }

        protected override void Initialize(Dictionary<string, object> fieldMap)
        {
            base.Initialize(fieldMap);
            
            // Set after base.Initialize so it overrides any Checked value the field map supplied;
            // every row therefore starts unchecked.
            Checked = false;
        }
    }
}
