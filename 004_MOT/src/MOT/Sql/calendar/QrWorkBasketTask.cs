/*
 * Fetches work-basket tasks whose time range is given by a start and an end time, exposing each
 * row as a QrWorkBasketTask with begin and end times, ids, location, color and task state fields.
 * The static entry points all build a fresh QueryRequest with the same two leading time
 * parameters, then any extra parameters, the where and order clauses and the count flag. They
 * differ only in how the request runs: a handler callback, a fill of an observable collection, a
 * blocking call with or without a cancellation token, or no run at all when GetQueryRequest
 * returns the request. ToCalendarInfos turns one loaded row into a CalendarInfos.
 */
using MOT.Query;
using MOT.ViewModel.ResourceStatus;
using System;
using System.Threading;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

/* THIS IS AN GENERATED CLASS */

namespace MOT.Sql.calendar {
    /// <summary>
    /// Each property maps to one named entry in the inherited field store; the string key in the
    /// getter must match the one in the setter.
    /// </summary>
    public class QrWorkBasketTask : BaseClass, ITaskCalendarItem, ICalendarItem{
        const string Queryname = "MOT.Sql.calendar.QrWorkBasketTask";
        /// <summary>
        /// This query is sent with SqlVersion 1, while the two work-activity queries send 0.
        /// </summary>
        const int QuerySqlVersion = 1;
        public virtual DateTime? Begin {
            // A nullable cast: a stored null gives null, and a boxed DateTime is returned as a
            // DateTime?, while any other type throws.
            get { return (DateTime?)GetField("Begin"); }
            set { SetField("Begin", value); }
        }
        
        /// <summary>
        /// Kept separate from Id and TaskId; all three are plain ints read through
        /// Deserializer.Int.
        /// </summary>
        public virtual int Cid {
            get { return Deserializer.Int(GetField("Cid")); }
            set { SetField("Cid", value); }
        }
        
        public virtual string Color {
            get { return Deserializer.String(GetField("Color")); }
            set { SetField("Color", value); }
        }
        
        public virtual DateTime? End {
            // Same nullable cast as Begin, so a row may carry an open end time.
            get { return (DateTime?)GetField("End"); }
            set { SetField("End", value); }
        }
        
        public virtual int Id {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }
        
        public virtual string Location {
            get { return Deserializer.String(GetField("Location")); }
            set { SetField("Location", value); }
        }
        
        public virtual string TaskDescription {
            get { return Deserializer.String(GetField("TaskDescription")); }
            set { SetField("TaskDescription", value); }
        }
        
        public virtual string TaskExecutionLocation {
            get { return Deserializer.String(GetField("TaskExecutionLocation")); }
            set { SetField("TaskExecutionLocation", value); }
        }
        
        public virtual int TaskId {
            get { return Deserializer.Int(GetField("TaskId")); }
            set { SetField("TaskId", value); }
        }
        
        public virtual string TaskInternalStateCode {
            get { return Deserializer.String(GetField("TaskInternalStateCode")); }
            set { SetField("TaskInternalStateCode", value); }
        }
        
        public virtual int TaskStatus {
            get { return Deserializer.Int(GetField("TaskStatus")); }
            set { SetField("TaskStatus", value); }
        }
        
        public virtual string Title {
            get { return Deserializer.String(GetField("Title")); }
            set { SetField("Title", value); }
        }
        
        public virtual string THID {
            get { return Deserializer.String(GetField("THID")); }
            set { SetField("THID", value); }
        }
        
        /// <summary>
        /// Asynchronous run with the handler as the only receiver; unlike the list methods it sets
        /// no MaxRecord.
        /// </summary>
        public static void Execute (DateTime startTime, DateTime endTime, QueryExecutionCompletedEventHandler handler = null,  
                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                    Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkBasketTask.Queryname;
            request.SqlVersion = QrWorkBasketTask.QuerySqlVersion;
            // startTime and endTime are always added before any extra parameters, and always in
            // that order.
            request.AddParameter("startTime", startTime);
            request.AddParameter("endTime", endTime);
            
            request.RetrieveCount = retrieveCount;
            // Caller-supplied parameters are appended in the dictionary's enumeration order after
            // the two time parameters.
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Attached before execute is called; a null handler leaves the event empty and the
            // query runs with no subscriber from here.
            request.onResult += handler;
            request.execute();
        }
        
        /// <summary>
        /// Blocking single-row lookup; ParseSingleResult turns the raw result into one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, 
                                                List<string> whereClause = null, List<string> orderByClause = null, 
                                                Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new () {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkBasketTask.Queryname;
            request.SqlVersion = QrWorkBasketTask.QuerySqlVersion;
            request.AddParameter("startTime", startTime);
            request.AddParameter("endTime", endTime);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Hard-coded two-row cap; this method has no maxRec argument.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return BaseClass.ParseSingleResult<T> (request.executeSync()) ;
        }
        
        /// <summary>
        /// Blocking list query over the time range; returns the parsed rows as a QueryList of T.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T> ( DateTime startTime, DateTime endTime, 
                                                            List<string> whereClause = null, List<string> orderByClause = null, 
                                                            Dictionary<string,object> additionalParameter = null,
                                                            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkBasketTask.Queryname;
            request.SqlVersion = QrWorkBasketTask.QuerySqlVersion;
            request.AddParameter("startTime", startTime);
            request.AddParameter("endTime", endTime);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Null maxRec falls back to NumRecordFetch. For example, maxRec 100 requests 100 rows,
            // while 0 stays 0 because ?? only replaces null.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T> (request.executeSync());
        }
        
        /// <summary>
        /// Same as the overload above, with the nullable token forwarded to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(  DateTime startTime, DateTime endTime, CancellationToken? ct, 
                                                            List<string> whereClause = null, List<string> orderByClause = null, 
                                                            Dictionary<string,object> additionalParameter = null, 
                                                            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkBasketTask.Queryname;
            request.SqlVersion = QrWorkBasketTask.QuerySqlVersion;
            request.AddParameter("startTime", startTime);
            request.AddParameter("endTime", endTime);
            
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
        
        public static void GetListAsychrounous<T> ( DateTime startTime, DateTime endTime, QueryObservableCollection<T> result, 
                                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                                    Dictionary<string,object> additionalParameter = null, 
                                                    int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
            // Fails fast on a null collection, before the request is built, with a translated
            // message.
            if ( result == null ) throw new Exception(MApplication.Translate("DefineResultList","Please define list to store result to."));
            
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkBasketTask.Queryname;
            request.SqlVersion = QrWorkBasketTask.QuerySqlVersion;
            request.AddParameter("startTime", startTime);
            request.AddParameter("endTime", endTime);
            
            if (additionalParameter != null) {
                foreach (var parameter in additionalParameter) {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The callback works on the caller's collection only when Init accepts the result; a
            // rejected result leaves it untouched and skips LoadingComplete.
            request.onResult += (QueryResult qRes) => {
                if (result.Init(qRes)) {
                    // The adds run with CollectionChangedActive false, and it is restored before
                    // the one explicit NotifyCollectionChanged.
                    result.CollectionChangedActive = false;
                    // Each getNext call moves to the next row, which ParseResult converts into a
                    // new T.
                    while (qRes.getNext()) {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Runs last, receiving the RowCount reported by the result.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }
        
        /// <summary>
        /// Same configuration as the list methods, including the NumRecordFetch fallback, but the
        /// request is returned without a handler and without running it.
        /// </summary>
        public static QueryRequest GetQueryRequest( DateTime startTime, DateTime endTime, 
                                                    List<string> whereClause = null, List<string> orderByClause = null, 
                                                    Dictionary<string,object> additionalParameter = null,
                                                    int? maxRec = null, bool retrieveCount = false) {
            QueryRequest request = new QueryRequest();
            request.QueryID = QrWorkBasketTask.Queryname;
            request.SqlVersion = QrWorkBasketTask.QuerySqlVersion;
            request.AddParameter("startTime", startTime);
            request.AddParameter("endTime", endTime);
            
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

        /// <summary>
        /// Copies four fields into a new CalendarInfos: Title becomes Activity, Begin becomes
        /// Start, End stays End, and Location becomes Region. PartitionName is always the literal
        /// "--". Nullable Begin and End are passed through as they are, and Id, TaskId, Color and
        /// the state fields are not carried over.
        /// </summary>
        public CalendarInfos ToCalendarInfos() {
            return new CalendarInfos() {
                Activity = Title,
                Start = Begin,
                End = End,
                Region = Location,
                PartitionName = "--"
            };
        }
    }
}
