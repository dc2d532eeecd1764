using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Sql.task.sync
{
	/// <summary>
	/// Query class for material master records. Every query method adds synchAlsoThumb as a
	/// parameter first, so it is always sent to the query, ahead of any additional parameters.
	/// </summary>
	public class QrTaskMaterialMaster : BaseClass, IMaterialMaster
	{
		// Unique query name.
		private const string Queryname="FENTEVEX.Sql.task.sync.QrTaskMaterialMaster";
		// Query SQL version.
		private const int QuerySqlVersion =4;

		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool ActivateWhenNoStock
		{
			get { return Deserializer.Boolean(GetField("ActivateWhenNoStock")); }
			set { SetField("ActivateWhenNoStock", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool Active
		{
			get { return Deserializer.Boolean(GetField("Active")); }
			set { SetField("Active", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo1
		{
			get { return Deserializer.String(GetField("AddInfo1")); }
			set { SetField("AddInfo1", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo10
		{
			get { return Deserializer.String(GetField("AddInfo10")); }
			set { SetField("AddInfo10", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo11
		{
			get { return Deserializer.String(GetField("AddInfo11")); }
			set { SetField("AddInfo11", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo12
		{
			get { return Deserializer.String(GetField("AddInfo12")); }
			set { SetField("AddInfo12", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo13
		{
			get { return Deserializer.String(GetField("AddInfo13")); }
			set { SetField("AddInfo13", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo2
		{
			get { return Deserializer.String(GetField("AddInfo2")); }
			set { SetField("AddInfo2", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo3
		{
			get { return Deserializer.String(GetField("AddInfo3")); }
			set { SetField("AddInfo3", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo4
		{
			get { return Deserializer.String(GetField("AddInfo4")); }
			set { SetField("AddInfo4", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo5
		{
			get { return Deserializer.String(GetField("AddInfo5")); }
			set { SetField("AddInfo5", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo6
		{
			get { return Deserializer.String(GetField("AddInfo6")); }
			set { SetField("AddInfo6", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo7
		{
			get { return Deserializer.String(GetField("AddInfo7")); }
			set { SetField("AddInfo7", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo8
		{
			get { return Deserializer.String(GetField("AddInfo8")); }
			set { SetField("AddInfo8", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AddInfo9
		{
			get { return Deserializer.String(GetField("AddInfo9")); }
			set { SetField("AddInfo9", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string AdditionalDescription
		{
			get { return Deserializer.String(GetField("AdditionalDescription")); }
			set { SetField("AdditionalDescription", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool BackflowTracing
		{
			get { return Deserializer.Boolean(GetField("BackflowTracing")); }
			set { SetField("BackflowTracing", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool BatchNrManaged
        {
            get { return Deserializer.Boolean(GetField("BatchNrManaged")); }
            set { SetField("BatchNrManaged", value); }
        }
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int BoId
		{
			get { return Deserializer.Int(GetField("BoId")); }
			set { SetField("BoId", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool? CentralWhAvailable
		{
			// Uses the nullable reader, so an unknown value comes back as null instead of false.
			get { return Deserializer.NullableBoolean(GetField("CentralWhAvailable")); }
			set { SetField("CentralWhAvailable", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int ChildCid
		{
			get { return Deserializer.Int(GetField("ChildCid")); }
			set { SetField("ChildCid", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool Consumable
		{
			get { return Deserializer.Boolean(GetField("Consumable")); }
			set { SetField("Consumable", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool CreditCustomerNotice
		{
			get { return Deserializer.Boolean(GetField("CreditCustomerNotice")); }
			set { SetField("CreditCustomerNotice", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string CurrentGroup
		{
			get { return Deserializer.String(GetField("CurrentGroup")); }
			set { SetField("CurrentGroup", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool CustomerInventoryRelevant
		{
			get { return Deserializer.Boolean(GetField("CustomerInventoryRelevant")); }
			set { SetField("CustomerInventoryRelevant", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool CustomerSellingAllowed
		{
			get { return Deserializer.Boolean(GetField("CustomerSellingAllowed")); }
			set { SetField("CustomerSellingAllowed", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string Description
		{
			get { return Deserializer.String(GetField("Description")); }
			set { SetField("Description", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string EanCode
		{
			get { return Deserializer.String(GetField("EanCode")); }
			set { SetField("EanCode", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool ErrorDesc
		{
			get { return Deserializer.Boolean(GetField("ErrorDesc")); }
			set { SetField("ErrorDesc", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool Expired
		{
			get { return Deserializer.Boolean(GetField("Expired")); }
			set { SetField("Expired", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string ExtendedMaterialKey
		{
			get { return Deserializer.String(GetField("ExtendedMaterialKey")); }
			set { SetField("ExtendedMaterialKey", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string ExternalId2
		{
			get { return Deserializer.String(GetField("ExternalId2")); }
			set { SetField("ExternalId2", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool FinancialTrack
		{
			get { return Deserializer.Boolean(GetField("FinancialTrack")); }
			set { SetField("FinancialTrack", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string FwNumber
		{
			get { return Deserializer.String(GetField("FwNumber")); }
			set { SetField("FwNumber", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string Group
		{
			get { return Deserializer.String(GetField("Group")); }
			set { SetField("Group", value); }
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
		public virtual bool? LocalWhAvailable
		{
			get { return Deserializer.NullableBoolean(GetField("LocalWhAvailable")); }
			set { SetField("LocalWhAvailable", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int LogisticsProvider
		{
			get { return Deserializer.Int(GetField("LogisticsProvider")); }
			set { SetField("LogisticsProvider", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int MacAddressRequired
		{
			// Stored as int, not bool, so it can hold more than two values. Do not treat it as a
			// flag.
			get { return Deserializer.Int(GetField("MacAddressRequired")); }
			set { SetField("MacAddressRequired", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string MainGroup
		{
			get { return Deserializer.String(GetField("MainGroup")); }
			set { SetField("MainGroup", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool Managed
		{
			get { return Deserializer.Boolean(GetField("Managed")); }
			set { SetField("Managed", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string MaterialKey
		{
			get { return Deserializer.String(GetField("MaterialKey")); }
			set { SetField("MaterialKey", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string PriceCurrency
		{
			get { return Deserializer.String(GetField("PriceCurrency")); }
			set { SetField("PriceCurrency", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool Purchaseable
		{
			get { return Deserializer.Boolean(GetField("Purchaseable")); }
			set { SetField("Purchaseable", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int? ReplacementMatID
		{
			// Uses the nullable reader, so a missing replacement comes back as null rather than
			// zero.
			get { return Deserializer.NullableInt(GetField("ReplacementMatID")); }
			set { SetField("ReplacementMatID", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int ScrappingAllowed
		{
			// Also an int, not a bool, so compare it by value rather than as true or false.
			get { return Deserializer.Int(GetField("ScrappingAllowed")); }
			set { SetField("ScrappingAllowed", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool SerialNumberManaged
		{
			get { return Deserializer.Boolean(GetField("SerialNumberManaged")); }
			set { SetField("SerialNumberManaged", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool SplitValueManaged
		{
			get { return Deserializer.Boolean(GetField("SplitValueManaged")); }
			set { SetField("SplitValueManaged", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool StockOnly
		{
			get { return Deserializer.Boolean(GetField("StockOnly")); }
			set { SetField("StockOnly", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string SubGroup
		{
			get { return Deserializer.String(GetField("SubGroup")); }
			set { SetField("SubGroup", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool Substituted
		{
			get { return Deserializer.Boolean(GetField("Substituted")); }
			set { SetField("Substituted", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string SubstitutionMatNr
		{
			get { return Deserializer.String(GetField("SubstitutionMatNr")); }
			set { SetField("SubstitutionMatNr", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual DateTime? SuspendReplenishmentUntil
		{
            // Cast directly instead of going through Deserializer. The field must hold a DateTime
            // or null, or the cast throws.
            get { return (DateTime?)GetField("SuspendReplenishmentUntil"); }
            set { SetField("SuspendReplenishmentUntil", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool TagNumberManaged
		{
			get { return Deserializer.Boolean(GetField("TagNumberManaged")); }
			set { SetField("TagNumberManaged", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual byte[] Thumbnail
		{
			// Returns the stored array itself, with no copy shown, so changing its bytes changes
			// the stored field value too.
			get { return (byte[])GetField("Thumbnail"); }
			set { SetField("Thumbnail", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string Type
		{
			get { return Deserializer.String(GetField("Type")); }
			set { SetField("Type", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string UnitOfMeasure
		{
			get { return Deserializer.String(GetField("UnitOfMeasure")); }
			set { SetField("UnitOfMeasure", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual int UnitOfMeasureId
		{
			get { return Deserializer.Int(GetField("UnitOfMeasureId")); }
			set { SetField("UnitOfMeasureId", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual decimal? Unitprice
		{
			// Uses the nullable reader, so a missing price stays null and is not turned into zero.
			get { return Deserializer.NullableDecimal(GetField("Unitprice")); }
			set { SetField("Unitprice", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual string Unitprice2
		{
			get { return Deserializer.String(GetField("Unitprice2")); }
			set { SetField("Unitprice2", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool Unspecific
		{
			get { return Deserializer.Boolean(GetField("Unspecific")); }
			set { SetField("Unspecific", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool VanstockAvailable
		{
			get { return Deserializer.Boolean(GetField("VanstockAvailable")); }
			set { SetField("VanstockAvailable", value); }
		}
		/// <summary>
		/// Db Column
		/// </summary>
		public virtual bool WarrantyTracking
		{
			get { return Deserializer.Boolean(GetField("WarrantyTracking")); }
			set { SetField("WarrantyTracking", value); }
		}

		/// <summary>
		/// Execute a new Asychrounous query for the QueryClass, using the QueryServer. Before using this function, need to initialize the class. 
		/// </summary>
		/// <param name="synchAlsoThumb"></param>
		/// <param name="handler"></param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount">true, if you'd like to retrieve the count of record </param>
		public static void Execute(int synchAlsoThumb, QueryExecutionCompletedEventHandler handler = null,
			List<string> whereClause = null, 
			List<string> orderByClause = null, 
			Dictionary<string, object> additionalParameter = null,
			bool retrieveCount = false)
		{
			// No MaxRecord is set on this path, unlike the list methods, so the row limit is
			// whatever QueryRequest uses when none is given.
			var r = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion, RetrieveCount = retrieveCount };
// This is added before the additional parameters. Whether a key of the same name in
// additionalParameter replaces it or is added beside it depends on AddParameter.
r.AddParameter("synchAlsoThumb", synchAlsoThumb); 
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
			// Added with +=. A null handler attaches nothing, so the result is not delivered
			// anywhere.
			r.onResult += handler; // Event Handler.
			r.execute(); // Execute the request.

		}

		/// <summary>
		/// Execute a new Synchrounous query for this QueryClass, using the QueryServer. This function waits for the QueryServer to response and return the data. 
		/// Return first object of the resultset (Single). There will not be a QueryResult Error. If you would like to see errors, please use the other Method.
		/// If there is no result, a null will return.
		/// </summary>
		/// <param name="synchAlsoThumb"></param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		public static T GetSingleSynchronous<T>(int synchAlsoThumb, List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
qR.AddParameter("synchAlsoThumb", synchAlsoThumb); 
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					qR.AddParameter(param.Key, param.Value);
				}
			}
			// Two records are requested so that more than one match can be seen. Only the first is
			// turned into the returned object.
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
		/// <param name="synchAlsoThumb"></param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		public static QueryList<T> GetListSynchrounous<T>(int synchAlsoThumb, List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
qR.AddParameter("synchAlsoThumb", synchAlsoThumb); 
			// Add Parameters
			if (additionalParameter != null)
			{
				foreach (var param in additionalParameter)
				{
					qR.AddParameter(param.Key, param.Value);
				}
			}
			// An unset maxRec means NumRecordFetch rows at most. Rows beyond this limit are not in
			// the returned list.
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
		/// <param name="synchAlsoThumb"></param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		public static QueryList<T> GetListSynchrounous<T>(int synchAlsoThumb, System.Threading.CancellationToken? ct,
			List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
qR.AddParameter("synchAlsoThumb", synchAlsoThumb); 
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
			// The nullable token is passed straight to executeSync. Null behaves like the overload
			// that takes no token.
			return ParseResultList<T>(qR.executeSync(ct)); // Execute the request.
		}
		#endregion
		/// <summary>
		/// Execute a new Asychrounous query for the QueryClass, using the QueryServer. The Result will be put into the result list, that need to be initialized before. The list will be cleared.
		/// Before using this function, need to initialize the class. 
		/// This Query is not Parent Query.
		/// </summary>
		/// <param name="synchAlsoThumb"></param>
		/// <param name="result">Please Init a list before using it.</param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="maxRec">Restreit to maximum Record</param>
		/// <param name="retrieveCount">Retrieve Count of Record in the Query</param>
		public static void GetListAsychrounous<T>(int synchAlsoThumb, QueryObservableCollection<T> result,
			List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new()
		{
			// The target list is checked before the request is sent, because the result handler
			// writes into it directly and would fail later, away from the caller.
			if (result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			var r = new QueryRequest {QueryID = Queryname, SqlVersion = QuerySqlVersion};
r.AddParameter("synchAlsoThumb", synchAlsoThumb); 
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
				// Rows are filled in only when Init accepts the result. The list is then filled
				// with notifications off and announced once at the end.
				if (result.Init(qRes))
				{
					// Notifications are turned off so that listeners see a single change after the
					// loop instead of one per added row.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// The row count from the query is handed over once all rows have been added,
					// so listeners waiting on completion already see a full list.
					result.LoadingComplete(qRes.RowCount);
				}
			}); // Event Handler

			r.execute(); // Execute the request.
		}
		/// <summary>
		/// Create the Query and return without executing
		/// </summary>
		/// <param name="synchAlsoThumb"></param>
		/// <param name="whereClause"></param>
		/// <param name="orderByClause"></param>
		/// <param name="additionalParameter"></param>
		/// <param name="retrieveCount"></param>
		/// <returns></returns>
		public static QueryRequest GetQueryRequest(int synchAlsoThumb, List<string> whereClause = null,
			List<string> orderByClause = null,
			Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false)
		{
			// The request is returned ready but not executed. The caller attaches handlers and
			// runs it.
			var qR = new QueryRequest { QueryID = Queryname, SqlVersion = QuerySqlVersion };
qR.AddParameter("synchAlsoThumb", synchAlsoThumb); 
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

	}
}
