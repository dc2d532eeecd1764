/*
 * Maps the rows of the query named by Queryname onto typed properties that are read and written
 * through a per-row field store, and implements IQrDeliveryNote alongside BaseClass. The static
 * members all start from a new QueryRequest carrying that query ID, SQL version 0, any extra
 * parameters and the optional where and order-by clauses. From there they differ only in how the
 * request runs. It can run asynchronously with results through onResult, or synchronously with the
 * result parsed into one object or a QueryList. GetQueryRequest returns it without running it at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.logistics.delivery
{
	// Query-based class: MOT.Sql.logistics.delivery.QrDeliveryNote
	public class QrDeliveryNote : BaseClass, IQrDeliveryNote
	{
		const String Queryname = "FENTEVEX.Sql.logistics.delivery.QrDeliveryNote";
		const int QuerySqlVersion = 0;

		/// <summary>
		/// String columns go through Deserializer.String and int columns through Deserializer.Int,
		/// and the comment after each name gives the column type and whether it may be null.
		/// </summary>
		public virtual String barcode					/* varchar: true*/
		{ get { return Deserializer.String(GetField("barcode")); } set { SetField("barcode", value); } }
		
		public virtual int deststlocid					/* integer: false*/
		{ get { return Deserializer.Int(GetField("deststlocid")); } set { SetField("deststlocid", value); } }
		
		public virtual String deststlocname					/* varchar: false*/
		{ get { return Deserializer.String(GetField("deststlocname")); } set { SetField("deststlocname", value); } }
		
		/// <summary>
		/// Unlike the other properties, this one casts the stored object directly to DateTime?
		/// without Deserializer. A stored null reads back as null and a boxed DateTime as its
		/// value, while any other stored type throws InvalidCastException.
		/// </summary>
		public virtual DateTime? expecteddeliverydate					/* timestamp without time zone: true*/
		{ get { return (DateTime?)GetField("expecteddeliverydate"); } set { SetField("expecteddeliverydate", value); } }
		
		public virtual String externalid					/* varchar: true*/
		{ get { return Deserializer.String(GetField("externalid")); } set { SetField("externalid", value); } }
		
		public virtual String externalid2					/* varchar: true*/
		{ get { return Deserializer.String(GetField("externalid2")); } set { SetField("externalid2", value); } }
		
		public virtual int id					/* integer: false*/
		{ get { return Deserializer.Int(GetField("id")); } set { SetField("id", value); } }
		
		public virtual int srcstlocid					/* integer: false*/
		{ get { return Deserializer.Int(GetField("srcstlocid")); } set { SetField("srcstlocid", value); } }
		
		public virtual String srcstlocname					/* varchar: false*/
		{ get { return Deserializer.String(GetField("srcstlocname")); } set { SetField("srcstlocname", value); } }
		
		public virtual int state					/* integer: false*/
		{ get { return Deserializer.Int(GetField("state")); } set { SetField("state", value); } }
		

		/// <summary>
		/// MaxRecord stays at whatever QueryRequest starts with, unlike in the list helpers. The
		/// handler goes straight to onResult, so with the default null this call attaches no
		/// callback.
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
			// Each entry of a non-null dictionary is passed to AddParameter with its key and value
			// unchanged; a null dictionary adds nothing.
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
			// A fixed cap of two rows, independent of NumRecordFetch, limits what
			// ParseSingleResult receives to produce its single T.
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
			// maxRec falls back to NumRecordFetch only when it is null; for example, null takes
			// the inherited default and 20 asks for 20.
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
			// Passing the nullable token through to executeSync is the sole change from the
			// overload above.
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
			// A null collection throws with a translated message before any request is built.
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
				
			// If Init(qRes) returns false, nothing is added. Otherwise each row that getNext()
			// yields is parsed into a T and added while CollectionChangedActive is false. After
			// the loop the flag is set back to true, NotifyCollectionChanged is called once, and
			// LoadingComplete receives the row count.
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
		/// Returns the fully configured request without executing it, so the caller chooses
		/// execute() or executeSync() and attaches any handler first.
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
