/*
 * Wraps one named server query, MOT.Sql.calendar.QrCalendarActivity at SQL version 0, as a row
 * type plus a set of static methods that all build a QueryRequest the same way. Each typed
 * property converts the raw value from GetField through a Deserializer method and writes back
 * through SetField under its own key string. This query takes no fixed parameter, so anything the
 * SQL needs must come in through additionalParameter. The static methods differ only in how the
 * request is run: Execute and GetListAsychrounous call execute() and handle results through
 * onResult. GetSingleSynchronous and both GetListSynchrounous overloads parse what executeSync
 * returns, and GetQueryRequest hands the request back without running it.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
namespace MOT.Sql.calendar {
    public class QrCalendarActivity : BaseClass {
        /// <summary>
        /// Sent as QueryID on every request built in this class; it is a fixed string, so renaming
        /// or moving the class leaves it unchanged.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrCalendarActivity";
        /// <summary>
        /// Sent as SqlVersion alongside QueryID by every method here, so changing this value
        /// changes all requests at once.
        /// </summary>
        private const int QuerySqlVersion = 0;

        //Properties
        public virtual int AbsMinInterval {
            // Each accessor passes the same key string to GetField and SetField; that string, not
            // the property name, is the key, so a rename must change both together.
            get { return Deserializer.Int(GetField("AbsMinInterval")); }
            set { SetField("AbsMinInterval", value); }
        }

        public virtual string Activity {
            get { return Deserializer.String(GetField("Activity")); }
            set { SetField("Activity", value); }
        }

        public virtual string AddInfo {
            get { return Deserializer.String(GetField("AddInfo")); }
            set { SetField("AddInfo", value); }
        }

        public virtual int Cid {
            get { return Deserializer.Int(GetField("Cid")); }
            set { SetField("Cid", value); }
        }

        public virtual int Code {
            get { return Deserializer.Int(GetField("Code")); }
            set { SetField("Code", value); }
        }

        public virtual int DefaultDuration {
            get { return Deserializer.Int(GetField("DefaultDuration")); }
            set { SetField("DefaultDuration", value); }
        }

        public virtual int FixEndHour {
            get { return Deserializer.Int(GetField("FixEndHour")); }
            set { SetField("FixEndHour", value); }
        }

        public virtual int FixEndMin {
            get { return Deserializer.Int(GetField("FixEndMin")); }
            set { SetField("FixEndMin", value); }
        }

        public virtual int FixStartHour {
            get { return Deserializer.Int(GetField("FixStartHour")); }
            set { SetField("FixStartHour", value); }
        }

        public virtual int FixStartMin {
            get { return Deserializer.Int(GetField("FixStartMin")); }
            set { SetField("FixStartMin", value); }
        }

        public virtual int Id {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        /// <summary>
        /// The property name and its key string share this exact spelling; renaming only one of
        /// them leaves the property reading a different key.
        /// </summary>
        public virtual int OganizationId {
            get { return Deserializer.Int(GetField("OganizationId")); }
            set { SetField("OganizationId", value); }
        }

        public virtual int ShowSequence {
            get { return Deserializer.Int(GetField("ShowSequence")); }
            set { SetField("ShowSequence", value); }
        }

        public virtual string Text {
            get { return Deserializer.String(GetField("Text")); }
            set { SetField("Text", value); }
        }

        //Methods

        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
            // RetrieveCount is set in the initializer here, and MaxRecord is never assigned, so
            // this request keeps whatever limit a new QueryRequest starts with.
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
                RetrieveCount = retrieveCount
            };
            // Null means no extra parameters; otherwise each entry is added in the dictionary's
            // enumeration order, and nothing here checks keys or values.
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // The handler is attached before execute() is called, and this method keeps no other
            // reference to the request.
            req.onResult += handler;
            req.execute();
        }

        /// <summary>
        /// The new modifier hides BaseClass's member of the same name, so calls made through
        /// QrCalendarActivity bind here and use this class's query.
        /// </summary>
        public static new T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion,
            };
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            // Requests at most two rows rather than one, and the executeSync result goes straight
            // to ParseSingleResult<T>, which decides what single value comes back.
            req.MaxRecord = 2;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(req.executeSync());
        }

        /// <summary>
        /// Runs the same request that GetQueryRequest builds, through executeSync, and turns the
        /// result into a QueryList&lt;T&gt; with ParseResultList&lt;T&gt;.
        /// </summary>
        public static new QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            // A null maxRec falls back to the inherited NumRecordFetch; for example, maxRec 50
            // sends MaxRecord 50, while null sends NumRecordFetch.
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return ParseResultList<T>(req.executeSync());
        }

        /// <summary>
        /// Identical to the overload above except that the nullable token is handed to
        /// executeSync(ct); a null ct is passed along unchanged.
        /// </summary>
        public static new QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return ParseResultList<T>(req.executeSync(ct));
        }

        public static new void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // Checked before any request is built, so a missing list fails at the call itself
            // rather than later inside the callback.
            if (result == null) {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // Runs when onResult fires, which can be after this method has returned. Rows go into
            // result only if result.Init(qRes) returns true; otherwise the callback does nothing.
            req.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // CollectionChangedActive stays off while rows are added one at a time and is
                    // turned back on before the single NotifyCollectionChanged call.
                    // LoadingComplete then receives qRes.RowCount.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            req.execute();
        }

        /// <summary>
        /// Builds the same request as GetListSynchrounous but neither attaches a handler nor runs
        /// it, so the caller chooses how to execute it.
        /// </summary>
        public static new QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return req;
        }
    }
}
