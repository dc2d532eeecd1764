namespace MOT.Sql.lov
{
	#region using
	
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using MOT.Query;
	using System.Threading;

	using EvviRel.AppBase;
	using ch.evvirel.mlogistics.core;
	#endregion

	#region class QrLovGroup

	/// <summary>
	/// Row type for the value-list group query; each property reads and writes a named field of the
	/// row, and the same class names the query for its static execute methods.
	/// </summary>
	public class QrLovGroup : BaseClass
	{
		/// <summary>
		/// This string is the QueryID sent with every request built below, so it has to match the
		/// name under which the query is registered.
		/// </summary>
		private const string Queryname = "FENTEVEX.Sql.lov.QrLovGroup";
		/// <summary>
		/// Sent as SqlVersion on every request from this class; all six methods read this one
		/// constant.
		/// </summary>
		private const int QuerySqlVersion = 0;

		#region property declaration
		
		/// <summary>
		/// The field key "Deleted" must equal the result column name, because the getter only finds
		/// values stored under that exact key.
		/// </summary>
		public virtual bool Deleted
		{
			set
			{
				this.SetField("Deleted", value);
			}
			get
			{
				// Read back through Deserializer.Boolean instead of a direct cast, so the stored
				// field value is converted on every read.
				return Deserializer.Boolean(this.GetField("Deleted"));
			}
		}

		public virtual String GroupType
		{
			set
			{
				this.SetField("GroupType", value);
			}
			get
			{
				return Deserializer.String(this.GetField("GroupType"));
			}
		}

		/// <summary>
		/// Typed as int; the maxHash argument of every method below is an int as well.
		/// </summary>
		public virtual int Hash
		{
			set
			{
				this.SetField("Hash", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("Hash"));
			}
		}

		public virtual int Id
		{
			set
			{
				this.SetField("Id", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("Id"));
			}
		}

		public virtual String MasterType
		{
			set
			{
				this.SetField("MasterType", value);
			}
			get
			{
				return Deserializer.String(this.GetField("MasterType"));
			}
		}
		#endregion

		#region execute methods
		
		/*
		* <summary>Execute query with handler onResult</summary>
		* <param name="maxHash">Parameter maxHash</param>
		* <param name="handler">Handler QueryExecutionCompletedEventHandler</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		*/ 
		public static void Execute(int maxHash, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
		{
			// Delivers results only through the handler; MaxRecord is never set here, so the row
			// cap is whatever QueryRequest starts with, not NumRecordFetch as in the list methods.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrLovGroup.Queryname;
			queryRequest.SqlVersion = QrLovGroup.QuerySqlVersion;
			// maxHash goes in before any extra parameters, so an extra entry named "maxHash"
			// reaches AddParameter second.
			queryRequest.AddParameter("maxHash", maxHash);
			queryRequest.RetrieveCount = retrieveCount;

			// A null dictionary skips this loop; an empty one adds nothing.
			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// Adding a null handler to the event leaves it with no subscriber, so the query still
			// runs but no one receives its result.
			queryRequest.onResult += handler;
			queryRequest.execute();
		}

		/*
		* <summary>Execute query synchronous.</summary>
		* <param name="maxHash">Parameter maxHash</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve single result of Type <see cref="FENTEVEX.Sql.lov.QrLovGroup"/></returns>
		*/ 
		public static T GetSingleSynchronous<T>(int maxHash, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrLovGroup.Queryname;
			queryRequest.SqlVersion = QrLovGroup.QuerySqlVersion;
			queryRequest.AddParameter("maxHash", maxHash);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			// Capped at two rows, not one, so ParseSingleResult gets a second row to look at
			// whenever more than one row matches.
			queryRequest.MaxRecord = 2;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// Blocks the calling thread until executeSync returns.
			return BaseClass.ParseSingleResult<T>(queryRequest.executeSync());
		}

		/*
		* <summary>Execute query synchronous, and store result to collection of type <see cref="FENTEVEX.Sql.lov.QrLovGroup"/>.</summary>
		* <param name="maxHash">Parameter maxHash</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve result of Type QueryList<<see cref="FENTEVEX.Sql.lov.QrLovGroup"/>></returns>
		*/ 
		public static QueryList<T> GetListSynchrounous<T>(int maxHash, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrLovGroup.Queryname;
			queryRequest.SqlVersion = QrLovGroup.QuerySqlVersion;
			queryRequest.AddParameter("maxHash", maxHash);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			// Example: maxRec 50 gives 50 and null gives BaseClass.NumRecordFetch; 0 is not null,
			// so it passes through as 0.
			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;
			return BaseClass.ParseResultList<T>(queryRequest.executeSync());
		}

		/*
		* <summary>Execute query synchronous, and store result to collection of type <see cref="FENTEVEX.Sql.lov.QrLovGroup"/> with cancellation token.</summary>
		* <param name="maxHash">Parameter maxHash</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="ct">Cancelation Token</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve result of Type QueryList<<see cref="FENTEVEX.Sql.lov.QrLovGroup"/>></returns>
		*/ 
		public static QueryList<T> GetListSynchrounous<T>(int maxHash, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrLovGroup.Queryname;
			queryRequest.SqlVersion = QrLovGroup.QuerySqlVersion;
			queryRequest.AddParameter("maxHash", maxHash);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;
			// The nullable token is passed to executeSync as it is, null included.
			return BaseClass.ParseResultList<T>(queryRequest.executeSync(ct));
		}

		/*
		* <summary>Execute query asynchronous, and store result to collection of type <see cref="FENTEVEX.Sql.lov.QrLovGroup"/>.</summary>
		* <param name="maxHash">Parameter maxHash</param>
		* <param name="result">Observable collection to store result to</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		*/ 
		public static void GetListAsychrounous<T>(int maxHash, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			// Checked before the request is built, so a missing collection throws at once and no
			// query is sent.
			if (result == null)
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrLovGroup.Queryname;
			queryRequest.SqlVersion = QrLovGroup.QuerySqlVersion;
			queryRequest.AddParameter("maxHash", maxHash);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.onResult += delegate(QueryResult qRes)
			{
				// Rows are only added when Init accepts the result; if it returns false, nothing
				// is added and LoadingComplete is never called.
				if (result.Init(qRes))
				{
					// Change notifications are off while rows are added one by one, then raised
					// once by NotifyCollectionChanged below. If ParseResult throws inside the
					// loop, this flag stays false.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Receives the result's RowCount; retrieveCount is set before execution, so
					// this count is reported even when rows are not mapped.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			queryRequest.execute();
		}

		/*
		* <summary>Create QueryRequest for query ``QrLovGroup``</summary>
		* <param name="maxHash">Parameter maxHash</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>Query request <see cref="FENTEVEX.Query.QueryRequest"/></returns>
		*/ 
		public static QueryRequest GetQueryRequest(int maxHash, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			// Builds the same request as the list methods but neither runs it nor attaches a
			// handler; the caller must subscribe to onResult and execute it.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrLovGroup.Queryname;
			queryRequest.SqlVersion = QrLovGroup.QuerySqlVersion;
			queryRequest.AddParameter("maxHash", maxHash);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;
			return queryRequest;
		}

		#endregion
	}
	#endregion
}
