/*
 * Searches stock in one storage location by a scanned filter and status flags, through a single
 * server-side query picked by Queryname and QuerySqlVersion. Each of the six static methods builds
 * a fresh QueryRequest with the same seven search parameters, then any extra parameters, clauses
 * and a record cap. They differ only in how the request runs. Execute and GetListAsychrounous
 * attach an onResult handler and call execute(). GetSingleSynchronous and both GetListSynchrounous
 * overloads block on executeSync and parse the rows into T. GetQueryRequest returns the request
 * unrun. Apart from the constants and the inherited NumRecordFetch default, the methods share no
 * state, and each call owns its request.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Newtonsoft.Json;

using EvviRel;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

using MOT.Query;

namespace MOT.Sql.warehousing
{
    /// <summary>
    /// Stock search by scanned code within one storage location. Only Id is read back from each
    /// row.
    /// </summary>
    public class QrStockSearch : BaseClass
    {
        #region Constants

        /// <summary>
        /// Query ID and version zero select the server-side statement. Changing either one
        /// retargets every method below.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.warehousing.QrStockSearch";
        private const int QuerySqlVersion = 0;

        #endregion

        #region Deserialize Property

        /// <summary>
        /// The property name must match the result column key "Id".
        /// </summary>
        public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); }}


        #endregion

        #region Query Execution Methods

        /// <summary>
        /// The seven search parameters are always added in this fixed order, before any additional
        /// parameters. A duplicate key from additionalParameter therefore reaches AddParameter
        /// last.
        /// </summary>
        public static void Execute(int storageLocationId, string filter, bool used, bool defective, bool returned, string discriminator, string qualifier, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // A new request per call means separate calls never share parameters or handlers.
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("storageLocationId", storageLocationId);
            // filter is passed through unchanged, so a null or empty scan value is sent as is.
            query.AddParameter("filter", filter);
            query.AddParameter("used", used);
            query.AddParameter("defective", defective);
            query.AddParameter("returned", returned);
            query.AddParameter("discriminator", discriminator);
            query.AddParameter("qualifier", qualifier);
            // Unlike the list methods, Execute never sets MaxRecord, so the fetch cap is whatever
            // default QueryRequest holds.
            query.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // A null handler adds no subscriber, so results are not delivered to the caller.
            query.onResult += handler;
            // Execute returns void, so the handler subscribed just above is the only way the
            // caller receives rows.
            query.execute();
        }

        /// <summary>
        /// Blocking single-record search. It caps the fetch at two rows, which is enough to tell
        /// one match from several, and ignores NumRecordFetch.
        /// </summary>
        public static T GetSingleSynchronous<T>(int storageLocationId, string filter, bool used, bool defective, bool returned, string discriminator, string qualifier, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Attaches no onResult handler, since executeSync hands the result straight to
            // ParseSingleResult.
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            // The parameter names and order here match Execute, so the same arguments send the
            // same search to both methods.
            query.AddParameter("storageLocationId", storageLocationId);
            query.AddParameter("filter", filter);
            query.AddParameter("used", used);
            query.AddParameter("defective", defective);
            query.AddParameter("returned", returned);
            query.AddParameter("discriminator", discriminator);
            query.AddParameter("qualifier", qualifier);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            query.MaxRecord = 2;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // What happens with zero rows or two rows is decided inside ParseSingleResult, which
            // receives the raw synchronous result.
            return ParseSingleResult<T>(query.executeSync());
        }

        /// <summary>
        /// Blocking list search that returns a parsed QueryList&lt;T&gt;. It sends the same seven
        /// parameters as Execute but also sets a record cap. For example, maxRec = 25 fetches at
        /// most 25 rows, and maxRec = null uses NumRecordFetch.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(int storageLocationId, string filter, bool used, bool defective, bool returned, string discriminator, string qualifier, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("storageLocationId", storageLocationId);
            query.AddParameter("filter", filter);
            query.AddParameter("used", used);
            query.AddParameter("defective", defective);
            query.AddParameter("returned", returned);
            query.AddParameter("discriminator", discriminator);
            query.AddParameter("qualifier", qualifier);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            // A null maxRec falls back to NumRecordFetch. An explicit 0 is passed through as 0.
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            return ParseResultList<T>(query.executeSync());
        }

        /// <summary>
        /// Cancellable variant. ct sits before the optional arguments, so it must be given
        /// explicitly, even as null.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(int storageLocationId, string filter, bool used, bool defective, bool returned, string discriminator, string qualifier, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Apart from ct, this builds exactly the request of the overload above, so both return
            // the same rows for the same arguments.
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("storageLocationId", storageLocationId);
            query.AddParameter("filter", filter);
            query.AddParameter("used", used);
            query.AddParameter("defective", defective);
            query.AddParameter("returned", returned);
            query.AddParameter("discriminator", discriminator);
            query.AddParameter("qualifier", qualifier);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            // ct is forwarded unchanged, including null. How cancellation ends the call is up to
            // executeSync.
            return ParseResultList<T>(query.executeSync(ct));
        }

        /// <summary>
        /// Asynchronous list search that fills the caller's collection rather than returning rows.
        /// The handler closes over result, so the filling happens after this method has returned,
        /// on whatever path calls onResult.
        /// </summary>
        public static void GetListAsychrounous<T>(int storageLocationId, string filter, bool used, bool defective, bool returned, string discriminator, string qualifier, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Fails before a request is built, so no query runs without a target list.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("storageLocationId", storageLocationId);
            query.AddParameter("filter", filter);
            query.AddParameter("used", used);
            query.AddParameter("defective", defective);
            query.AddParameter("returned", returned);
            query.AddParameter("discriminator", discriminator);
            query.AddParameter("qualifier", qualifier);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            // Rows are added with notifications off, then one change notification and
            // LoadingComplete follow. If Init returns false, nothing is added and neither call is
            // made.
            query.onResult += delegate(QueryResult qRes)
            {
                // Init decides whether this result is taken at all. A false return leaves the
                // collection untouched.
                if (result.Init(qRes))
                {
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        // getNext moves to the next row and returns false after the last one, so
                        // each row is parsed by ParseResult<T> exactly once.
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // RowCount comes from the result, not from the loop. It may differ from the
                    // number of rows added, for example when maxRec = 10 caps a larger match.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // execute is called only after the handler is attached, so a result that comes back at
            // once still reaches the collection.
            query.execute();
        }

        /// <summary>
        /// Returns the configured request without executing it or attaching a result handler.
        /// </summary>
        public static QueryRequest GetQueryRequest(int storageLocationId, string filter, bool used, bool defective, bool returned, string discriminator, string qualifier, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest query = new QueryRequest
            {
                QueryID = Queryname,
                SqlVersion = QuerySqlVersion
            };
            query.AddParameter("storageLocationId", storageLocationId);
            query.AddParameter("filter", filter);
            query.AddParameter("used", used);
            query.AddParameter("defective", defective);
            query.AddParameter("returned", returned);
            query.AddParameter("discriminator", discriminator);
            query.AddParameter("qualifier", qualifier);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> item in additionalParameter)
                {
                    query.AddParameter(item.Key, item.Value);
                }
            }
            // This uses the same cap rule as the list methods: null gives NumRecordFetch, and any
            // given value, including 0, is used as is.
            query.MaxRecord = (maxRec != null ? (int)maxRec : NumRecordFetch);
            query.AdditionalClause = whereClause;
            query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            // The caller owns the returned request and must subscribe to onResult before calling
            // execute, as Execute does, or use executeSync.
            return query;
        }

        #endregion
    }
}
