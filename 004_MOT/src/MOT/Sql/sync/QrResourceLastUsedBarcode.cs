/*
 * Exposes rows of the MOT.Sql.sync.QrResourceLastUsedBarcode query as two typed properties and
 * provides static helpers that build and run the query. No helper adds a fixed parameter, so every
 * parameter the request carries comes from additionalParameter, and a null dictionary sends the
 * query with none. Otherwise each helper takes the same steps: it sets QueryID and SqlVersion from
 * the constants, then filter clauses, order clauses and, for the list helpers, a record limit. The
 * helpers differ only in whether they block, call back, or return the request without running it.
 */
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.sync {

	/// <summary>
	/// Class exposes property of query with id MOT.Sql.sync.QrResourceLastUsedBarcode
	/// </summary>
	public class QrResourceLastUsedBarcode : BaseClass {

		/// <summary>
		/// Every helper sends this as QueryID, with QuerySqlVersion as SqlVersion.
		/// </summary>
		private const string Queryname    = "MOT.Sql.sync.QrResourceLastUsedBarcode";
		private const int    QuerySqlVersion = 0;

		/// <summary>
		/// Reads and writes the field key exactly as written here, in lowercase unlike
		/// LASTUSEDBARCODE, converting through Deserializer.Int on read.
		/// </summary>
		public virtual System.Int32 master_id {
			get { 
				return MOT.Query.Deserializer.Int(GetField("master_id"));
			 }
			set { 
				SetField("master_id", value);
			}
		}
		public virtual System.String LASTUSEDBARCODE {
			get { 
				return MOT.Query.Deserializer.String(GetField("LASTUSEDBARCODE"));
			 }
			set { 
				SetField("LASTUSEDBARCODE", value);
			}
		}

		/// <summary>
		/// Runs the query without blocking. With a null additionalParameter the request carries no
		/// parameters at all, and a null handler leaves the result unobserved.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null,
																				 List<string> whereClause = null, List<string> orderByClause = null,
																				 Dictionary<string, object> additionalParameter = null , bool retrieveCount = false) {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;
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
		/// Blocking single fetch with MaxRecord 2, so the parsed result can hold a second row if
		/// the filters match more than one.
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null,
			List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;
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
		/// Blocking list fetch: MaxRecord is maxRec when one is given, otherwise NumRecordFetch.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;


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
		/// Builds the same request as the overload above; ct is only passed on to executeSync.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;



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
		/// Fills the result collection from the onResult callback; the method itself returns once
		/// execute is called.
		/// </summary>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null,
				 Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			// Thrown before any request is created, so nothing is sent without a target
			// collection.
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;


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
				// When Init returns false, nothing is added and LoadingComplete is skipped.
				if (result.Init(qRes)) {
					// The flag stays off for the adds and is restored before a single
					// NotifyCollectionChanged call.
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
		/// Builds the request but does not run it; the caller must execute it and attach any
		/// onResult handler.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null,
				 Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest qReq = new QueryRequest();
			qReq.QueryID = Queryname;
			qReq.SqlVersion = QuerySqlVersion;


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
