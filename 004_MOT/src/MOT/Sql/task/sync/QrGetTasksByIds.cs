using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
/// <summary>
/// Data class that represents a Task om the Mobile Device.
/// </summary>
public class QrGetTasksByIds : BaseClass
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
                // The result rows carry only the Id column, one row per task found.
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
private const string Queryname = "MOT.Sql.task.sync.QrGetTasksByIds";
/// <summary>
/// Query version of this object. The number identifies the differnet version of the query that is used to stored query
/// data with the serialized data object.
/// </summary>
private const int QuerySqlVersion = 1;
/// <summary>
/// Executes the query GetTasksByIds asychronously.
/// </summary>
/// <remarks>
/// Task id (Optional) The unique identifier of the Task entry.
/// </remarks>
/// <param name="taskIds">List of task ids. Int Array.
/// </param>
/// <param name="handler">A QueryExecutionCompletedEventHandler to register.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>
/// <param name="retrieveCount">A boolean to indicate to retrieve the count also.</param>
public static void Execute(int[] taskIds,  QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            // The whole int array is passed as one parameter value; the stored query expands it,
            // so a null or empty array reaches the query unchanged.
            request.AddParameter("taskIds", taskIds);
            request.RetrieveCount = retrieveCount;
            // Extra parameters come after taskIds, so an entry named taskIds replaces the array.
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
/// Executes the query GetTasksByIds synchronously expecting a single result as return. Multiple results
/// will lead to exceptions.
/// </summary>
/// <remarks>
/// Task id (Optional) The unique identifier of the Task entry.
/// </remarks>
/// <param name="taskIds">List of task ids. Int Array.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>Instance of the specified type or null if the result is empty.</returns>
public static T GetSingleSynchronous<T>(int[] taskIds, List<string> whereClause = null, List<string> orderByClause = null,  Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskIds", taskIds);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            // With more than one id, several rows may match, and a second row makes
            // ParseSingleResult treat the result as multiple matches; the limit of two rows is
            // what lets it detect that.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
}/// <summary>
/// Executes the query GetTasksByIds synchronously.
/// </summary>
/// <remarks>
/// Task id (Optional) The unique identifier of the Task entry.
/// </remarks>
/// <param name="taskIds">List of task ids. Int Array.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>QueryList containing the retrieved infos for the specified BaseClass type from the sql query.</returns>
public static QueryList<T> GetListSynchrounous<T>(int[] taskIds, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskIds", taskIds);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            // A null maxRec falls back to NumRecordFetch, which may be smaller than the number of
            // ids passed, so rows beyond that limit are not returned.
            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
}/// <summary>
/// Executes the query GetTasksByIds synchronously.
/// </summary>
/// <remarks>
/// Task id (Optional) The unique identifier of the Task entry.
/// </remarks>
/// <param name="taskIds">List of task ids. Int Array.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>/// <param name="ct">Optional CancellationToken. It cancels the query but not the download of it.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>QueryList containing the retrieved infos for the specified BaseClass type from the sql query.</returns>
public static QueryList<T> GetListSynchrounous<T>(int[] taskIds, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskIds", taskIds);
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
            // The token cancels the query but not the download.
            return ParseResultList<T>(request.executeSync(ct));
}/// <summary>
/// Executes the query GetTasksByIds asynchronously and fills the result into the passed QueryObservableCollection.
/// </summary>
/// <remarks>
/// Task id (Optional) The unique identifier of the Task entry.
/// </remarks>
/// <param name="taskIds">List of task ids. Int Array.
/// </param>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam><param name="result">Instance of QueryObservableCollection. The instance is not cleared automatically.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
public static void GetListAsychrounous<T>(int[] taskIds, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            if (result == null)
            {
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskIds", taskIds);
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
                    // Rows are added only when Init accepts the result.
                    if (result.Init(qRes))
                    {
                        // Notification is suspended while rows are added, so there is one change
                        // event per batch rather than one per row.
                        result.CollectionChangedActive = false;
                        while (qRes.getNext())
                        {
                            result.Add(ParseResult<T>(qRes));
                        }

                        result.CollectionChangedActive = true;
                        result.NotifyCollectionChanged();
                        // LoadingComplete is called only after the change notification has been
                        // raised.
                        result.LoadingComplete(qRes.RowCount);
                    }
                };
            
            request.execute();
}/// <summary>
/// Returns the predefined QueryRequest that can be added to a QueryStream.
/// </summary>
/// <remarks>
/// Task id (Optional) The unique identifier of the Task entry.
/// </remarks>
/// <param name="taskIds">List of task ids. Int Array.
/// </param>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>The predefined QueryRequest.</returns>
public static QueryRequest GetQueryRequest(int[] taskIds, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
{
            // The request is returned without a handler, so the QueryStream that receives it must
            // consume its result.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskIds", taskIds);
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
