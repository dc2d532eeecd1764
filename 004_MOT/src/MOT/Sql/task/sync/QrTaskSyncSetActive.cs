/*
 * Wraps the query named by Queryname, which takes no fixed parameters, as a row type with Id and
 * TType columns and six static ways to run it. Each static method builds a new QueryRequest with
 * the same name and SQL version, then copies extra parameters, where clauses and order clauses
 * onto it. The request is then run with a handler, blocked on for one row or a capped list
 * (optionally with cancellation), used to fill an observable collection through a callback, or
 * returned without running.
 */
using System;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.task.sync
{
	public class QrTaskSyncSetActive: BaseClass
	{
		private const string Queryname = "MOT.Sql.task.sync.QrTaskSyncSetActive";
		/// <summary>
		/// Sent as SqlVersion with Queryname on every request built below.
		/// </summary>
		private const int QuerySqlVersion = 3;



		/// <summary>
		/// Both columns go through Deserializer.Int, so Id and TType are plain ints.
		/// </summary>
		public virtual int Id
		{
			get
			{
				return Deserializer.Int(GetField("Id"));
			}
			set
			{
				SetField("Id",value);
			}
		}
		public virtual int TType
		{
			get
			{
				return Deserializer.Int(GetField("TType"));
			}
			set
			{
				SetField("TType",value);
			}
		}


		/// <summary>
		/// Results reach only the handler subscribed to onResult; with the default null handler
		/// nothing is subscribed, and no MaxRecord is set.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
				// Any filtering beyond the query itself comes from additionalParameter,
				// whereClause and orderByClause, which are assigned as given; null lists stay null
				// on the request.
				request.RetrieveCount = retrieveCount;
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.onResult += handler;
			request.execute();

		}

		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				// Two rows rather than one are requested, so ParseSingleResult sees a second match
				// if there is one.
				request.MaxRecord = 2;
				request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;

			return ParseSingleResult<T>(request.executeSync());

		}

		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				// A null maxRec falls back to NumRecordFetch; for example, a maxRec of 100 caps
				// the list at 100 rows.
				request.MaxRecord = maxRec??NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return ParseResultList<T>(request.executeSync());
		}

		/// <summary>
		/// Same as the overload above except that ct reaches executeSync, letting the caller cancel
		/// the blocking wait.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				request.MaxRecord = maxRec??NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return ParseResultList<T>(request.executeSync(ct));
		}

		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			// Fails before the request exists, so no query runs without a target collection.
			if (result == null) {
				throw new Exception (MApplication.Translate ("DefineResultList", "Please define list to store result to."));
			}
				
			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				request.MaxRecord = maxRec??NumRecordFetch;
				request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.onResult += (QueryResult qRes) =>
			{
				// If Init rejects the result, nothing is added and LoadingComplete is skipped.
				if (result.Init (qRes)) {

					// Adding rows with notification off and raising one NotifyCollectionChanged
					// afterwards gives observers the whole batch at once.
					result.CollectionChangedActive = false;

					while (qRes.getNext ()) {
						result.Add (ParseResult<T> (qRes));
					}

					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged ();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			request.execute();
		}

		/// <summary>
		/// Builds the same request GetListSynchrounous would, but leaves it unexecuted and without
		/// a handler.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				request.MaxRecord = maxRec??NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return request;
		}

	}
}
