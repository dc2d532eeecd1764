/*
 * Holds calendar entries tied to a resource and a division, each with begin and end times, colour,
 * title, name and description, and runs the named query that loads them. Every static method needs
 * a start time, an end time and a division list. These become the first three parameters of a new
 * QueryRequest, ahead of any caller-supplied extras, clauses, row cap and count flag. The request
 * is then run with a callback, run blocking with rows parsed into T, used to fill an observable
 * collection asynchronously, or returned unexecuted. ToCalendarInfos converts one loaded entry
 * into a CalendarInfos object.
 */
using System;
using EvviRel.AppBase;
using MOT.Query;
using MOT.Sql.calendar;
using MOT.ViewModel.ResourceStatus;
using ch.evvirel.mlogistics.core;


namespace MOT.Sql.gantt
{
    /// <summary>
    /// QrGanttResourceAdditionalCalendar
    /// </summary>


    public class QrGanttResourceAdditionalCalendar : BaseClass, IGanttCalendarItem, ICalendarItem
    {
        /// <summary>
        /// Identifier and SQL version stamped on every request built below, so changing either
        /// affects all static methods together.
        /// </summary>
        private const string Queryname = "MOT.Sql.gantt.QrGanttResourceAdditionalCalendar";
        private const int QuerySqlVersion = 1;

        #region Attributes
        /// <summary>
        /// Begin and End are unboxed directly instead of going through Deserializer. A stored null
        /// gives a null DateTime?, a boxed DateTime gives its value, and any other stored type
        /// throws InvalidCastException.
        /// </summary>
        public virtual Nullable<DateTime> Begin
        {
            get { return (Nullable<DateTime>)GetField("Begin"); }
            set { SetField("Begin", value); }
        }

        /// <summary>
        /// The remaining attributes read through Deserializer under the same key their setter
        /// writes. The two keys must stay identical, or a value that is set will not be read back.
        /// </summary>
        public virtual int Cid
        {
            get { return Deserializer.Int(GetField("Cid")); }
            set { SetField("Cid", value); }
        }

        public virtual string Color
        {
            get { return Deserializer.String(GetField("Color")); }
            set { SetField("Color", value); }
        }

        public virtual string Description
        {
            get { return Deserializer.String(GetField("Description")); }
            set { SetField("Description", value); }
        }

        public virtual int DivisionId
        {
            get { return Deserializer.Int(GetField("DivisionId")); }
            set { SetField("DivisionId", value); }
        }

        public virtual string DivisionName
        {
            get { return Deserializer.String(GetField("DivisionName")); }
            set { SetField("DivisionName", value); }
        }

        public virtual Nullable<DateTime> End
        {
            get { return (Nullable<DateTime>)GetField("End"); }
            set { SetField("End", value); }
        }

        public virtual int Id
        {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        public virtual string Name
        {
            get { return Deserializer.String(GetField("Name")); }
            set { SetField("Name", value); }
        }

        public virtual int ResourceId
        {
            get { return Deserializer.Int(GetField("ResourceId")); }
            set { SetField("ResourceId", value); }
        }

        public virtual string ResourceName
        {
            get { return Deserializer.String(GetField("ResourceName")); }
            set { SetField("ResourceName", value); }
        }

        public virtual string Title
        {
            get { return Deserializer.String(GetField("Title")); }
            set { SetField("Title", value); }
        }
        #endregion

        /// <summary>
        /// QrGanttResourceAdditionalCalendar (Asychrounous)
        /// </summary>
        /// <exception cref="Exception">Error while executing query</exception>	
        public static void Execute(DateTime startTime, DateTime endTime, MOT.Query.Types.T_INTARRAY divisions, QueryExecutionCompletedEventHandler handler = null, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest _qRequest = new QueryRequest();
            _qRequest.QueryID = Queryname;
            _qRequest.SqlVersion = QuerySqlVersion;
            // The three required parameters are added under fixed names before the caller's
            // extras. Dictionary entries are appended afterwards in enumeration order. An extra
            // named startTime, endTime or divisions is therefore added after the fixed one, and
            // the outcome depends on AddParameter.
            _qRequest.AddParameter("startTime", startTime);
            _qRequest.AddParameter("endTime", endTime);
            _qRequest.AddParameter("divisions", divisions);
            _qRequest.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    _qRequest.AddParameter(item.Key, item.Value);
                }
            }
            _qRequest.AdditionalClause = whereClause;
            _qRequest.AdditionalOrder = orderByClause;
            // Subscribed before execute is called. A null handler adds no subscriber, and the
            // result goes unobserved.
            _qRequest.onResult += handler;
            _qRequest.execute();
        }

        /// <summary>
        /// GetSingle of QrGanttResourceAdditionalCalendar (Synchrounous)
        /// </summary>
        /// <exception cref="Exception">Error while executing query</exception>					
		public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, MOT.Query.Types.T_INTARRAY divisions, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest _qRequest = new QueryRequest();
            _qRequest.QueryID = Queryname;
            _qRequest.SqlVersion = QuerySqlVersion;
            _qRequest.AddParameter("startTime", startTime);
            _qRequest.AddParameter("endTime", endTime);
            _qRequest.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    _qRequest.AddParameter(item.Key, item.Value);
                }
            }
            // Caps the fetch at two records instead of the NumRecordFetch default used by the list
            // methods. ParseSingleResult then reduces the result to one T.
            _qRequest.MaxRecord = 2;
            _qRequest.RetrieveCount = retrieveCount;
            _qRequest.AdditionalClause = whereClause;
            _qRequest.AdditionalOrder = orderByClause;
            QueryResult qResult = _qRequest.executeSync();
            T param = BaseClass.ParseSingleResult<T>(qResult);
            return param;
        }

        /// <summary>
        /// QrGanttResourceAdditionalCalendar (Synchrounous)
        /// </summary>
        /// <exception cref="Exception">Error while executing query</exception>		
		
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, MOT.Query.Types.T_INTARRAY divisions, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("startTime", startTime);
            qRequest.AddParameter("endTime", endTime);
            qRequest.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
            // Row cap: maxRec 100 fetches at most 100 rows. A null maxRec falls back to
            // NumRecordFetch.
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            QueryResult qResult = qRequest.executeSync();
            QueryList<T> ret = BaseClass.ParseResultList<T>(qResult);
            return ret;
        }

        /// <summary>
        /// Identical to the overload above, except that the nullable token is handed to
        /// executeSync. It sits right after divisions with no default, so callers must pass it, or
        /// null, in that position.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, MOT.Query.Types.T_INTARRAY divisions, System.Threading.CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("startTime", startTime);
            qRequest.AddParameter("endTime", endTime);
            qRequest.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            QueryResult qResult = qRequest.executeSync(ct);
            QueryList<T> ret = BaseClass.ParseResultList<T>(qResult);
            return ret;
        }

        /// <summary>
        /// QrGanttResourceAdditionalCalendar (Asychrounous)
        /// </summary>
        /// <exception cref="Exception">Error while executing query</exception>		
		
        public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, MOT.Query.Types.T_INTARRAY divisions, QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Fails before any request exists, so a missing collection never reaches the callback.
            // The message comes from MApplication.Translate with the given key and fallback text.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("startTime", startTime);
            qRequest.AddParameter("endTime", endTime);
            qRequest.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.RetrieveCount = retrieveCount;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.onResult += delegate (QueryResult qRes)
            {
                // Rows are added only when result.Init accepts this result. Otherwise the loop,
                // the notification and LoadingComplete are all skipped.
                if (result.Init(qRes))
                {
                    // Change notification stays off while each row is parsed and appended, then is
                    // turned back on before one NotifyCollectionChanged call. Listeners get a
                    // single update for the batch, followed by LoadingComplete with the reported
                    // RowCount.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qRequest.execute();
        }

        /// <summary>
        /// Returns a fully parameterised request without executing it or attaching a handler. The
        /// caller must subscribe to onResult and call execute, or call executeSync.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, MOT.Query.Types.T_INTARRAY divisions, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            qRequest.AddParameter("startTime", startTime);
            qRequest.AddParameter("endTime", endTime);
            qRequest.AddParameter("divisions", divisions);
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            return qRequest;
        }
        /// <summary>
        /// Copies four fields: Title becomes Activity, Begin becomes Start, End stays End and
        /// Description becomes Comments. A null Begin or End is copied as null. Color, Name, the
        /// ids and the resource and division names are not carried over.
        /// </summary>
        public CalendarInfos ToCalendarInfos()
        {
            var ret = new CalendarInfos()
            {
                Activity = Title, Start = Begin, End = End, Comments = Description
            };
            return ret;
        }
    }
}
