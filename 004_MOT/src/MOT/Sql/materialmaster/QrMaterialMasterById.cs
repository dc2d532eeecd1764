/*
 * Wraps one row of the material master query as a typed object that also implements
 * IMaterialMaster, and provides static helpers to run that query. Most properties read a named
 * field from the BaseClass store through GetField and a Deserializer conversion, and write it back
 * with SetField under the same key. SuspendReplenishmentUntil and Thumbnail instead cast the raw
 * field. Each helper builds a QueryRequest from Queryname and QuerySqlVersion, adds the ids array
 * and the synchAlsoThumb flag, then appends any extra parameters. The helpers then run the request
 * asynchronously, run it synchronously into T, fill an observable collection, or return it
 * unexecuted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using EvviRel;
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using MCommunication = MOT.Communication.Datatypes;
namespace MOT.Sql.materialmaster{ 
	   /// <summary>
	   /// The public virtual properties are what IMaterialMaster can bind to, so renaming or
	   /// retyping one can break that implementation if the interface declares it.
	   /// </summary>
	   public class QrMaterialMasterById: BaseClass, MCommunication.Warehousing.Materials.IMaterialMaster
	   {
		   /// <summary>
		   /// Sent as QueryID by every helper; it is the namespace-qualified class name.
		   /// </summary>
		   private const string Queryname = "MOT.Sql.materialmaster.QrMaterialMasterById";
		   /// <summary>
		   /// Version 6 is sent as SqlVersion on every request built in this class, so a change
		   /// here affects all helpers together.
		   /// </summary>
		   private const int QuerySqlVersion = 6;
		   /// <summary>
		   /// Boolean fields go through Deserializer.Boolean and are not nullable;
		   /// CentralWhAvailable and LocalWhAvailable use NullableBoolean instead.
		   /// </summary>
		   public virtual bool ActivateWhenNoStock
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("ActivateWhenNoStock"));
				}
		 		set
		   		{
			 		SetField("ActivateWhenNoStock", value);
				}
		  	}
		   public virtual bool Active
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("Active"));
				}
		 		set
		   		{
			 		SetField("Active", value);
				}
		  	}
		   /// <summary>
		   /// The AddInfo fields are all strings, and each getter and setter pair uses its own key.
		   /// They appear in string-sorted order, so AddInfo10 to AddInfo13 come before AddInfo2.
		   /// </summary>
		   public virtual string AddInfo1
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo1"));
				}
		 		set
		   		{
			 		SetField("AddInfo1", value);
				}
		  	}
		   public virtual string AddInfo10
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo10"));
				}
		 		set
		   		{
			 		SetField("AddInfo10", value);
				}
		  	}
		   public virtual string AddInfo11
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo11"));
				}
		 		set
		   		{
			 		SetField("AddInfo11", value);
				}
		  	}
		   public virtual string AddInfo12
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo12"));
				}
		 		set
		   		{
			 		SetField("AddInfo12", value);
				}
		  	}
		   public virtual string AddInfo13
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo13"));
				}
		 		set
		   		{
			 		SetField("AddInfo13", value);
				}
		  	}
		   public virtual string AddInfo2
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo2"));
				}
		 		set
		   		{
			 		SetField("AddInfo2", value);
				}
		  	}
		   public virtual string AddInfo3
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo3"));
				}
		 		set
		   		{
			 		SetField("AddInfo3", value);
				}
		  	}
		   public virtual string AddInfo4
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo4"));
				}
		 		set
		   		{
			 		SetField("AddInfo4", value);
				}
		  	}
		   public virtual string AddInfo5
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo5"));
				}
		 		set
		   		{
			 		SetField("AddInfo5", value);
				}
		  	}
		   public virtual string AddInfo6
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo6"));
				}
		 		set
		   		{
			 		SetField("AddInfo6", value);
				}
		  	}
		   public virtual string AddInfo7
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo7"));
				}
		 		set
		   		{
			 		SetField("AddInfo7", value);
				}
		  	}
		   public virtual string AddInfo8
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo8"));
				}
		 		set
		   		{
			 		SetField("AddInfo8", value);
				}
		  	}
		   public virtual string AddInfo9
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AddInfo9"));
				}
		 		set
		   		{
			 		SetField("AddInfo9", value);
				}
		  	}
		   public virtual string AdditionalDescription
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("AdditionalDescription"));
				}
		 		set
		   		{
			 		SetField("AdditionalDescription", value);
				}
		  	}
		   public virtual bool BackflowTracing
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("BackflowTracing"));
				}
		 		set
		   		{
			 		SetField("BackflowTracing", value);
				}
		  	}
		   public virtual bool BatchNrManaged
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("BatchNrManaged"));
				}
		 		set
		   		{
			 		SetField("BatchNrManaged", value);
				}
		  	}
		   /// <summary>
		   /// Read with Deserializer.Int, so the property type is a plain int and never null.
		   /// </summary>
		   public virtual int BoId
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("BoId"));
				}
		 		set
		   		{
			 		SetField("BoId", value);
				}
		  	}
		   /// <summary>
		   /// Nullable, so a caller can tell an absent value apart from false.
		   /// </summary>
		   public virtual bool? CentralWhAvailable
		   {
		  		get
		   		{
		 			return Deserializer.NullableBoolean(this.GetField("CentralWhAvailable"));
				}
		 		set
		   		{
			 		SetField("CentralWhAvailable", value);
				}
		  	}
		   public virtual int ChildCid
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("ChildCid"));
				}
		 		set
		   		{
			 		SetField("ChildCid", value);
				}
		  	}
		   public virtual bool Consumable
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("Consumable"));
				}
		 		set
		   		{
			 		SetField("Consumable", value);
				}
		  	}
		   public virtual bool CreditCustomerNotice
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("CreditCustomerNotice"));
				}
		 		set
		   		{
			 		SetField("CreditCustomerNotice", value);
				}
		  	}
		   public virtual string CurrentGroup
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("CurrentGroup"));
				}
		 		set
		   		{
			 		SetField("CurrentGroup", value);
				}
		  	}
		   public virtual bool CustomerInventoryRelevant
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("CustomerInventoryRelevant"));
				}
		 		set
		   		{
			 		SetField("CustomerInventoryRelevant", value);
				}
		  	}
		   public virtual bool CustomerSellingAllowed
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("CustomerSellingAllowed"));
				}
		 		set
		   		{
			 		SetField("CustomerSellingAllowed", value);
				}
		  	}
		   public virtual string Description
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("Description"));
				}
		 		set
		   		{
			 		SetField("Description", value);
				}
		  	}
		   public virtual string EanCode
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("EanCode"));
				}
		 		set
		   		{
			 		SetField("EanCode", value);
				}
		  	}
		   /// <summary>
		   /// Despite its name, this is read and written as a boolean field.
		   /// </summary>
		   public virtual bool ErrorDesc
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("ErrorDesc"));
				}
		 		set
		   		{
			 		SetField("ErrorDesc", value);
				}
		  	}
		   public virtual bool Expired
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("Expired"));
				}
		 		set
		   		{
			 		SetField("Expired", value);
				}
		  	}
		   public virtual string ExtendedMaterialKey
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("ExtendedMaterialKey"));
				}
		 		set
		   		{
			 		SetField("ExtendedMaterialKey", value);
				}
		  	}
		   public virtual string ExternalId2
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("ExternalId2"));
				}
		 		set
		   		{
			 		SetField("ExternalId2", value);
				}
		  	}
		   public virtual bool FinancialTrack
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("FinancialTrack"));
				}
		 		set
		   		{
			 		SetField("FinancialTrack", value);
				}
		  	}
		   public virtual string FwNumber
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("FwNumber"));
				}
		 		set
		   		{
			 		SetField("FwNumber", value);
				}
		  	}
		   public virtual string Group
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("Group"));
				}
		 		set
		   		{
			 		SetField("Group", value);
				}
		  	}
		   /// <summary>
		   /// Identity value read as a non-nullable int; it is distinct from the ids array
		   /// parameter the query helpers send.
		   /// </summary>
		   public virtual int Id
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("Id"));
				}
		 		set
		   		{
			 		SetField("Id", value);
				}
		  	}
		   public virtual bool? LocalWhAvailable
		   {
		  		get
		   		{
		 			return Deserializer.NullableBoolean(this.GetField("LocalWhAvailable"));
				}
		 		set
		   		{
			 		SetField("LocalWhAvailable", value);
				}
		  	}
		   public virtual int LogisticsProvider
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("LogisticsProvider"));
				}
		 		set
		   		{
			 		SetField("LogisticsProvider", value);
				}
		  	}
		   /// <summary>
		   /// Converted with Deserializer.Int, not Boolean, so callers get an int value.
		   /// </summary>
		   public virtual int MacAddressRequired
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("MacAddressRequired"));
				}
		 		set
		   		{
			 		SetField("MacAddressRequired", value);
				}
		  	}
		   public virtual string MainGroup
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("MainGroup"));
				}
		 		set
		   		{
			 		SetField("MainGroup", value);
				}
		  	}
		   public virtual bool Managed
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("Managed"));
				}
		 		set
		   		{
			 		SetField("Managed", value);
				}
		  	}
		   public virtual string MaterialKey
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("MaterialKey"));
				}
		 		set
		   		{
			 		SetField("MaterialKey", value);
				}
		  	}
		   public virtual string PriceCurrency
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("PriceCurrency"));
				}
		 		set
		   		{
			 		SetField("PriceCurrency", value);
				}
		  	}
		   public virtual bool Purchaseable
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("Purchaseable"));
				}
		 		set
		   		{
			 		SetField("Purchaseable", value);
				}
		  	}
		   /// <summary>
		   /// Nullable int read through Deserializer.NullableInt.
		   /// </summary>
		   public virtual int? ReplacementMatID
		   {
		  		get
		   		{
		 			return Deserializer.NullableInt(this.GetField("ReplacementMatID"));
				}
		 		set
		   		{
			 		SetField("ReplacementMatID", value);
				}
		  	}
		   /// <summary>
		   /// Stored and read as an int, like MacAddressRequired, rather than as a boolean.
		   /// </summary>
		   public virtual int ScrappingAllowed
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("ScrappingAllowed"));
				}
		 		set
		   		{
			 		SetField("ScrappingAllowed", value);
				}
		  	}
		   public virtual bool SerialNumberManaged
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("SerialNumberManaged"));
				}
		 		set
		   		{
			 		SetField("SerialNumberManaged", value);
				}
		  	}
		   public virtual bool SplitValueManaged
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("SplitValueManaged"));
				}
		 		set
		   		{
			 		SetField("SplitValueManaged", value);
				}
		  	}
		   public virtual bool StockOnly
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("StockOnly"));
				}
		 		set
		   		{
			 		SetField("StockOnly", value);
				}
		  	}
		   public virtual string SubGroup
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("SubGroup"));
				}
		 		set
		   		{
			 		SetField("SubGroup", value);
				}
		  	}
		   public virtual bool Substituted
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("Substituted"));
				}
		 		set
		   		{
			 		SetField("Substituted", value);
				}
		  	}
		   public virtual string SubstitutionMatNr
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("SubstitutionMatNr"));
				}
		 		set
		   		{
			 		SetField("SubstitutionMatNr", value);
				}
		  	}
		   /// <summary>
		   /// Unlike most properties, this casts the raw field directly instead of using
		   /// Deserializer. A null field gives null, and any stored value that is not a boxed
		   /// DateTime throws InvalidCastException.
		   /// </summary>
		   public virtual System.DateTime? SuspendReplenishmentUntil
		   {
		  		get
		   		{
		 			return (System.DateTime?)(this.GetField("SuspendReplenishmentUntil"));
				}
		 		set
		   		{
			 		SetField("SuspendReplenishmentUntil", value);
				}
		  	}
		   public virtual bool TagNumberManaged
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("TagNumberManaged"));
				}
		 		set
		   		{
			 		SetField("TagNumberManaged", value);
				}
		  	}
		   /// <summary>
		   /// Also a direct cast: a null field returns null, and a value of another type throws
		   /// InvalidCastException. The getter returns the stored array reference itself.
		   /// </summary>
		   public virtual byte[] Thumbnail
		   {
		  		get
		   		{
		 			return (byte[])(this.GetField("Thumbnail"));
				}
		 		set
		   		{
			 		SetField("Thumbnail", value);
				}
		  	}
		   public virtual string Type
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("Type"));
				}
		 		set
		   		{
			 		SetField("Type", value);
				}
		  	}
		   public virtual string UnitOfMeasure
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("UnitOfMeasure"));
				}
		 		set
		   		{
			 		SetField("UnitOfMeasure", value);
				}
		  	}
		   public virtual int UnitOfMeasureId
		   {
		  		get
		   		{
		 			return Deserializer.Int(this.GetField("UnitOfMeasureId"));
				}
		 		set
		   		{
			 		SetField("UnitOfMeasureId", value);
				}
		  	}
		   /// <summary>
		   /// Read as a nullable decimal, while Unitprice2 below is read as a string.
		   /// </summary>
		   public virtual decimal? Unitprice
		   {
		  		get
		   		{
		 			return Deserializer.NullableDecimal(this.GetField("Unitprice"));
				}
		 		set
		   		{
			 		SetField("Unitprice", value);
				}
		  	}
		   /// <summary>
		   /// Converted with Deserializer.String, so it carries text, not a number.
		   /// </summary>
		   public virtual string Unitprice2
		   {
		  		get
		   		{
		 			return Deserializer.String(this.GetField("Unitprice2"));
				}
		 		set
		   		{
			 		SetField("Unitprice2", value);
				}
		  	}
		   public virtual bool Unspecific
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("Unspecific"));
				}
		 		set
		   		{
			 		SetField("Unspecific", value);
				}
		  	}
		   public virtual bool VanstockAvailable
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("VanstockAvailable"));
				}
		 		set
		   		{
			 		SetField("VanstockAvailable", value);
				}
		  	}
		   public virtual bool WarrantyTracking
		   {
		  		get
		   		{
		 			return Deserializer.Boolean(this.GetField("WarrantyTracking"));
				}
		 		set
		   		{
			 		SetField("WarrantyTracking", value);
				}
		  	}
		   /// <summary>
		   /// Runs the query asynchronously; only handler, attached to onResult before execute,
		   /// receives the result. MaxRecord is not set here, so it keeps the QueryRequest starting
		   /// value rather than NumRecordFetch. A null handler subscribes nothing, and the query
		   /// still runs.
		   /// </summary>
		   public static void Execute(int[] ids, int synchAlsoThumb, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, 
		   	List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null , bool retrieveCount = false)
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	// The whole array goes in as one parameter. For example, ids {3, 7} adds a single
		   	// entry named ids holding both values.
		   	query.AddParameter("ids", ids);
		   	// Sent as an int under synchAlsoThumb alongside ids. Every helper in this class adds
		   	// both parameters in this order.
		   	query.AddParameter("synchAlsoThumb", synchAlsoThumb);
		   	query.RetrieveCount = retrieveCount;
			// Extra parameters come after ids and synchAlsoThumb, in dictionary enumeration order;
			// a null dictionary adds nothing.
			if (additionalParameter != null)
			{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
			}
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		   	query.onResult += handler;
			query.execute();
		   }
		   /// <summary>
		   /// Blocks on executeSync and hands the rows to ParseSingleResult, which produces one T.
		   /// </summary>
		   public static T GetSingleSynchronous<T>(int[] ids, int synchAlsoThumb, 
		   	List<string> whereClause = null, List<string> orderByClause = null,
		   	Dictionary<string, object> additionalParameter = null,  bool retrieveCount = false) where T : BaseClass, new()
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("ids", ids);
		   	query.AddParameter("synchAlsoThumb", synchAlsoThumb);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}

			// Two rows are requested rather than one, so the result given to ParseSingleResult can
			// show that more than one row matched.
			query.MaxRecord = 2;
		 	query.RetrieveCount = retrieveCount;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
			return BaseClass.ParseSingleResult<T>(query.executeSync());
		   }
		   /// <summary>
		   /// Synchronous list fetch; the overload below builds the same request and adds a
		   /// cancellation token.
		   /// </summary>
		   public static QueryList<T> GetListSynchrounous<T>(int[] ids, int synchAlsoThumb, 
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("ids", ids);
		   	query.AddParameter("synchAlsoThumb", synchAlsoThumb);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	// The cap is maxRec when given, otherwise the inherited NumRecordFetch. For example,
		   	// maxRec 10 caps the fetch at 10 rows, and null falls back to NumRecordFetch.
		   	query.MaxRecord = maxRec??NumRecordFetch;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		 	query.RetrieveCount = retrieveCount;
		   	return BaseClass.ParseResultList<T>(query.executeSync());
		   }
		   /// <summary>
		   /// Same request as the overload above; ct is nullable, and whatever is passed goes
		   /// straight to executeSync.
		   /// </summary>
		   public static QueryList<T> GetListSynchrounous<T>(int[] ids, int synchAlsoThumb, CancellationToken? ct,
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null , bool retrieveCount = false) where T : BaseClass, new()
		   {
		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("ids", ids);
		   	query.AddParameter("synchAlsoThumb", synchAlsoThumb);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	query.MaxRecord = maxRec??NumRecordFetch;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		 	query.RetrieveCount = retrieveCount;
		   	// Only this call differs from the other synchronous list overload: the token reaches
		   	// executeSync.
		   	return BaseClass.ParseResultList<T>(query.executeSync(ct));
		   }
	   		/// <summary>
	   		/// Returns as soon as execute is called. Rows reach the caller-owned collection later,
	   		/// in the onResult callback, so callers must not read it as complete on return.
	   		/// </summary>
	   		public static void GetListAsychrounous<T>(int[] ids, int synchAlsoThumb, QueryObservableCollection<T> result,
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		   {

		   	// Throws before building any request, so no query is sent when there is nowhere to put
		   	// its rows.
		   	if (result == null)
		   	{
		   		throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
		   	}

		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		   	query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("ids", ids);
		   	query.AddParameter("synchAlsoThumb", synchAlsoThumb);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	query.MaxRecord = maxRec??NumRecordFetch;
		 	query.RetrieveCount = retrieveCount;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		   	// The handler closes over result, so the same collection instance receives the rows
		   	// whenever the query completes.
		   	query.onResult += (QueryResult qRes) =>
			{
				// Rows are added only when Init accepts this result.
				if (result.Init(qRes))
				{
					// The flag stays off while every row is added, then is switched back on before
					// the single explicit NotifyCollectionChanged call.
					result.CollectionChangedActive = false;
					while (qRes.getNext())
					{
						// Each row is parsed into a new T at the reader's current position, which
						// getNext has just advanced.
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// RowCount is reported last, after the notification. It is read from the
					// result rather than counted from the rows added.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			query.execute();
		   }
	   		/// <summary>
	   		/// Builds the same request as GetListSynchrounous without running it, so the caller can
	   		/// execute it or adjust it first. Parameters, cap, clauses and RetrieveCount are set
	   		/// exactly as in the list helpers.
	   		/// </summary>
	   		public static QueryRequest GetQueryRequest(int[] ids, int synchAlsoThumb,
		   	List<string> whereClause = null, List<string> orderByClause = null, 
		   	Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		   {

		   	QueryRequest query = new QueryRequest();
		   	query.QueryID = Queryname;
		    query.SqlVersion = QuerySqlVersion;
		   	query.AddParameter("ids", ids);
		   	query.AddParameter("synchAlsoThumb", synchAlsoThumb);
		   	if (additionalParameter != null)
		   	{
				foreach (KeyValuePair<string, object> kvp in additionalParameter)
				{
					query.AddParameter(kvp.Key, kvp.Value);
				}
		   	}
		   	// The maxRec argument takes precedence; when null, NumRecordFetch from BaseClass
		   	// applies.
		   	query.MaxRecord = maxRec??NumRecordFetch;
		   	query.AdditionalClause = whereClause;
		   	query.AdditionalOrder = orderByClause;
		   	query.RetrieveCount = retrieveCount;
		   	return query;
		   }

         
  }
}
