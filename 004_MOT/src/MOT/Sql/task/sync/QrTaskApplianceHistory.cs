using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;


namespace MOT.Sql.task.sync
{
	/// <summary>Returns the service history of a given appliance</summary>
	public class QrTaskApplianceHistory: BaseClass, ICustomerApplianceHistory
	{
		/// <summary>
		/// Stored query key; renaming it breaks the lookup of the query definition.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrTaskApplianceHistory";
		/// <summary>
		/// This query is requested at version 2, unlike its siblings at 0; the stored query must
		/// exist in that version or the request selects a different definition.
		/// </summary>
		private const int QuerySqlVersion = 2;
		
		#region Fields
		
		/// <summary>
		/// ApplianceId
		/// </summary>
		public virtual int ApplianceId
		{
			// Integer columns go through Deserializer.Int, and string columns below go through
			// Deserializer.String.
			get { return Deserializer.Int(GetField("ApplianceId")); }
			set { SetField("ApplianceId", value); }
		}

		/// <summary>
		/// BillingCode
		/// </summary>
		public virtual string BillingCode
		{
			get { return Deserializer.String(GetField("BillingCode")); }
			set { SetField("BillingCode", value); }
		}

		/// <summary>
		/// Comments
		/// </summary>
		public virtual string Comments
		{
			get { return Deserializer.String(GetField("Comments")); }
			set { SetField("Comments", value); }
		}

		/// <summary>
		/// Counter
		/// </summary>
		public virtual string Counter
		{
			get { return Deserializer.String(GetField("Counter")); }
			set { SetField("Counter", value); }
		}

		/// <summary>
		/// Date
		/// </summary>
		public virtual DateTime? Date
		{
			// Read by a direct cast rather than a Deserializer call, so the stored value must
			// already be a DateTime or null; any other type throws InvalidCastException.
			get { return (DateTime?)GetField("Date"); }
			set { SetField("Date", value); }
		}

		/// <summary>
		/// Id
		/// </summary>
		public virtual int Id
		{
			get { return Deserializer.Int(GetField("Id")); }
			set { SetField("Id", value); }
		}
		
		/// <summary>
		/// Required by the shared field pattern; it is read from the master_id column like the
		/// sibling queries.
		/// </summary>
		public virtual  int master_id 
		{
			get { return Deserializer.Int(GetField("master_id")); }
			set { SetField("master_id", value); }
		}

		/// <summary>
		/// Measurements
		/// </summary>
		public virtual string Measurements
		{
			get { return Deserializer.String(GetField("Measurements")); }
			set { SetField("Measurements", value); }
		}

		/// <summary>
		/// ProblemDescription
		/// </summary>
		public virtual string ProblemDescription
		{
			get { return Deserializer.String(GetField("ProblemDescription")); }
			set { SetField("ProblemDescription", value); }
		}

		/// <summary>
		/// ProblemSolution
		/// </summary>
		public virtual string ProblemSolution
		{
			get { return Deserializer.String(GetField("ProblemSolution")); }
			set { SetField("ProblemSolution", value); }
		}

		/// <summary>
		/// ReportRef
		/// </summary>
		public virtual string ReportRef
		{
			get { return Deserializer.String(GetField("ReportRef")); }
			set { SetField("ReportRef", value); }
		}

		/// <summary>
		/// TaskType
		/// </summary>
		public virtual string TaskType
		{
			get { return Deserializer.String(GetField("TaskType")); }
			set { SetField("TaskType", value); }
		}

		/// <summary>
		/// UsedMaterials
		/// </summary>
		public virtual string UsedMaterials
		{
			get { return Deserializer.String(GetField("UsedMaterials")); }
			set { SetField("UsedMaterials", value); }
		}

		/// <summary>
		/// UsedServices
		/// </summary>
		public virtual string UsedServices
		{
			get { return Deserializer.String(GetField("UsedServices")); }
			set { SetField("UsedServices", value); }
		}

		/// <summary>
		/// User
		/// </summary>
		public virtual string User
		{
			get { return Deserializer.String(GetField("User")); }
			set { SetField("User", value); }
		}

		/// <summary>
		/// UserName
		/// </summary>
		public virtual string UserName
		{
			get { return Deserializer.String(GetField("UserName")); }
			set { SetField("UserName", value); }
		}

		/// <summary>
		/// ValidUntil
		/// </summary>
		public virtual DateTime? ValidUntil
		{
			// Direct cast as with Date; a non-date value in this column throws rather than
			// converting.
			get { return (DateTime?)GetField("ValidUntil"); }
			set { SetField("ValidUntil", value); }
		}

		/// <summary>
		/// WorkTime
		/// </summary>
		public virtual string WorkTime
		{
			get { return Deserializer.String(GetField("WorkTime")); }
			set { SetField("WorkTime", value); }
		}

		/// <summary>
		/// APLLINFOID
		/// </summary>
		public virtual int APLLINFOID
		{
			// Column names such as APLLINFOID, RHID and TASKREPORT_ID are used exactly as the
			// query returns them and must not be respelled.
			get { return Deserializer.Int(GetField("APLLINFOID")); } 
			set { SetField("APLLINFOID", value); }
		}

		/// <summary>
		/// RHID
		/// </summary>
		public virtual string RHID
		{
			get { return Deserializer.String(GetField("RHID")); }
			set { SetField("RHID", value); }
		}

		/// <summary>
		/// TASKREPORT_ID
		/// </summary>
		public virtual int TASKREPORT_ID
		{
			get { return Deserializer.Int(GetField("TASKREPORT_ID")); }
			set { SetField("TASKREPORT_ID", value); }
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
            // Count retrieval is set before parameters here, but the order does not matter as long
            // as everything is set before execute.
            query.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> pair in additionalParameter) 
				{
					query.AddParameter(pair.Key, pair.Value);
				}
			}
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			// The handler is attached before execute so a result delivered immediately is not
			// lost.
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
			// Two rows let ParseSingleResult detect more than one match for the filter.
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
			// NumRecordFetch caps the result when no maxRec is given; a long appliance history can
			// be cut off unless a larger limit is passed.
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
            // Identical to the overload without a token, except the token is passed on so the read
            // can be cancelled.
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
			// The caller's collection is the only destination for rows from the callback, so null
			// is rejected before any query runs.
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
				// Nothing is added unless Init accepts the result.
				if (result.Init(qRes))
				{
					// Notifications are paused while the rows are added, then raised once below.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Reports the result's RowCount, which may differ from the rows actually added
					// when the fetch was capped.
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
            // Returned unexecuted and without a handler; running it and reading results is left to
            // the caller.
            return query;
		}
		#endregion
	}
}
