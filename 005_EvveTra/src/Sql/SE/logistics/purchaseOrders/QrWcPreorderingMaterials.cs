using System;
using System.Collections.Generic;
using MOT.Query;
using MOT.Sql;
using MOT.Model;
using EvviRel.AppBase;
using MOT.Storage;
using MOT.Communication.Datatypes;
using Newtonsoft.Json;
using MOT.Communication;
using EvviRel.AppBase.Utils;
using ch.evvirel.mlogistics;
using ch.evvirel.mlogistics.core;
using System.Threading;


namespace EvveTra.Sql.SE.logistics.purchaseOrders
{
    /// <summary>
    /// Typed row wrapper for the preordering materials query. Each property reads and writes a
    /// named field of the row, so a property name must match the column name the query returns.
    /// </summary>
    public class QrWcPreorderingMaterials : BaseClass
    {
        /// <summary>
        /// Identifies the server-side SQL to run. Renaming the class does not change it, and
        /// changing this string points every call below at a different query.
        /// </summary>
        private const string Queryname = "EvveTra.Sql.SE.logistics.purchaseOrders.QrWcPreorderingMaterials";
        /// <summary>
        /// Sent with every request as SqlVersion. All five entry points share this constant, so
        /// they always ask for the same SQL version.
        /// </summary>
        private const int QuerySqlVersion = 0;

        
        public virtual string description
        {
            get
            {
                return Deserializer.String(GetField("description")); // Use qtype based deserializer
            }
            set
            {
                SetField("description", value);
            }
        }
        
        public virtual string materialKey
        {
            get
            {
                return Deserializer.String(GetField("materialKey")); // Use qtype based deserializer
            }
            set
            {
                SetField("materialKey", value);
            }
        }
        
        public virtual string personalNr
        {
            get
            {
                return Deserializer.String(GetField("personalNr")); // Use qtype based deserializer
            }
            set
            {
                SetField("personalNr", value);
            }
        }
        
        /// <summary>
        /// Read through Deserializer.Int, as are quantity and status. What comes back when the
        /// field is missing depends on that deserializer, not on this class.
        /// </summary>
        public virtual int preorderMaterialId
        {
            get
            {
                return Deserializer.Int(GetField("preorderMaterialId")); // Use qtype based deserializer
            }
            set
            {
                SetField("preorderMaterialId", value);
            }
        }
        
        public virtual int quantity
        {
            get
            {
                return Deserializer.Int(GetField("quantity")); // Use qtype based deserializer
            }
            set
            {
                SetField("quantity", value);
            }
        }
        
        public virtual int status
        {
            get
            {
                return Deserializer.Int(GetField("status")); // Use qtype based deserializer
            }
            set
            {
                SetField("status", value);
            }
        }
        
        public virtual string username
        {
            get
            {
                return Deserializer.String(GetField("username")); // Use qtype based deserializer
            }
            set
            {
                SetField("username", value);
            }
        }

        /// <summary>
        /// Executes the query. Please register for Query Execution Events with QueryRequest.onResult().execute() before or set th handler parameter.
        /// </summary>
        /// <param name="handler">Optional Query Result Handler</param>
        public static void Execute(int taskId, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // Fire-and-forget variant: nothing is returned, and results arrive only through
            // handlers attached to onResult.
            QueryRequest cmd = new QueryRequest();
            cmd.QueryID = Queryname;  // Use SQL in attribute queryName
            cmd.SqlVersion = QuerySqlVersion;  // Use SQL in attribute queryName and use the sql call version qsql.VersionNr
            // taskId is added before the caller's extra parameters. Any extra entry with the same
            // key is passed to AddParameter after it.
            cmd.AddParameter("taskId", taskId);
            cmd.RetrieveCount = retrieveCount;

            if (additionalParameter != null) 
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    cmd.AddParameter(entry.Key, entry.Value);
                }
            }
            cmd.AdditionalClause = whereClause;

            cmd.AdditionalOrder = orderByClause;

            // A null handler adds nothing to onResult. Results are then seen only if someone
            // registered on the request another way.
            cmd.onResult += handler;
            cmd.execute();
        }

        /// <summary>
        /// Executes the query synchronous and returns the first object or null if not found
        /// </summary>
        /// <typeparam name="T">The type to which the resuslt should be converted</typeparam>
        /// <param name="taskId">Unique key value for queried table.</param>
        /// <returns>QrWcPreorderingMaterials... value of first found row. Otherwise null</returns>
        public static T GetSingleSynchronous<T>(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Synchronous single-row lookup. It blocks the calling thread until executeSync
            // returns.
            QueryRequest cmd = new QueryRequest();
            cmd.QueryID = Queryname;  // Use SQL in attribute queryName
            cmd.SqlVersion = QuerySqlVersion;  // Use SQL in attribute queryName and use the sql call version qsql.VersionNr
            cmd.AddParameter("taskId", taskId);

            if (additionalParameter != null) 
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    cmd.AddParameter(entry.Key, entry.Value);
                }
            }

            // Two rows are fetched rather than one. ParseSingleResult therefore sees whether the
            // key matched more than one row, not only the first.
            cmd.MaxRecord = 2;
            cmd.RetrieveCount = retrieveCount;
            cmd.AdditionalClause = whereClause;

            cmd.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(cmd.executeSync());
        }

        /// <summary>
        /// Executes the query synchronous and returns a QueryList of local classes
        /// </summary>
        /// <typeparam name="T">The type to which the resuslt should be converted</typeparam>
        /// <param name="whereClause">Qady Where Clause for result restiction.</param>
        /// <param name="orderByClause">Qady OrderBy Clause for ordering the result.</param>
        /// <param name="additionalParameter">Additional parameter values for variable calculation.</param>
        /// <param name="maxRec">Limitation of the count of rows to be returned.</param>
        /// <param name="retrieveCount">Retrieve also the total count of available rows for client soding. Value is stored in property RowCount</param>
        /// <returns>List of QrWcPreorderingMaterials...</returns>
        public static QueryList<T> GetListSynchrounous<T>(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Synchronous list load without cancellation. It blocks the caller until the query
            // completes.
            QueryRequest cmd = new QueryRequest();
            cmd.QueryID = Queryname;  // Use SQL in attribute queryName
            cmd.SqlVersion = QuerySqlVersion;  // Use SQL in attribute queryName and use the sql call version qsql.VersionNr
            cmd.AddParameter("taskId", taskId);

            if (additionalParameter != null) 
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    cmd.AddParameter(entry.Key, entry.Value);
                }
            }

            // With no maxRec the result is capped at 300 rows. Set retrieveCount to learn the full
            // total when rows were cut off.
            cmd.MaxRecord = maxRec ?? 300;
            cmd.AdditionalClause = whereClause;
            cmd.AdditionalOrder = orderByClause;
            cmd.RetrieveCount = retrieveCount;

            return ParseResultList<T>(cmd.executeSync());
        }

        /// <summary>
        /// Executes the query synchronous and returns a QueryList of local classes
        /// </summary>
        /// <typeparam name="T">The type to which the resuslt should be converted</typeparam>
        /// <param name="whereClause">Qady Where Clause for result restiction.</param>
        /// <param name="orderByClause">Qady OrderBy Clause for ordering the result.</param>
        /// <param name="additionalParameter">Additional parameter values for variable calculation.</param>
        /// <param name="maxRec">Limitation of the count of rows to be returned.</param>
        /// <param name="retrieveCount">Retrieve also the total count of available rows for client soding. Value is stored in property RowCount</param>
        /// <returns>List of QrWcPreorderingMaterials...</returns>
        public static QueryList<T> GetListSynchrounous<T>(int taskId, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Same as the overload above, but passes the optional token to executeSync so a long
            // load can be abandoned.
            QueryRequest cmd = new QueryRequest();
            cmd.QueryID = Queryname;  // Use SQL in attribute queryName
            cmd.SqlVersion = QuerySqlVersion;  // Use SQL in attribute queryName and use the sql call version qsql.VersionNr
            cmd.AddParameter("taskId", taskId);

            if (additionalParameter != null) 
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    cmd.AddParameter(entry.Key, entry.Value);
                }
            }

            // Uses the same 300-row default as the uncancellable overload, so the two return the
            // same rows for the same arguments.
            cmd.MaxRecord = maxRec ?? 300;
            cmd.AdditionalClause = whereClause;
            cmd.AdditionalOrder = orderByClause;
            cmd.RetrieveCount = retrieveCount;

            return ParseResultList<T>(cmd.executeSync(ct));
        }

        /// <summary>
        /// Executes the query asynchronous and returns a QueryObservableCollection of local classes - Refill is done in callback to get async result
        /// </summary>
        /// <typeparam name="T">The type to which the resuslt should be converted</typeparam>
        /// <param name="result">The a QueryObervableCollection that should be filled wiht the list of local classes</param>
        /// <param name="whereClause">Qady Where Clause for result restiction.</param>
        /// <param name="orderByClause">Qady OrderBy Clause for ordering the result.</param>
        /// <param name="additionalParameter">Additional parameter values for variable calculation.</param>
        /// <param name="maxRec">Limitation of the count of rows to be returned.</param>
        /// <param name="retrieveCount">Retrieve also the total count of available rows for client soding. Value is stored in property RowCount</param>
        /// <returns>List of QrWcPreorderingMaterials...</returns>
        public static void GetListAsychrounous<T>(int taskId, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Fails before any request is built. With no collection the callback would have
            // nowhere to put rows.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest cmd = new QueryRequest();
            cmd.QueryID = Queryname;  // Use SQL in attribute queryName
            cmd.SqlVersion = QuerySqlVersion;  // Use SQL in attribute queryName and use the sql call version qsql.VersionNr
            cmd.AddParameter("taskId", taskId);

            if (additionalParameter != null) 
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    cmd.AddParameter(entry.Key, entry.Value);
                }
            }

            cmd.MaxRecord = maxRec ?? 300;
            cmd.RetrieveCount = retrieveCount;
            cmd.AdditionalClause = whereClause;

            cmd.AdditionalOrder = orderByClause;

            // Runs when the result arrives, possibly after the caller has moved on. The collection
            // is filled in place rather than returned.
            cmd.onResult += (qRes) =>
            {
                // Init decides whether this result is taken. When it returns false, rows are not
                // added and loading is not marked complete.
                if (result.Init(qRes))
                {
                    // Change notifications stay off during the bulk add so bound views don't
                    // redraw once per row. One notification is raised after the loop instead.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Gives the collection the total row count, which is filled only when
                    // retrieveCount was requested.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            cmd.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods but does not run it, so the caller can
        /// attach handlers or execute it later.
        /// </summary>
        public static QueryRequest GetQueryRequest(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest cmd = new QueryRequest();
            cmd.QueryID = Queryname;  // Use SQL in attribute queryName
            cmd.SqlVersion = QuerySqlVersion;  // Use SQL in attribute queryName and use the sql call version qsql.VersionNr
            cmd.AddParameter("taskId", taskId);

            if (additionalParameter != null) 
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    cmd.AddParameter(entry.Key, entry.Value);
                }
            }

            // Same 300-row default as the list loaders.
            cmd.MaxRecord = maxRec ?? 300;
            cmd.AdditionalClause = whereClause;
            cmd.AdditionalOrder = orderByClause;
            cmd.RetrieveCount = retrieveCount;

            return cmd;
        }
    }
}
