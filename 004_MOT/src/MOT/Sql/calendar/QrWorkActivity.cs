/*
 * Reads work-activity rows for one calendar through a named query, and exposes each row as a
 * QrWorkActivity whose properties read and write an inherited field store by name. Every static
 * entry point builds a fresh QueryRequest in the same order. First come the query name and SQL
 * version from the two constants, then the calendarId parameter, then any extra parameters, the
 * where and order clauses and the count flag. They differ only in how the request runs: Execute
 * and GetListAsychrounous run it with a callback, the synchronous methods block on executeSync and
 * parse the result, and GetQueryRequest returns it unexecuted.
 */
using MOT.Query;
using System;
using System.Threading;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

/* THIS IS AN GENERATED CLASS */

namespace MOT.Sql.calendar {
    /// <summary>
    /// Each property is a typed view over one named entry in the field store, and the getter and
    /// setter use the same string key, so renaming a field means changing both strings together.
    /// </summary>
    public class QrWorkActivity : BaseClass, IWorkActivity{
        /// <summary>
        /// Sent as QueryID on every request below; it is a literal string, so renaming or moving
        /// the class leaves it unchanged.
        /// </summary>
        const string Queryname = "MOT.Sql.calendar.QrWorkActivity";
        /// <summary>
        /// Sent as SqlVersion next to the query name on every request built in this class.
        /// </summary>
        const int QuerySqlVersion = 0;
        public virtual string Activity {
            get { return Deserializer.String(GetField("Activity")); }
            set { SetField("Activity", value); }
        }
        
        public virtual int? CalendarActivityId {
            // Unlike Status, this field is typed int? and read through NullableInt instead of Int.
            get { return Deserializer.NullableInt(GetField("CalendarActivityId")); }
            set { SetField("CalendarActivityId", value); }
        }
        
        public virtual string Info {
            get { return Deserializer.String(GetField("Info")); }
            set { SetField("Info", value); }
        }
        
        public virtual int Status {
            get { return Deserializer.Int(GetField("Status")); }
            set { SetField("Status", value); }
        }
        
        public virtual DateTime Time {
            // Unlike the other fields, this is a direct unboxing cast rather than a Deserializer
            // call, so a stored null or any value that is not a boxed DateTime makes the getter
            // throw.
            get { return (DateTime)GetField("Time"); }
            set { SetField("Time", value); }
        }
        
        /// <summary>
        /// Runs the query without blocking, and its result reaches only the handler; MaxRecord is
        /// never set here, so the request keeps whatever limit a new QueryRequest starts with.
        /// </summary>
        public static void Execute (int calendarId, QueryExecutionCompletedEventHandler handler = null,  
                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                    Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivity.Queryname;
            request.SqlVersion = QrWorkActivity.QuerySqlVersion;
            // The fixed parameter is added first; entries from additionalParameter follow it in
            // the dictionary's enumeration order.
            request.AddParameter("calendarId", calendarId);
            
            request.RetrieveCount = retrieveCount;
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Adding a null delegate leaves the event unchanged, so without a handler the query
            // still runs but nothing in this method observes its result.
            request.onResult += handler;
            // The handler is attached before execute is called, so it is subscribed whenever the
            // result comes back.
            request.execute();
        }
        
        /// <summary>
        /// Blocks until the query returns, then lets ParseSingleResult turn the raw result into one
        /// T.
        /// </summary>
        public static T GetSingleSynchronous<T>(int calendarId, 
                                                List<string> whereClause = null, List<string> orderByClause = null, 
                                                Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new () {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivity.Queryname;
            request.SqlVersion = QrWorkActivity.QuerySqlVersion;
            request.AddParameter("calendarId", calendarId);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Fixed at two rows whatever the caller wants, since this method takes no maxRec
            // argument.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return BaseClass.ParseSingleResult<T> (request.executeSync()) ;
        }
        
        public static QueryList<T> GetListSynchrounous<T> ( int calendarId, 
                                                            List<string> whereClause = null, List<string> orderByClause = null, 
                                                            Dictionary<string,object> additionalParameter = null,
                                                            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivity.Queryname;
            request.SqlVersion = QrWorkActivity.QuerySqlVersion;
            request.AddParameter("calendarId", calendarId); 
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Only null falls back to NumRecordFetch, because ?? does not replace 0. For example,
            // maxRec 50 asks for 50 rows, and maxRec 0 passes 0 through unchanged.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T> (request.executeSync());
        }
        
        /// <summary>
        /// Identical to the overload above except that the optional token is handed to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(  int calendarId, CancellationToken? ct, 
                                                            List<string> whereClause = null, List<string> orderByClause = null, 
                                                            Dictionary<string,object> additionalParameter = null, 
                                                            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivity.Queryname;
            request.SqlVersion = QrWorkActivity.QuerySqlVersion;
            request.AddParameter("calendarId", calendarId);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T> (request.executeSync(ct));
        }
        
        public static void GetListAsychrounous<T> ( int calendarId, QueryObservableCollection<T> result, 
                                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                                    Dictionary<string,object> additionalParameter = null, 
                                                    int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // Checked before any request exists, so a missing target list fails at once with a
            // translated message rather than later inside the callback.
            if ( result == null ) throw new Exception(MApplication.Translate("DefineResultList","Please define list to store result to."));
            
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivity.Queryname;
            request.SqlVersion = QrWorkActivity.QuerySqlVersion;
            request.AddParameter("calendarId", calendarId);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Init decides whether this result is taken into the collection at all; when it
            // returns false, no rows are added and LoadingComplete is not called.
            request.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // Rows are added while CollectionChangedActive is false, and the flag is set
                    // back to true before the one explicit NotifyCollectionChanged call after the
                    // loop.
                    result.CollectionChangedActive = false;
                    // getNext steps through the result row by row, and ParseResult builds a new T
                    // from the current row each time.
                    while (qRes.getNext()) {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called last, after the notification, with the RowCount the result reports.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }
        
        /// <summary>
        /// Builds the same request as GetListSynchrounous, including the NumRecordFetch fallback,
        /// but attaches no handler and never executes it, so running it is left to the caller.
        /// </summary>
        public static QueryRequest GetQueryRequest( int calendarId, 
                                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                                    Dictionary<string,object> additionalParameter = null,
                                                    int? maxRec = null, bool retrieveCount = false) {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivity.Queryname;
            request.SqlVersion = QrWorkActivity.QuerySqlVersion;
            request.AddParameter("calendarId", calendarId);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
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
