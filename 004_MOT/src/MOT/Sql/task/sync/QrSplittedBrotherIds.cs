using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

namespace MOT.Sql.task.sync
{
	/// <summary>
	/// Typed row for the stored query named by Queryname; each property reads and writes one column
	/// of the current record by its exact column name.
	/// </summary>
	public class QrSplittedBrotherIds: BaseClass
	{
		/// <summary>
		/// The query is looked up by this string, so it must match the stored query's name exactly,
		/// including its spelling.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrSplittedBrotherIds";
		/// <summary>
		/// Sent with every request alongside the name; the stored query is selected by both, so
		/// changing it picks a different definition of the same query.
		/// </summary>
		private const int QuerySqlVersion = 0;

        #region Fields
				
		/// <summary>
		/// A field missing from the record goes through Deserializer.Int like any other, so the
		/// column name string must match the stored query's column exactly.
		/// </summary>
		public virtual int id 
		{
			get { return Deserializer.Int(GetField("id")); }
			set { SetField("id", value); }
		}

		public virtual int master_id 
		{
			get { return Deserializer.Int(GetField("master_id")); }
			set { SetField("master_id", value); }
		}
		#endregion
		#region Query-Method

		/// <summary>
		/// Query execute.
		/// </summary>
		///<param name="handler"> onResult event-handler.</param>
		///<param name="whereClause"> Additional where clause.</param>
		///<param name="orderByClause"> OderBy clause</param>
		///<param name="additionalParameter">Additional parameter.</param>
		///<param name="retrieveCount">retrieve count information</param>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null,
														List<string> whereClause = null,
	                                                    List<string> orderByClause = null,
	                                                    Dictionary<string, object> additionalParameter = null,
	                                                    bool retrieveCount = false)
		{
			var query = new QueryRequest();
			query.QueryID = Queryname;
            query.SqlVersion = QuerySqlVersion;
            query.RetrieveCount = retrieveCount;
            // Parameters are optional; a null dictionary adds none, and the stored query then runs
            // with only its own defaults.
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter) 
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			// Both clause lists are passed through as given; null means no extra filtering or
			// ordering beyond the stored query.
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			// The handler is subscribed before execute, so a result that arrives immediately is
			// not missed; a null handler subscribes nothing and the result is dropped.
			query.onResult += handler;
			
			query.execute();
		}

        /// <summary>
        /// Query execute for one record and return object with values
        /// </summary>
        /// <returns>object with values</returns>
        /// <param name="whereClause">Additional where clause.</param>
        /// <param name="orderByClause">OderBy clause</param>
        /// <param name="additionalParameter">Additional parameter.</param>
        /// <param name="retrieveCount">retrieve count information</param>
        /// <typeparam name="T">return object type</typeparam>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null,
														List<string> orderByClause = null,
														Dictionary<string, object> additionalParameter = null,
														bool retrieveCount = false) where T : BaseClass, new()
		{
			var query = new QueryRequest();
			query.QueryID = Queryname;
            query.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter) 
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			// Two rows are fetched rather than one so that ParseSingleResult can see whether the
			// filter matched more than a single record.
			query.MaxRecord = 2;
            query.RetrieveCount = retrieveCount;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(query.executeSync());
		}

		/// <summary>
		/// Query execute for synchronous return
		/// </summary>
		/// <returns>List with elements.</returns>
		///<param name="whereClause"> Additional where clause.</param>
		///<param name="orderByClause"> OderBy clause</param>
		///<param name="additionalParameter">Additional parameter.</param>
		///<param name="maxRec">Maximum inumber of records returned</param>
		///<param name="retrieveCount">retrieve count information</param>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null,
														List<string> orderByClause = null,
														Dictionary<string, object> additionalParameter = null,
														int? maxRec = null,
														bool retrieveCount = false) where T : BaseClass, new() 
		{
			var query = new QueryRequest();
			query.QueryID = Queryname;
            query.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter) 
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			// Without maxRec the shared NumRecordFetch limit applies, so callers needing every row
			// must pass a larger value.
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;

            return ParseResultList<T>(query.executeSync());
		}

		/// <summary>
		/// Query execute for synchronous return
		/// </summary>
		/// <returns>List with elements.</returns>
		///<param name="ct">CancellationToken</param>
		///<param name="whereClause"> Additional where clause.</param>
		///<param name="orderByClause"> OderBy clause</param>
		///<param name="additionalParameter">Additional parameter.</param>
		///<param name="maxRec">Maximum inumber of records returned</param>
		///<param name="retrieveCount">retrieve count information</param>
		public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct,
														List<string> whereClause = null,
														List<string> orderByClause = null,
														Dictionary<string, object> additionalParameter = null,
														int? maxRec = null,
														bool retrieveCount = false) where T : BaseClass, new()
		{
			var query = new QueryRequest();
			query.QueryID = Queryname;
            query.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter)
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            // Same as the overload without a token, except the token is handed to executeSync so a
            // long read can be cancelled.
            return ParseResultList<T>(query.executeSync(ct));
		}
		
		/// <summary>
		/// Query execute for asynchronous return
		/// </summary>
		/// <typeparam name="T">object type(derived from BaseClass)</typeparam>
		///<param name="whereClause"> Additional where clause.</param>
		///<param name="orderByClause"> OderBy clause</param>
		///<param name="additionalParameter">Additional parameter.</param>
		///<param name="maxRec">Maximum inumber of records returned</param>
		///<param name="retrieveCount">retrieve count information</param>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,
														List<string> whereClause = null,
														List<string> orderByClause = null,
														Dictionary<string, object> additionalParameter = null,
														int? maxRec = null,
														bool retrieveCount = false) where T : BaseClass, new()
		{
			// The async path writes into the caller's collection, so it must exist before the
			// request is sent; there is nothing to return results into otherwise.
			if (result == null) 
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			var query = new QueryRequest();
			query.QueryID = Queryname;
            query.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter) 
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			query.MaxRecord = maxRec ?? NumRecordFetch;
            query.RetrieveCount = retrieveCount;
            query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.onResult += (qRes) =>
			                         {
				// Rows are added only when Init accepts this result; otherwise the collection is
				// left untouched.
				if (result.Init(qRes))
				{
					// Change notifications are switched off during the loop so bound views refresh
					// once at the end instead of once per row.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					// One notification after notifications are turned back on covers every row
					// added in the loop.
					result.NotifyCollectionChanged();
					// Reports the row count from the result, which with retrieveCount may exceed
					// the rows added when MaxRecord limited the fetch.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			
			query.execute();
		}

		/// <summary>
		/// Creates the query request without executing it
		/// </summary>
		///<param name="whereClause"> Additional where clause.</param>
		///<param name="orderByClause"> OderBy clause</param>
		///<param name="additionalParameter">Additional parameter.</param>
		///<param name="maxRec">Maximum inumber of records returned</param>
		///<param name="retrieveCount">retrieve count information</param>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null,
														List<string> orderByClause = null,
														Dictionary<string, object> additionalParameter = null,
														int? maxRec = null,
														bool retrieveCount = false)
		{
			var query = new QueryRequest();
			query.QueryID = Queryname;
            query.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter) 
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			query.MaxRecord = maxRec ?? NumRecordFetch;
            query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
            query.RetrieveCount = retrieveCount;
            // The request is returned configured but unexecuted; no handler is attached, so the
            // caller must subscribe onResult or use executeSync.
            return query;
		}
		#endregion
	}
}
