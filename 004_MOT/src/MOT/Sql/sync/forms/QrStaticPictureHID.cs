/*
 * Defines a two-column row type (a string ATTHID and an integer ATTID) plus static helpers that
 * run one named query keyed by an attachmentId. Every helper builds a fresh QueryRequest with the
 * same QueryID, SqlVersion and attachmentId, appends the caller's parameters, clauses and
 * ordering, and then either executes it or returns it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
namespace MOT.Sql.sync.forms {
	public class QrStaticPictureHID : BaseClass {
		/// <summary>
		/// Set as QueryID on every request built in this class.
		/// </summary>
		private const String Queryname = "MOT.Sql.sync.forms.QrStaticPictureHID";
		private const int QuerySqlVersion = 0;
		/// <summary>
		/// Getter and setter share the key "ATTHID"; the getter converts the raw value with
		/// Deserializer.String, while ATTID below uses Deserializer.Int.
		/// </summary>
		public virtual String ATTHID {
			get { return MOT.Query.Deserializer.String(GetField("ATTHID")); }
			set { SetField("ATTHID", value); }
		} 
		public virtual int ATTID {
			get { return MOT.Query.Deserializer.Int(GetField("ATTID")); }
			set { SetField("ATTID", value); }
		} 
		/// <summary>
		/// Executes with no MaxRecord set and passes the outcome to handler through onResult; a
		/// null handler adds nothing to the event.
		/// </summary>
		public static void Execute(int attachmentId, QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, bool retrieveCount = false) {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			// attachmentId is the only fixed parameter and is added ahead of any entries from
			// additionalParameter.
			query.AddParameter("attachmentId", attachmentId);
			query.RetrieveCount = retrieveCount;
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.onResult += handler;
			query.execute();
		}
		public static T GetSingleSynchronous<T>(int attachmentId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("attachmentId", attachmentId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			// A single-result lookup fetches at most two rows before ParseSingleResult builds the
			// T.
			query.MaxRecord = 2;
			query.RetrieveCount = retrieveCount;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(query.executeSync());
		}
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int attachmentId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("attachmentId", attachmentId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			// maxRec overrides the inherited NumRecordFetch: passing 10 caps the fetch at 10 rows,
			// while null uses NumRecordFetch.
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.RetrieveCount = retrieveCount;
			return ParseResultList<T>(query.executeSync());
		}
		/// <summary>
		/// Identical to the overload above apart from forwarding ct to executeSync.
		/// </summary>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int attachmentId, CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("attachmentId", attachmentId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.RetrieveCount = retrieveCount;
			return ParseResultList<T>(query.executeSync(ct));
		}
		public static void GetListAsychrounous<T>(int attachmentId, ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			// Fails before any request exists, so no query runs without a target collection.
			if(result == null) { throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); }
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("attachmentId", attachmentId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.RetrieveCount = retrieveCount;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.onResult += qRes => {
				// Rows are added only if Init accepts the result; notification is paused during
				// the Add loop, raised once afterwards, and LoadingComplete gets the result's
				// RowCount.
				if(result.Init(qRes)) {
					result.CollectionChangedActive = false;
					while(qRes.getNext()) { result.Add(ParseResult<T>(qRes)); }
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			query.execute();
		}
		/// <summary>
		/// Returns the configured request without executing it or attaching a handler; the caller
		/// must subscribe to onResult and start it.
		/// </summary>
		public static MOT.Query.QueryRequest GetQueryRequest(int attachmentId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("attachmentId", attachmentId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.RetrieveCount = retrieveCount;
			return query;
		}
	}
}
