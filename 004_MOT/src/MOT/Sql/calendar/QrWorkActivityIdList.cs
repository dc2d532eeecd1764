/*
 * Looks up work-activity rows for a set of calendars at once, passing the whole id array to a
 * named query as one parameter and mapping each row to a QrWorkActivityIdList. Each row carries
 * CalendarId, Status and Time, so callers can tell which calendar a row belongs to. The static
 * entry points all build a new QueryRequest from the class's name and version constants, the id
 * array, the optional extra parameters and the where and order clauses. Execute and
 * GetListAsychrounous run it with callbacks, the synchronous methods block on executeSync, and
 * GetQueryRequest only returns the built request.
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
    /// Fields are stored by string key in the inherited field store; getter and setter of each
    /// property share that key.
    /// </summary>
    public class QrWorkActivityIdList : BaseClass{
        /// <summary>
        /// Used as QueryID so the request targets this query rather than the single-calendar one.
        /// </summary>
        const string Queryname = "MOT.Sql.calendar.QrWorkActivityIdList";
        const int QuerySqlVersion = 0;
        public virtual int CalendarId {
            // Read with Deserializer.Int, so the property is a plain int; it lets callers tell
            // apart the rows coming from different ids in the array.
            get { return Deserializer.Int(GetField("CalendarId")); }
            set { SetField("CalendarId", value); }
        }
        
        public virtual int Status {
            get { return Deserializer.Int(GetField("Status")); }
            set { SetField("Status", value); }
        }
        
        public virtual DateTime Time {
            // Direct unboxing cast with no Deserializer step: a stored null, or a value that is
            // not a boxed DateTime, makes the getter throw.
            get { return (DateTime)GetField("Time"); }
            set { SetField("Time", value); }
        }
        
        /// <summary>
        /// Asynchronous run that leaves MaxRecord untouched, so no row cap is applied by this
        /// method; the result goes only to the handler.
        /// </summary>
        public static void Execute (int[] calendarIdList, QueryExecutionCompletedEventHandler handler = null,  
                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                    Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivityIdList.Queryname;
            request.SqlVersion = QrWorkActivityIdList.QuerySqlVersion;
            // The whole array is added as one parameter value rather than one parameter per id.
            request.AddParameter("calendarIdList", calendarIdList);
            
            request.RetrieveCount = retrieveCount;
            // Extra parameters are appended after calendarIdList in dictionary enumeration order.
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // A null handler adds nothing to the event, so the query still runs with no subscriber
            // from this method.
            request.onResult += handler;
            request.execute();
        }
        
        /// <summary>
        /// Blocks on executeSync and passes the raw result to ParseSingleResult to get one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(int[] calendarIdList, 
                                                List<string> whereClause = null, List<string> orderByClause = null, 
                                                Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new () {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivityIdList.Queryname;
            request.SqlVersion = QrWorkActivityIdList.QuerySqlVersion;
            request.AddParameter("calendarIdList", calendarIdList);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // A constant two-row limit; callers cannot change it because no maxRec is accepted
            // here.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return BaseClass.ParseSingleResult<T> (request.executeSync()) ;
        }
        
        /// <summary>
        /// Blocking list query; the parsed rows come back as a QueryList of T.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T> ( int[] calendarIdList, 
                                                            List<string> whereClause = null, List<string> orderByClause = null, 
                                                            Dictionary<string,object> additionalParameter = null,
                                                            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivityIdList.Queryname;
            request.SqlVersion = QrWorkActivityIdList.QuerySqlVersion;
            request.AddParameter("calendarIdList", calendarIdList); 
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // With maxRec null the NumRecordFetch value is used; with maxRec 10 the request asks
            // for 10 rows, and 0 is kept as 0 since only null triggers the fallback.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T> (request.executeSync());
        }
        
        /// <summary>
        /// Differs from the previous overload only by forwarding the nullable token to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(  int[] calendarIdList, CancellationToken? ct, 
                                                            List<string> whereClause = null, List<string> orderByClause = null, 
                                                            Dictionary<string,object> additionalParameter = null, 
                                                            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivityIdList.Queryname;
            request.SqlVersion = QrWorkActivityIdList.QuerySqlVersion;
            request.AddParameter("calendarIdList", calendarIdList);
            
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
        
        public static void GetListAsychrounous<T> ( int[] calendarIdList, QueryObservableCollection<T> result, 
                                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                                    Dictionary<string,object> additionalParameter = null, 
                                                    int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // Rejects a null collection before building the request, with the message passed
            // through MApplication.Translate.
            if ( result == null ) throw new Exception(MApplication.Translate("DefineResultList","Please define list to store result to."));
            
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivityIdList.Queryname;
            request.SqlVersion = QrWorkActivityIdList.QuerySqlVersion;
            request.AddParameter("calendarIdList", calendarIdList);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The caller's collection is filled only when Init accepts the result; otherwise the
            // callback does nothing, and neither the notification nor LoadingComplete happens.
            request.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // CollectionChangedActive stays false for all the adds and is restored before
                    // the single NotifyCollectionChanged call.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Reports completion with the result's RowCount once the rows are in and the
                    // notification has been sent.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }
        
        /// <summary>
        /// Returns the fully configured request without subscribing a handler or calling execute or
        /// executeSync.
        /// </summary>
        public static QueryRequest GetQueryRequest( int[] calendarIdList, 
                                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                                    Dictionary<string,object> additionalParameter = null,
                                                    int? maxRec = null, bool retrieveCount = false) {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkActivityIdList.Queryname;
            request.SqlVersion = QrWorkActivityIdList.QuerySqlVersion;
            request.AddParameter("calendarIdList", calendarIdList);
            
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
