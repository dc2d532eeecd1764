namespace MOT.Sql.logistics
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

	#region class QrAvailabilityCheck

	/// <summary>
	/// Row type for the stock availability query: quantities, reservations, distance and contact
	/// for each stock location of a material.
	/// </summary>
	public class QrAvailabilityCheck : BaseClass
	{
		/// <summary>
		/// Used as QueryID on every request from this class; it must match the name the query is
		/// registered under.
		/// </summary>
		private const string Queryname = "FENTEVEX.Sql.logistics.QrAvailabilityCheck";
		private const int QuerySqlVersion = 0;

		#region property declaration
		
		public virtual String Discriminator
		{
			set
			{
				this.SetField("Discriminator", value);
			}
			get
			{
				return Deserializer.String(this.GetField("Discriminator"));
			}
		}

		/// <summary>
		/// Read through Deserializer.Double, so the getter yields a double whatever form the field
		/// value was stored in.
		/// </summary>
		public virtual double Distance
		{
			set
			{
				this.SetField("Distance", value);
			}
			get
			{
				return Deserializer.Double(this.GetField("Distance"));
			}
		}

		public virtual String FixedPlaceLayout
		{
			set
			{
				this.SetField("FixedPlaceLayout", value);
			}
			get
			{
				return Deserializer.String(this.GetField("FixedPlaceLayout"));
			}
		}

		public virtual String Phone
		{
			set
			{
				this.SetField("Phone", value);
			}
			get
			{
				return Deserializer.String(this.GetField("Phone"));
			}
		}

		public virtual String Qualifier
		{
			set
			{
				this.SetField("Qualifier", value);
			}
			get
			{
				return Deserializer.String(this.GetField("Qualifier"));
			}
		}

		/// <summary>
		/// Quantity and ReservedQuantity are separate fields; this class computes no free amount
		/// from them, so any subtraction is left to the caller.
		/// </summary>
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

		public virtual int ReservedQuantity
		{
			set
			{
				this.SetField("ReservedQuantity", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("ReservedQuantity"));
			}
		}

		public virtual String Serialnumber
		{
			set
			{
				this.SetField("Serialnumber", value);
			}
			get
			{
				return Deserializer.String(this.GetField("Serialnumber"));
			}
		}

		/// <summary>
		/// SlId and SlName are plain fields of the row; they are not used as parameters by the
		/// methods of this class.
		/// </summary>
		public virtual int SlId
		{
			set
			{
				this.SetField("SlId", value);
			}
			get
			{
				return Deserializer.Int(this.GetField("SlId"));
			}
		}

		public virtual String SlName
		{
			set
			{
				this.SetField("SlName", value);
			}
			get
			{
				return Deserializer.String(this.GetField("SlName"));
			}
		}
		#endregion

		#region execute methods
		
		/*
		* <summary>Execute query with handler onResult</summary>
		* <param name="materialmaster_id">Parameter materialmaster_id</param>
		* <param name="vanstock_search">Parameter vanstock_search</param>
		* <param name="warehouse_search">Parameter warehouse_search</param>
		* <param name="warehouse_id">Parameter warehouse_id</param>
		* <param name="handler">Handler QueryExecutionCompletedEventHandler</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		*/ 
		public static void Execute(int materialmaster_id, int vanstock_search, int warehouse_search, int? warehouse_id, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
		{
			// MaxRecord is not set on this path, so the row cap stays at the QueryRequest default.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrAvailabilityCheck.Queryname;
			queryRequest.SqlVersion = QrAvailabilityCheck.QuerySqlVersion;
			// The four fixed parameters are always added in this order, before any additional
			// ones; an extra key that repeats one of these names is added after it.
			queryRequest.AddParameter("materialmaster_id", materialmaster_id);
			// vanstock_search and warehouse_search are plain ints; this code passes them on
			// without checking their range.
			queryRequest.AddParameter("vanstock_search", vanstock_search);
			queryRequest.AddParameter("warehouse_search", warehouse_search);
			// warehouse_id is int? and is added even when null, so the parameter is always
			// present, possibly with a null value.
			queryRequest.AddParameter("warehouse_id", warehouse_id);
			queryRequest.RetrieveCount = retrieveCount;

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// A null handler adds nothing to the event; the query still runs and its result goes
			// unread.
			queryRequest.onResult += handler;
			queryRequest.execute();
		}

		/*
		* <summary>Execute query synchronous.</summary>
		* <param name="materialmaster_id">Parameter materialmaster_id</param>
		* <param name="vanstock_search">Parameter vanstock_search</param>
		* <param name="warehouse_search">Parameter warehouse_search</param>
		* <param name="warehouse_id">Parameter warehouse_id</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve single result of Type <see cref="FENTEVEX.Sql.logistics.QrAvailabilityCheck"/></returns>
		*/ 
		public static T GetSingleSynchronous<T>(int materialmaster_id, int vanstock_search, int warehouse_search, int? warehouse_id, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrAvailabilityCheck.Queryname;
			queryRequest.SqlVersion = QrAvailabilityCheck.QuerySqlVersion;
			queryRequest.AddParameter("materialmaster_id", materialmaster_id);
			queryRequest.AddParameter("vanstock_search", vanstock_search);
			queryRequest.AddParameter("warehouse_search", warehouse_search);
			queryRequest.AddParameter("warehouse_id", warehouse_id);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			// Two rows, not one, so ParseSingleResult can see that a second location matched as
			// well.
			queryRequest.MaxRecord = 2;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// Synchronous: the caller waits for executeSync to return.
			return BaseClass.ParseSingleResult<T>(queryRequest.executeSync());
		}

		/*
		* <summary>Execute query synchronous, and store result to collection of type <see cref="FENTEVEX.Sql.logistics.QrAvailabilityCheck"/>.</summary>
		* <param name="materialmaster_id">Parameter materialmaster_id</param>
		* <param name="vanstock_search">Parameter vanstock_search</param>
		* <param name="warehouse_search">Parameter warehouse_search</param>
		* <param name="warehouse_id">Parameter warehouse_id</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve result of Type QueryList<<see cref="FENTEVEX.Sql.logistics.QrAvailabilityCheck"/>></returns>
		*/ 
		public static QueryList<T> GetListSynchrounous<T>(int materialmaster_id, int vanstock_search, int warehouse_search, int? warehouse_id, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrAvailabilityCheck.Queryname;
			queryRequest.SqlVersion = QrAvailabilityCheck.QuerySqlVersion;
			queryRequest.AddParameter("materialmaster_id", materialmaster_id);
			queryRequest.AddParameter("vanstock_search", vanstock_search);
			queryRequest.AddParameter("warehouse_search", warehouse_search);
			queryRequest.AddParameter("warehouse_id", warehouse_id);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			// Example: maxRec 10 caps at 10 rows and null falls back to BaseClass.NumRecordFetch;
			// 0 is passed through as 0, not replaced.
			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;
			// Unlike GetSingleSynchronous, the list is not capped at two rows; it uses the maxRec
			// rule above.
			return BaseClass.ParseResultList<T>(queryRequest.executeSync());
		}

		/*
		* <summary>Execute query synchronous, and store result to collection of type <see cref="FENTEVEX.Sql.logistics.QrAvailabilityCheck"/> with cancellation token.</summary>
		* <param name="materialmaster_id">Parameter materialmaster_id</param>
		* <param name="vanstock_search">Parameter vanstock_search</param>
		* <param name="warehouse_search">Parameter warehouse_search</param>
		* <param name="warehouse_id">Parameter warehouse_id</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="ct">Cancelation Token</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>retrieve result of Type QueryList<<see cref="FENTEVEX.Sql.logistics.QrAvailabilityCheck"/>></returns>
		*/ 
		public static QueryList<T> GetListSynchrounous<T>(int materialmaster_id, int vanstock_search, int warehouse_search, int? warehouse_id, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			// Same request as the overload above; the only difference is that the nullable token
			// is handed to executeSync.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrAvailabilityCheck.Queryname;
			queryRequest.SqlVersion = QrAvailabilityCheck.QuerySqlVersion;
			queryRequest.AddParameter("materialmaster_id", materialmaster_id);
			queryRequest.AddParameter("vanstock_search", vanstock_search);
			queryRequest.AddParameter("warehouse_search", warehouse_search);
			queryRequest.AddParameter("warehouse_id", warehouse_id);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;
			return BaseClass.ParseResultList<T>(queryRequest.executeSync(ct));
		}

		/*
		* <summary>Execute query asynchronous, and store result to collection of type <see cref="FENTEVEX.Sql.logistics.QrAvailabilityCheck"/>.</summary>
		* <param name="materialmaster_id">Parameter materialmaster_id</param>
		* <param name="vanstock_search">Parameter vanstock_search</param>
		* <param name="warehouse_search">Parameter warehouse_search</param>
		* <param name="warehouse_id">Parameter warehouse_id</param>
		* <param name="result">Observable collection to store result to</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		*/ 
		public static void GetListAsychrounous<T>(int materialmaster_id, int vanstock_search, int warehouse_search, int? warehouse_id, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
		{
			// A null result collection throws before any parameter is added, so no request is
			// started.
			if (result == null)
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrAvailabilityCheck.Queryname;
			queryRequest.SqlVersion = QrAvailabilityCheck.QuerySqlVersion;
			queryRequest.AddParameter("materialmaster_id", materialmaster_id);
			queryRequest.AddParameter("vanstock_search", vanstock_search);
			queryRequest.AddParameter("warehouse_search", warehouse_search);
			queryRequest.AddParameter("warehouse_id", warehouse_id);

			if(additionalParameter != null)
				foreach(KeyValuePair<String, object> parameter in additionalParameter)
				{
					queryRequest.AddParameter(parameter.Key, parameter.Value);
				}

			queryRequest.MaxRecord = maxRec != null ? maxRec.GetValueOrDefault() : BaseClass.NumRecordFetch;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// The delegate captures result; rows are appended to whatever the collection already
			// holds once Init has accepted the result.
			queryRequest.onResult += delegate(QueryResult qRes)
			{
				if (result.Init(qRes))
				{
					// Notifications stay off for the whole loop and are raised once afterwards, so
					// bound views refresh once instead of once per row. An exception in
					// ParseResult leaves them switched off.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Passes RowCount from the result, not the number of rows added in this loop;
					// with retrieveCount set, those two can differ.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			queryRequest.execute();
		}

		/*
		* <summary>Create QueryRequest for query ``QrAvailabilityCheck``</summary>
		* <param name="materialmaster_id">Parameter materialmaster_id</param>
		* <param name="vanstock_search">Parameter vanstock_search</param>
		* <param name="warehouse_search">Parameter warehouse_search</param>
		* <param name="warehouse_id">Parameter warehouse_id</param>
		* <param name="whereClause">Add additional where clause to result</param>
		* <param name="orderByClause">Add additional order to select query for result</param>
		* <param name="additionalParameter">Add additional select parameter if required.</param>
		* <param name="maxRec">Define maximal record which will be retrieved</param>
		* <param name="retrieveCount">Fetch only count of record. To optimize loading time by skipping mapping of instances.</param>
		* <returns>Query request <see cref="FENTEVEX.Query.QueryRequest"/></returns>
		*/ 
		public static QueryRequest GetQueryRequest(int materialmaster_id, int vanstock_search, int warehouse_search, int? warehouse_id, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			// Returns the request unexecuted and with no onResult subscriber, for a caller that
			// runs it later.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = QrAvailabilityCheck.Queryname;
			queryRequest.SqlVersion = QrAvailabilityCheck.QuerySqlVersion;
			queryRequest.AddParameter("materialmaster_id", materialmaster_id);
			queryRequest.AddParameter("vanstock_search", vanstock_search);
			queryRequest.AddParameter("warehouse_search", warehouse_search);
			queryRequest.AddParameter("warehouse_id", warehouse_id);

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
