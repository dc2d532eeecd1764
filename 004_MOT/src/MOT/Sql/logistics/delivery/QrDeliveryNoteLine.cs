/*
 * Exposes each row of the query named by Queryname as a set of typed properties over a per-row
 * field store, implementing IQrDeliveryNoteLine, and provides static helpers to run that query.
 * Each helper creates its own QueryRequest, sets the query ID and SQL version from the constants,
 * adds the extra parameters and attaches the optional where and order-by lists before running it.
 * Execute and GetListAsychrounous finish through the onResult event and the synchronous helpers
 * through executeSync(). GetQueryRequest leaves running to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.logistics.delivery
{
	// Query-based class: MOT.Sql.logistics.delivery.QrDeliveryNoteLine
	public class QrDeliveryNoteLine : BaseClass, IQrDeliveryNoteLine
	{
		const String Queryname = "FENTEVEX.Sql.logistics.delivery.QrDeliveryNoteLine";
		const int QuerySqlVersion = 0;

		/// <summary>
		/// Properties read by column name through GetField and write through SetField, and the
		/// Deserializer method used matches each property's C# type.
		/// </summary>
		public virtual String comment					/* varchar: true*/
		{ get { return Deserializer.String(GetField("comment")); } set { SetField("comment", value); } }
		
		public virtual int deliverynoteid					/* integer: false*/
		{ get { return Deserializer.Int(GetField("deliverynoteid")); } set { SetField("deliverynoteid", value); } }
		
		public virtual int demandlineid					/* integer: true*/
		{ get { return Deserializer.Int(GetField("demandlineid")); } set { SetField("demandlineid", value); } }
		
		/// <summary>
		/// Read through Deserializer.Boolean; this is the only bool column in this row type.
		/// </summary>
		public virtual bool dmdcancelled					/* boolean: false*/
		{ get { return Deserializer.Boolean(GetField("dmdcancelled")); } set { SetField("dmdcancelled", value); } }
		
		public virtual int expectedqty					/* integer: false*/
		{ get { return Deserializer.Int(GetField("expectedqty")); } set { SetField("expectedqty", value); } }
		
		public virtual String expectedsn					/* varchar: true*/
		{ get { return Deserializer.String(GetField("expectedsn")); } set { SetField("expectedsn", value); } }
		
		public virtual int id					/* integer: false*/
		{ get { return Deserializer.Int(GetField("id")); } set { SetField("id", value); } }
		
		public virtual int linenr					/* integer: false*/
		{ get { return Deserializer.Int(GetField("linenr")); } set { SetField("linenr", value); } }
		
		public virtual int material_id					/* integer: false*/
		{ get { return Deserializer.Int(GetField("material_id")); } set { SetField("material_id", value); } }
		
		/// <summary>
		/// The only property typed int?, read with Deserializer.NullableInt in line with its
		/// nullable column.
		/// </summary>
		public virtual int? receivedqty					/* integer: true*/
		{ get { return Deserializer.NullableInt(GetField("receivedqty")); } set { SetField("receivedqty", value); } }
		

		/// <summary>
		/// Starts the query and returns as soon as execute() does; rows go only to handler. No
		/// MaxRecord is set, so the limit is QueryRequest's starting value.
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
			// At most two rows are fetched regardless of NumRecordFetch, and ParseSingleResult
			// builds the single T from that result.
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
			// ?? substitutes only for null: a null maxRec gives NumRecordFetch, maxRec 5 gives 5,
			// and a zero or negative value is passed on unchanged.
			qR.MaxRecord = maxRec ?? NumRecordFetch;
			qR.AdditionalClause = whereClause;
			qR.AdditionalOrder = orderByClause;
			qR.RetrieveCount = retrieveCount;
			var qRes = qR.executeSync();
			return BaseClass.ParseResultList<T>(qRes);
		}
		
		/// <summary>
		/// Here the token is a required first parameter, which keeps this overload distinct from
		/// the one above; it is handed to executeSync(ct).
		/// </summary>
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
			// Throws a general Exception with a translated message when result is null, before the
			// request exists.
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
				
			// The callback fills result only when Init(qRes) returns true. Rows are parsed into T
			// one per getNext() and added with CollectionChangedActive off. The flag is then
			// switched on again, one NotifyCollectionChanged call follows, and LoadingComplete
			// gets qRes.RowCount, even when no rows came back.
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
		/// Builds the request exactly as the list helpers do, but returns it unexecuted and with no
		/// onResult subscriber.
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
