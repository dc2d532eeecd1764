/*
 * Maps one row of the calendar-range query onto typed properties: a Start and End DateTime,
 * master_id, and four text fields. Values live in named slots reached through GetField and
 * SetField. The text and int fields go through Deserializer, while Start and End are unboxed
 * directly. Each static helper makes a QueryRequest that names Queryname with SQL version 2 and
 * adds the optional parameters, where clauses and order clauses. It then runs the request with a
 * callback, blocking, or into an observable collection, or returns it unrun.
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
    public class QrCalendarRange : BaseClass, ICalendarRange {

        const string Queryname = "MOT.Sql.sync.QrCalendarRange";
        /// <summary>
        /// This value is sent as SqlVersion on every request from this class. Here it is 2, where
        /// the activity and time-interval classes send 1.
        /// </summary>
        const int QuerySqlVersion = 2;

        /// <summary>
        /// End is unboxed with a direct cast instead of a Deserializer call, so the slot must hold
        /// a boxed DateTime. A null value throws NullReferenceException, and a value of any other
        /// type throws InvalidCastException. Start below follows the same rule.
        /// </summary>
        public virtual DateTime End
        {
            get
            {
                return (DateTime)GetField("End");
            }
            set
            {
                SetField("End", value);
            }
        }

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

        /// <summary>
        /// ParamName, ParamType, ParamValue and ParamValueByBU are all stored and returned as plain
        /// strings. Nothing in this class converts ParamValue according to ParamType.
        /// </summary>
        public virtual string ParamName
        {
            get
            {
                return Deserializer.String(GetField("ParamName"));
            }
            set
            {
                SetField("ParamName", value);
            }
        }

        public virtual string ParamType
        {
            get
            {
                return Deserializer.String(GetField("ParamType"));
            }
            set
            {
                SetField("ParamType", value);
            }
        }

        public virtual string ParamValue
        {
            get
            {
                return Deserializer.String(GetField("ParamValue"));
            }
            set
            {
                SetField("ParamValue", value);
            }
        }

        public virtual string ParamValueByBU
        {
            get
            {
                return Deserializer.String(GetField("ParamValueByBU"));
            }
            set
            {
                SetField("ParamValueByBU", value);
            }
        }

        public virtual DateTime Start
        {
            get
            {
                return (DateTime)GetField("Start");
            }
            set
            {
                SetField("Start", value);
            }
        }



        /// <summary>
        /// Execute query using callback
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null,
              List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
            // This is the callback variant. Unlike the other helpers it sets no MaxRecord, so the
            // request keeps the limit QueryRequest starts with.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            request.RetrieveCount = retrieveCount;

            // A null dictionary adds nothing. Otherwise each entry becomes one parameter under its
            // own key.
            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;

            // The handler is attached before execute(), so a result raised during the call is not
            // missed.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Execute query synchronous
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, 
             List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
            // This is a blocking fetch of one record, which ParseSingleResult builds into the
            // returned T.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            // Two rows are enough to let a second match reach ParseSingleResult without fetching a
            // full NumRecordFetch page.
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
            // This is a blocking list fetch, parsed by ParseResultList into a QueryList<T>.
            QueryRequest request = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };

            if (additionalParameter != null) {
                foreach (var param in additionalParameter) {
                    request.AddParameter(param.Key, param.Value);
                }
            }
            // maxRec null means NumRecordFetch rows, and maxRec 10 means at most 10. A value of 0
            // is not replaced, because ?? only substitutes for null.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// This overload adds a cancellation token that goes on to executeSync(ct). Avoid a bare
        /// null as the first argument, since null fits both this CancellationToken? and the other
        /// overload's List&lt;string&gt;.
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
            // The target collection is checked up front, so a null target throws here instead of
            // inside the callback.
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

            // The callback fills the collection only when result.Init(qRes) returns true, reading
            // rows with getNext until it returns false.
            request.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // Notification is off for the Add loop and back on before the single
                    // NotifyCollectionChanged call. LoadingComplete then receives qRes.RowCount.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Create Queryrequest instead of Requesting DB
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, 
            Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
            // This returns an unexecuted request built with the same settings as the list helpers,
            // leaving execution and result handling to the caller.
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
