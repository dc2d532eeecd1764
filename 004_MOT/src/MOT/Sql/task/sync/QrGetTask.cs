using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
/// <summary>
/// Data class that represents a Task on the Mobile Device.
/// </summary>
public class QrGetTask : BaseClass
{
        #pragma warning disable 0618
        #pragma warning disable 0162
        #region Query info
        
        // ### QUERYINFO ### - do not touch!!

        
        #endregion Query info

        #region Member queries
        
        // ### MEMBERQUERIES ### - do not touch!!

        #pragma warning restore 0162
        #pragma warning restore 0618
        
        #endregion Member queries
        #region Members of database table

                #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Id' of type 'int'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int Id
        {
            get
            {
                // The class maps only the Id column, so the query's result rows carry just the
                // task id.
                return Deserializer.Int(GetField("Id"));
            }
            set
            {
                SetField("Id", value);
            }
        }
                #pragma warning restore 0618
        #endregion Members of database table

        #region Query handling
/// <summary>
/// Queryname used within the MOT system. Take care when updating.
/// </summary>
private const string Queryname = "MOT.Sql.task.sync.QrGetTask";
/// <summary>
/// Query version of this object. The number identifies the differnet version of the query that is used to stored query
/// data with the serialized data object.
/// </summary>
private const int QuerySqlVersion = 1;
/// <summary>
/// Executes the query GetTask asychronously.
/// </summary>
/// <param name="taskId">The unique identifier of the task entry.
/// </param>/// <param name="hid">The Handling Instruction id.
/// </param>
/// <param name="handler">A QueryExecutionCompletedEventHandler to register.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>
/// <param name="retrieveCount">A boolean to indicate to retrieve the count also.</param>
public static void Execute(long taskId, string hid,  QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            // taskId is a long, wider than the int Id property it is matched against.
            request.AddParameter("taskId", taskId);
            // hid is added even when null; the stored query has to handle a missing
            // handling-instruction code.
            request.AddParameter("hid", hid);
            request.RetrieveCount = retrieveCount;
            // Extra parameters are added after taskId and hid, so entries with those names
            // overwrite the explicit arguments.
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // When the handler is null, nothing is added to onResult and the result is not
            // delivered.
            request.onResult += handler;                
            request.execute();
}/// <summary>
/// Executes the query GetTask synchronously expecting a single result as return. Multiple results
/// will lead to exceptions.
/// </summary>
/// <param name="taskId">The unique identifier of the task entry.
/// </param>/// <param name="hid">The Handling Instruction id.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>Instance of the specified type or null if the result is empty.</returns>
public static T GetSingleSynchronous<T>(long taskId, string hid, List<string> whereClause = null, List<string> orderByClause = null,  Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            // Two rows are fetched so that ParseSingleResult can tell a unique match from a
            // duplicate.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
}/// <summary>
/// Executes the query GetTask synchronously.
/// </summary>
/// <param name="taskId">The unique identifier of the task entry.
/// </param>/// <param name="hid">The Handling Instruction id.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>QueryList containing the retrieved infos for the specified BaseClass type from the sql query.</returns>
public static QueryList<T> GetListSynchrounous<T>(long taskId, string hid, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            // A null maxRec falls back to NumRecordFetch; any explicit value is used as given.
            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
}/// <summary>
/// Executes the query GetTask synchronously.
/// </summary>
/// <param name="taskId">The unique identifier of the task entry.
/// </param>/// <param name="hid">The Handling Instruction id.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>/// <param name="ct">Optional CancellationToken. It cancels the query but not the download of it.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>QueryList containing the retrieved infos for the specified BaseClass type from the sql query.</returns>
public static QueryList<T> GetListSynchrounous<T>(long taskId, string hid, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // The token is passed on to executeSync; it cancels the query but not the download.
            return ParseResultList<T>(request.executeSync(ct));
}/// <summary>
/// Executes the query GetTask asynchronously and fills the result into the passed QueryObservableCollection.
/// </summary>
/// <param name="taskId">The unique identifier of the task entry.
/// </param>/// <param name="hid">The Handling Instruction id.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam><param name="result">Instance of QueryObservableCollection. The instance is not cleared automatically.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
public static void GetListAsychrounous<T>(long taskId, string hid, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            if (result == null)
            {
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.onResult +=
                delegate(QueryResult qRes)
                {
                    // Rows are added only when Init accepts the result; otherwise the callback
                    // does nothing.
                    if (result.Init(qRes))
                    {
                        // Notification is suspended while rows are added, and one event is raised
                        // once they are all in the collection.
                        result.CollectionChangedActive = false;
                        while (qRes.getNext())
                        {
                            result.Add(ParseResult<T>(qRes));
                        }

                        result.CollectionChangedActive = true;
                        result.NotifyCollectionChanged();
                        // The total row count is reported once every row has been added and the
                        // collection change has been announced.
                        result.LoadingComplete(qRes.RowCount);
                    }
                };
            
            request.execute();
}/// <summary>
/// Returns the predefined QueryRequest that can be added to a QueryStream.
/// </summary>
/// <param name="taskId">The unique identifier of the task entry.
/// </param>/// <param name="hid">The Handling Instruction id.
/// </param>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>The predefined QueryRequest.</returns>
public static QueryRequest GetQueryRequest(long taskId, string hid, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
{
            // The request is returned without being executed and without a result handler, so the
            // QueryStream that receives it handles execution and results.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
}
        #endregion Query handling
}
}
