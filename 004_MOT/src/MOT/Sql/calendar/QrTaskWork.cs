/*
 * Fetches calendar task rows for a time window through one named query and wraps each row as a
 * QrTaskWork, whose properties read and write named fields via GetField and SetField. Each request
 * carries the start and end time and the notSchedGroupingRoles array, plus any extra parameters
 * and where or order clauses. Unlike QrTaskAlloc, there is no includePreassigned parameter, the
 * SQL version is 3, and rows add InfoIdc and Support. The static methods share one request recipe
 * and differ only in how it runs: asynchronously with a handler, blocking for one row or a list
 * with optional cancellation, filling an observable collection, or returned unrun.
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
public class QrTaskWork : BaseClass, ITaskCalendarItem
{
    /// <summary>
    /// QueryID and SqlVersion come from these two constants on every request. QueryID is the
    /// class's full name written out as a literal, so renaming or moving the class does not change
    /// which query is asked for.
    /// </summary>
    private const string Queryname = "MOT.Sql.calendar.QrTaskWork";
    private const int QuerySqlVersion = 3;


    /// <summary>
    /// Begin and End use a direct unboxing cast rather than Deserializer. A null field yields null,
    /// a boxed DateTime yields its value, and any other stored type throws InvalidCastException.
    /// </summary>
    public virtual DateTime? Begin { get { return (DateTime?) GetField("Begin"); } set { SetField("Begin", value); } }

    public virtual int Cid { get { return Deserializer.Int(GetField("Cid")); } set { SetField("Cid", value); } }

    public virtual string Color { get { return Deserializer.String(GetField("Color")); } set { SetField("Color", value); } }

    public virtual DateTime? End { get { return (DateTime?) GetField("End"); } set { SetField("End", value); } }

    public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }

    public virtual string InfoIdc { get { return Deserializer.String(GetField("InfoIdc")); } set { SetField("InfoIdc", value); } }

    public virtual string Location { 
        get { return Deserializer.String(GetField("Location")); } 
        set { SetField("Location", value); } 
    }

    public virtual int Support { get { return Deserializer.Int(GetField("Support")); } set { SetField("Support", value); } }

    public virtual string TaskDescription { get { return Deserializer.String(GetField("TaskDescription")); } set { SetField("TaskDescription", value); } }

    public virtual int TaskId { get { return Deserializer.Int(GetField("TaskId")); } set { SetField("TaskId", value); } }

    public virtual int TaskStatus { get { return Deserializer.Int(GetField("TaskStatus")); } set { SetField("TaskStatus", value); } }

    public virtual string Title { get { return Deserializer.String(GetField("Title")); } set { SetField("Title", value); } }

    public virtual string THID { get { return Deserializer.String(GetField("THID")); } set { SetField("THID", value); } }


    /// <summary>
    /// onResult gets the handler before execute, so even a result raised during execute reaches it.
    /// A null handler adds nothing to the event. MaxRecord is not set here, unlike the list and
    /// single-row methods.
    /// </summary>
    public static void Execute(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, 
            SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        request.RetrieveCount = retrieveCount;

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;

        request.onResult += handler;

        request.execute();
    }

    /// <summary>
    /// Fixed MaxRecord of 2 with no caller override. executeSync blocks, and ParseSingleResult
    /// builds the T from what comes back.
    /// </summary>
    public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = 2;
        request.RetrieveCount = retrieveCount;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        return ParseSingleResult<T>(request.executeSync());
    }

    /// <summary>
    /// For maxRec ?? NumRecordFetch, null falls back to NumRecordFetch, while an explicit 0 or 10
    /// is sent exactly as given.
    /// </summary>
    public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        request.RetrieveCount = retrieveCount;
        return ParseResultList<T>(request.executeSync());
    }

    /// <summary>
    /// Identical to the overload above apart from ct going to executeSync. Since ct has no default,
    /// this overload is chosen only when a token is passed as the fifth argument.
    /// </summary>
    public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        request.RetrieveCount = retrieveCount;
        return ParseResultList<T>(request.executeSync(ct));
    }


    /// <summary>
    /// A null result throws before any request exists, so nothing is sent for a call that has
    /// nowhere to put rows.
    /// </summary>
    public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new() {

        if(result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, 
            SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);
        
        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.RetrieveCount = retrieveCount;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;

        // The callback fills result only when Init accepts qRes. Rows are appended with
        // CollectionChangedActive off, the flag is restored, one NotifyCollectionChanged follows,
        // and LoadingComplete receives qRes.RowCount. A rejected result leaves the collection
        // untouched by this callback.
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
    /// Returns the configured request without a handler and without running it, leaving both to the
    /// caller. As in Execute, attach onResult before calling execute.
    /// </summary>
    public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, int[] notSchedGroupingRoles, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) {

        QueryRequest request = new QueryRequest {
            QueryID = Queryname, 
            SqlVersion = QuerySqlVersion
        };
        request.AddParameter("startTime", (DateTime?) startTime);
        request.AddParameter("endTime", (DateTime?) endTime);
        request.AddParameter("notSchedGroupingRoles", notSchedGroupingRoles);

        if(additionalParameter != null) foreach(KeyValuePair<String, Object> param in additionalParameter) request.AddParameter(param.Key, param.Value);
        request.MaxRecord = maxRec ?? NumRecordFetch;
        request.AdditionalClause = whereClause;
        request.AdditionalOrder = orderByClause;
        request.RetrieveCount = retrieveCount;

        return request;
    }


    /// <summary>
    /// Only Title, Begin, End and Location reach CalendarInfos, as Activity, Start, End and Region.
    /// PartitionName is always "--", and InfoIdc, Support, Color and the remaining fields are
    /// dropped.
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
