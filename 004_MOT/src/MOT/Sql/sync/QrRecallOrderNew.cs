/*
 * Represents rows of the MOT.Sql.sync.QrRecallOrderNew query as typed properties over GetField and
 * SetField, and offers static helpers that build and run that query. Each helper creates a new
 * QueryRequest from the two constants and adds lastSyncDt, then localIds, as fixed parameters.
 * After those come any extra parameters, filter clauses and order clauses from the caller. Execute
 * and GetListAsychrounous run the query without blocking and deliver rows through a callback, the
 * GetSingle and GetList methods block on executeSync and parse into T, and GetQueryRequest hands
 * back the prepared request for the caller to run.
 */
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.sync {

	/// <summary>
	/// Class exposes property of query with id MOT.Sql.sync.QrRecallOrderNew
	/// </summary>
	public class QrRecallOrderNew : BaseClass {

		/// <summary>
		/// Every helper sends this as QueryID and QuerySqlVersion as SqlVersion; nothing else in
		/// the class reads either constant.
		/// </summary>
		private const string Queryname    = "MOT.Sql.sync.QrRecallOrderNew";
		private const int    QuerySqlVersion = 0;

		/// <summary>
		/// ADDRESS, ID and STATE convert through Deserializer on read; setters store the value
		/// unchanged.
		/// </summary>
		public virtual System.String ADDRESS {
			get { 
				return MOT.Query.Deserializer.String(GetField("ADDRESS"));
			 }
			set { 
				SetField("ADDRESS", value);
			}
		}
		/// <summary>
		/// Unlike the other properties, the stored value is cast directly to a nullable DateTime. A
		/// null field yields null, and a field holding a value of another type makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public virtual System.Nullable<System.DateTime> EXPECTEDFULFILTIME {
			get { 
				return (System.Nullable<System.DateTime>)GetField("EXPECTEDFULFILTIME");
			 }
			set { 
				SetField("EXPECTEDFULFILTIME", value);
			}
		}
		public virtual System.Int32 ID {
			get { 
				return MOT.Query.Deserializer.Int(GetField("ID"));
			 }
			set { 
				SetField("ID", value);
			}
		}
		public virtual System.Int32 STATE {
			get { 
				return MOT.Query.Deserializer.Int(GetField("STATE"));
			 }
			set { 
				SetField("STATE", value);
			}
		}

		/// <summary>
		/// Fire-and-forget run: results go only to the handler, and if the handler is left null,
		/// nothing observes them.
		/// </summary>
		public static void Execute(DateTime lastSyncDt, Int32[] localIds, QueryExecutionCompletedEventHandler handler = null,
																				 List<string> whereClause = null, List<string> orderByClause = null,
																				 Dictionary<string, object> additionalParameter = null , bool retrieveCount = false) {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;
			qReq.AddParameter("lastSyncDt", lastSyncDt);
			// localIds is added as passed, after lastSyncDt and before the caller's extra
			// parameters; a null array is not rejected here.
			qReq.AddParameter("localIds", localIds);
			qReq.RetrieveCount = retrieveCount;

			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
				}
			}

			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.onResult += handler;
			qReq.execute();
		}

		/// <summary>
		/// Blocking single-row fetch. Both fixed parameters are always added, and MaxRecord is
		/// capped at two, so a second match can still appear in the result handed to
		/// ParseSingleResult.
		/// </summary>
		public static T GetSingleSynchronous<T>(DateTime lastSyncDt, Int32[] localIds, List<string> whereClause = null,
			List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;
			qReq.AddParameter("lastSyncDt", lastSyncDt);
			qReq.AddParameter("localIds", localIds);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
				}
			}
			qReq.MaxRecord = 2;
			qReq.RetrieveCount = retrieveCount;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(qReq.executeSync());
		}
		
		/// <summary>
		/// Blocking list fetch: maxRec 20 requests at most 20 rows, while a null maxRec falls back
		/// to NumRecordFetch.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt, Int32[] localIds, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);

			qReq.AddParameter("localIds", localIds);

			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
				}
			}

			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;

			return ParseResultList<T>(qReq.executeSync());
		}
		
		/// <summary>
		/// Differs from the overload above only in passing ct to executeSync.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt, Int32[] localIds, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);

			qReq.AddParameter("localIds", localIds);


			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
				}
			}

			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;

			return ParseResultList<T>(qReq.executeSync(ct));
		}

		/// <summary>
		/// Returns as soon as execute is called; the collection is filled later, in the callback.
		/// </summary>
		public static void GetListAsychrounous<T>(DateTime lastSyncDt, Int32[] localIds, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null,
				 Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			// Fails before the request exists, so no query is sent when there is nowhere to store
			// the rows.
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);

			qReq.AddParameter("localIds", localIds);

			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
				}
			}

			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.RetrieveCount = retrieveCount;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;

			qReq.onResult += (qRes) => {
				// If Init returns false, the rows are skipped and LoadingComplete is never reached
				// for this result.
				if (result.Init(qRes)) {
					// The flag is off while rows are added and back on afterwards, then a single
					// NotifyCollectionChanged covers all the added rows.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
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
		/// Prepares the same request as the list helpers, including the MaxRecord fallback, but
		/// leaves running it and subscribing to onResult to the caller.
		/// </summary>
		public static QueryRequest GetQueryRequest(DateTime lastSyncDt, Int32[] localIds, List<string> whereClause = null, List<string> orderByClause = null,
				 Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);

			qReq.AddParameter("localIds", localIds);

			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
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
