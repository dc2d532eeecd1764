/*
 * Maps one row of the calendar-activity query onto typed properties, and provides static helpers
 * that build and run that query. Every property reads and writes a named slot through GetField and
 * SetField, and the getter converts the stored value with a Deserializer method. Every static
 * helper creates a QueryRequest carrying Queryname and QuerySqlVersion, then copies the optional
 * parameters, where clauses and order clauses onto it. The helper then runs it with a callback,
 * runs it blocking, loads it into an observable collection, or returns it unrun. Results become
 * the caller's type T through the base class's parse methods.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading;

using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.sync
{
    public class QrCalendarActivity : BaseClass, ICalendarActivity {

        /// <summary>
        /// These two constants set the query's identity on every request built below. Changing
        /// either changes which query definition and SQL revision the request names.
        /// </summary>
        const string Queryname = "MOT.Sql.sync.QrCalendarActivity";
        const int QuerySqlVersion = 1;

        /// <summary>
        /// Each property below stores its value under a string key equal to its own name. The
        /// getter and setter must use the same key, or a written value would not be read back.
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

        public virtual int AbsenceType
        {
            get
            {
                return Deserializer.Int(GetField("AbsenceType"));
            }
            set
            {
                SetField("AbsenceType", value);
            }
        }

        public virtual string Activity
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

        public virtual string AdditionalInfo
        {
            get
            {
                return Deserializer.String(GetField("AdditionalInfo"));
            }
            set
            {
                SetField("AdditionalInfo", value);
            }
        }

        public virtual bool CreateOnMot
        {
            get
            {
                return Deserializer.Boolean(GetField("CreateOnMot"));
            }
            set
            {
                SetField("CreateOnMot", value);
            }
        }

        public virtual int DefaultDuration
        {
            get
            {
                return Deserializer.Int(GetField("DefaultDuration"));
            }
            set
            {
                SetField("DefaultDuration", value);
            }
        }

        public virtual string ExternalId
        {
            get
            {
                return Deserializer.String(GetField("ExternalId"));
            }
            set
            {
                SetField("ExternalId", value);
            }
        }

        public virtual string ExternalId2
        {
            get
            {
                return Deserializer.String(GetField("ExternalId2"));
            }
            set
            {
                SetField("ExternalId2", value);
            }
        }

        /// <summary>
        /// The fixed times are nullable and read with NullableInt rather than Int, so a fixed time
        /// can be absent. Hour and minute are separate fields: a fixed start of 07:30 is
        /// FixedStartHour 7 and FixedStartMinute 30.
        /// </summary>
        public virtual int? FixedEndHour
        {
            get
            {
                return Deserializer.NullableInt(GetField("FixedEndHour"));
            }
            set
            {
                SetField("FixedEndHour", value);
            }
        }

        public virtual int? FixedEndMinute
        {
            get
            {
                return Deserializer.NullableInt(GetField("FixedEndMinute"));
            }
            set
            {
                SetField("FixedEndMinute", value);
            }
        }

        public virtual int? FixedStartHour
        {
            get
            {
                return Deserializer.NullableInt(GetField("FixedStartHour"));
            }
            set
            {
                SetField("FixedStartHour", value);
            }
        }

        public virtual int? FixedStartMinute
        {
            get
            {
                return Deserializer.NullableInt(GetField("FixedStartMinute"));
            }
            set
            {
                SetField("FixedStartMinute", value);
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

        public virtual bool IsAbsenceRequest
        {
            get
            {
                return Deserializer.Boolean(GetField("IsAbsenceRequest"));
            }
            set
            {
                SetField("IsAbsenceRequest", value);
            }
        }

        /// <summary>
        /// The key is spelled master_id, unlike the PascalCase keys around it, and must match the
        /// stored field name exactly.
        /// </summary>
        public virtual int master_id
        {
            get
            {
                return Deserializer.Int(GetField("master_id"));
            }
            set
            {
                SetField("master_id", value);
            }
        }

        public virtual int MinInterval
        {
            get
            {
                return Deserializer.Int(GetField("MinInterval"));
            }
            set
            {
                SetField("MinInterval", value);
            }
        }

        public virtual bool OfficeHour
        {
            get
            {
                return Deserializer.Boolean(GetField("OfficeHour"));
            }
            set
            {
                SetField("OfficeHour", value);
            }
        }

        public virtual bool Paid
        {
            get
            {
                return Deserializer.Boolean(GetField("Paid"));
            }
            set
            {
                SetField("Paid", value);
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

        public virtual bool ShowOnMot
        {
            get
            {
                return Deserializer.Boolean(GetField("ShowOnMot"));
            }
            set
            {
                SetField("ShowOnMot", value);
            }
        }



        /// <summary>
        /// Execute query using callback
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null,
              List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
            // This is the callback variant: it builds the request, attaches the handler and starts
            // it. Unlike the other helpers it never sets MaxRecord, so the request keeps whatever
            // limit QueryRequest starts with.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            request.RetrieveCount = retrieveCount;

            // A null dictionary is skipped. Otherwise each key/value pair becomes one request
            // parameter, and the keys are unique because they come from a Dictionary.
            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;

            // The handler is attached before execute(), so a result raised while execute() runs
            // still reaches it. With the default null handler, this method adds no listener of its
            // own.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Execute query synchronous
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, 
             List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
            // This is a blocking single-row lookup. It runs the request with executeSync and
            // passes the whole result to ParseSingleResult, which yields the T returned to the
            // caller.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            // The cap is two rows rather than one, so the result given to ParseSingleResult can
            // still hold a second match when the filter is not unique.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Execute query synchronous and return typed Qyerylist
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, 
                Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // This is a blocking list lookup. ParseResultList turns the result of executeSync into
            // a QueryList<T>.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            // A null maxRec falls back to NumRecordFetch. Any given value, including 0, is used as
            // is; for example, maxRec 50 asks for 50 rows.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// This overload works like the one above but passes ct to executeSync. A bare null as the
        /// first argument converts to both CancellationToken? and List&lt;string&gt;, so such a
        /// call matches both overloads equally; name or cast the argument to pick one.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, 
                Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
           
            return ParseResultList<T>(request.executeSync(ct));
        }

        /// <summary>
        /// Execute query asynchronous and insert result into Observable Collection
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, 
            Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // This check runs before any request is built, so a missing target fails at once in
            // the caller rather than later inside the result callback.
            if (result == null) {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;

            // This runs when the result arrives. Rows are added only if result.Init accepts qRes.
            // Otherwise the collection stays untouched and LoadingComplete is not called.
            request.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // Change notification is switched off while rows are added one at a time via
                    // getNext and ParseResult. It is switched back on before the single
                    // NotifyCollectionChanged call, so re-enabling must come first.
                    // LoadingComplete receives qRes.RowCount last.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // execute() is called only after the callback is attached, so a result raised during
            // the call is not lost.
            request.execute();
        }

        /// <summary>
        /// Create Queryrequest instead of Requesting DB
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, 
            Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
            // This builds the same request as the list helpers, with a default limit of
            // NumRecordFetch, but returns it unrun. The caller then chooses how and when to
            // execute it and which handler to attach.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;

            return request;
        }

    }

}
