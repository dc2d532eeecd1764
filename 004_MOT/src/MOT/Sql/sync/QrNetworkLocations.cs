/*
 * Typed row wrapper and query launcher for the query "MOT.Sql.sync.QrNetworkLocations" at SQL
 * version 1. Properties read and write named fields through GetField/SetField, with Deserializer
 * converting the bool, int and string values. Each static method builds a fresh QueryRequest with
 * the id, the version and a syncDate parameter, then adds extra parameters, clauses, limit and
 * count flag. The request is then run by callback, by blocking single-row or list calls, into an
 * observable collection, or returned unexecuted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using MOT.Query;

namespace MOT.Sql.sync {
#region DataBase
	public class QrNetworkLocations: BaseClass {
		private const string Queryname = "MOT.Sql.sync.QrNetworkLocations";
		private const int QuerySqlVersion = 1;
		
		#region Properties
		#region Active bool non nullable
		public virtual bool Active {
			get {
				// The flag is converted with Deserializer.Boolean rather than cast.
				return Deserializer.Boolean(GetField("Active"));
			}
			set {
				SetField("Active", value);
			}
		}
		#endregion
		#region Id int non nullable
		public virtual int Id {
			get {
				return Deserializer.Int(GetField("Id"));
			}
			set {
				SetField("Id", value);
			}
		}
		#endregion
		#region LocationName string non nullable
		public virtual string LocationName {
			get {
				return Deserializer.String(GetField("LocationName"));
			}
			set {
				SetField("LocationName", value);
			}
		}
		#endregion
		#region Station string non nullable
		public virtual string Station {
			get {
				return Deserializer.String(GetField("Station"));
			}
			set {
				SetField("Station", value);
			}
		}
		#endregion
		#region SyncDate DateTime non nullable
		public virtual DateTime SyncDate {
			get {
				// Unboxed directly, so the field must hold a DateTime, and a null value makes this
				// getter throw.
				return (DateTime)GetField("SyncDate");
			}
			set {
				SetField("SyncDate", value);
			}
		}
		#endregion
		#endregion
		
		/// <summary>
		/// Runs the query asynchronously without setting MaxRecord, leaving the QueryRequest
		/// default limit in place.
		/// </summary>
		public static void Execute(DateTime? syncDate, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			// syncDate is nullable and is passed on unchanged, so a null date is still sent as the
			// parameter value.
			q.AddParameter("syncDate", syncDate);
			q.RetrieveCount = retrieveCount;
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// Subscribing a null handler is a no-op, so the query then runs with no listener for
			// its result.
			q.onResult += handler;
			q.execute();
		}
		/// <summary>
		/// Waits for executeSync and parses the result into a single T.
		/// </summary>
		public static T GetSingleSynchronous<T>(DateTime? syncDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("syncDate", syncDate);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			// Always asks for at most two rows, and no caller value can change this.
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(q.executeSync());
		}
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(DateTime? syncDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("syncDate", syncDate);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			// With maxRec null the limit is NumRecordFetch, and with maxRec 25 it is 25.
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync());
		}
		/// <summary>
		/// Same as the previous overload except that ct goes to executeSync, and the nullable type
		/// lets callers pass null.
		/// </summary>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(DateTime? syncDate, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("syncDate", syncDate);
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
		public static void GetListAsychrounous<T>(DateTime? syncDate, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary < string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			// Rejects a missing collection before any request is built, because the callback fills
			// it.
			if (result == null) {
				throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("syncDate", syncDate);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// When the query completes, rows are added only if result.Init accepts the result, and
			// otherwise the collection and its loading state are left alone.
			q.onResult += (QueryResult qRes) => {
				if (result.Init(qRes)) {
					// Notifications are suspended during the loop and restored before one
					// NotifyCollectionChanged, so a whole result raises a single collection
					// notification.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			q.execute();
		}
		/// <summary>
		/// Returns the same configured request without running it, so the caller chooses execute or
		/// executeSync and attaches any handlers first.
		/// </summary>
		public static QueryRequest GetQueryRequest(DateTime? syncDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.AddParameter("syncDate", syncDate);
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
