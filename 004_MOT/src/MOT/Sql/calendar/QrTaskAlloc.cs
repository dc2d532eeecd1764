/*
 * Runs one named query for calendar task rows between a start and end time and exposes each
 * returned row as a QrTaskAlloc, whose properties read and write named fields through GetField and
 * SetField. Every static entry point builds its QueryRequest the same way: the query name and SQL
 * version, the four fixed parameters, any extra parameters, and the optional where and order
 * clauses. The entry points differ only in how they run the request: fire it with a callback,
 * block for one row or a list, fill an observable collection when the answer arrives, or hand back
 * the request unrun. ToCalendarInfos turns a loaded row into the shape the calendar view takes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using MOT.ViewModel.ResourceStatus;
using EvviRel.AppBase;

namespace MOT.Sql.calendar
{
public class QrTaskAlloc : BaseClass, ITaskCalendarItem
{
    /// <summary>
    /// Every request built here carries these two constants as QueryID and SqlVersion, so all entry
    /// points target the same query. The name is a literal string, so renaming or moving the class
    /// leaves it unchanged.
    /// </summary>
    private const string Queryname = "MOT.Sql.calendar.QrTaskAlloc";
    private const int QuerySqlVersion = 1;


    /// <summary>
    /// Begin and End are unboxed straight from the field rather than read through Deserializer. A
    /// null field gives null, a boxed DateTime gives its value, and any other stored type throws
    /// InvalidCastException.
    /// </summary>
    public virtual DateTime? Begin { get { return (DateTime?) GetField("Begin"); } set { SetField("Begin", value); } }

    public virtual int Cid { get { return Deserializer.Int(GetField("Cid")); } set { SetField("Cid", value); } }

    public virtual string Color { get { return Deserializer.String(GetField("Color")); } set { SetField("Color", value); } }

    public virtual DateTime? End { get { return (DateTime?) GetField("End"); } set { SetField("End", value); } }

    public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }

    public virtual string Location { 
        get { return Deserializer.String(GetField("Location")); } 
        set { SetField("Location", value); } 
    }

    public virtual string TaskDescription { get { return Deserializer.String(GetField("TaskDescription")); } set { SetField("TaskDescription", value); } }

    public virtual int TaskId { get { return Deserializer.Int(GetField("TaskId")); } set { SetField("TaskId", value); } }

    public virtual string TaskInternalStateCode { get { return Deserializer.String(GetField("TaskInternalStateCode")); } set { SetField("TaskInternalStateCode", value); } }

    public virtual int TaskStatus { get { return Deserializer.Int(GetField("TaskStatus")); } set { SetField("TaskStatus", value); } }

    public virtual string Title { get { return Deserializer.String(GetField("Title")); } set { SetField("Title", value); } }

    public virtual string THID { get { return Deserializer.String(GetField("THID")); } set { SetField("THID", value); } }


    /// <summary>
    /// Runs the query without blocking. The handler is attached before execute, so a result raised
    /// during execute still reaches it. When handler is left at its null default, adding it leaves
    /// the event unchanged and nothing listens. MaxRecord is never set here, unlike the list and
    /// single-row methods, so the request keeps the limit a new QueryRequest starts with.
    /// </summary>
    public static void Execute(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, int includePreassigned, QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, 
            SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        request.AddParameter("includePreassigned", includePreassigned);
        request.RetrieveCount = retrieveCount;

        // Extra parameters go in after the four fixed ones. The where and order lists are assigned
        // as given, null included.
        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;

        request.onResult += handler;

        request.execute();
    }

    /// <summary>
    /// Blocks on executeSync and returns one parsed T. MaxRecord is pinned to 2 and there is no
    /// maxRec argument, so a caller cannot widen or narrow that limit.
    /// </summary>
    public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, int includePreassigned, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        request.AddParameter("includePreassigned", includePreassigned);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = 2;
        request.RetrieveCount = retrieveCount;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        return ParseSingleResult<T>(request.executeSync());
    }

    /// <summary>
    /// Blocking list fetch. Only a null maxRec falls back: null gives NumRecordFetch, 50 gives 50,
    /// and 0 stays 0, because ?? replaces null alone.
    /// </summary>
    public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, int includePreassigned, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        request.AddParameter("includePreassigned", includePreassigned);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        request.RetrieveCount = retrieveCount;
        return ParseResultList<T>(request.executeSync());
    }

    /// <summary>
    /// Same as the overload above except that ct is handed to executeSync. Because ct has no
    /// default, a call with only the first four arguments binds to the overload without it.
    /// </summary>
    public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, int includePreassigned, CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        request.AddParameter("includePreassigned", includePreassigned);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        request.RetrieveCount = retrieveCount;
        return ParseResultList<T>(request.executeSync(ct));
    }


    /// <summary>
    /// Returns at once; rows land in result later, inside the onResult callback. The null check
    /// comes first, so a missing target fails before any request is built or sent.
    /// </summary>
    public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, int includePreassigned, QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        if(result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, 
            SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        request.AddParameter("includePreassigned", includePreassigned);
        
        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.RetrieveCount = retrieveCount;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;

        // The lambda captures the caller's collection. Only when Init accepts qRes are rows read
        // one by one while CollectionChangedActive is off. The flag is turned back on before the
        // single NotifyCollectionChanged call, and LoadingComplete then gets qRes.RowCount. When
        // Init returns false, no rows are read and LoadingComplete is not called.
        request.onResult += (QueryResult qRes) => {
            if(result.Init(qRes)) {
                result.CollectionChangedActive = false;
                while (qRes.getNext()) result.Add(ParseResult<T>(qRes));
                result.CollectionChangedActive = true;
                result.NotifyCollectionChanged();
                result.LoadingComplete(qRes.RowCount);
            }
        };

        request.execute();
    }


    /// <summary>
    /// Builds the same request as the other entry points but neither attaches a handler nor
    /// executes it. As in Execute, any onResult handler should be attached before execute is
    /// called.
    /// </summary>
    public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, int includePreassigned, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, 
            SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        request.AddParameter("includePreassigned", includePreassigned);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        request.RetrieveCount = retrieveCount;

        return request;
    }


    /// <summary>
    /// Title becomes Activity, Begin and End become Start and End, and Location becomes Region.
    /// PartitionName is always the fixed "--". Color, TaskId, TaskStatus, THID and the other fields
    /// are not carried over.
    /// </summary>
    public CalendarInfos ToCalendarInfos() {
        return new CalendarInfos() {
            Activity = Title,
            Start = Begin,
            End = End,
            Region = Location,
            PartitionName = "--",
        };
    }
}
}
