/*
 * Wraps the server query MOT.Sql.calendar.QrCalendarCheck at SQL version 1, whose rows carry one
 * integer, CalendarExists, read through GetField and written through SetField. Every static method
 * takes a calendarId and adds it as the parameter "calendarId" before any caller-supplied
 * additionalParameter entries, then sets limits, clauses and the count flag on a QueryRequest.
 * Execute and GetListAsychrounous call execute() and deliver results through onResult.
 * GetSingleSynchronous and both GetListSynchrounous overloads parse what executeSync returns, and
 * GetQueryRequest returns the request without running it.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
namespace MOT.Sql.calendar {
    public class QrCalendarCheck : BaseClass {
        /// <summary>
        /// Used as QueryID by every method below; it names this query, not a table.
        /// </summary>
        private const string Queryname = "MOT.Sql.calendar.QrCalendarCheck";
        /// <summary>
        /// Version 1 is sent with every request from this class, including those built by
        /// GetQueryRequest.
        /// </summary>
        private const int QuerySqlVersion = 1;

        //Properties
        public virtual int CalendarExists {
            // Read with Deserializer.Int, so the property is a plain int and cannot return null.
            get { return Deserializer.Int(GetField("CalendarExists")); }
            set { SetField("CalendarExists", value); }
        }

        //Methods

        public static void Execute(int calendarId, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            // calendarId is always added first, before the loop below, so an additionalParameter
            // entry with the same key is added after it; how a repeated key is resolved is left to
            // AddParameter.
            req.AddParameter("calendarId", calendarId);
            // Execute sets no MaxRecord, unlike the other methods, so the request keeps its
            // initial limit.
            req.RetrieveCount = retrieveCount;
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // The handler is attached before execute(); once this method returns, the handler is
            // the caller's only link to the result.
            req.onResult += handler;
            req.execute();
        }

        public static new T GetSingleSynchronous<T>(int calendarId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("calendarId", calendarId);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            // Caps the fetch at two rows, and ParseSingleResult<T> decides what single value to
            // return from them.
            req.MaxRecord = 2;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(req.executeSync());
        }

        public static new QueryList<T> GetListSynchrounous<T>(int calendarId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("calendarId", calendarId);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            // maxRec null falls back to NumRecordFetch; a value such as 10 is sent as MaxRecord 10
            // unchanged.
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return ParseResultList<T>(req.executeSync());
        }

        /// <summary>
        /// Same as the overload above, but the token is passed on to executeSync(ct). Because ct
        /// comes second, after calendarId, it is never confused with whereClause.
        /// </summary>
        public static new QueryList<T> GetListSynchrounous<T>(int calendarId, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("calendarId", calendarId);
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

        public static new void GetListAsychrounous<T>(int calendarId, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // The null check runs before the request exists, so nothing is sent when no list is
            // given.
            if (result == null) {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("calendarId", calendarId);
            if (additionalParameter != null) {
                foreach (KeyValuePair<string, object> pair in additionalParameter) {
                    req.AddParameter(pair.Key, pair.Value);
                }
            }
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // The lambda captures result and fills it only when result.Init(qRes) returns true.
            // Rows are read with qRes.getNext() until it returns false and parsed one by one with
            // ParseResult<T>.
            req.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // Notifications stay off during the adds; afterwards NotifyCollectionChanged
                    // is called once and LoadingComplete receives qRes.RowCount.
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
        /// Returns the configured request with calendarId already added. The caller must run it and
        /// attach onResult, since this method does neither.
        /// </summary>
        public static new QueryRequest GetQueryRequest(int calendarId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
            QueryRequest req = new QueryRequest {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            req.AddParameter("calendarId", calendarId);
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
