/*
 * Binds the server query MOT.Sql.sync.QrSkills, which has no fixed parameters, to a row class with
 * three string fields and static runners. Every runner fills a QueryRequest with the query id, SQL
 * version 0, the caller's additional parameters, where and order clauses, the row cap and the
 * count flag. The asynchronous paths call execute() and get rows through onResult. The synchronous
 * paths call executeSync() and parse with ParseSingleResult or ParseResultList, and
 * GetQueryRequest only assembles the request.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using EvviRel.AppBase;

namespace MOT.Sql.sync {
	public class QrSkills : BaseClass {
		/// <summary>
		/// Used as QueryID, so this string must match the query's registered name for any request
		/// here to resolve.
		/// </summary>
		private const string Queryname = "MOT.Sql.sync.QrSkills";
		private const int QuerySqlVersion = 0;


		/// <summary>
		/// KEY, NAME and SKILLS are all read with Deserializer.String from the field of the same
		/// quoted name and stored back through SetField.
		/// </summary>
		public virtual string KEY {get => Deserializer.String(GetField("KEY"));set=>SetField("KEY", value);}
		public virtual string NAME {get => Deserializer.String(GetField("NAME"));set=>SetField("NAME", value);}
		public virtual string SKILLS {get => Deserializer.String(GetField("SKILLS"));set=>SetField("SKILLS", value);}


		/// <summary>
		/// Starts the query without waiting. The handler is attached before execute() so it is in
		/// place when the result arrives, and MaxRecord is left at the request's default.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			var qRequest = new QueryRequest{ QueryID = Queryname, SqlVersion = 0, RetrieveCount = retrieveCount };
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
		/// Waits for the query and returns one parsed T. The row cap is fixed at two regardless of
		/// any caller input.
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 0};
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}
			
			// Two rows are enough for ParseSingleResult to tell one match from several while
			// keeping the fetch minimal.
			qReq.MaxRecord = 2;
			qReq.RetrieveCount = retrieveCount;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			var qRes = qReq.executeSync();
			return ParseSingleResult<T>(qRes);
		}
		
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 0};
			if(additionalParameter != null) {
				foreach(var kv in additionalParameter) {
					qReq.AddParameter(kv.Key, kv.Value);
				}
			}			
			// maxRec overrides NumRecordFetch only when it has a value: null gives NumRecordFetch,
			// and 10 gives 10.
			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;
			var qRes = qReq.executeSync();
			return ParseResultList<T>(qRes);
		}
		
		/// <summary>
		/// Identical to the overload above except that ct reaches executeSync, letting a caller
		/// abandon the blocking wait.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 0};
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
		
		/// <summary>
		/// Fills a caller-owned observable collection once the query returns, and throws a
		/// translated message if that collection is null.
		/// </summary>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			if(result == null) {
				throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 0};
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
				// When Init rejects the result, nothing is added and LoadingComplete is not
				// reached. Otherwise rows are appended while CollectionChangedActive is off, and
				// one change notification is raised at the end.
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
		/// Builds the same request as the list methods but does not run it, leaving execution and
		/// the result handler to the caller.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			var qReq = new QueryRequest{ QueryID = Queryname, SqlVersion = 0};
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
