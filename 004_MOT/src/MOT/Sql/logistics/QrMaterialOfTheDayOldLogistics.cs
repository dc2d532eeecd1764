/*
 * Presents each row of the query named by Queryname as an object whose properties read and write a
 * per-row field store, and provides static ways to run that query. Every static helper builds a
 * fresh QueryRequest the same way: the two constants set query ID and SQL version, each
 * additionalParameter entry becomes a parameter, and optional where and order-by lists are
 * attached. Execute and GetListAsychrounous start the request with execute() and receive rows
 * through onResult. The synchronous helpers block on executeSync() and parse what it returns, and
 * GetQueryRequest returns the request without running it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.logistics
{
	// Query-based class: MOT.Sql.logistics.QrMaterialOfTheDayOldLogistics
	public class QrMaterialOfTheDayOldLogistics : BaseClass
	{
		/// <summary>
		/// Every helper copies this into QueryID, so this one value decides which query all of them
		/// run.
		/// </summary>
		const String Queryname = "FENTEVEX.Sql.logistics.QrMaterialOfTheDayOldLogistics";
		const int QuerySqlVersion = 0;

		/// <summary>
		/// Each property fetches its column by name with GetField, converts it through
		/// Deserializer, and stores writes with SetField. The trailing comment records the column
		/// type and nullability, and the string key must match the result column exactly.
		/// </summary>
		public virtual String Cat6					/* varchar: false*/
		{ get { return Deserializer.String(GetField("Cat6")); } set { SetField("Cat6", value); } }
		
		public virtual String Cat8					/* varchar: false*/
		{ get { return Deserializer.String(GetField("Cat8")); } set { SetField("Cat8", value); } }
		
		public virtual String Description					/* varchar: false*/
		{ get { return Deserializer.String(GetField("Description")); } set { SetField("Description", value); } }
		
		public virtual int MaterialId					/* integer: false*/
		{ get { return Deserializer.Int(GetField("MaterialId")); } set { SetField("MaterialId", value); } }
		
		public virtual String MaterialKey					/* varchar: false*/
		{ get { return Deserializer.String(GetField("MaterialKey")); } set { SetField("MaterialKey", value); } }
		
		public virtual int Quantity					/* integer: false*/
		{ get { return Deserializer.Int(GetField("Quantity")); } set { SetField("Quantity", value); } }
		
		public virtual String SerialNumber					/* varchar: false*/
		{ get { return Deserializer.String(GetField("SerialNumber")); } set { SetField("SerialNumber", value); } }
		
		public virtual int TaskId					/* integer: false*/
		{ get { return Deserializer.Int(GetField("TaskId")); } set { SetField("TaskId", value); } }
		
		public virtual String UnitOfMeasure					/* varchar: false*/
		{ get { return Deserializer.String(GetField("UnitOfMeasure")); } set { SetField("UnitOfMeasure", value); } }
		
		public virtual int UsedQTY					/* integer: false*/
		{ get { return Deserializer.Int(GetField("UsedQTY")); } set { SetField("UsedQTY", value); } }
		
		public virtual int VanQuantity					/* integer: false*/
		{ get { return Deserializer.Int(GetField("VanQuantity")); } set { SetField("VanQuantity", value); } }
		

		/// <summary>
		/// Results reach the caller only through handler. MaxRecord is left unset here, so the row
		/// limit is whatever a new QueryRequest starts with. Adding a null handler to onResult
		/// leaves the event unchanged, so the query still runs with no subscriber from this call.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null,
								   List<string> whereClause = null,
								   List<string> orderByClause = null,
								   Dictionary<string, object> additionalParameter = null,
								   bool retrieveCount = false)
		{
			var qR = new QueryRequest();
			qR.QueryID = Queryname;
			qR.SqlVersion = QuerySqlVersion;
			qR.RetrieveCount = retrieveCount;
			if (additionalParameter!=null) {
				foreach(var aP in additionalParameter) {
					qR.AddParameter(aP.Key, aP.Value);
				}
			}
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.onResult += handler;
			qR.execute();
		}
		


		public static T GetSingleSynchronous<T>(List<string> whereClause = null,
											List<string> orderByClause = null,
											Dictionary<string, object> additionalParameter = null,
											bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest();
			qR.QueryID = Queryname;
			qR.SqlVersion = QuerySqlVersion;
			if (additionalParameter!=null) {
				foreach(var aP in additionalParameter) {
					qR.AddParameter(aP.Key, aP.Value);
				}
			}
			// At most two rows are requested however many match, and there is no maxRec parameter
			// to raise that; ParseSingleResult then reduces the result to one T.
			qR.MaxRecord = 2;
			qR.RetrieveCount = retrieveCount;
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			var qRes = qR.executeSync();
			return BaseClass.ParseSingleResult<T>(qRes);
		}

		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null,
														List<string> orderByClause = null,
														Dictionary<string, object> additionalParameter = null,
														int? maxRec = null,
														bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest();
			qR.QueryID = Queryname;
			qR.SqlVersion = QuerySqlVersion;
			if (additionalParameter!=null) {
				foreach(var aP in additionalParameter) {
					qR.AddParameter(aP.Key, aP.Value);
				}
			}
			// The ?? replaces only null: a null maxRec takes the inherited NumRecordFetch, 50 asks
			// for 50, and 0 is passed on as 0.
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.RetrieveCount = retrieveCount;
			var qRes = qR.executeSync();
			return BaseClass.ParseResultList<T>(qRes);
		}
		
		public static QueryList<T> GetListSynchrounous<T>( CancellationToken? ct,
														List<string> whereClause = null,
														List<string> orderByClause = null,
														Dictionary<string, object> additionalParameter = null,
														int? maxRec = null,
														bool retrieveCount = false) where T : BaseClass, new()
		{
			var qR = new QueryRequest();
			qR.QueryID = Queryname;
			qR.SqlVersion = QuerySqlVersion;
			if (additionalParameter!=null) {
				foreach(var aP in additionalParameter) {
					qR.AddParameter(aP.Key, aP.Value);
				}
			}
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.RetrieveCount = retrieveCount;
			// The only difference from the overload above is that the token, which may be null, is
			// handed to executeSync(ct).
			var qRes = qR.executeSync(ct);
			return BaseClass.ParseResultList<T>(qRes);
		}
		
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,
											List<string> whereClause = null,
											List<string> orderByClause = null,
											Dictionary<string, object> additionalParameter = null,
											int? maxRec = null,
											bool retrieveCount = false) where T : BaseClass, new()
		{
			// This check runs before any request exists, so a missing collection throws here in
			// the caller instead of inside the result callback.
			if (result == null) {
				throw new Exception(
					MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			var qR = new QueryRequest();
			qR.QueryID = Queryname;
			qR.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (var aP in additionalParameter) {
					qR.AddParameter(aP.Key, aP.Value);
				}
			}
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			qR.RetrieveCount = retrieveCount;
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
				
			// Rows are added only when result.Init(qRes) returns true. The adds sit between
			// setting CollectionChangedActive to false and back to true, and then one
			// NotifyCollectionChanged call and LoadingComplete with qRes.RowCount follow. With
			// zero rows the loop never runs, but both calls still happen.
			qR.onResult += qRes => {
				if (result.Init(qRes)) {
					result.CollectionChangedActive = false;
					while(qRes.getNext())
					 {
						result.Add(BaseClass.ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qR.execute();
		}

		/// <summary>
		/// The request is configured exactly like the list helpers but is not executed and has no
		/// handler attached; the caller subscribes to onResult and calls execute() or executeSync()
		/// itself.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null,
											List<string> orderByClause = null,
											Dictionary<string, object> additionalParameter = null,
											int? maxRec = null,
											bool retrieveCount = false)
		{
			var qR = new QueryRequest();
			qR.QueryID = Queryname;
			qR.SqlVersion = QuerySqlVersion;
			if (additionalParameter!=null) {
				foreach(var aP in additionalParameter) {
					qR.AddParameter(aP.Key, aP.Value);
				}
			}
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.RetrieveCount = retrieveCount;
			return qR;
		}
	}
}
