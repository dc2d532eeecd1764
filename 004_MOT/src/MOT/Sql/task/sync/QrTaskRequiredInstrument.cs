using System;
using System.Collections.Generic;
using System.Threading;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using MOT.Query;

namespace MOT.Sql.task.sync
{
    /// <summary>
    /// Auto-generated Class to do typed queries to db.
    /// 
    /// Name = MOT.Sql.task.sync.QrTaskRequiredInstrument
    /// Description = Query to load required instruments of a task
    /// Revision = 0
    /// </summary>
    public class QrTaskRequiredInstrument : BaseClass
    {
#region Internal
        /// <summary>
        /// Identifies this query to QueryRequest on every request below. It must match the stored
        /// query of the same name.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrTaskRequiredInstrument";
        /// <summary>
        /// Sent as SqlVersion together with the query id. It must stay in step with the stored
        /// query's revision.
        /// </summary>
        private const int QuerySqlVersion = 0;
#endregion

#region Properties
        /// <summary>
        /// internal database type: longtext
        /// </summary>
        public virtual string ArticleDescription
        {
            // Fields are looked up by the literal column name, so the string must match the
            // query's column exactly.
            get { return Deserializer.String(GetField("ArticleDescription")); }
            set { SetField("ArticleDescription", value); }
        }

        /// <summary>
        /// internal database type: longtext
        /// </summary>
        public virtual string ArticleNumber
        {
            get { return Deserializer.String(GetField("ArticleNumber")); }
            set { SetField("ArticleNumber", value); }
        }

        /// <summary>
        /// internal database type: longtext
        /// </summary>
        public virtual int master_id
        {
            // The summary says longtext, yet the value is read through Deserializer.Int. The
            // result for a non-numeric value depends on that deserializer.
            get { return Deserializer.Int(GetField("master_id")); }
            set { SetField("master_id", value); }
        }

        /// <summary>
        /// internal database type: int(11)
        /// </summary>
        public virtual int Quantity
        {
            get { return Deserializer.Int(GetField("Quantity")); }
            set { SetField("Quantity", value); }
        }

#endregion

#region Query Execution

        /// <summary>
        /// Executes the Query asynchronously and calls the handler method when result is ready to be processed.
        /// </summary>
        /// <param name="handler">Method which should be called when the result of the query is ready to be processed</param>
        /// <param name="whereClause">more WHERE clause statements which should be added to query</param>
        /// <param name="orderByClause">more ORDER BY clause statements which should be added to query</param>
        /// <param name="additionalParameter">named parameters which are used in more WHERE clauses - only needed, if you are using custom clauses</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null,
                                   Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // No MaxRecord is set here, so the row limit is QueryRequest's own default, not
            // NumRecordFetch.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.RetrieveCount = retrieveCount;

            if (additionalParameter != null)
            {
                // The keys must match the parameter names used in whereClause. When
                // additionalParameter is null, nothing is added.
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;

            // A null handler means the query runs but its result reaches no one.
            request.onResult += handler;
            request.execute();
        }

#endregion

#region get Data

        /// <summary>
        /// Executes Query synchronous and parses first available result into typed object.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>T type object</returns>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null,
                                                Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            // This limits the fetch to two rows, so ParseSingleResult can tell one match from
            // several.
            request.MaxRecord = 2;

            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;


            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Executes Query synchronous and parses all available result rows into typed object list.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">set maximum of rows which should be loaded</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>QueryList of type T</returns>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            // A null maxRec falls back to the configured NumRecordFetch.
            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;


            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Executes Query synchronous and parses all available result rows into typed object list.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="ct">CancellationToken</param>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">set maximum of rows which should be loaded</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>QueryList of type T</returns>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;


            // A null token behaves like the overload without cancellation.
            return ParseResultList<T>(request.executeSync(ct));
        }




        /// <summary>
        /// Executes Query asynchronous.
        /// The Result list object will be filled with available results.
        /// </summary>
        /// <typeparam name="T">type of Object to return</typeparam>
        /// <param name="result">result list object, which should be filled with result objects</param>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">max of result objects to receive. default is defined in Sync Config parameter "NumRecordFetch"</param>
        /// <param name="retrieveCount">Check count of all objects and store in result list</param>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
                                              where T: BaseClass, new()
        {
            // The collection must exist before the query starts, because it is the only place
            // results are delivered.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;


            // This runs on completion, after the method has returned. Rows are added only if Init
            // accepts the result.
            request.onResult += (QueryResult qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Notifications are paused during the adds and resumed before the single
                    // NotifyCollectionChanged, so listeners refresh once.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };

            request.execute();
        }

        /// <summary>
        /// Get Query Request to directly start Execution afterwards without parsing Results
        /// </summary>
        /// <param name="whereClause">more where clause statements</param>
        /// <param name="orderByClause">more order by clause statements</param>
        /// <param name="additionalParameter">additional Parameter used in whereClauses</param>
        /// <param name="maxRec">set maximum of rows which should be loaded</param>
        /// <param name="retrieveCount">set to tue if you want to receive the count of all possible results without LIMIT and OFFSET clause</param>
        /// <returns>Query Request</returns>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null,
                    int? maxRec = null, bool retrieveCount = false)
        {
            // The request is returned unexecuted and without a result handler. The caller must
            // subscribe and start it.
            QueryRequest request = new QueryRequest();
            request.SqlVersion = QuerySqlVersion;
            request.QueryID = Queryname;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;

            return request;
        }

#endregion

    }
}
