/*
 * Runs a query for one report, selected by reportid, and maps each row to a category, a field name
 * and value, the report id, and nullable sequence and sub-sequence numbers. Every static method
 * builds a new QueryRequest from Queryname and QuerySqlVersion and adds reportid first, then any
 * extra parameters. It then attaches the caller's WHERE and ORDER BY fragments. From there it
 * either starts the request with a handler, runs it synchronously and parses the rows into T,
 * fills a QueryObservableCollection when the result arrives, or returns the request unexecuted.
 * Nothing is shared between calls except the constants.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;

#nullable enable
 
namespace MOT.Sql.reportactivities {
public class QrTaskReport : BaseClass {
	private const string Queryname = "MOT.Sql.reportactivities.QrTaskReport";
	/// <summary>
	/// Sent as SqlVersion alongside Queryname with every request built in this class.
	/// </summary>
	private const int QuerySqlVersion = 1;
	
	public virtual string Category {
		get => Deserializer.String(GetField("Category"));
		set => SetField("Category", value);
	}
	public virtual string FieldName {
		get => Deserializer.String(GetField("FieldName"));
		set => SetField("FieldName", value);
	}
	public virtual string FieldValue {
		get => Deserializer.String(GetField("FieldValue"));
		set => SetField("FieldValue", value);
	}
	/// <summary>
	/// This value is read through Deserializer.Int, while Sequence and SubSequence are read through
	/// NullableInt and can come back as null.
	/// </summary>
	public virtual int ReportId {
		get => Deserializer.Int(GetField("ReportId"));
		set => SetField("ReportId", value);
	}
	public virtual int? Sequence {
		get => Deserializer.NullableInt(GetField("Sequence"));
		set => SetField("Sequence", value);
	}
	public virtual int? SubSequence {
		get => Deserializer.NullableInt(GetField("SubSequence"));
		set => SetField("SubSequence", value);
	}
	

	/// <summary>
	/// Starts the request with handler attached to onResult and leaves MaxRecord unset, so
	/// QueryRequest's own default limit applies. A null handler leaves the event unchanged.
	/// </summary>
	public static void Execute(int reportid,
		QueryExecutionCompletedEventHandler? handler = null,
		List<string>? whereClause = null,
		List<string>? orderByClause = null,
		Dictionary<string, dynamic>? additionalParameter = null,
		bool retrieveCount = false) {
		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		// The parameter key is the lowercase literal "reportid", unlike the "ReportId" field key;
		// each path here uses this same literal.
		request.AddParameter("reportid", reportid);
		
		request.RetrieveCount = retrieveCount;
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		request.onResult += handler;
		request.execute();
	}
	
	/// <summary>
	/// The result is parsed into T, so any BaseClass subtype with a parameterless constructor can
	/// receive the row.
	/// </summary>
	public static T? GetSingleSynchronous<T>(
			int reportid,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			bool retrieveCount = false) where T : BaseClass, new() {
		
		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("reportid", reportid);
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		// The two-record cap is fixed and cannot be changed by the caller, unlike the maxRec
		// fallback in the list methods.
		request.MaxRecord = 2;
		request.RetrieveCount = retrieveCount;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		return ParseSingleResult<T>(request.executeSync());
	}

	public static QueryList<T> GetListSynchrounous<T>(
			int reportid,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("reportid", reportid);
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		// If maxRec is null the request uses NumRecordFetch; maxRec of 25 asks for 25 records.
		request.MaxRecord = maxRec ?? NumRecordFetch;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		request.RetrieveCount = retrieveCount;
		return ParseResultList<T>(request.executeSync());
	}
	
	/// <summary>
	/// Forwards ct to executeSync; everything else matches the overload without a token. Because ct
	/// follows reportid, it must be given before the optional lists.
	/// </summary>
	public static QueryList<T> GetListSynchrounous<T>(
			int reportid,
			CancellationToken? ct,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("reportid", reportid);
		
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
			int reportid,
			QueryObservableCollection<T> result,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {
		// Checked first, so a null collection throws before reportid is added and no request is
		// executed.
		if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("reportid", reportid);
		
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
			// Skips loading entirely when Init returns false. Otherwise rows are appended in
			// getNext order with change notifications suppressed, one notification follows, and
			// LoadingComplete gets RowCount.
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
	/// Returns a request configured exactly like the list methods, but with no handler and not
	/// executed; running it is the caller's job.
	/// </summary>
	public static QueryRequest GetQueryRequest(
			int reportid,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("reportid", reportid);
		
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
