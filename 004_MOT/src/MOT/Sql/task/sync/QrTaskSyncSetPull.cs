using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System.Dynamic;
using System.Threading;
namespace MOT.Sql.task.sync{
/// <summary>
/// Set selected sync items into the pull table
/// </summary>
public class QrTaskSyncSetPull : BaseClass
{
    
    /// <summary>
    /// The query is looked up by this full name; it must stay equal to the stored query's
    /// identifier even if the class is moved or renamed.
    /// </summary>
    private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskSyncSetPull";
    
    /// <summary>
    /// This query is at SqlVersion 0; bump it only together with the stored SQL it points to.
    /// </summary>
    private const int QuerySqlVersion = 0;
    
    /// <summary>
    /// Gets or sets the value of Id
    /// </summary>
    public virtual int Id {
        get {
            // Field keys are the returned column names, so "Id" and "TType" must match the query's
            // columns exactly.
            return MOT.Query.Deserializer.Int(GetField("Id"));
        }
        set {
            SetField("Id", value);
        }
    }
    
    /// <summary>
    /// Gets or sets the value of TType
    /// </summary>
    public virtual int TType {
        get {
            return MOT.Query.Deserializer.Int(GetField("TType"));
        }
        set {
            SetField("TType", value);
        }
    }
    
    /// <summary>
    /// Fire-and-forget execution whose only output goes to the handler. MaxRecord is left untouched
    /// here, unlike the list methods, so the request default applies.
    /// </summary>
    public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) 
    {
        QueryRequest qr = new QueryRequest();
        qr.QueryID = Queryname;
        qr.SqlVersion = QuerySqlVersion;
        qr.RetrieveCount = retrieveCount;
        // Each dictionary entry becomes one named query parameter; a null dictionary adds none.
        if ((additionalParameter != null)) 
        {
            foreach (KeyValuePair<string, object> kvp in additionalParameter) 
            {
                qr.AddParameter(kvp.Key, kvp.Value);
            }
        }
        qr.AdditionalClause = whereClause;
        qr.AdditionalOrder = orderByClause;
        // With the default null handler nothing is subscribed, and the result of the run is
        // discarded.
        qr.onResult += handler;
        qr.execute();
    }

    /// <summary>
    /// Excutes the sql to get first result of result list synchrounously.
    /// </summary>
    /// <param name="whereClause">You can extend the where clause</param>
    /// <param name="orderByClause">You can extend the order by clause</param>
    /// <param name="additionalParameter">Additional parameter to be passed on sql</param>
    /// <param name="retrieveCount">Retrieve database count.</param>
    public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
    {
        QueryRequest qr = new QueryRequest();
        qr.QueryID = Queryname;
        qr.SqlVersion = QuerySqlVersion;
        if ((additionalParameter != null)) 
        {
            foreach (KeyValuePair<string, object> kvp in additionalParameter) 
            {
                qr.AddParameter(kvp.Key, kvp.Value);
            }
        }
        // A limit of two rows lets ParseSingleResult notice more than one match while still
        // reading little data.
        qr.MaxRecord = 2; // Restrict this query for good performance 
        qr.RetrieveCount = retrieveCount;
        qr.AdditionalClause = whereClause;
        qr.AdditionalOrder = orderByClause;
        return ParseSingleResult<T>(qr.executeSync());
    }

    /// <summary>
    /// Excutes the sql and returns list of result synchrounously.
    /// </summary>
    /// <param name="whereClause">You can extend the where clause</param>
    /// <param name="orderByClause">You can extend the order by clause</param>
    /// <param name="additionalParameter">Additional parameter to be passed on sql</param>
    /// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
    /// <param name="retrieveCount">Retrieve database count.</param>
    public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
    {
        QueryRequest qr = new QueryRequest();
        qr.QueryID = Queryname;
        qr.SqlVersion = QuerySqlVersion;
        if ((additionalParameter != null)) 
        {
            foreach (KeyValuePair<string, object> kvp in additionalParameter) 
            {
                qr.AddParameter(kvp.Key, kvp.Value);
            }
        }
        // A null maxRec means NumRecordFetch rows at most, so a larger result set is cut off
        // unless the caller passes a bigger limit.
        qr.MaxRecord = maxRec ?? NumRecordFetch; // Limit this query for good performance 
        qr.AdditionalClause = whereClause;
        qr.AdditionalOrder = orderByClause;
        qr.RetrieveCount = retrieveCount;
        return ParseResultList<T>(qr.executeSync());
    }
    
    /// <summary>
    /// Excutes the sql and returns list of result synchrounously.
    /// </summary>
    /// <param name="whereClause">You can extend the where clause</param>
    /// <param name="orderByClause">You can extend the order by clause</param>
    /// <param name="additionalParameter">Additional parameter to be passed on sql</param>
    /// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
    /// <param name="retrieveCount">Retrieve database count.</param>
    public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
    {
        QueryRequest qr = new QueryRequest();
        qr.QueryID = Queryname;
        qr.SqlVersion = QuerySqlVersion;
        if ((additionalParameter != null)) 
        {
            foreach (KeyValuePair<string, object> kvp in additionalParameter) 
            {
                qr.AddParameter(kvp.Key, kvp.Value);
            }
        }
        qr.MaxRecord = maxRec ?? NumRecordFetch; // Limit this query for good performance 
        qr.AdditionalClause = whereClause;
        qr.AdditionalOrder = orderByClause;
        qr.RetrieveCount = retrieveCount;
        // The token is forwarded to executeSync, which is the only difference from the overload
        // without it.
        return ParseResultList<T>(qr.executeSync(ct));
    }

    /// <summary>
    /// Executes the sql and receives results asychrounously
    /// </summary>
    /// <param name="result">The list to which the records should to be stored to.</param>
    /// <param name="whereClause">You can extend the where clause</param>
    /// <param name="orderByClause">You can extend the order by clause</param>
    /// <param name="additionalParameter">Additional parameter to be passed on sql</param>
    /// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
    /// <param name="retrieveCount">Retrieve database count.</param>
    public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
    {
        // The list is required because the callback fills it after this method returns; failing
        // early avoids a null access inside the callback.
        if ((result == null)) 
        {
            throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
        }
        QueryRequest qr = new QueryRequest();
        qr.QueryID = Queryname;
        qr.SqlVersion = QuerySqlVersion;
        if ((additionalParameter != null)) 
        {
            foreach (KeyValuePair<string, object> kvp in additionalParameter) 
            {
                qr.AddParameter(kvp.Key, kvp.Value);
            }
        }
        qr.MaxRecord = maxRec ?? NumRecordFetch; // Limit this query for good performance 
        qr.RetrieveCount = retrieveCount;
        qr.AdditionalClause = whereClause;
        qr.AdditionalOrder = orderByClause;
        // The handler captures result and fills it when the data arrives, which may be after this
        // call has returned.
        qr.onResult += delegate(QueryResult qRes) 
        {
            // Rows are only read when Init accepts the result; otherwise the list is left as Init
            // left it and no completion is signalled.
            if (result.Init(qRes)) 
            {
                // Notifications stay off during the loop so listeners get one change event for the
                // whole batch rather than one per row.
                result.CollectionChangedActive = false;
                while (qRes.getNext()) 
                {
                    result.Add(ParseResult<T>(qRes));
                }
                result.CollectionChangedActive = true;
                result.NotifyCollectionChanged();
                // Called last, after the notification, so listeners see the filled list before
                // loading is marked complete.
                result.LoadingComplete(qRes.RowCount);
            }
        };
        qr.execute();
    }
    
    /// <summary>
    /// Gets the query request object without executing this request.
    /// </summary>
    /// <param name="whereClause">You can extend the where clause</param>
    /// <param name="orderByClause">You can extend the order by clause</param>
    /// <param name="additionalParameter">Additional parameter to be passed on sql</param>
    /// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
    /// <param name="retrieveCount">Retrieve database count.</param>
    public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    {
        // Returns a fully configured request without running it or subscribing a handler; the
        // caller decides when to execute it and handles the result.
        QueryRequest qr = new QueryRequest();
        qr.QueryID = Queryname;
        qr.SqlVersion = QuerySqlVersion;
        if ((additionalParameter != null)) 
        {
            foreach (KeyValuePair<string, object> kvp in additionalParameter) 
            {
                qr.AddParameter(kvp.Key, kvp.Value);
            }
        }
        qr.MaxRecord = maxRec ?? NumRecordFetch; // Limit this query for good performance 
        qr.AdditionalClause = whereClause;
        qr.AdditionalOrder = orderByClause;
        qr.RetrieveCount = retrieveCount;
        return qr;
    }
}
}
