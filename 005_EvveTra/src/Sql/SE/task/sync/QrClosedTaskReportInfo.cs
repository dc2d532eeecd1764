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
/// Row wrapper for report info of closed tasks used in sync.
/// </summary>
public class QrClosedTaskReportInfo: BaseClass
	{
		private const string Queryname = "EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo";
		/// <summary>
		/// Version 1 of the named query; the name and version together choose the server-side
		/// statement.
		/// </summary>
		private const int QuerySqlVersion = 1;
		
		public virtual DateTime CreationTimeStamp
		{
			// Unlike the other columns, this is a direct cast: a null or non-DateTime field value
			// throws instead of being converted by the Deserializer.
			get { return (DateTime)GetField("CreationTimeStamp"); }
			set { SetField("CreationTimeStamp", value); }
		}
		public virtual int DestinationStatus
		{
			get { return Deserializer.Int(GetField("DestinationStatus")); }
			set { SetField("DestinationStatus", value); }
		}
		public virtual int master_id
		{
			get { return Deserializer.Int(GetField("master_id")); }
			set { SetField("master_id", value); }
		}
		public virtual bool Printable
		{
			get { return Deserializer.Boolean(GetField("Printable")); }
			set { SetField("Printable", value); }
		}
		public virtual bool PrintedOnce
		{
			get { return Deserializer.Boolean(GetField("PrintedOnce")); }
			set { SetField("PrintedOnce", value); }
		}
		public virtual bool PrintReady
		{
			get { return Deserializer.Boolean(GetField("PrintReady")); }
			set { SetField("PrintReady", value); }
		}
		public virtual int ReportId
		{
			get { return Deserializer.Int(GetField("ReportId")); }
			set { SetField("ReportId", value); }
		}
		public virtual int ReportTemplateId
		{
			get { return Deserializer.Int(GetField("ReportTemplateId")); }
			set { SetField("ReportTemplateId", value); }
		}
		public virtual string ReportTemplateName
		{
			get { return Deserializer.String(GetField("ReportTemplateName")); }
			set { SetField("ReportTemplateName", value); }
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
		/// EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo.Execute(...);
		/// </example>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // No fixed parameters are added; all filtering comes from the caller's parameters and
            // clauses.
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
            // A null handler is accepted, so the query can run without a result consumer.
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
        /// EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo.GetSingleSynchronous&lt;qrclassname&gt;();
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

            // Fetching two rows lets the single-result parser see whether more than one row
            // matched.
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
        /// EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo.GetListSynchrounous&lt;qrclassname&gt;();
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

            // Defaults to a 300-row limit when maxRec is null.
            Query.MaxRecord = maxRec ?? 300;
            /* Add where/order by */
            Query.AdditionalClause = whereClause;
            Query.AdditionalOrder = orderByClause;
			Query.RetrieveCount = retrieveCount;
			
            return ParseResultList<T>(Query.executeSync());
        }
		
        /// <summary>
        /// Same as the overload above, except the nullable cancellation token is passed to
        /// executeSync.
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
		/// EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo 
        /// </summary>
		/// <param name="result">QueryObservableCollection where result should be stored in.</param>
        /// <param name="whereClause">Addtitonal where Clause</param>
		/// <param name="orderByClause">Order by Clause</param>
		/// <param name="additionalParameter">Addtitional query parameter</param>
        /// <param name="maxRec">maximum Records = 300 are fetched!, but user can init own value!</param>
		/// <param name="retrieveCount">if true, amount of possible rows is added to first row of query result and can be read by .RowCount;</param>
		/// <example>
        /// EvveTra.Sql.SE.task.sync.QrClosedTaskReportInfo.GetListSynchrounous&lt;qrclassname&gt;();
        /// </example>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
			// Checked before the request is built, so the failure surfaces in the caller and not
			// in the async callback.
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
            // The callback fills the collection only when Init accepts the result.
            Query.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Notifications stay off while rows are added, so bound views refresh once at
                    // the end.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {  
                        result.Add(ParseResult<T>(qRes));
                    }    
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
					// RowCount carries the total number of matching rows only when retrieveCount
					// was true.
					result.LoadingComplete(qRes.RowCount);
                }
            };
            Query.execute();
        }
		
		/// <summary>
		/// Gives back the configured request without running it, with the same 300-row default as
		/// the list methods.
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
