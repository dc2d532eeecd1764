/*
 * Typed row wrapper and query launcher for the query "MOT.Sql.sync.QrMlogisticsAlerts" at SQL
 * version 1. Each property reads or writes one named field through the inherited GetField/SetField
 * store, converting ints and strings with Deserializer on the way out. Every static method builds
 * a fresh QueryRequest in the same steps: query id and version, the required filterByUserBo
 * parameter, any extra parameters, the where and order clauses, a row limit and the count flag.
 * The methods differ only in how that request is run and its result parsed: callback, blocking
 * single row, blocking list, observable collection, or returned unexecuted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using MOT.Query;

namespace MOT.Sql.sync {
#region DataBase
	public class QrMlogisticsAlerts: BaseClass {
		/// <summary>
		/// Sent as QueryID by every method below together with QuerySqlVersion, so the two together
		/// select the query that runs.
		/// </summary>
		private const string Queryname = "MOT.Sql.sync.QrMlogisticsAlerts";
		private const int QuerySqlVersion = 1;
		
		#region Properties
		#region AddInfo1 string non nullable
		public virtual string AddInfo1 {
			get {
				// The string comes from the field via Deserializer rather than a plain cast.
				return Deserializer.String(GetField("AddInfo1"));
			}
			set {
				SetField("AddInfo1", value);
			}
		}
		#endregion
		#region AlertId int non nullable
		public virtual int AlertId {
			get {
				return Deserializer.Int(GetField("AlertId"));
			}
			set {
				SetField("AlertId", value);
			}
		}
		#endregion
		#region AlertMessage string non nullable
		public virtual string AlertMessage {
			get {
				return Deserializer.String(GetField("AlertMessage"));
			}
			set {
				SetField("AlertMessage", value);
			}
		}
		#endregion
		#region master_id int non nullable
		public virtual int master_id {
			get {
				return Deserializer.Int(GetField("master_id"));
			}
			set {
				SetField("master_id", value);
			}
		}
		#endregion
		#region Name string non nullable
		public virtual string Name {
			get {
				return Deserializer.String(GetField("Name"));
			}
			set {
				SetField("Name", value);
			}
		}
		#endregion
		#region Read int non nullable
		public virtual int Read {
			get {
				return Deserializer.Int(GetField("Read"));
			}
			set {
				SetField("Read", value);
			}
		}
		#endregion
		#region Status int non nullable
		public virtual int Status {
			get {
				return Deserializer.Int(GetField("Status"));
			}
			set {
				SetField("Status", value);
			}
		}
		#endregion
		#region ValidFrom DateTime non nullable
		public virtual DateTime ValidFrom {
			get {
				// Unlike the int and string fields, the date is unboxed straight from GetField, so
				// the stored value must be a DateTime and a null field makes the getter throw.
				return (DateTime)GetField("ValidFrom");
			}
			set {
				SetField("ValidFrom", value);
			}
		}
		#endregion
		#region ValidTo DateTime non nullable
		public virtual DateTime ValidTo {
			get {
				// Same direct unboxing as ValidFrom, with the same failure on a null field.
				return (DateTime)GetField("ValidTo");
			}
			set {
				SetField("ValidTo", value);
			}
		}
		#endregion
		#endregion
		
		/// <summary>
		/// Starts the query without waiting, and results reach the caller only through handler. No
		/// MaxRecord is set here, so the request keeps whatever limit QueryRequest starts with
		/// instead of NumRecordFetch.
		/// </summary>
		public static void Execute(int filterByUserBo, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			// filterByUserBo is sent on every call from this class, and additionalParameter
			// entries are added after it rather than replacing it.
			q.AddParameter("filterByUserBo", filterByUserBo);
			q.RetrieveCount = retrieveCount;
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// Adding a null handler to a C# event changes nothing, so Execute without a handler
			// still runs the query but nothing receives the result.
			q.onResult += handler;
			q.execute();
		}
		/// <summary>
		/// Blocks until executeSync returns and turns that result into a single T through
		/// ParseSingleResult.
		/// </summary>
		public static T GetSingleSynchronous<T>(int filterByUserBo, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("filterByUserBo", filterByUserBo);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			// The limit is fixed at two rows whatever the caller wants, since this overload takes
			// no maxRec.
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(q.executeSync());
		}
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int filterByUserBo, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("filterByUserBo", filterByUserBo);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			// A null maxRec falls back to NumRecordFetch. For example, maxRec 50 fetches at most
			// 50 rows, and maxRec 0 is kept as 0 rather than replaced.
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync());
		}
		/// <summary>
		/// Same steps as the overload above, except that ct is passed on to executeSync, and the
		/// nullable type lets callers pass null.
		/// </summary>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int filterByUserBo, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("filterByUserBo", filterByUserBo);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync(ct));
		}
		public static void GetListAsychrounous<T>(int filterByUserBo, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary < string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			// Fails before any request is built, because the completion callback below writes into
			// result.
			if (result == null) {
				throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("filterByUserBo", filterByUserBo);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// Runs when the query completes. Rows are added only if result.Init accepts this
			// result; otherwise the collection is left as it was and LoadingComplete is not
			// called.
			q.onResult += (QueryResult qRes) => {
				if (result.Init(qRes)) {
					// Change events are off while rows are added and back on before a single
					// NotifyCollectionChanged, so a 30-row result raises one collection
					// notification instead of 30.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Called after the last row is added, passing the result's RowCount.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			q.execute();
		}
		/// <summary>
		/// Builds exactly the request the list methods build but returns it unexecuted, so the
		/// caller can attach onResult handlers and choose execute or executeSync.
		/// </summary>
		public static QueryRequest GetQueryRequest(int filterByUserBo, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("filterByUserBo", filterByUserBo);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return q;
		}
	}
#endregion
}
