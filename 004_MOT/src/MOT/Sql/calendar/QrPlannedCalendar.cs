/*
 * Wraps a named calendar query that takes a start time and an end time and returns planned
 * calendar entries: begin and end, first work start and last work end, work and pause totals,
 * location, color, absence and scheduling flags, and a filled-reports counter. Row values live in
 * the inherited field store behind typed properties. Reports is an ordinary auto-property that
 * none of the query methods fills. Every static method builds the same QueryRequest with the id,
 * the SQL version, both times, optional extra parameters, where and order-by fragments, a row
 * limit and a count flag, and the methods differ only in how they run it. ToCalendarInfos copies
 * part of one row into the resource status view model.
 */
using System;
using System.Collections.Generic;
using MOT;
using MOT.Query;
using MOT.ViewModel;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Report;



namespace MOT.Sql.calendar
{
    public class QrPlannedCalendar : BaseClass, IReportableCalendarItem, ICalendarItem
    {
        /// <summary>
        /// Sent as QueryID on every request built below, so all the entry points run the same
        /// query.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrPlannedCalendar";
        /// <summary>
        /// Version 0 is sent as SqlVersion on each request, together with Queryname.
        /// </summary>
        private const int QuerySqlVersion = 0;





        /// <summary>
        /// Not backed by GetField or SetField, so it is not set from the query's fields. It stays
        /// null until a caller assigns a list, and no method in this class assigns one.
        /// </summary>
        public List<MReportTemplate> Reports
        {
            get;
            set;
        }

        /// <summary>
        /// Like the other field-backed properties, this reads and writes the inherited store under
        /// a key equal to its own name, so renaming the property without changing the key string
        /// breaks the link to the row value.
        /// </summary>
        public virtual bool Absence
        {
            get
            {
                return Deserializer.Boolean(GetField("Absence"));
            }
            set
            {
                SetField("Absence", value);
            }
        }
        public virtual String Activity
        {
            get
            {
                return Deserializer.String(GetField("Activity"));
            }
            set
            {
                SetField("Activity", value);
            }
        }
        /// <summary>
        /// Begin, End, FirstWorkStart and LastWorkEnd use a direct cast: a null field gives null,
        /// and a stored value of any type other than DateTime throws InvalidCastException.
        /// </summary>
        public virtual System.Nullable<DateTime> Begin
        {
            get
            {
                return (System.Nullable<DateTime>)GetField("Begin");
            }
            set
            {
                SetField("Begin", value);
            }
        }
        public virtual int Cid
        {
            get
            {
                return Deserializer.Int(GetField("Cid"));
            }
            set
            {
                SetField("Cid", value);
            }
        }
        public virtual String Color
        {
            get
            {
                return Deserializer.String(GetField("Color"));
            }
            set
            {
                SetField("Color", value);
            }
        }
        public virtual String Description
        {
            get
            {
                return Deserializer.String(GetField("Description"));
            }
            set
            {
                SetField("Description", value);
            }
        }
        public virtual System.Nullable<DateTime> End
        {
            get
            {
                return (System.Nullable<DateTime>)GetField("End");
            }
            set
            {
                SetField("End", value);
            }
        }
        public virtual bool Ended
        {
            get
            {
                return Deserializer.Boolean(GetField("Ended"));
            }
            set
            {
                SetField("Ended", value);
            }
        }
        public virtual System.Nullable<DateTime> FirstWorkStart
        {
            get
            {
                return (System.Nullable<DateTime>)GetField("FirstWorkStart");
            }
            set
            {
                SetField("FirstWorkStart", value);
            }
        }
        /// <summary>
        /// Unlike its neighbours, this property is not virtual, so a subclass cannot override it.
        /// </summary>
        public int FilledReportsCounter
        {
            get
            {
                return Deserializer.Int(GetField("FilledReportsCounter"));
            }
            set
            {
                SetField("FilledReportsCounter", value);
            }
        }
        public virtual int Id
        {
            get
            {
                return Deserializer.Int(GetField("Id"));
            }
            set
            {
                SetField("Id", value);
            }
        }
        public virtual System.Nullable<DateTime> LastWorkEnd
        {
            get
            {
                return (System.Nullable<DateTime>)GetField("LastWorkEnd");
            }
            set
            {
                SetField("LastWorkEnd", value);
            }
        }
        public virtual String Location
        {
            get
            {
                return Deserializer.String(GetField("Location"));
            }
            set
            {
                SetField("Location", value);
            }
        }
        public virtual int PauseTime
        {
            get
            {
                return Deserializer.Int(GetField("PauseTime"));
            }
            set
            {
                SetField("PauseTime", value);
            }
        }
        public virtual bool Scheduling
        {
            get
            {
                return Deserializer.Boolean(GetField("Scheduling"));
            }
            set
            {
                SetField("Scheduling", value);
            }
        }
        public virtual String Title
        {
            get
            {
                return Deserializer.String(GetField("Title"));
            }
            set
            {
                SetField("Title", value);
            }
        }
        public virtual int WorkTime
        {
            get
            {
                return Deserializer.Int(GetField("WorkTime"));
            }
            set
            {
                SetField("WorkTime", value);
            }
        }
        /// <summary>
        /// The upper-case names are field keys used as they stand. Each key has to match the name
        /// its value is stored under for the getter to find it.
        /// </summary>
        public virtual System.Nullable<int> HOMEGEOLOCID
        {
            get
            {
                return Deserializer.NullableInt(GetField("HOMEGEOLOCID"));
            }
            set
            {
                SetField("HOMEGEOLOCID", value);
            }
        }
        public virtual String PARTITIONNAME
        {
            get
            {
                return Deserializer.String(GetField("PARTITIONNAME"));
            }
            set
            {
                SetField("PARTITIONNAME", value);
            }
        }

        /// <summary>
        /// Non-blocking. Both times are always added, under "startTime" and "endTime", so every
        /// call gives a closed range. No MaxRecord is assigned, so the request keeps QueryRequest's
        /// starting limit. How the query compares the two times with each row's Begin and End is
        /// decided on the query side.
        /// </summary>
        public static void Execute(DateTime startTime, DateTime endTime, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
        {
            var request = new QueryRequest();
            request.QueryID = QrPlannedCalendar.Queryname;
            request.SqlVersion = QrPlannedCalendar.QuerySqlVersion;
                request.AddParameter("startTime",startTime);
                request.AddParameter("endTime",endTime);
            request.RetrieveCount = retrieveCount;
            // Extra parameters are added after the two times. A key that repeats "startTime" or
            // "endTime" reaches AddParameter a second time, and AddParameter decides which value
            // counts.
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Adding a null handler is a no-op in C#, so the query still runs but no one receives
            // the rows.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Blocking single-row fetch; executeSync returns before ParseSingleResult sees the data.
        /// </summary>
        public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var request = new QueryRequest();
            request.QueryID = QrPlannedCalendar.Queryname;
            request.SqlVersion = QrPlannedCalendar.QuerySqlVersion;
                request.AddParameter("startTime",startTime);
                request.AddParameter("endTime",endTime);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            // At most two rows come back, which is enough to tell a single entry in the range from
            // several.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Blocking list fetch. When maxRec is null the limit is the inherited NumRecordFetch;
        /// maxRec 200 sends 200.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var request = new QueryRequest();
            request.QueryID = QrPlannedCalendar.Queryname;
            request.SqlVersion = QrPlannedCalendar.QuerySqlVersion;
                request.AddParameter("startTime",startTime);
                request.AddParameter("endTime",endTime);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Identical to the overload above except that ct is passed to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var request = new QueryRequest();
            request.QueryID = QrPlannedCalendar.Queryname;
            request.SqlVersion = QrPlannedCalendar.QuerySqlVersion;
                request.AddParameter("startTime",startTime);
                request.AddParameter("endTime",endTime);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync(ct));
        }

        /// <summary>
        /// Fills result once the reply arrives instead of returning rows. The collection must be
        /// created by the caller first.
        /// </summary>
        public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before the request is built, so a null collection throws at once with a
            // translated message rather than failing inside the callback.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            var request = new QueryRequest();
            request.QueryID = QrPlannedCalendar.Queryname;
            request.SqlVersion = QrPlannedCalendar.QuerySqlVersion;
                request.AddParameter("startTime",startTime);
                request.AddParameter("endTime",endTime);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The closure captures result. When Init returns false the handler adds nothing and
            // skips LoadingComplete.
            request.onResult += (QueryResult qRes) =>
            {
                 if (result.Init(qRes))
                 {
                     // Rows are added while CollectionChangedActive is false. After the loop it is
                     // set back to true and NotifyCollectionChanged is called a single time.
                     result.CollectionChangedActive = false;
                     while (qRes.getNext())
                             result.Add(ParseResult<T>(qRes));
                     result.CollectionChangedActive = true;
                     result.NotifyCollectionChanged();
                     // Gets the RowCount reported by the result, whatever retrieveCount was set
                     // to.
                     result.LoadingComplete(qRes.RowCount);
                 }
            };
            request.execute();
        }

        /// <summary>
        /// Returns the fully built request without running it or attaching a handler, so the caller
        /// must subscribe to onResult and execute it.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, List<string> whereClause = null, List<string> orderByClause = null,Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            var request = new QueryRequest();
            request.QueryID = QrPlannedCalendar.Queryname;
            request.SqlVersion = QrPlannedCalendar.QuerySqlVersion;
                request.AddParameter("startTime",startTime);
                request.AddParameter("endTime",endTime);
            if(additionalParameter != null)
                foreach(var item in additionalParameter)
                    request.AddParameter(item.Key,item.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }

        /// <summary>
        /// Title, not the Activity column, becomes Activity, and Location becomes Region. Begin and
        /// End are copied as they are, nulls included. Absence, color, work and pause times, report
        /// counters and the other fields are left out.
        /// </summary>
        public ViewModel.ResourceStatus.CalendarInfos ToCalendarInfos()
        {
            return new ViewModel.ResourceStatus.CalendarInfos
            {
                Activity = this.Title,
                Start = this.Begin,
                End = this.End,
                Region = this.Location,
                PartitionName = this.PARTITIONNAME
            };
        }
}
}
