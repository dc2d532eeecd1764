using System;
using System.Collections.Generic;

using System.Threading;

using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.warehousing
{
    /// <summary>
    /// This class represents the auto generated QrStockSyncSet - @keytagFilter variable is required if keytag as well as id filter shall be used. Order parameter e.g. 'order by {orderBy}'
    /// </summary>
	[Serializable]
    public class QrStockSyncSet : BaseClass
    {
        /// <summary>
        /// Auto generated constant - name of the query
        /// </summary>
        private const string Queryname = "MOT.Sql.warehousing.QrStockSyncSet";

        /// <summary>
        /// Auto generated constant - sql version as defined in dcsetup
        /// </summary>
        private const int QuerySqlVersion = 3;

        /// <summary>
        /// Auto generated virtual Property acting accessor to &quot;Id&quot;.
        /// </summary>
        public virtual int Id { get {return Deserializer.Int(this.GetField("Id")); } set {this.SetField("Id", value); } }

		/// <summary>
		/// Query enumerable &quot;QrStockSyncSet&quot; asynchronously and report to defined QueryExecutionCompletedEventHandler.
		/// </summary>
		/// <param name="handler"></param>
		/// <param name="storageLocationIds">The ids of storage locations to filter for.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		public static void Execute(int[] storageLocationIds, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			// The storage location ids are always bound before the additional parameters are
			// added, so the same name in additionalParameter is added afterwards and may clash or
			// override, depending on QueryRequest.
			qreq.AddParameter("storageLocationIds", storageLocationIds);
			qreq.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
            {
                // Each entry is added as its own named query parameter; a null dictionary simply
                // adds nothing beyond the storage location ids.
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    qreq.AddParameter(kvp.Key, kvp.Value);

                }
            }
            // The where and order lists are handed over as given, and null leaves the query
            // unfiltered and in its default order.
            qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			// The caller's handler receives the raw result; with a null handler the query still
			// runs, but nothing is subscribed to receive its result.
			qreq.onResult += handler;
			
			qreq.execute();
		}

		/// <summary>
		/// Returns a single result for a specific class - or null if it is not found.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="storageLocationIds">The ids of storage locations to filter for.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		/// <returns></returns>
		public static T GetSingleSynchronous<T>(int[] storageLocationIds, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			qreq.AddParameter("storageLocationIds", storageLocationIds);

			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// Two records are enough to tell one match from several, so the row limit stays at 2
			// whatever the filter returns; ParseSingleResult decides what to return from those
			// rows.
			qreq.MaxRecord = 2;
			qreq.RetrieveCount = retrieveCount;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;

			return ParseSingleResult<T>(qreq.executeSync());
		}

		/// <summary>
		/// Get a list of results optionally with where and orderby clause. - if maxRec is defined use it - else use DEFAULT_MAXREC = Int32.MaxValue
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="storageLocationIds">The ids of storage locations to filter for.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="maxRec">Number of records fetched by each chunk request.</param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		/// <returns></returns>
		public static QueryList<T> GetListSynchrounous<T>(int[] storageLocationIds, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			qreq.AddParameter("storageLocationIds", storageLocationIds);

			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// Without maxRec the record limit falls back to NumRecordFetch, the chunk size
			// inherited from BaseClass.
			qreq.MaxRecord = maxRec ?? NumRecordFetch;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.RetrieveCount = retrieveCount;

			return ParseResultList<T>(qreq.executeSync());
		}

		/// <summary>
		/// Get a list of results optionally with where and orderby clause. - if maxRec is defined use it - else use DEFAULT_MAXREC = Int32.MaxValue
		/// </summary>
		/// <param name="ct"></param>
		/// <typeparam name="T"></typeparam>
		/// <param name="storageLocationIds">The ids of storage locations to filter for.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="maxRec">Number of records fetched by each chunk request.</param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		/// <returns></returns>
		public static QueryList<T> GetListSynchrounous<T>(int[] storageLocationIds, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			qreq.AddParameter("storageLocationIds", storageLocationIds);

			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qreq.MaxRecord = maxRec ?? NumRecordFetch;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.RetrieveCount = retrieveCount;

			// Same as the overload above, except that the optional token is handed to executeSync
			// so the caller can cancel the running query; a null token is passed on unchanged.
			return ParseResultList<T>(qreq.executeSync(ct));
		}

		/// <summary>
		/// Query a list of result and fill it into a defined list.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="storageLocationIds">The ids of storage locations to filter for.</param>
		/// <param name="result">Define a list to fill in the results.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="maxRec">Number of records fetched by each chunk request.</param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">If queryEngine supports retrieving query row count without retrieving actual data whole resulting data set - retrieve only the expected row count. e.g. RowCount in QueryResult properties. NOTE: if supported by the queryEngine, no rows are returned with regular execution of the query. Conversely the actual data of the query are returned but the RowCount is not available in the QueryResult</param>
		public static void GetListAsychrounous<T>(int[] storageLocationIds, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			// The result list is checked before any request is built, so a missing list fails at
			// once instead of inside the callback after the query has run.
			if (result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}

			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			qreq.AddParameter("storageLocationIds", storageLocationIds);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> kvp in additionalParameter)
                {
                    qreq.AddParameter(kvp.Key, kvp.Value);
                }
            }
            qreq.MaxRecord = maxRec ?? NumRecordFetch;

			qreq.RetrieveCount = retrieveCount;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.onResult += qRes =>
			{
				// Rows are added only if the collection accepts this result in Init; otherwise the
				// callback leaves the collection unchanged.
				if (result.Init(qRes))
				{
                    // Change notifications are switched off while rows are added, so listeners are
                    // not notified once per row, and are then raised once after the loop.
                    result.CollectionChangedActive = false;

                    while (qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					}
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();

                    // RowCount is passed on as is; with retrieveCount set the engine may deliver
                    // the count without rows, otherwise rows without a count.
                    result.LoadingComplete(qRes.RowCount);
				}
			};

			qreq.execute();
		}

		/// <param name="storageLocationIds">The ids of storage locations to filter for.</param>
		public static QueryRequest GetQueryRequest(int[] storageLocationIds, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			// Builds the same request as the execute methods but does not run it, so the caller
			// can adjust or execute it later.
			QueryRequest qreq = new QueryRequest();
			qreq.QueryID = Queryname;
			qreq.SqlVersion = QuerySqlVersion;
			qreq.AddParameter("storageLocationIds", storageLocationIds);
			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qreq.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qreq.MaxRecord = maxRec ?? NumRecordFetch;
			qreq.AdditionalClause = whereClause;
			qreq.AdditionalOrder = orderByClause;
			qreq.RetrieveCount = retrieveCount;

			return qreq;
		}
    }
}
