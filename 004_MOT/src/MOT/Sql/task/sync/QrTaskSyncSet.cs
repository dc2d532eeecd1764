/*
 * Wraps the query named by Queryname, which, unlike the other two queries here, takes ten fixed
 * parameters on every call. Each of the six static methods builds a new QueryRequest and adds
 * pullMode through includePreassigned under their own names. It then adds any extra parameters,
 * where clauses and order clauses. Finally it runs the request with a handler, blocks for one row
 * or a capped list with optional cancellation, loads an observable collection from a callback, or
 * returns the request without running it. Each result row exposes its Id and TType columns through
 * BaseClass field storage.
 */
using System;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.task.sync
{
	public class QrTaskSyncSet: BaseClass
	{
		private const string Queryname = "MOT.Sql.task.sync.QrTaskSyncSet";
		/// <summary>
		/// Sent as SqlVersion with Queryname on every request built below; all six entry points
		/// share both constants.
		/// </summary>
		private const int QuerySqlVersion = 9;



		/// <summary>
		/// Read through Deserializer.Int, so the property is a plain int; TType below is handled
		/// the same way.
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
		/// Asynchronous entry point: all ten fixed parameters are added on every call, so a 0,
		/// false or null argument is sent as a value rather than left out. The handler is attached
		/// before execute(), and MaxRecord is not set here.
		/// </summary>
		public static void Execute(int pullMode, int scheduled, int scheduledHours, int workbasket, int project, int closed, bool taskIdsPolicyEnabled, bool excludeMode, int[] taskIDs, int includePreassigned, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
				// Each key is a string literal spelled like the C# parameter, so renaming a method
				// parameter does not rename what the query receives. The same ten calls are
				// repeated in all six methods, and a change to the list has to be made in each.
				request.AddParameter("pullMode",pullMode);
				request.AddParameter("scheduled",scheduled);
				request.AddParameter("scheduledHours",scheduledHours);
				request.AddParameter("workbasket",workbasket);
				request.AddParameter("project",project);
				request.AddParameter("closed",closed);
				request.AddParameter("taskIdsPolicyEnabled",taskIdsPolicyEnabled);
				request.AddParameter("excludeMode",excludeMode);
				// The whole array is passed as one parameter value; how its elements are bound is
				// left to QueryRequest.
				request.AddParameter("taskIDs",taskIDs);
				request.AddParameter("includePreassigned",includePreassigned);
				request.RetrieveCount = retrieveCount;
			// Extra parameters come after the fixed ten, so a key that repeats one of them, such
			// as "pullMode", reaches AddParameter a second time, and the outcome is decided there.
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

		/// <summary>
		/// Blocking single-row variant; it takes the same ten fixed parameters but no maxRec, since
		/// the row cap is fixed.
		/// </summary>
		public static T GetSingleSynchronous<T>(int pullMode, int scheduled, int scheduledHours, int workbasket, int project, int closed, bool taskIdsPolicyEnabled, bool excludeMode, int[] taskIDs, int includePreassigned, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
				request.AddParameter("pullMode",pullMode);
				request.AddParameter("scheduled",scheduled);
				request.AddParameter("scheduledHours",scheduledHours);
				request.AddParameter("workbasket",workbasket);
				request.AddParameter("project",project);
				request.AddParameter("closed",closed);
				request.AddParameter("taskIdsPolicyEnabled",taskIdsPolicyEnabled);
				request.AddParameter("excludeMode",excludeMode);
				request.AddParameter("taskIDs",taskIDs);
				request.AddParameter("includePreassigned",includePreassigned);
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				// Capped at two rows rather than one, so ParseSingleResult can see whether more
				// than one row matched.
				request.MaxRecord = 2;
				request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;

			return ParseSingleResult<T>(request.executeSync());

		}

		/// <summary>
		/// Blocking list variant; all returned rows up to the cap are parsed into a
		/// QueryList&lt;T&gt; before it returns.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(int pullMode, int scheduled, int scheduledHours, int workbasket, int project, int closed, bool taskIdsPolicyEnabled, bool excludeMode, int[] taskIDs, int includePreassigned, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
				request.AddParameter("pullMode",pullMode);
				request.AddParameter("scheduled",scheduled);
				request.AddParameter("scheduledHours",scheduledHours);
				request.AddParameter("workbasket",workbasket);
				request.AddParameter("project",project);
				request.AddParameter("closed",closed);
				request.AddParameter("taskIdsPolicyEnabled",taskIdsPolicyEnabled);
				request.AddParameter("excludeMode",excludeMode);
				request.AddParameter("taskIDs",taskIDs);
				request.AddParameter("includePreassigned",includePreassigned);
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				// With maxRec null the cap is NumRecordFetch; with maxRec 20 it is 20.
				request.MaxRecord = maxRec??NumRecordFetch;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return ParseResultList<T>(request.executeSync());
		}

		/// <summary>
		/// The cancellation token sits after the ten fixed parameters and before the optional ones,
		/// and is passed to executeSync so the blocking wait can be cancelled.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(int pullMode, int scheduled, int scheduledHours, int workbasket, int project, int closed, bool taskIdsPolicyEnabled, bool excludeMode, int[] taskIDs, int includePreassigned, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
				request.AddParameter("pullMode",pullMode);
				request.AddParameter("scheduled",scheduled);
				request.AddParameter("scheduledHours",scheduledHours);
				request.AddParameter("workbasket",workbasket);
				request.AddParameter("project",project);
				request.AddParameter("closed",closed);
				request.AddParameter("taskIdsPolicyEnabled",taskIdsPolicyEnabled);
				request.AddParameter("excludeMode",excludeMode);
				request.AddParameter("taskIDs",taskIDs);
				request.AddParameter("includePreassigned",includePreassigned);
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

		public static void GetListAsychrounous<T>(int pullMode, int scheduled, int scheduledHours, int workbasket, int project, int closed, bool taskIdsPolicyEnabled, bool excludeMode, int[] taskIDs, int includePreassigned, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{

			// Thrown before any parameter is added, so nothing is sent when the target collection
			// is missing.
			if (result == null) {
				throw new Exception (MApplication.Translate ("DefineResultList", "Please define list to store result to."));
			}
				
			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
				request.AddParameter("pullMode",pullMode);
				request.AddParameter("scheduled",scheduled);
				request.AddParameter("scheduledHours",scheduledHours);
				request.AddParameter("workbasket",workbasket);
				request.AddParameter("project",project);
				request.AddParameter("closed",closed);
				request.AddParameter("taskIdsPolicyEnabled",taskIdsPolicyEnabled);
				request.AddParameter("excludeMode",excludeMode);
				request.AddParameter("taskIDs",taskIDs);
				request.AddParameter("includePreassigned",includePreassigned);
			if (additionalParameter != null) {
				foreach (var item in additionalParameter) {
					request.AddParameter(item.Key, item.Value);
				}
			}
				request.MaxRecord = maxRec??NumRecordFetch;
				request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			// Runs when the result arrives: Init first decides whether the collection takes this
			// result; if it returns false, no rows are added and LoadingComplete is not called.
			request.onResult += (QueryResult qRes) =>
			{
				if (result.Init (qRes)) {

					// Notification is suspended while getNext walks the rows, and restored
					// afterwards with one NotifyCollectionChanged for the batch.
					result.CollectionChangedActive = false;

					while (qRes.getNext ()) {
						result.Add (ParseResult<T> (qRes));
					}

					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged ();
					// Called last, after notification has been restored, with the result's
					// RowCount.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			request.execute();
		}

		/// <summary>
		/// Returns the fully parameterised request, with the ten fixed parameters, extras, clauses
		/// and the maxRec fallback included, without running it or attaching a handler.
		/// </summary>
		public static QueryRequest GetQueryRequest(int pullMode, int scheduled, int scheduledHours, int workbasket, int project, int closed, bool taskIdsPolicyEnabled, bool excludeMode, int[] taskIDs, int includePreassigned, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{

			var request = new QueryRequest();
				request.QueryID = Queryname;
				request.SqlVersion = QuerySqlVersion;
				request.AddParameter("pullMode",pullMode);
				request.AddParameter("scheduled",scheduled);
				request.AddParameter("scheduledHours",scheduledHours);
				request.AddParameter("workbasket",workbasket);
				request.AddParameter("project",project);
				request.AddParameter("closed",closed);
				request.AddParameter("taskIdsPolicyEnabled",taskIdsPolicyEnabled);
				request.AddParameter("excludeMode",excludeMode);
				request.AddParameter("taskIDs",taskIDs);
				request.AddParameter("includePreassigned",includePreassigned);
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
