using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;

namespace MOT.Sql.task.sync
{
	/// <summary>
	/// Typed row for the allowed-services query; each row pairs a master_id with a
	/// SERVICEMASTER_ID, and the column names must match the stored query exactly.
	/// </summary>
	public class QrTaskAlloweddService: BaseClass
	{
		/// <summary>
		/// Lookup key for the stored query; it must match the registered name character for
		/// character, including its current spelling.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrTaskAlloweddService";
		/// <summary>
		/// Version sent with the request; together with the name it selects which stored definition
		/// is run.
		/// </summary>
		private const int QuerySqlVersion = 0;

        #region Fields
				
		public virtual int master_id 
		{
			get { return Deserializer.Int(GetField("master_id")); }
			set { SetField("master_id", value); }
		}
							
		/// <summary>
		/// Column name is upper case here while master_id is lower case; field lookup uses the
		/// literal string, so both must stay as the query returns them.
		/// </summary>
		public virtual int SERVICEMASTER_ID 
		{
			get { return Deserializer.Int(GetField("SERVICEMASTER_ID")); }
			set { SetField("SERVICEMASTER_ID", value); }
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
            // A null dictionary adds no parameters; each pair otherwise becomes one named query
            // parameter.
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter) 
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			// Subscribed before execute so an immediately delivered result still reaches the
			// handler; null leaves no listener and the result goes unused.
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
			// Limit of two lets ParseSingleResult tell a unique match from an ambiguous one while
			// still reading at most two rows.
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
			// Falls back to the shared NumRecordFetch default when no limit is given, so unbounded
			// reads need an explicit maxRec.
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
            // The token is forwarded to executeSync; the rest of the setup is identical to the
            // overload without it.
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
			// Fails early because the completion callback has no other place to put rows.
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
				// Rows are only filled in when Init accepts the result; a rejected result adds
				// nothing.
				if (result.Init(qRes))
				{
					// Per-row notifications stay off while adding so the UI refreshes once, after
					// the last row.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// RowCount from the result is reported, which may be larger than the rows
					// loaded when a count was requested and the fetch was capped.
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
            // Built but not executed and with no handler, so the caller decides how and when it
            // runs.
            return query;
		}
		#endregion
	}
}
