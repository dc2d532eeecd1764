namespace MOT.Sql.logistics
{
	#region using
	
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using MOT.Query;
	using System.Threading;

	using EvviRel.AppBase;
	using ch.evvirel.mlogistics.core;
	#endregion

	#region class QrMaterialOfTheDay

	/// <summary>
	/// Row type for the materials of today's tasks. The query takes no fixed parameters, so every
	/// filter has to come from additionalParameter or whereClause.
	/// </summary>
	public class QrMaterialOfTheDay : BaseClass
	{
		/// <summary>
		/// QueryID for all requests from this class; it must equal the registered query name.
		/// </summary>
		private const string Queryname = "FENTEVEX.Sql.logistics.QrMaterialOfTheDay";
		/// <summary>
		/// Sent as SqlVersion on every request built below.
		/// </summary>
		private const int QuerySqlVersion = 0;

		#region property declaration
		
		public virtual String Cat6
		{
			set
			{
				this.SetField("Cat6", value);
			}
			get
			{
				return Deserializer.String(this.GetField("Cat6"));
			}
		}

		public virtual String Cat8
		{
			set
			{
				this.SetField("Cat8", value);
			}
			get
			{
				return Deserializer.String(this.GetField("Cat8"));
			}
		}

		public virtual String Description
		{
			set
			{
				this.SetField("Description", value);
			}
			get
			{
				return Deserializer.String(this.GetField("Description"));
			}
		}

		public virtual int MaterialId
		{
			set
			{
				this.SetField("MaterialId", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("MaterialId"));
			}
		}

		public virtual String MaterialKey
		{
			set
			{
				this.SetField("MaterialKey", value);
			}
			get
			{
				return Deserializer.String(this.GetField("MaterialKey"));
			}
		}

		public virtual int Quantity
		{
			set
			{
				this.SetField("Quantity", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("Quantity"));
			}
		}

		public virtual String SerialNumber
		{
			set
			{
				this.SetField("SerialNumber", value);
			}
			get
			{
				return Deserializer.String(this.GetField("SerialNumber"));
			}
		}

		public virtual int TaskId
		{
			set
			{
				this.SetField("TaskId", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("TaskId"));
			}
		}

		public virtual String UnitOfMeasure
		{
			set
			{
				this.SetField("UnitOfMeasure", value);
			}
			get
			{
				return Deserializer.String(this.GetField("UnitOfMeasure"));
			}
		}

		/// <summary>
		/// UsedQTY, Quantity and VanQuantity are separate fields; nothing here combines or compares
		/// them.
		/// </summary>
		public virtual int UsedQTY
		{
			set
			{
				this.SetField("UsedQTY", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("UsedQTY"));
			}
		}

		public virtual int VanQuantity
		{
			set
			{
				this.SetField("VanQuantity", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("VanQuantity"));
			}
		}
		#endregion

		#region execute methods
		
		/*
		* <summary>Execute query with handler onResult</summary>
		* <param name="handler">Handler QueryExecutionCompletedEventHandler</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		*/ 
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
		{
			// With no fixed parameters, additionalParameter is the only source of query
			// parameters; if it is null, the request carries none.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrMaterialOfTheDay.Queryname;
			queryRequest.SqlVersion = QrMaterialOfTheDay.QuerySqlVersion;
			// MaxRecord is never set on this path, unlike the list methods, so the row cap stays
			// at the QueryRequest default.
			queryRequest.RetrieveCount = retrieveCount;

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// A null handler leaves onResult empty; the query still runs.
			queryRequest.onResult += handler;
			queryRequest.execute();
		}

		/*
		* <summary>Execute query synchronous.</summary>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve single result of Type <see cref="FENTEVEX.Sql.logistics.QrMaterialOfTheDay"/></returns>
		*/ 
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrMaterialOfTheDay.Queryname;
			queryRequest.SqlVersion = QrMaterialOfTheDay.QuerySqlVersion;

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			// Fetches up to two rows, so more than one matching row can be seen by
			// ParseSingleResult.
			queryRequest.MaxRecord = 2;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// Blocks until executeSync returns.
			return BaseClass.ParseSingleResult<T>(queryRequest.executeSync());
		}

		/*
		* <summary>Execute query synchronous, and store result to collection of type <see cref="FENTEVEX.Sql.logistics.QrMaterialOfTheDay"/>.</summary>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve result of Type QueryList<<see cref="FENTEVEX.Sql.logistics.QrMaterialOfTheDay"/>></returns>
		*/ 
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrMaterialOfTheDay.Queryname;
			queryRequest.SqlVersion = QrMaterialOfTheDay.QuerySqlVersion;

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			// null means BaseClass.NumRecordFetch; any given value, including 0, is used as it is.
			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;
			return BaseClass.ParseResultList<T>(queryRequest.executeSync());
		}

		/*
		* <summary>Execute query synchronous, and store result to collection of type <see cref="FENTEVEX.Sql.logistics.QrMaterialOfTheDay"/> with cancellation token.</summary>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="ct">Cancelation Token</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve result of Type QueryList<<see cref="FENTEVEX.Sql.logistics.QrMaterialOfTheDay"/>></returns>
		*/ 
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrMaterialOfTheDay.Queryname;
			queryRequest.SqlVersion = QrMaterialOfTheDay.QuerySqlVersion;

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;
			// The nullable token is forwarded to executeSync unchanged.
			return BaseClass.ParseResultList<T>(queryRequest.executeSync(ct));
		}

		/*
		* <summary>Execute query asynchronous, and store result to collection of type <see cref="FENTEVEX.Sql.logistics.QrMaterialOfTheDay"/>.</summary>
		* <param name="result">Observable collection to store result to</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		*/ 
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			// Throws before the request is built when no collection is given, so nothing is
			// queried.
			if (result == null)
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrMaterialOfTheDay.Queryname;
			queryRequest.SqlVersion = QrMaterialOfTheDay.QuerySqlVersion;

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
				// Init decides whether the rows are taken; on false, the collection gets no rows
				// and no LoadingComplete call.
				if (result.Init(qRes))
				{
					// Notifications are suppressed during the bulk add and fired once by
					// NotifyCollectionChanged; if parsing throws, they stay off.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Reports the RowCount of the result, which retrieveCount affects
					// independently of the rows added.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			queryRequest.execute();
		}

		/*
		* <summary>Create QueryRequest for query ``QrMaterialOfTheDay``</summary>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>Query request <see cref="FENTEVEX.Query.QueryRequest"/></returns>
		*/ 
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			// Only builds the request; running it and subscribing to onResult are left to the
			// caller.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrMaterialOfTheDay.Queryname;
			queryRequest.SqlVersion = QrMaterialOfTheDay.QuerySqlVersion;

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
