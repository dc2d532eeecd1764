using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.Query;
using MOT.Sql;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace EvveTra.Sql.SE.task
{
/// <summary>
/// Row wrapper for one material preorder position of a task; each property reads or writes the
/// column of the same name through GetField and SetField.
/// </summary>
public class QrWcTaskLogisticsPreorderPO: BaseClass
	{
		/// <summary>
		/// Query name and SQL version together select the server-side statement, so changing either
		/// points this wrapper at a different query.
		/// </summary>
		private const string Queryname = "EvveTra.Sql.SE.task.QrWcTaskLogisticsPreorderPO";
		private const int QuerySqlVersion = 0;
		
		public virtual string MATERIALFAMILY
		{
			get { return Deserializer.String(GetField("MATERIALFAMILY")); }
			set { SetField("MATERIALFAMILY", value); }
		}
		public virtual string MATERIALKEY
		{
			get { return Deserializer.String(GetField("MATERIALKEY")); }
			set { SetField("MATERIALKEY", value); }
		}
		public virtual int MATTOPREORDERID
		{
			get { return Deserializer.Int(GetField("MATTOPREORDERID")); }
			set { SetField("MATTOPREORDERID", value); }
		}
		public virtual string PREORDERTYPE
		{
			get { return Deserializer.String(GetField("PREORDERTYPE")); }
			set { SetField("PREORDERTYPE", value); }
		}
		public virtual int QUANTITY
		{
			get { return Deserializer.Int(GetField("QUANTITY")); }
			set { SetField("QUANTITY", value); }
		}
		public virtual int STATE
		{
			get { return Deserializer.Int(GetField("STATE")); }
			set { SetField("STATE", value); }
		}
		
		/// <summary>
        /// Asychron. execute.
        /// 
		///  Single as result type (only one row) or more as a list of the class. 
		/// 
        /// </summary>
        /// <param name="taskId"> Task Id.  - Generated -</param>
		/// <param name="handler">OnQueryExecutionCompletedEventHandler.</param>
		/// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
		/// EvveTra.Sql.SE.task.QrWcTaskLogisticsPreorderPO.Execute(...);
		/// </example>
		public static void Execute(int taskId, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // Unlike the list methods, no MaxRecord is set here, so the row limit is whatever
            // QueryRequest defaults to.
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			// The task id is always added before the caller's extra parameters; passing a "taskId"
			// key in additionalParameter adds it a second time.
			Query.AddParameter("taskId", taskId);
			
			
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
            // A null handler is accepted, which runs the query with nobody receiving the result.
            Query.onResult += handler;
            Query.execute();
        }

        /// <summary>
        /// Synchron. execute.
        /// 
		///  Single as result type (only one row) or more as a list of the class. 
		/// 
        /// </summary>
        /// <param name="taskId"> Task Id.  - Generated -</param>
        /// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
        /// EvveTra.Sql.SE.task.QrWcTaskLogisticsPreorderPO.GetSingleSynchronous&lt;qrclassname&gt;();
        /// </example>
        public static T GetSingleSynchronous<T>(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			Query.AddParameter("taskId", taskId);
			
						
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					Query.AddParameter(para.Key, para.Value);
				}
			}

            // Two rows are fetched rather than one, so the single-result parser can see when more
            // than one row matched.
            Query.MaxRecord = 2;
            /* Add where/order by */
			Query.RetrieveCount = retrieveCount;
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
            // Blocks the calling thread until the query returns.
            return ParseSingleResult<T>(Query.executeSync());
        }

        /// <summary>
        /// Synchron. execute.
        /// 
		///  Single as result type (only one row) or more as a list of the class. 
		/// 
        /// </summary>
        /// <param name="taskId"> Task Id.  - Generated -</param>
        /// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
        /// <param name="maxRec">maximum Records = 300 are fetched!, but user can init own value!</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
        /// EvveTra.Sql.SE.task.QrWcTaskLogisticsPreorderPO.GetListSynchrounous&lt;qrclassname&gt;();
        /// </example>
        public static QueryList<T> GetListSynchrounous<T>(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			Query.AddParameter("taskId", taskId);
			
						
			/* Add additional parameter */
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> para in additionalParameter) {
					Query.AddParameter(para.Key, para.Value);
				}
			}

            // With no maxRec, at most 300 rows come back; a caller that needs more must pass its
            // own limit.
            Query.MaxRecord = maxRec ?? 300;
            /* Add where/order by */
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
			Query.RetrieveCount = retrieveCount;
			
            return ParseResultList<T>(Query.executeSync());
        }
		
        /// <summary>
        /// Same as the overload above, except the nullable cancellation token is passed on to
        /// executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(int taskId, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			Query.AddParameter("taskId", taskId);
			
						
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
		/// EvveTra.Sql.SE.task.QrWcTaskLogisticsPreorderPO 
        /// </summary>
        /// <param name="taskId">Task Id. </param>
		/// <param name="result">QueryObservableCollection where result should be stored in.</param>
        /// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
        /// <param name="maxRec">maximum Records = 300 are fetched!, but user can init own value!</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
        /// EvveTra.Sql.SE.task.QrWcTaskLogisticsPreorderPO.GetListSynchrounous&lt;qrclassname&gt;();
        /// </example>
        public static void GetListAsychrounous<T>(int taskId, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
			// The collection is checked before anything runs, so a missing target fails at once
			// instead of inside the result callback.
			if (result == null)  {
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			
            QueryRequest Query = new QueryRequest();
            Query.QueryID = Queryname;
			Query.SqlVersion = QuerySqlVersion;
			Query.AddParameter("taskId", taskId);
			
						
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
            // The callback runs when the query completes; the collection is filled only if Init
            // accepts the result.
            Query.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Change notifications are switched off while rows are added, then one
                    // notification is raised for the whole batch instead of one per row.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {  
                        result.Add(ParseResult<T>(qRes));
                    }    
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
					// RowCount is handed on as the total; it holds the full count only when
					// retrieveCount was true.
					result.LoadingComplete(qRes.RowCount);
                }
            };
            Query.execute();
        }
		
		/// <summary>
		/// Builds the same request as the list methods without running it, so the caller decides
		/// how and when to execute.
		/// </summary>
		public static QueryRequest GetQueryRequest(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) 
        {
            QueryRequest QueryReq = new QueryRequest();
            QueryReq.QueryID = Queryname;
			QueryReq.SqlVersion = QuerySqlVersion;
			QueryReq.AddParameter("taskId", taskId);
			
						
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
