using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Sql.task.sync
{
	/// <summary>
	/// Query class for task material demand lines. Each property reads or writes a named field held
	/// by the base class, so the field name string must match the column name the query returns.
	/// </summary>
	public class QrTaskMaterialDemandLine : BaseClass, IMaterialDemandLine
	{
		// Unique query name.
		private const string Queryname="FENTEVEX.Sql.task.sync.QrTaskMaterialDemandLine";
		// Query SQL version.
		private const int QuerySqlVersion =0;

		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AltDescription
		{
			get { return Deserializer.String(GetField("AltDescription")); }
			set { SetField("AltDescription", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int DeliveredQuantity
		{
			get { return Deserializer.Int(GetField("DeliveredQuantity")); }
			set { SetField("DeliveredQuantity", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool DeliveryBlocked
		{
			get { return Deserializer.Boolean(GetField("DeliveryBlocked")); }
			set { SetField("DeliveryBlocked", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int DemandId
		{
			get { return Deserializer.Int(GetField("DemandId")); }
			set { SetField("DemandId", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual DateTime? Expected
		{
			// Cast directly, not through Deserializer, so the field must hold a DateTime or null.
			// Any other stored type throws InvalidCastException.
			get { return (DateTime?)GetField("Expected"); }
			set { SetField("Expected", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string FixedPlaceLayout
		{
			get { return Deserializer.String(GetField("FixedPlaceLayout")); }
			set { SetField("FixedPlaceLayout", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int Id
		{
			get { return Deserializer.Int(GetField("Id")); }
			set { SetField("Id", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int master_id
		{
			get { return Deserializer.Int(GetField("master_id")); }
			set { SetField("master_id", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int MaterialMasterId
		{
			get { return Deserializer.Int(GetField("MaterialMasterId")); }
			set { SetField("MaterialMasterId", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int Quantity
		{
			get { return Deserializer.Int(GetField("Quantity")); }
			set { SetField("Quantity", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string Remarks
		{
			get { return Deserializer.String(GetField("Remarks")); }
			set { SetField("Remarks", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string SerialNumber
		{
			get { return Deserializer.String(GetField("SerialNumber")); }
			set { SetField("SerialNumber", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual DateTime UpdateDt
		{
			// This cast is to a non-nullable DateTime, so a null field throws
			// NullReferenceException instead of giving a default value.
			get { return (DateTime)GetField("UpdateDt"); }
			set { SetField("UpdateDt", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int VersionNr
		{
			get { return Deserializer.Int(GetField("VersionNr")); }
			set { SetField("VersionNr", value); }
		}

		/// <summary>
		/// Execute a new Asychrounous query for the QueryClass, using the QueryServer. Before using this function, need to initialize the class. 
		/// </summary>
		/// <param name="handler"></param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">true, if you'd like to retrieve the count of record </param>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null,
			List<string> whereClause = null, 
			List<string> orderByClause = null, 
			Dictionary<string, object> additionalParameter = null,
			bool retrieveCount = false)
		{
			// RetrieveCount is set in the initializer here. No MaxRecord is set, so the row limit
			// is whatever QueryRequest uses when none is given.
			var r = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion, RetrieveCount = retrieveCount };
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					r.AddParameter(param.Key, param.Value);
				}
			}
			// Add Additional Clause and orderby
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			// The handler is added with +=, so passing null attaches nothing and the request runs
			// with no one told of the result.
			r.onResult += handler; // Event Handler.
			r.execute(); // Execute the request.

		}

		/// <summary>
		/// Execute a new Synchrounous query for this QueryClass, using the QueryServer. This function waits for the QueryServer to response and return the data. 
		/// Return first object of the resultset (Single). There will not be a QueryResult Error. If you would like to see errors, please use the other Method.
		/// If there is no result, a null will return.
		/// </summary>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					qR.AddParameter(param.Key, param.Value);
				}
			}
			// Two records are requested, not one, so that more than one match can be seen. Only
			// the first is returned, and a single match cannot be told apart from several by the
			// return value alone.
			qR.MaxRecord = 2;
			qR.RetrieveCount = retrieveCount;
			// Add Additional Clause and orderby
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(qR.executeSync()); // Execute the request.
		}
		/// <summary>
		/// Execute a new Synchrounous query for this QueryClass, using the QueryServer. This function waits for the QueryServer to response and return the data. 
		/// Return the resultset as list.
		/// </summary>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					qR.AddParameter(param.Key, param.Value);
				}
			}
			// With no maxRec given, the limit falls back to NumRecordFetch. A caller who wants
			// every row must pass a limit that is large enough.
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			// Add Additional Clause and orderby
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.RetrieveCount = retrieveCount;
			return ParseResultList<T>(qR.executeSync()); // Execute the request.
		}
		#region With Cancel Token
		/// <summary>
		/// Execute a new Synchrounous query for this QueryClass, using the QueryServer. This function waits for the QueryServer to response and return the data. 
		/// Return the resultset as list.
		/// </summary>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct,
			List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					qR.AddParameter(param.Key, param.Value);
				}
			}
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			// Add Additional Clause and orderby
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.RetrieveCount = retrieveCount;
			// The token is nullable and is passed through unchanged, so passing null behaves like
			// the overload without a token.
			return ParseResultList<T>(qR.executeSync(ct)); // Execute the request.
		}
		#endregion
		/// <summary>
		/// Execute a new Asychrounous query for the QueryClass, using the QueryServer. The Result will be put into the result list, that need to be initialized before. The list will be cleared.
		/// Before using this function, need to initialize the class. 
		/// This Query is not Parent Query.
		/// </summary>
		/// <param name="result">Please Init a list before using it.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="maxRec">Restreit to maximum Record</param>
		/// <param name="retrieveCount">Retrieve Count of Record in the Query</param>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,
			List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new()
		{
			// The list must exist before the call, because rows are added to it from inside the
			// result handler. A null list fails here, before any request is sent.
			if (result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			var r = new QueryRequest {QueryID = Queryname, SqlVersion = QuerySqlVersion};
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					r.AddParameter(param.Key, param.Value);
				}
			}
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.RetrieveCount = retrieveCount;
			// Add Additional Clause and orderby
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.onResult += (qRes =>
			{
				// Rows are added only when Init accepts the result. Otherwise the list is left as
				// Init left it, and LoadingComplete is not called.
				if (result.Init(qRes))
				{
					// Change notification is off while rows are added, so listeners get one
					// notification at the end rather than one per row. It must be turned back on
					// before NotifyCollectionChanged is called.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// RowCount is passed whether or not retrieveCount was set, so its meaning when
					// no count was asked for depends on the query result.
					result.LoadingComplete(qRes.RowCount);
				}
			}); // Event Handler

			r.execute(); // Execute the request.
		}
		/// <summary>
		/// Create the Query and return without executing
		/// </summary>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount"></param>
		/// <returns></returns>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false)
		{
			// The request is built the same way as in the execute methods but is not sent. The
			// caller owns it and decides when, and whether, to execute it.
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					qR.AddParameter(param.Key, param.Value);
				}
			}
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			// Add Additional Clause and orderby
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.RetrieveCount = retrieveCount;
			return qR;
		}

        /// <summary>
        /// Not marked as a Db Column and not virtual. It stores whatever object is assigned under
        /// the MaterialMaster field, and the get casts it back, so a field of another type throws.
        /// </summary>
        public IMaterialMaster MaterialMaster
        {
            get => (IMaterialMaster)GetField("MaterialMaster");
            set => SetField("MaterialMaster", value);
        }
    }
}
