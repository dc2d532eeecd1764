/*
 * Defines a row type whose properties read and write named columns of a contact record, together
 * with static helpers that run one named query for a given taskId. Each helper builds a fresh
 * QueryRequest with the same QueryID, SqlVersion and taskId parameter, then adds the caller's
 * extra parameters, where clauses, ordering and row limit. The helpers differ only in how the
 * request is run and where the rows go: to a handler (Execute), parsed on the calling thread
 * (GetSingleSynchronous, GetListSynchrounous), into an observable collection on completion
 * (GetListAsychrounous), or returned unexecuted (GetQueryRequest).
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
namespace MOT.Sql.sync.forms {
	public class QrIncidentContact : BaseClass {
		/// <summary>
		/// Every request built below sets QueryID to this value, so all six static methods target
		/// the same query.
		/// </summary>
		private const String Queryname = "MOT.Sql.sync.forms.QrIncidentContact";
		/// <summary>
		/// Sent as SqlVersion with every request built here.
		/// </summary>
		private const int QuerySqlVersion = 0;
		/// <summary>
		/// Each property reads its column through GetField with the same key its setter passes to
		/// SetField, converting the raw value with Deserializer.String; a key spelled differently
		/// in getter and setter would make the two refer to different columns.
		/// </summary>
		public virtual String AdditionalLine {
			get { return MOT.Query.Deserializer.String(GetField("AdditionalLine")); }
			set { SetField("AdditionalLine", value); }
		} 
		public virtual String Building {
			get { return MOT.Query.Deserializer.String(GetField("Building")); }
			set { SetField("Building", value); }
		} 
		public virtual String City {
			get { return MOT.Query.Deserializer.String(GetField("City")); }
			set { SetField("City", value); }
		} 
		public virtual String Company {
			get { return MOT.Query.Deserializer.String(GetField("Company")); }
			set { SetField("Company", value); }
		} 
		public virtual String Contact {
			get { return MOT.Query.Deserializer.String(GetField("Contact")); }
			set { SetField("Contact", value); }
		} 
		public virtual String CountryCode {
			get { return MOT.Query.Deserializer.String(GetField("CountryCode")); }
			set { SetField("CountryCode", value); }
		} 
		public virtual String Email {
			get { return MOT.Query.Deserializer.String(GetField("Email")); }
			set { SetField("Email", value); }
		} 
		public virtual String FirstName {
			get { return MOT.Query.Deserializer.String(GetField("FirstName")); }
			set { SetField("FirstName", value); }
		} 
		public virtual String Floor {
			get { return MOT.Query.Deserializer.String(GetField("Floor")); }
			set { SetField("Floor", value); }
		} 
		public virtual String HouseNr {
			get { return MOT.Query.Deserializer.String(GetField("HouseNr")); }
			set { SetField("HouseNr", value); }
		} 
		public virtual String InternalHouseNumber {
			get { return MOT.Query.Deserializer.String(GetField("InternalHouseNumber")); }
			set { SetField("InternalHouseNumber", value); }
		} 
		public virtual String JobTitle {
			get { return MOT.Query.Deserializer.String(GetField("JobTitle")); }
			set { SetField("JobTitle", value); }
		} 
		public virtual String Language {
			get { return MOT.Query.Deserializer.String(GetField("Language")); }
			set { SetField("Language", value); }
		} 
		public virtual String LastName {
			get { return MOT.Query.Deserializer.String(GetField("LastName")); }
			set { SetField("LastName", value); }
		} 
		public virtual String Location {
			get { return MOT.Query.Deserializer.String(GetField("Location")); }
			set { SetField("Location", value); }
		} 
		public virtual String MediaType {
			get { return MOT.Query.Deserializer.String(GetField("MediaType")); }
			set { SetField("MediaType", value); }
		} 
		public virtual String Name {
			get { return MOT.Query.Deserializer.String(GetField("Name")); }
			set { SetField("Name", value); }
		} 
		public virtual String Name2 {
			get { return MOT.Query.Deserializer.String(GetField("Name2")); }
			set { SetField("Name2", value); }
		} 
		public virtual String Name3 {
			get { return MOT.Query.Deserializer.String(GetField("Name3")); }
			set { SetField("Name3", value); }
		} 
		public virtual String NationalIdNr {
			get { return MOT.Query.Deserializer.String(GetField("NationalIdNr")); }
			set { SetField("NationalIdNr", value); }
		} 
		public virtual String Organization {
			get { return MOT.Query.Deserializer.String(GetField("Organization")); }
			set { SetField("Organization", value); }
		} 
		public virtual String Phone {
			get { return MOT.Query.Deserializer.String(GetField("Phone")); }
			set { SetField("Phone", value); }
		} 
		public virtual String Phone2 {
			get { return MOT.Query.Deserializer.String(GetField("Phone2")); }
			set { SetField("Phone2", value); }
		} 
		public virtual String Phone3 {
			get { return MOT.Query.Deserializer.String(GetField("Phone3")); }
			set { SetField("Phone3", value); }
		} 
		public virtual String Phone4 {
			get { return MOT.Query.Deserializer.String(GetField("Phone4")); }
			set { SetField("Phone4", value); }
		} 
		public virtual String Reference {
			get { return MOT.Query.Deserializer.String(GetField("Reference")); }
			set { SetField("Reference", value); }
		} 
		public virtual String Street {
			get { return MOT.Query.Deserializer.String(GetField("Street")); }
			set { SetField("Street", value); }
		} 
		public virtual String Title {
			get { return MOT.Query.Deserializer.String(GetField("Title")); }
			set { SetField("Title", value); }
		} 
		/// <summary>
		/// Type, ID and TASKID are the only integer columns here; they convert with
		/// Deserializer.Int instead of Deserializer.String.
		/// </summary>
		public virtual int Type {
			get { return MOT.Query.Deserializer.Int(GetField("Type")); }
			set { SetField("Type", value); }
		} 
		public virtual String ZipCode {
			get { return MOT.Query.Deserializer.String(GetField("ZipCode")); }
			set { SetField("ZipCode", value); }
		} 
		public virtual String FULLADDRESS {
			get { return MOT.Query.Deserializer.String(GetField("FULLADDRESS")); }
			set { SetField("FULLADDRESS", value); }
		} 
		public virtual String FULLNAME {
			get { return MOT.Query.Deserializer.String(GetField("FULLNAME")); }
			set { SetField("FULLNAME", value); }
		} 
		public virtual int ID {
			get { return MOT.Query.Deserializer.Int(GetField("ID")); }
			set { SetField("ID", value); }
		} 
		public virtual int TASKID {
			get { return MOT.Query.Deserializer.Int(GetField("TASKID")); }
			set { SetField("TASKID", value); }
		} 
		/// <summary>
		/// Runs the request through execute and delivers the outcome to handler via onResult.
		/// Unlike the other methods it sets no MaxRecord, so the request keeps whatever limit it
		/// starts with. A null handler is harmless, because adding null to an event leaves its
		/// invocation list unchanged.
		/// </summary>
		public static void Execute(int taskId, QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, bool retrieveCount = false) {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			// taskId is added first, and the caller's extra parameters are appended after it in
			// dictionary order.
			query.AddParameter("taskId", taskId);
			query.RetrieveCount = retrieveCount;
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.onResult += handler;
			query.execute();
		}
		/// <summary>
		/// Runs the query on the calling thread with executeSync and hands the result to
		/// ParseSingleResult to build a T; T only has to derive from BaseClass with a parameterless
		/// constructor, so it need not be this class.
		/// </summary>
		public static T GetSingleSynchronous<T>(int taskId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("taskId", taskId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			// A single-result lookup fetches at most two rows.
			query.MaxRecord = 2;
			query.RetrieveCount = retrieveCount;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(query.executeSync());
		}
		/// <summary>
		/// Returns the fetched rows as a QueryList&lt;T&gt; built by ParseResultList.
		/// </summary>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int taskId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("taskId", taskId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			// A null maxRec falls back to the inherited NumRecordFetch: passing 50 fetches at most
			// 50 rows, while omitting it uses NumRecordFetch.
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.RetrieveCount = retrieveCount;
			return ParseResultList<T>(query.executeSync());
		}
		/// <summary>
		/// Same as the overload above, except that ct is forwarded to executeSync, even when it is
		/// null.
		/// </summary>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int taskId, CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("taskId", taskId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.RetrieveCount = retrieveCount;
			return ParseResultList<T>(query.executeSync(ct));
		}
		/// <summary>
		/// Instead of returning rows, fills a collection the caller owns once the query completes.
		/// </summary>
		public static void GetListAsychrounous<T>(int taskId, ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			// The null check runs before any request is built, so a missing collection fails at
			// call time rather than later inside the result callback.
			if(result == null) { throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); }
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("taskId", taskId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.RetrieveCount = retrieveCount;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.onResult += qRes => {
				// Rows are loaded only when Init accepts the result; otherwise nothing is added
				// and LoadingComplete is not called.
				if(result.Init(qRes)) {
					// Change notification stays off while each row is parsed and added, and is
					// switched back on before the single NotifyCollectionChanged call.
					result.CollectionChangedActive = false;
					while(qRes.getNext()) { result.Add(ParseResult<T>(qRes)); }
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// LoadingComplete receives the RowCount reported by the result.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			query.execute();
		}
		/// <summary>
		/// Configures the same request as the list methods but returns it unexecuted and without an
		/// onResult handler, so the caller must attach one and start the request.
		/// </summary>
		public static MOT.Query.QueryRequest GetQueryRequest(int taskId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			var query = new MOT.Query.QueryRequest();
			query.QueryID = Queryname;
			query.SqlVersion = QuerySqlVersion;
			query.AddParameter("taskId", taskId);
			if(additionalParameter != null) { foreach(var Parameter in additionalParameter) { query.AddParameter(Parameter.Key, Parameter.Value); } }
			query.MaxRecord = maxRec ?? NumRecordFetch;
			query.AdditionalClause = whereClause;
			query.AdditionalOrder = orderByClause;
			query.RetrieveCount = retrieveCount;
			return query;
		}
	}
}
