/*
 * Three record types each tie one named server query to a set of typed fields. The properties read
 * and write those fields through the BaseClass field store. The static methods all build a
 * QueryRequest in the same way: query id and SQL version, then any extra parameters, WHERE and
 * ORDER BY additions, a row limit and a count flag. They differ only in how the request is run.
 * Execute fires it and reports to a caller-supplied handler. The synchronous methods block and
 * parse the rows into T. GetListAsychrounous fills an observable collection when the result
 * arrives. GetQueryRequest returns the request without running it.
 */
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using EvviRel.AppBase;
namespace MOT.Sql.sync{
	/// <summary>
	/// QrOfflineStatus Class
	/// </summary>
	/// <source>QrOfflineSynchronization.xml</source>
	public class QrOfflineStatus:BaseClass {
		/// <summary>
		/// Query id sent with every request this class builds; it selects which server query the
		/// rows come from.
		/// </summary>
		private const string Queryname="MOT.Sql.sync.QrOfflineStatus";
		/// <summary>
		/// Sent alongside Queryname as q.SqlVersion in every method below, so changing it affects
		/// all of them at once.
		/// </summary>
		private const int QuerySqlVersion=0;

		/// <summary>
		/// ProcessState values of the server's offline switch that end it: finished or stopped.
		/// </summary>
		public static class OfflineProcessState {
			public const int COMPLETE = 2;
			public const int STOPPED = 3;
		}

		/// <summary>
		/// Every property here follows one pattern: the string key passed to GetField and SetField
		/// is the only link to the stored field, so a key and the result field name must match
		/// exactly, whatever the property is called.
		/// </summary>
		public virtual int ErrorCode {
			get {
				return Deserializer.Int(GetField("ErrorCode"));
			}
			set {
				SetField("ErrorCode", value);
			}
		}
		public virtual int PctComplete {
			get {
				return Deserializer.Int(GetField("PctComplete"));
			}
			set {
				SetField("PctComplete", value);
			}
		}
		public virtual string Process {
			get {
				return Deserializer.String(GetField("Process"));
			}
			set {
				SetField("Process", value);
			}
		}
		public virtual int ProcessId {
			get {
				return Deserializer.Int(GetField("ProcessId"));
			}
			set {
				SetField("ProcessId", value);
			}
		}
		/// <summary>
		/// Raw integer from the result; compare it against OfflineProcessState.COMPLETE (2) or
		/// STOPPED (3) to tell whether the process has ended.
		/// </summary>
		public virtual int ProcessState {
			get {
				return Deserializer.Int(GetField("ProcessState"));
			}
			set {
				SetField("ProcessState", value);
			}
		}
		/// <summary>
		/// Boolean fields are converted by Deserializer.Boolean, so callers always get a plain
		/// bool.
		/// </summary>
		public virtual bool ResourceOffline {
			get {
				return Deserializer.Boolean(GetField("ResourceOffline"));
			}
			set {
				SetField("ResourceOffline", value);
			}
		}
		public virtual string StatusText {
			get {
				return Deserializer.String(GetField("StatusText"));
			}
			set {
				SetField("StatusText", value);
			}
		}
		public virtual bool TimedOut {
			get {
				return Deserializer.Boolean(GetField("TimedOut"));
			}
			set {
				SetField("TimedOut", value);
			}
		}
		/// <summary>
		/// Fire-and-forget run: the method returns at once and any rows reach the handler through
		/// onResult. MaxRecord is never set here, so the row limit is whatever QueryRequest starts
		/// with, not NumRecordFetch.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.RetrieveCount = retrieveCount;
			// A null dictionary adds nothing; otherwise each entry becomes one named query
			// parameter, in the dictionary's enumeration order.
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// Adding a null handler to the event is a no-op in C#, so the query still runs but
			// nobody receives its result.
			q.onResult += handler;
			// The handler must be attached before execute(), as it is here, so the result event
			// has a subscriber when it is raised.
			q.execute();
		}
		/// <summary>
		/// Sychronous features
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			// Caps the fetch at two rows however many the filter matches, instead of using the
			// NumRecordFetch default of the list methods.
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(q.executeSync());
		}
		/// <summary>
		/// Blocking list fetch. The row limit is maxRec when given, otherwise the inherited
		/// NumRecordFetch.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			// Only null falls back to NumRecordFetch. For example, maxRec 10 sends 10 and maxRec 0
			// sends 0, because ?? does not replace zero.
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync());
		}
		/// <summary>
		/// Sychronous features
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync(ct));
		}
		/// <summary>
		/// Asychronous features
		/// </summary>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			// Checked before any request is built, so a null collection fails at once with a
			// translated message rather than inside the callback.
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// The anonymous delegate captures result, which keeps the collection reachable until
			// the query answers.
			q.onResult += delegate(QueryResult qRes) {
				// Rows are added only when Init accepts the result; if it returns false, the rows
				// are ignored and LoadingComplete is not called.
				if(result.Init(qRes)) {
					// The flag is cleared for the whole add loop and set again before the single
					// NotifyCollectionChanged call, so that call is the one explicit change notice
					// for the batch.
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Last step, after the notice, with the result's RowCount, which is the value
					// the retrieveCount flag asks the server to supply.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			q.execute();
		}
		/// <summary>
		/// Builds exactly the request the list methods would, but neither runs it nor attaches a
		/// handler. The caller must subscribe to onResult and call execute or executeSync.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			// Each call returns a new QueryRequest, so changing one does not affect other callers.
			return q;
		}
	}


	/// <summary>
	/// QrParameter Class
	/// </summary>
	/// <source>QrOfflineSynchronization.xml</source>
	public class QrParameter:BaseClass {
		/// <summary>
		/// Query id for parameter rows; each of the three classes in this namespace sends its own
		/// id and version.
		/// </summary>
		private const string Queryname="MOT.Sql.sync.QrParameter";
		/// <summary>
		/// Sent as q.SqlVersion with the id above in every method of this class.
		/// </summary>
		private const int QuerySqlVersion=4;

		/// <summary>
		/// Int fields come through Deserializer.Int, so callers always get a plain int.
		/// </summary>
		public virtual int AppSubType {
			get {
				return Deserializer.Int(GetField("AppSubType"));
			}
			set {
				SetField("AppSubType", value);
			}
		}
		public virtual string MappedParamName {
			get {
				return Deserializer.String(GetField("MappedParamName"));
			}
			set {
				SetField("MappedParamName", value);
			}
		}
		/// <summary>
		/// The field key is exactly "master_id", so this lower-case property name must stay paired
		/// with that key.
		/// </summary>
		public virtual int master_id {
			get {
				return Deserializer.Int(GetField("master_id"));
			}
			set {
				SetField("master_id", value);
			}
		}
		public virtual string ParamName {
			get {
				return Deserializer.String(GetField("ParamName"));
			}
			set {
				SetField("ParamName", value);
			}
		}
		public virtual string ParamType {
			get {
				return Deserializer.String(GetField("ParamType"));
			}
			set {
				SetField("ParamType", value);
			}
		}
		public virtual string ParamValue {
			get {
				return Deserializer.String(GetField("ParamValue"));
			}
			set {
				SetField("ParamValue", value);
			}
		}
		/// <summary>
		/// Boolean result field read through Deserializer.Boolean, like ResourceOffline above.
		/// </summary>
		public virtual bool Remapped {
			get {
				return Deserializer.Boolean(GetField("Remapped"));
			}
			set {
				SetField("Remapped", value);
			}
		}
		/// <summary>
		/// Fire-and-forget run with no MaxRecord set. A null handler leaves the query running with
		/// no subscriber.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.RetrieveCount = retrieveCount;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.onResult += handler;
			q.execute();
		}
		/// <summary>
		/// Sychronous features
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			// Caps the fetch at two rows, independent of NumRecordFetch.
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(q.executeSync());
		}
		/// <summary>
		/// Blocking list fetch; maxRec null means NumRecordFetch rows, any other value, zero
		/// included, is sent as given.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync());
		}
		/// <summary>
		/// Sychronous features
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync(ct));
		}
		/// <summary>
		/// Asychronous features
		/// </summary>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// Adds rows only if result.Init accepts the result. The flag is cleared during the
			// adds and set again before NotifyCollectionChanged, and LoadingComplete gets RowCount
			// last.
			q.onResult += delegate(QueryResult qRes) {
				if(result.Init(qRes)) {
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			q.execute();
		}
		/// <summary>
		/// Returns a configured but unexecuted request. The caller attaches onResult and runs it.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return q;
		}
	}


	/// <summary>
	/// QrParameterOrganization Class
	/// </summary>
	/// <source>QrOfflineSynchronization.xml</source>
	public class QrParameterOrganization:BaseClass {
		/// <summary>
		/// Query id for organization-level parameter rows, used by every request this class builds.
		/// </summary>
		private const string Queryname="MOT.Sql.sync.QrParameterOrganization";
		private const int QuerySqlVersion=0;
		/// <summary>
		/// Same "master_id" key as in QrParameter; the property name and the key must stay paired.
		/// </summary>
		public virtual int master_id {
			get {
				return Deserializer.Int(GetField("master_id"));
			}
			set {
				SetField("master_id", value);
			}
		}
		public virtual string ParamName {
			get {
				return Deserializer.String(GetField("ParamName"));
			}
			set {
				SetField("ParamName", value);
			}
		}
		public virtual string ParamType {
			get {
				return Deserializer.String(GetField("ParamType"));
			}
			set {
				SetField("ParamType", value);
			}
		}
		public virtual string ParamValue {
			get {
				return Deserializer.String(GetField("ParamValue"));
			}
			set {
				SetField("ParamValue", value);
			}
		}
		/// <summary>
		/// Returns at once; rows reach the handler only if one was attached, and the row limit is
		/// left at the QueryRequest default.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			q.RetrieveCount = retrieveCount;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.onResult += handler;
			q.execute();
		}
		/// <summary>
		/// Sychronous features
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(q.executeSync());
		}
		/// <summary>
		/// Blocking list fetch using maxRec or, when it is null, NumRecordFetch.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync());
		}
		/// <summary>
		/// Sychronous features
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			return ParseResultList<T>(q.executeSync(ct));
		}
		/// <summary>
		/// Asychronous features
		/// </summary>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new() {
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.RetrieveCount = retrieveCount;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			// Rows are added with the flag cleared, the flag is set again, one
			// NotifyCollectionChanged follows and LoadingComplete runs last, all only when Init
			// returns true.
			q.onResult += delegate(QueryResult qRes) {
				if(result.Init(qRes)) {
					result.CollectionChangedActive = false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			q.execute();
		}
		/// <summary>
		/// Same setup as the list methods, returned unexecuted with no handler attached.
		/// </summary>
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest q = new QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter) {
					q.AddParameter(kv.Key, kv.Value);
				}
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			// A new request on every call, so callers can change or run it without affecting
			// others.
			return q;
		}
	}
}
