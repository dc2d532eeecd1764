/*
 * Runs a query keyed by a zip code and a city name and maps each row to a City, a nullable
 * GeoLocationId, an Id and a ZipCode. Every static method builds a new QueryRequest with Queryname
 * and QuerySqlVersion and adds zipCode and city as named parameters before the caller's extras. It
 * then attaches the optional WHERE and ORDER BY fragments. From there the request is started with
 * a callback, run synchronously and parsed into T, streamed into an observable collection, or
 * returned unexecuted. No state is shared between calls beyond the two constants.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;

#nullable enable
 
namespace MOT.Sql.QrZipCity.sql {
public class QrZipCity : BaseClass {
	private const string Queryname = "MOT.Sql.QrZipCity.sql.QrZipCity";
	/// <summary>
	/// Sent as SqlVersion with every request built in this class.
	/// </summary>
	private const int QuerySqlVersion = 1;
	
	public virtual string City {
		get => Deserializer.String(GetField("City"));
		set => SetField("City", value);
	}
	/// <summary>
	/// Read through NullableInt, so unlike Id this value can come back as null.
	/// </summary>
	public virtual int? GeoLocationId {
		get => Deserializer.NullableInt(GetField("GeoLocationId"));
		set => SetField("GeoLocationId", value);
	}
	public virtual int Id {
		get => Deserializer.Int(GetField("Id"));
		set => SetField("Id", value);
	}
	public virtual string ZipCode {
		get => Deserializer.String(GetField("ZipCode"));
		set => SetField("ZipCode", value);
	}
	

	/// <summary>
	/// This path leaves MaxRecord unset, so QueryRequest's default applies rather than
	/// NumRecordFetch. A null handler adds nothing to onResult, so the request runs with no
	/// callback attached here.
	/// </summary>
	public static void Execute(string zipCode, string city,
		QueryExecutionCompletedEventHandler? handler = null,
		List<string>? whereClause = null,
		List<string>? orderByClause = null,
		Dictionary<string, dynamic>? additionalParameter = null,
		bool retrieveCount = false) {
		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		// These two parameters are added on every path and before any additional parameters. If
		// additionalParameter also holds "zipCode" or "city", what the second AddParameter call
		// does is up to QueryRequest.
		request.AddParameter("zipCode", zipCode);
		request.AddParameter("city", city);
		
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
	/// Parses one row into T, which can be any BaseClass with a parameterless constructor. The same
	/// zipCode and city parameters are sent as in the list methods.
	/// </summary>
	public static T? GetSingleSynchronous<T>(
			string zipCode, string city,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			bool retrieveCount = false) where T : BaseClass, new() {
		
		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("zipCode", zipCode);
		request.AddParameter("city", city);
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		// The limit is hard-wired to two records; there is no maxRec argument here to change it.
		request.MaxRecord = 2;
		request.RetrieveCount = retrieveCount;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		return ParseSingleResult<T>(request.executeSync());
	}

	public static QueryList<T> GetListSynchrounous<T>(
			string zipCode, string city,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("zipCode", zipCode);
		request.AddParameter("city", city);
		
		if (additionalParameter != null) {
			foreach (var p in additionalParameter) {
				request.AddParameter(p.Key, p.Value);
			}
		}

		// A null maxRec falls back to NumRecordFetch; a value of 10 asks for exactly 10 records.
		request.MaxRecord = maxRec ?? NumRecordFetch;
		request.AdditionalClause = whereClause;
		request.AdditionalOrder = orderByClause;
		request.RetrieveCount = retrieveCount;
		return ParseResultList<T>(request.executeSync());
	}
	
	/// <summary>
	/// Identical to the overload above except that ct is forwarded to executeSync; ct sits after
	/// city, so positional callers must supply it before any clause lists.
	/// </summary>
	public static QueryList<T> GetListSynchrounous<T>(
			string zipCode, string city,
			CancellationToken? ct,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("zipCode", zipCode);
		request.AddParameter("city", city);
		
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
			string zipCode, string city,
			QueryObservableCollection<T> result,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) where T : BaseClass, new() {
		// Throws before zipCode and city are added, so nothing is sent when the target collection
		// is missing. The message is looked up through MApplication.Translate with a fallback
		// text.
		if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("zipCode", zipCode);
		request.AddParameter("city", city);
		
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
			// Nothing is added or reported when Init returns false. Otherwise each row from
			// getNext is parsed into T and appended, then LoadingComplete receives RowCount.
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
	/// Returns the fully prepared request with zipCode, city, limit and clauses set but not
	/// started. The caller must attach any onResult handler and execute it.
	/// </summary>
	public static QueryRequest GetQueryRequest(
			string zipCode, string city,
			List<string>? whereClause = null,
			List<string>? orderByClause = null,
			Dictionary<string, dynamic>? additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false) {

		var request = new QueryRequest();
		request.QueryID = Queryname;
		request.SqlVersion = QuerySqlVersion;

		request.AddParameter("zipCode", zipCode);
		request.AddParameter("city", city);
		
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
