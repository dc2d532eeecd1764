using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.Query;
using MOT.Sql;
using System;
using System.Collections.Generic;
namespace EvveTra.Sql.SE.task.sync
{
/// <summary>
/// Row wrapper for bill-of-material entries used in sync; ApplianceId and MaterialId may be null,
/// master_id may not.
/// </summary>
public class QrBOM_List: BaseClass
	{
		private const string Queryname = "EvveTra.Sql.SE.task.sync.QrBOM_List";
		/// <summary>
		/// Version 2 of the named query; the name and version together pick the server-side
		/// statement.
		/// </summary>
		private const int QuerySqlVersion = 2;
		
		public virtual int? ApplianceId
		{
			get { return Deserializer.NullableInt(GetField("ApplianceId")); }
			set { SetField("ApplianceId", value); }
		}
		public virtual int master_id
		{
			get { return Deserializer.Int(GetField("master_id")); }
			set { SetField("master_id", value); }
		}
		public virtual int? MaterialId
		{
			get { return Deserializer.NullableInt(GetField("MaterialId")); }
			set { SetField("MaterialId", value); }
		}
		
		/// <summary>
        /// Asychron. execute.
        /// 
		///  Single as result type (only one row) or more as a list of the class. 
		/// 
        /// </summary>
		/// <param name="handler">OnQueryExecutionCompletedEventHandler.</param>
		/// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
		/// EvveTra.Sql.SE.task.sync.QrBOM_List.Execute(...);
		/// </example>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // No fixed parameters are added, so every filter must come through additionalParameter
            // or whereClause.
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;	
			
			Query.RetrieveCount = retrieveCount;
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					Query.AddParameter(para.Key, para.Value);
				}
			}
            /* Add where/order by */
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
            // A null handler is accepted, which runs the query with no result consumer.
            Query.onResult += handler;
            Query.execute();
        }

        /// <summary>
        /// Synchron. execute.
        /// 
		///  Single as result type (only one row) or more as a list of the class. 
		/// 
        /// </summary>
        /// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
        /// EvveTra.Sql.SE.task.sync.QrBOM_List.GetSingleSynchronous&lt;qrclassname&gt;();
        /// </example>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			
						
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					Query.AddParameter(para.Key, para.Value);
				}
			}

            // Two rows are fetched so the single-result parser can tell one match from several.
            Query.MaxRecord = 2;
            /* Add where/order by */
			Query.RetrieveCount = retrieveCount;
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(Query.executeSync());
        }

        /// <summary>
        /// Synchron. execute.
        /// 
		///  Single as result type (only one row) or more as a list of the class. 
		/// 
        /// </summary>
        /// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
        /// <param name="maxRec">maximum Records = 300 are fetched!, but user can init own value!</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
        /// EvveTra.Sql.SE.task.sync.QrBOM_List.GetListSynchrounous&lt;qrclassname&gt;();
        /// </example>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			
						
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					Query.AddParameter(para.Key, para.Value);
				}
			}

            // At most 300 rows come back unless maxRec is given.
            Query.MaxRecord = maxRec ?? 300;
            /* Add where/order by */
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
			Query.RetrieveCount = retrieveCount;
			
            return ParseResultList<T>(Query.executeSync());
        }
		
        /// <summary>
        /// Same as the overload above, except the nullable cancellation token goes to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			
						
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					Query.AddParameter(para.Key, para.Value);
				}
			}

            Query.MaxRecord = maxRec ?? 300;
            /* Add where/order by */
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
			Query.RetrieveCount = retrieveCount;
			
            return ParseResultList<T>(Query.executeSync(ct));
        }
		
		/// <summary>
        /// Asychron. execute.
        /// 
		/// EvveTra.Sql.SE.task.sync.QrBOM_List 
        /// </summary>
		/// <param name="result">QueryObservableCollection where result should be stored in.</param>
        /// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
        /// <param name="maxRec">maximum Records = 300 are fetched!, but user can init own value!</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
        /// EvveTra.Sql.SE.task.sync.QrBOM_List.GetListSynchrounous&lt;qrclassname&gt;();
        /// </example>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
			// Fails early on a missing target collection, since the callback would otherwise have
			// nowhere to put rows.
			if (result == null)  {
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			
						
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					Query.AddParameter(para.Key, para.Value);
				}
			}

            Query.MaxRecord = maxRec ?? 300;
			Query.RetrieveCount = retrieveCount;
            /* Add where/order by */
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
            // Rows are added only if Init accepts the result; otherwise the collection is left as
            // it was.
            Query.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Per-row change events are suppressed during the fill and replaced by a
                    // single notification afterwards.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {  
                        result.Add(ParseResult<T>(qRes));
                    }    
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
					// RowCount is the full number of matching rows only when retrieveCount was
					// requested.
					result.LoadingComplete(qRes.RowCount);
                }
            };
            Query.execute();
        }
		
		/// <summary>
		/// Returns the prepared request without executing it, using the same 300-row default.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) 
        {
            QueryRequest QueryReq = new QueryRequest();
            QueryReq.QueryID = Queryname;
			QueryReq.SqlVersion = QuerySqlVersion;
			
						
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					QueryReq.AddParameter(para.Key, para.Value);
				}
			}

            QueryReq.MaxRecord = maxRec ?? 300;
            /* Add where/order by */
            QueryReq.AdditionalClause = whereClause;
            QueryReq.AdditionalOrder = orderByClause;
			QueryReq.RetrieveCount = retrieveCount;
			
			return QueryReq;
		}
	}
}
