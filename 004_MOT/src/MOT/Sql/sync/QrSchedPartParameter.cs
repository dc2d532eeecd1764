/*
 * Wraps the server query named by Queryname as a typed row class plus static methods that run it.
 * Each method builds a QueryRequest the same way: query id and SQL version, then the caller's
 * extra parameters, the where and order clauses, a row cap and the count flag. Execute and
 * GetListAsychrounous start the request with execute() and receive rows through onResult. The
 * GetSingle and GetList methods block on executeSync() and pass the result to the BaseClass
 * parsers, while GetQueryRequest returns the request without running it.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using EvviRel.AppBase;

namespace MOT.Sql.sync {
	public class QrSchedPartParameter : BaseClass {
		/// <summary>
		/// Sent as QueryID on every request built here, so the server selects its query by this
		/// exact string.
		/// </summary>
		private const string Queryname = "MOT.Sql.sync.QrSchedPartParameter";
		private const int QuerySqlVersion = 1;


		/// <summary>
		/// Each property reads and writes its value through GetField and SetField under the quoted
		/// key. That key is a separate string from the property name, so renaming the property
		/// alone leaves the key unchanged.
		/// </summary>
		public virtual int master_id {get => Deserializer.Int(GetField("master_id"));set=>SetField("master_id", value);}
		public virtual string ParamName {get => Deserializer.String(GetField("ParamName"));set=>SetField("ParamName", value);}
		public virtual string ParamType {get => Deserializer.String(GetField("ParamType"));set=>SetField("ParamType", value);}
		public virtual string ParamValue {get => Deserializer.String(GetField("ParamValue"));set=>SetField("ParamValue", value);}
		public virtual int PartitionId {get => Deserializer.Int(GetField("PartitionId"));set=>SetField("PartitionId", value);}


		/// <summary>
		/// Fire-and-forget variant: the request is started and any rows arrive later through
		/// handler. MaxRecord is not set here, so the request keeps QueryRequest's own default
		/// rather than NumRecordFetch.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			var qRequest = new QueryRequest{ QueryID = Queryname, SqlVersion = 1, RetrieveCount = retrieveCount };
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qRequest.AddParameter(kv.Key, kv.Value);
				}
			}
			
			qRequest.AdditionalClause = whereClause;
			qRequest.AdditionalOrder = orderByClause;
			qRequest.onResult += handler;
			qRequest.execute();
		}
		
		/// <summary>
		/// Blocks until the query finishes, then lets ParseSingleResult turn the result into one T.
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}
			
			// Requests at most two rows, so ParseSingleResult sees either the single match or
			// evidence of a second one, without fetching the whole set.
			qReq.MaxRecord = 2;
			qReq.RetrieveCount = retrieveCount;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			var qRes = qReq.executeSync();
			return ParseSingleResult<T>(qRes);
		}
		
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}			
			// A null maxRec falls back to NumRecordFetch, while an explicit value such as 50 or
			// even 0 is passed through unchanged.
			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;
			var qRes = qReq.executeSync();
			return ParseResultList<T>(qRes);
		}
		
		/// <summary>
		/// Same as the overload above, but ct is handed to executeSync so the blocking call can be
		/// cancelled; ct is nullable and may be passed as null.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}
			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;
			var qRes = qReq.executeSync(ct);
			return ParseResultList<T>(qRes);
		}
		
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			// The null check runs before any request is built, so a missing target list fails at
			// once instead of inside the result callback.
			if(result == null) {
				throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}
			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.RetrieveCount = retrieveCount;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.onResult += (qRes) => {
				// Rows are copied only when result.Init accepts this result; otherwise the list is
				// left as it is and LoadingComplete is not called.
				if(result.Init(qRes)) {
					// Adds happen while CollectionChangedActive is off, followed by a single
					// NotifyCollectionChanged and LoadingComplete with the server's RowCount.
					result.CollectionChangedActive = false;
					while(qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qReq.execute();
		}

		
		/// <summary>
		/// Returns the configured request unexecuted; the caller must attach onResult and call
		/// execute, or call executeSync.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}
			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;
			return qReq;
		}
	}


}
