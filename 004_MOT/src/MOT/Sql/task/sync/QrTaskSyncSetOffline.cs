using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System.Dynamic;
using System.Threading;
namespace MOT.Sql.task.sync{
/// <summary>
/// Set selected task syncs offline.
/// </summary>
public class QrTaskSyncSetOffline : BaseClass
{
    
    /// <summary>
    /// The query is looked up by this full name, so renaming the class or namespace does not rename
    /// the query; the string must keep matching the stored query.
    /// </summary>
    private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskSyncSetOffline";
    
    /// <summary>
    /// Sent with every request as SqlVersion; it has to track the stored query's version, so change
    /// it only together with the stored SQL.
    /// </summary>
    private const int QuerySqlVersion = 1;
    
    /// <summary>
    /// Gets or sets the value of Id
    /// </summary>
    public virtual int Id {
        // Stored as a field by name, so the key "Id" must match the column name the query returns.
        get {
            return MOT.Query.Deserializer.Int(GetField("Id"));
        }
        set {
            SetField("Id", value);
        }
    }
    
    /// <summary>
    /// Fires the query and returns at once; results reach only the handler. No MaxRecord is set
    /// here, so the request keeps whatever limit QueryRequest defaults to rather than
    /// NumRecordFetch.
    /// </summary>
    public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) 
    {
        QueryRequest qr = new QueryRequest();
        qr.QueryID = Queryname;
        qr.SqlVersion = QuerySqlVersion;
        qr.RetrieveCount = retrieveCount;
        // A null dictionary simply adds no parameters; a duplicate key is passed to AddParameter
        // once per entry.
        if ((additionalParameter != null)) 
        {
            foreach (KeyValuePair<string, object> kvp in additionalParameter) 
            {
                qr.AddParameter(kvp.Key, kvp.Value);
            }
        }
        qr.AdditionalClause = whereClause;
        qr.AdditionalOrder = orderByClause;
        // A null handler adds nothing, so the query still runs but nobody sees the result.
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
        // Two rows are fetched rather than one, so ParseSingleResult can tell a single match from
        // several.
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
        // A null maxRec falls back to the shared NumRecordFetch default, so callers who need more
        // rows must pass a larger number.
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
        // Same as the overload above, but the nullable token is handed to executeSync, so a
        // cancelled token can stop the wait.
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
        // The callback writes into this list later, so it must exist before the request is sent;
        // the check runs before any request is built.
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
        // Runs when the result arrives, possibly after this method has returned, so the caller
        // must keep the list alive until LoadingComplete.
        qr.onResult += delegate(QueryResult qRes) 
        {
            // When Init returns false the rows are skipped and LoadingComplete is never called.
            if (result.Init(qRes)) 
            {
                // Change notifications are muted while rows are added one by one and raised once
                // afterwards, so bound views refresh a single time instead of once per row.
                result.CollectionChangedActive = false;
                while (qRes.getNext()) 
                {
                    result.Add(ParseResult<T>(qRes));
                }
                result.CollectionChangedActive = true;
                result.NotifyCollectionChanged();
                // RowCount is passed on so the list can report how many rows the database holds
                // when retrieveCount was requested.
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
        // Builds the same request as the list methods but never executes it and attaches no
        // handler, so the caller runs it and owns the result.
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
