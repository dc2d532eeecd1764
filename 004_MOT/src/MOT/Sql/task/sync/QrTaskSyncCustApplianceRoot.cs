/*
 * Wraps the query named by Queryname as a row type with two columns and six static ways to run it.
 * Every static method builds a new QueryRequest from the same name and SQL version. It then copies
 * the optional extra parameters, where clauses and order clauses onto that request. The methods
 * differ only in how the request runs: asynchronously with a handler, blocking for one row or a
 * capped list with or without a cancellation token, into an observable collection through a
 * callback, or returned without running.
 */
using System;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.task.sync
{
	public class QrTaskSyncCustApplianceRoot: BaseClass
	{
		/// <summary>
		/// Every request built below carries this name and version, so a change here affects all
		/// six entry points at once.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrTaskSyncCustApplianceRoot";
		private const int QuerySqlVersion = 1;



		/// <summary>
		/// Converted with Deserializer.NullableInt, so unlike master_id this column is typed int?
		/// and can come back as null.
		/// </summary>
		public virtual int? CustRootApplianceId
		{
			get
			{
				return Deserializer.NullableInt(GetField("CustRootApplianceId"));
			}
			set
			{
				SetField("CustRootApplianceId",value);
			}
		}
		public virtual int master_id
		{
			get
			{
				return Deserializer.Int(GetField("master_id"));
			}
			set
			{
				SetField("master_id",value);
			}
		}


		/// <summary>
		/// The handler is subscribed to onResult before execute() is called, so it is in place when
		/// the request runs; with the default null handler nothing is subscribed. MaxRecord is not
		/// set, so the request keeps its own default limit.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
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
				// Two rows rather than one are fetched, so ParseSingleResult can see whether a
				// second row matched; how it treats that case is decided there.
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
				// A null maxRec falls back to NumRecordFetch; a maxRec of 50 caps the result at 50
				// rows.
				request.MaxRecord = maxRec??NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return ParseResultList<T>(request.executeSync());
		}

		/// <summary>
		/// Differs from the overload above only in passing ct to executeSync, so a caller can
		/// cancel the blocking wait.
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

			// Checked before the request is built, so a missing collection fails at once with a
			// translated message rather than later inside the callback.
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
				// When Init returns false for this result, the collection is left untouched and
				// LoadingComplete is not called.
				if (result.Init (qRes)) {

					// Notification is off while rows are added one at a time, then turned back on
					// with a single NotifyCollectionChanged for the whole batch.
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
		/// Builds the same request as the list methods, including the maxRec fallback, but neither
		/// runs it nor attaches a handler.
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
