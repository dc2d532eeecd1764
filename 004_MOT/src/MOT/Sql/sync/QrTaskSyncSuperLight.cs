/*
 * Runs the server query named by Queryname for one task and exposes each row's ID and STATUS as
 * integers. Every static entry point requires taskId, adds it as the named parameter "taskId"
 * before any caller-supplied parameters, then sets the clauses, row cap and count flag. Execute
 * and GetListAsychrounous run the request in the background and deliver rows through onResult.
 * GetSingleSynchronous and both GetListSynchrounous overloads block on executeSync and parse the
 * result, and GetQueryRequest hands back the prepared request.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using EvviRel.AppBase;

namespace MOT.Sql.sync {
	public class QrTaskSyncSuperLight : BaseClass {
		private const string Queryname = "MOT.Sql.sync.QrTaskSyncSuperLight";
		private const int QuerySqlVersion = 1;


		/// <summary>
		/// Both fields are read with Deserializer.Int from the field stored under the quoted key
		/// and written back through SetField.
		/// </summary>
		public virtual int ID {get => Deserializer.Int(GetField("ID"));set=>SetField("ID", value);}
		public virtual int STATUS {get => Deserializer.Int(GetField("STATUS"));set=>SetField("STATUS", value);}


		/// <summary>
		/// taskId is always sent, so every call is scoped to a task. MaxRecord is not set here,
		/// leaving the request's default cap in force.
		/// </summary>
		public static void Execute(int taskId, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			var qRequest = new QueryRequest{ QueryID = Queryname, SqlVersion = 1, RetrieveCount = retrieveCount };
			// The fixed parameter is added first. A "taskId" key in additionalParameter is added
			// again afterwards, and which value wins is decided by AddParameter.
			qRequest.AddParameter("taskId", taskId);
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
		/// Blocks until the task query returns, then parses at most one T from the result.
		/// </summary>
		public static T GetSingleSynchronous<T>(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			qReq.AddParameter("taskId", taskId);
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}
			
			// A cap of two lets ParseSingleResult see whether more than one row matched without
			// loading more.
			qReq.MaxRecord = 2;
			qReq.RetrieveCount = retrieveCount;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			var qRes = qReq.executeSync();
			return ParseSingleResult<T>(qRes);
		}
		
		public static QueryList<T> GetListSynchrounous<T>(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			qReq.AddParameter("taskId", taskId);
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}			
			// maxRec takes precedence when set. For example, maxRec 1 fetches at most one row,
			// while a null maxRec uses NumRecordFetch.
			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;
			var qRes = qReq.executeSync();
			return ParseResultList<T>(qRes);
		}
		
		/// <summary>
		/// Same request as the overload above, with ct forwarded to executeSync so the synchronous
		/// wait can be cancelled.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(int taskId, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			qReq.AddParameter("taskId", taskId);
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
		
		public static void GetListAsychrounous<T>(int taskId, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			// A null result list throws before taskId is added or anything is sent.
			if(result == null) {
				throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			qReq.AddParameter("taskId", taskId);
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
				// Init decides whether this result is applied. If it returns true, rows are
				// appended with notifications switched off, then re-enabled and raised once, and
				// LoadingComplete receives the server row count.
				if(result.Init(qRes)) {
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
		/// Produces the same task-scoped request without executing it, so the caller must subscribe
		/// to onResult and call execute, or use executeSync.
		/// </summary>
		public static QueryRequest GetQueryRequest(int taskId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 1};
			qReq.AddParameter("taskId", taskId);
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
