/*
 * Runs one fixed query that takes no required parameters and maps its rows to objects with an Id
 * and a nullable position tracking flag. Every static method builds a fresh QueryRequest stamped
 * with Queryname and QuerySqlVersion, copies the caller's extra parameters, WHERE fragments and
 * ORDER BY fragments onto it, and then takes one of four paths. It either starts the request with
 * a callback, runs it synchronously and parses the rows, fills an observable collection when the
 * result arrives, or returns the request unexecuted. Those two constants are the only state the
 * calls share.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;

#nullable enable
 
namespace MOT.Sql.QrUserPositionTrackingStatus.sql {
public class QrUserPositionTrackingStatus : BaseClass {
	/// <summary>
	/// Sent as QueryID by every method here; its text equals this class's namespace-qualified name.
	/// </summary>
	private const string Queryname = "MOT.Sql.QrUserPositionTrackingStatus.sql.QrUserPositionTrackingStatus";
	private const int QuerySqlVersion = 0;
	
	/// <summary>
	/// The getter and setter share the string key "Id", so renaming the column means changing both
	/// literals together.
	/// </summary>
	public virtual long Id {
		get => Deserializer.Long(GetField("Id"));
		set => SetField("Id", value);
	}
	public virtual bool? PositionTrackingStatus {
		get => Deserializer.NullableBoolean(GetField("PositionTrackingStatus"));
		set => SetField("PositionTrackingStatus", value);
	}
	

	/// <summary>
	/// Unlike the other methods, this one never sets MaxRecord, so the request keeps QueryRequest's
	/// own default instead of NumRecordFetch. It parses nothing itself; handling the result is left
	/// to handler.
	/// </summary>
	public static void Execute(
		QueryExecutionCompletedEventHandler? handler = null,
		List<string>? whereClause = null,
		List<string>? orderByClause = null,
		Dictionary<string, dynamic>? additionalParameter = null,
		bool retrieveCount = false) {
		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		
		
		request.RetrieveCount = retrieveCount;
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		// With handler null, += null leaves the event unchanged, so the query still runs but
		// nothing here observes its result.
		request.onResult += handler;
		request.execute();
	}
	
	/// <summary>
	/// T may be any BaseClass with a parameterless constructor, not only this class.
	/// </summary>
	public static T? GetSingleSynchronous<T>(
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			bool retrieveCount = false) where T : BaseClass, new() {
		
		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		// The limit is fixed at two records; unlike the list methods, callers cannot override it.
		request.MaxRecord = 2;
		request.RetrieveCount = retrieveCount;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		return ParseSingleResult<T>(request.executeSync());
	}

	public static QueryList<T> GetListSynchrounous<T>(
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		// NumRecordFetch applies only when maxRec is null: passing 50 asks for 50 records, and
		// passing null asks for NumRecordFetch.
		request.MaxRecord = maxRec ?? NumRecordFetch;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		request.RetrieveCount = retrieveCount;
		return ParseResultList<T>(request.executeSync());
	}
	
	/// <summary>
	/// Matches the overload above except that ct goes to executeSync; a null token is passed
	/// through as is.
	/// </summary>
	public static QueryList<T> GetListSynchrounous<T>(
			CancellationToken? ct,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		request.MaxRecord = maxRec ?? NumRecordFetch;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		request.RetrieveCount = retrieveCount;
		return ParseResultList<T>(request.executeSync(ct));
	}
	
	public static void GetListAsychrounous<T>(
			QueryObservableCollection<T> result,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {
		// The check runs before any request exists, so a null collection throws and no query is
		// sent.
		if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		request.MaxRecord = maxRec ?? NumRecordFetch;
		request.RetrieveCount = retrieveCount;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		request.onResult +=  qRes => {
			// If Init returns false, nothing is added and LoadingComplete is not called. Otherwise
			// rows are appended in the order getNext yields them, and the total from RowCount is
			// reported last.
			if (result.Init(qRes)) {
				result.CollectionChangedActive = false; // Avoid multiple notification
				while (qRes.getNext()) {
					result.Add(ParseResult<T>(qRes));
				}
				result.CollectionChangedActive = true;
				result.NotifyCollectionChanged(); // Need to notify UI because was deactivated
				result.LoadingComplete(qRes.RowCount);
			}
		};
		request.execute();
	}
	
	/// <summary>
	/// Builds the same request as the list methods, including the NumRecordFetch fallback, but
	/// attaches no handler and does not execute it; the caller decides how and when to run it.
	/// </summary>
	public static QueryRequest GetQueryRequest(
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		request.MaxRecord = maxRec ?? NumRecordFetch;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		request.RetrieveCount = retrieveCount;
		return request;
	}
}
}
