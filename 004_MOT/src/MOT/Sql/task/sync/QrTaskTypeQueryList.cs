using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System.Dynamic;
using System.Threading;

namespace MOT.Sql.task.sync
{
	/// <summary>
	/// Query list of task types
	/// </summary>
	public class QrTaskTypeQueryList : BaseClass
	{
		/// <summary>
		/// The stored query is resolved by this exact name; keep it identical to the query
		/// identifier whatever the class is called.
		/// </summary>
		private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskTypeQueryList";
		/// <summary>
		/// SqlVersion for this query; it has to match the version of the stored SQL.
		/// </summary>
		private const int QuerySqlVersion = 0;

		/// <summary>
		/// Gets or sets the value of Description
		/// </summary>
		public virtual string Description
		{
			get
			{
				return MOT.Query.Deserializer.String(this.GetField("Description"));
			}
			set
			{
				this.SetField("Description", value);
			}
		}
		/// <summary>
		/// Gets or sets the value of Id
		/// </summary>
		public virtual int Id
		{
			get
			{
				// Each property reads and writes the field by column name; master_id keeps the
				// column's own spelling and must match it exactly.
				return MOT.Query.Deserializer.Int(this.GetField("Id"));
			}
			set
			{
				this.SetField("Id", value);
			}
		}
		/// <summary>
		/// Gets or sets the value of master_id
		/// </summary>
		public virtual int master_id
		{
			get
			{
				return MOT.Query.Deserializer.Int(this.GetField("master_id"));
			}
			set
			{
				this.SetField("master_id", value);
			}
		}
		/// <summary>
		/// Gets or sets the value of Name
		/// </summary>
		public virtual string Name
		{
			get
			{
				return MOT.Query.Deserializer.String(this.GetField("Name"));
			}
			set
			{
				this.SetField("Name", value);
			}
		}

		/// <summary>
		/// Asynchronous run whose result goes only to the handler; no MaxRecord is set, so the
		/// request's default limit applies.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeQueryList.Queryname;
			qr.SqlVersion = QrTaskTypeQueryList.QuerySqlVersion;
			qr.RetrieveCount = retrieveCount;
			// Additional parameters are copied entry by entry; with a null dictionary none are
			// added.
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			// A null handler means the query runs with nobody receiving the task type list.
			qr.onResult += handler;
			qr.execute();
		}

		/// <summary>
		/// Excutes the sql to get first result of result list synchrounously.
		/// </summary>
		/// <param name="whereClause">You can extend the where clause</param>
		/// <param name="orderByClause">You can extend the order by clause</param>
		/// <param name="additionalParameter">Additional parameter to be passed on sql</param>
		/// <param name="retrieveCount">Retrieve database count.</param>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeQueryList.Queryname;
			qr.SqlVersion = QrTaskTypeQueryList.QuerySqlVersion;
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// Two rows at most, enough for ParseSingleResult to detect a second match without
			// loading the whole list.
			qr.MaxRecord = 2;// Restrict this query for good performance 
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			return BaseClass.ParseSingleResult<T>(qr.executeSync());
		}

		/// <summary>
		/// Excutes the sql and returns list of result synchrounously.
		/// </summary>
		/// <param name="whereClause">You can extend the where clause</param>
		/// <param name="orderByClause">You can extend the order by clause</param>
		/// <param name="additionalParameter">Additional parameter to be passed on sql</param>
		/// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
		/// <param name="retrieveCount">Retrieve database count.</param>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeQueryList.Queryname;
			qr.SqlVersion = QrTaskTypeQueryList.QuerySqlVersion;
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// Without maxRec the list stops at NumRecordFetch rows, so longer task type lists need
			// an explicit larger limit.
			qr.MaxRecord = (maxRec ?? BaseClass.NumRecordFetch);// Limit this query for good performance 
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return BaseClass.ParseResultList<T>(qr.executeSync());
		}

		/// <summary>
		/// Excutes the sql and returns list of result synchrounously.
		/// </summary>
		/// <param name="whereClause">You can extend the where clause</param>
		/// <param name="orderByClause">You can extend the order by clause</param>
		/// <param name="additionalParameter">Additional parameter to be passed on sql</param>
		/// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
		/// <param name="retrieveCount">Retrieve database count.</param>
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeQueryList.Queryname;
			qr.SqlVersion = QrTaskTypeQueryList.QuerySqlVersion;
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qr.MaxRecord = (maxRec ?? BaseClass.NumRecordFetch);// Limit this query for good performance 
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			// Differs from the overload above only by passing the token to executeSync, so the
			// synchronous wait can be cancelled.
			return BaseClass.ParseResultList<T>(qr.executeSync(ct));
		}

		/// <summary>
		/// Executes the sql and receives results asychrounously
		/// </summary>
		/// <param name="result">The list to which the records should to be stored to.</param>
		/// <param name="whereClause">You can extend the where clause</param>
		/// <param name="orderByClause">You can extend the order by clause</param>
		/// <param name="additionalParameter">Additional parameter to be passed on sql</param>
		/// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
		/// <param name="retrieveCount">Retrieve database count.</param>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			// Checked first because the callback fills the list later; a null list would otherwise
			// fail only once the result arrives.
			if ((result == null))
			{
				throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeQueryList.Queryname;
			qr.SqlVersion = QrTaskTypeQueryList.QuerySqlVersion;
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qr.MaxRecord = (maxRec ?? BaseClass.NumRecordFetch);// Limit this query for good performance 
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			// Runs when the result arrives; the caller must keep the list alive and must not
			// assume it is filled when this method returns.
			qr.onResult += delegate (QueryResult qRes)
			{
				// On a false Init no rows are read and LoadingComplete is not called, so the list
				// never reports the load as finished.
				if (result.Init(qRes))
				{
					// Muting notifications during the loop means one change event for all rows
					// instead of one per added row.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Signals completion last, with the row count from the result, after listeners
					// have seen the filled list.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qr.execute();
		}

		/// <summary>
		/// Gets the query request object without executing this request.
		/// </summary>
		/// <param name="whereClause">You can extend the where clause</param>
		/// <param name="orderByClause">You can extend the order by clause</param>
		/// <param name="additionalParameter">Additional parameter to be passed on sql</param>
		/// <param name="maxRec">The maximum number of records to fetch. The default value is NumRecordFetch. Please define a higher numeber to fetch more records.</param>
		/// <param name="retrieveCount">Retrieve database count.</param>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			// Builds the request exactly as the list methods do but leaves execution and result
			// handling to the caller.
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeQueryList.Queryname;
			qr.SqlVersion = QrTaskTypeQueryList.QuerySqlVersion;
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qr.MaxRecord = (maxRec ?? BaseClass.NumRecordFetch);// Limit this query for good performance 
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return qr;
		}
	}
}
