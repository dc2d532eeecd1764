/*
 * Typed row wrapper and query launcher for the query "MOT.Sql.sync.QrMlogisticsAlertsAttachments"
 * at SQL version 0. Properties map named fields through GetField/SetField, and the int and string
 * getters convert via Deserializer. The static methods build a fresh QueryRequest each time, but
 * this query has no fixed parameter, so every parameter comes from additionalParameter. From there
 * the request runs by callback, blocking single row, blocking list, observable collection, or is
 * returned unexecuted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ch.evvirel.mlogistics.core;
using MOT.Query;

namespace MOT.Sql.sync {
#region DataBase
	public class QrMlogisticsAlertsAttachments: BaseClass {
		private const string Queryname = "MOT.Sql.sync.QrMlogisticsAlertsAttachments";
		/// <summary>
		/// Version 0 is sent with every request from this class, next to Queryname.
		/// </summary>
		private const int QuerySqlVersion = 0;
		
		#region Properties
		#region AlertId int non nullable
		public virtual int AlertId {
			get {
				// Each int getter converts the stored field with Deserializer.Int instead of
				// casting it.
				return Deserializer.Int(GetField("AlertId"));
			}
			set {
				SetField("AlertId", value);
			}
		}
		#endregion
		#region AttachCid int non nullable
		public virtual int AttachCid {
			get {
				return Deserializer.Int(GetField("AttachCid"));
			}
			set {
				SetField("AttachCid", value);
			}
		}
		#endregion
		#region AttachDescription string non nullable
		public virtual string AttachDescription {
			get {
				return Deserializer.String(GetField("AttachDescription"));
			}
			set {
				SetField("AttachDescription", value);
			}
		}
		#endregion
		#region AttachId int non nullable
		public virtual int AttachId {
			get {
				return Deserializer.Int(GetField("AttachId"));
			}
			set {
				SetField("AttachId", value);
			}
		}
		#endregion
		#region AttachName string non nullable
		public virtual string AttachName {
			get {
				return Deserializer.String(GetField("AttachName"));
			}
			set {
				SetField("AttachName", value);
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
		#region PathUrl string non nullable
		public virtual string PathUrl {
			get {
				return Deserializer.String(GetField("PathUrl"));
			}
			set {
				SetField("PathUrl", value);
			}
		}
		#endregion
		#region Type int non nullable
		public virtual int Type {
			get {
				return Deserializer.Int(GetField("Type"));
			}
			set {
				SetField("Type", value);
			}
		}
		#endregion
		#endregion
		
		/// <summary>
		/// Runs asynchronously with no row limit set, so the QueryRequest default limit applies.
		/// With additionalParameter null the request carries no parameters at all.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.RetrieveCount = retrieveCount;
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// A null handler leaves the event unchanged, so the query still runs but nothing
			// receives the result.
			q.onResult += handler;
			q.execute();
		}
		/// <summary>
		/// Blocks on executeSync and hands the result to ParseSingleResult to get one T.
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			// The limit is hard-coded to two rows, and this method offers no way to change it.
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(q.executeSync());
		}
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			// maxRec null falls back to NumRecordFetch, while maxRec 10 limits the fetch to 10
			// rows.
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync());
		}
		/// <summary>
		/// Identical to the overload above apart from forwarding ct to executeSync, and null is an
		/// allowed value.
		/// </summary>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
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
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary < string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			// Throws before building the request, since the callback needs a collection to fill.
			if (result == null) {
				throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> keyValuePair in additionalParameter) {
					q.AddParameter(keyValuePair.Key, keyValuePair.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// Runs when the query finishes, and only fills result when result.Init returns true.
			q.onResult += (QueryResult qRes) => {
				if (result.Init(qRes)) {
					// Notifications stay off while each row is parsed and added, then one
					// NotifyCollectionChanged covers the whole batch.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Reports completion with the result's RowCount after every row has been
					// added.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			q.execute();
		}
		/// <summary>
		/// Returns the configured but unexecuted request, so callers can run it themselves or
		/// attach handlers first.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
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
