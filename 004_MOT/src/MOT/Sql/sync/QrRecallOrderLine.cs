/*
 * Wraps the query MOT.Sql.sync.QrRecallOrderLine as a row type whose properties read and write
 * named fields through GetField and SetField, plus static helpers that run the query. Every helper
 * builds a new QueryRequest from the same two constants. It adds lastSyncDt as the one fixed
 * parameter, then any caller-supplied parameters, filter clauses and order clauses. The helpers
 * differ only in how they run it: Execute fires it and leaves the rows to its handler, the Get
 * methods block on executeSync and parse into T, GetListAsychrounous fills an observable
 * collection from a callback, and GetQueryRequest returns the request without running it.
 */
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.sync {

	/// <summary>
	/// Class exposes property of query with id MOT.Sql.sync.QrRecallOrderLine
	/// </summary>
	public class QrRecallOrderLine : BaseClass {

		/// <summary>
		/// Every helper sends this as QueryID, so changing it retargets all of them at once.
		/// </summary>
		private const string Queryname    = "MOT.Sql.sync.QrRecallOrderLine";
		/// <summary>
		/// Sent as SqlVersion with each request and, like Queryname, shared by every helper in the
		/// class.
		/// </summary>
		private const int    QuerySqlVersion = 0;

		/// <summary>
		/// Each property maps to the field of the same name; getters convert through
		/// Deserializer.String or Deserializer.Int, while setters store the value as given.
		/// </summary>
		public virtual System.String BATCHNR {
			get { 
				return MOT.Query.Deserializer.String(GetField("BATCHNR"));
			 }
			set { 
				SetField("BATCHNR", value);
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
		public virtual System.Int32 LINENUMBER {
			get { 
				return MOT.Query.Deserializer.Int(GetField("LINENUMBER"));
			 }
			set { 
				SetField("LINENUMBER", value);
			}
		}
		public virtual System.Int32 MATERIAL_ID {
			get { 
				return MOT.Query.Deserializer.Int(GetField("MATERIAL_ID"));
			 }
			set { 
				SetField("MATERIAL_ID", value);
			}
		}
		public virtual System.Int32 QUANTITY {
			get { 
				return MOT.Query.Deserializer.Int(GetField("QUANTITY"));
			 }
			set { 
				SetField("QUANTITY", value);
			}
		}
		public virtual System.Int32 RECALLORDER_ID {
			get { 
				return MOT.Query.Deserializer.Int(GetField("RECALLORDER_ID"));
			 }
			set { 
				SetField("RECALLORDER_ID", value);
			}
		}
		public virtual System.String SERIALNUMBER {
			get { 
				return MOT.Query.Deserializer.String(GetField("SERIALNUMBER"));
			 }
			set { 
				SetField("SERIALNUMBER", value);
			}
		}

		/// <summary>
		/// Runs the query without waiting, so rows reach only the handler; with the default null
		/// handler nothing is subscribed and the result goes unobserved. Unlike the list helpers,
		/// no MaxRecord is set here.
		/// </summary>
		public static void Execute(DateTime lastSyncDt, QueryExecutionCompletedEventHandler handler = null,
																				 List<string> whereClause = null, List<string> orderByClause = null,
																				 Dictionary<string, object> additionalParameter = null , bool retrieveCount = false) {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;
			qReq.AddParameter("lastSyncDt", lastSyncDt);
			qReq.RetrieveCount = retrieveCount;

			// Extra parameters are added after lastSyncDt, in the dictionary's enumeration order;
			// a null dictionary adds none.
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
		/// Blocks until the query returns and hands the raw result to ParseSingleResult&lt;T&gt;; T
		/// must derive from BaseClass and have a parameterless constructor.
		/// </summary>
		public static T GetSingleSynchronous<T>(DateTime lastSyncDt, List<string> whereClause = null,
			List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;
			qReq.AddParameter("lastSyncDt", lastSyncDt);
			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
				}
			}
			// Asks for at most two rows rather than one, so the result can still hold a second row
			// when the filters match more than one.
			qReq.MaxRecord = 2;
			qReq.RetrieveCount = retrieveCount;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(qReq.executeSync());
		}
		
		/// <summary>
		/// Blocking list fetch whose executeSync result is turned into a QueryList&lt;T&gt; by
		/// ParseResultList.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);

			if (additionalParameter != null) {
				foreach (KeyValuePair<string, object> param in additionalParameter) {
					qReq.AddParameter(param.Key, param.Value);
				}
			}

			// A caller limit wins, otherwise the inherited NumRecordFetch applies: maxRec 50 gives
			// MaxRecord 50, and maxRec null gives NumRecordFetch.
			qReq.MaxRecord = maxRec ?? NumRecordFetch;
			qReq.AdditionalClause = whereClause;
			qReq.AdditionalOrder = orderByClause;
			qReq.RetrieveCount = retrieveCount;

			return ParseResultList<T>(qReq.executeSync());
		}
		
		/// <summary>
		/// Builds the same request as the overload above; the only difference is that ct is
		/// forwarded to executeSync.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);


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
		/// Non-blocking fetch into a collection the caller owns. The method returns right after
		/// execute, and the collection is filled later inside the onResult callback.
		/// </summary>
		public static void GetListAsychrounous<T>(DateTime lastSyncDt, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null,
				 Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			// Checked before any request is built, so a missing collection fails at once with a
			// translated message rather than inside the callback.
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);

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
				// Rows are added only when Init accepts the result; otherwise the callback adds
				// nothing and LoadingComplete is not called.
				if (result.Init(qRes)) {
					// The flag is cleared for the loop and restored after it, so one
					// NotifyCollectionChanged call follows the whole run of adds.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Passes on the RowCount read from the result, not a count of the rows added
					// here.
					result.LoadingComplete(qRes.RowCount);
				}
			};

			qReq.execute();
		}
		
		/// <summary>
		/// Builds the same request as GetListSynchrounous, including the MaxRecord fallback, but
		/// neither runs it nor attaches a handler; the caller must execute it.
		/// </summary>
		public static QueryRequest GetQueryRequest(DateTime lastSyncDt, List<string> whereClause = null, List<string> orderByClause = null,
				 Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;

			qReq.AddParameter("lastSyncDt", lastSyncDt);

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
