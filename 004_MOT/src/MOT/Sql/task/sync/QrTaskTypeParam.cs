using System;
using System.Collections.Generic;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System.Dynamic;
using System.Threading;

namespace MOT.Sql.task.sync
{
	/// <summary>
	/// Gets the task parameters for the given task type.
	/// </summary>
	public class QrTaskTypeParam : BaseClass
	{
		/// <summary>
		/// The stored query is identified by this exact string; it must stay in step with the query
		/// definition, not with the class name.
		/// </summary>
		private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskTypeParam";
		/// <summary>
		/// Version sent as SqlVersion on every request; keep it equal to the version of the stored
		/// SQL.
		/// </summary>
		private const int QuerySqlVersion = 0;

		/// <summary>
		/// Gets or sets the value of Name
		/// </summary>
		public virtual string Name
		{
			get
			{
				// Name, TaskTypeId and Value are read by column name, so each key must match a
				// column the query returns.
				return MOT.Query.Deserializer.String(this.GetField("Name"));
			}
			set
			{
				this.SetField("Name", value);
			}
		}
		/// <summary>
		/// Gets or sets the value of TaskTypeId
		/// </summary>
		public virtual int TaskTypeId
		{
			get
			{
				return MOT.Query.Deserializer.Int(this.GetField("TaskTypeId"));
			}
			set
			{
				this.SetField("TaskTypeId", value);
			}
		}
		/// <summary>
		/// Gets or sets the value of Value
		/// </summary>
		public virtual string Value
		{
			get
			{
				return MOT.Query.Deserializer.String(this.GetField("Value"));
			}
			set
			{
				this.SetField("Value", value);
			}
		}

		/// <summary>
		/// Starts the query and returns immediately; only the handler receives the rows. No
		/// MaxRecord is set, so the request keeps its default limit.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeParam.Queryname;
			qr.SqlVersion = QrTaskTypeParam.QuerySqlVersion;
			qr.RetrieveCount = retrieveCount;
			// A null dictionary adds no parameters, so parameters the query needs must come
			// through here.
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			// If handler is null nothing listens and the rows are lost.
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
			qr.QueryID = QrTaskTypeParam.Queryname;
			qr.SqlVersion = QrTaskTypeParam.QuerySqlVersion;
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// Fetching two rows rather than one lets ParseSingleResult see whether more than one
			// row matched.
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
			qr.QueryID = QrTaskTypeParam.Queryname;
			qr.SqlVersion = QrTaskTypeParam.QuerySqlVersion;
			if ((additionalParameter != null))
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
			// maxRec overrides the shared NumRecordFetch default; rows beyond the limit are not
			// fetched.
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
			qr.QueryID = QrTaskTypeParam.Queryname;
			qr.SqlVersion = QrTaskTypeParam.QuerySqlVersion;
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
			// The optional token goes to executeSync so the blocking call can be cancelled; the
			// rest matches the overload without a token.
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
			// The result list is filled from the callback, so it has to be supplied up front; this
			// throws before any request is sent.
			if ((result == null))
			{
				throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeParam.Queryname;
			qr.SqlVersion = QrTaskTypeParam.QuerySqlVersion;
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
			// The anonymous handler keeps a reference to result and writes into it whenever the
			// answer arrives, possibly on a later callback.
			qr.onResult += delegate (QueryResult qRes)
			{
				// Rows are added only when Init accepts the result; on false, LoadingComplete is
				// not called either.
				if (result.Init(qRes))
				{
					// Change events are turned off during the bulk add and raised once at the end,
					// so bound views rebuild once.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// RowCount is passed to LoadingComplete, which makes the database total from
					// retrieveCount available to the list.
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
			// Same setup as the list methods, returned unexecuted and without a handler so the
			// caller can run it later or adjust it first.
			QueryRequest qr = new QueryRequest();
			qr.QueryID = QrTaskTypeParam.Queryname;
			qr.SqlVersion = QrTaskTypeParam.QuerySqlVersion;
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
