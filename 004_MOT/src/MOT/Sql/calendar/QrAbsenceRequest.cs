/*
 * Holds one row of the query named by Queryname and provides static helpers that run that query.
 * Each property reads or writes a named column through the inherited GetField/SetField store.
 * Deserializer converts most values, while Begin and End are cast straight to DateTime?. Every
 * static helper builds its QueryRequest the same way: query id and SQL version, then startDate,
 * endDate and statusList, then any extra parameters, row limit, extra WHERE/ORDER BY fragments and
 * the count flag. The helpers differ only in how the request is run and how its rows are parsed,
 * and ToCalendarInfos turns one row into the calendar view model.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using System.Diagnostics;
using MOT.Query;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.calendar {
	public class QrAbsenceRequest: BaseClass, ICalendarItem{
		/// <summary>
		/// Sent as QueryID on every request built in this class; together with QuerySqlVersion it
		/// tells QueryRequest which query to run.
		/// </summary>
		private const string Queryname = "MOT.Sql.calendar.QrAbsenceRequest";
		/// <summary>
		/// Sent as SqlVersion by all six static helpers below, so changing it changes every request
		/// at once.
		/// </summary>
		private const int QuerySqlVersion = 3;
		
		public virtual int AbsenceType
		{
			get{ return Deserializer.Int(GetField("AbsenceType"));}
			set{ SetField("AbsenceType", value);}
		}
		
		public virtual string ActivityName
		{
			get{ return Deserializer.String(GetField("ActivityName"));}
			set{ SetField("ActivityName", value);}
		}
		
		public virtual DateTime? Begin
		{
			// This is an unboxing cast rather than a Deserializer call: a stored null gives null,
			// a boxed DateTime gives its value, and any other stored type throws
			// InvalidCastException. End below behaves the same way.
			get{ return (DateTime?)GetField("Begin");}
			set{ SetField("Begin", value);}
		}
		
		public virtual int Cid
		{
			get{ return Deserializer.Int(GetField("Cid"));}
			set{ SetField("Cid", value);}
		}
		
		public virtual string Color
		{
			get{ return Deserializer.String(GetField("Color"));}
			set{ SetField("Color", value);}
		}
		
		public virtual bool ContinuousInterval
		{
			get{ return Deserializer.Boolean(GetField("ContinuousInterval"));}
			set{ SetField("ContinuousInterval", value);}
		}
		
		public virtual string DBColor
		{
			get{ return Deserializer.String(GetField("DBColor"));}
			set{ SetField("DBColor", value);}
		}
		
		public virtual string Description
		{
			get{ return Deserializer.String(GetField("Description"));}
			set{ SetField("Description", value);}
		}
		
		public virtual DateTime? End
		{
			get{ return (DateTime?)GetField("End");}
			set{ SetField("End", value);}
		}
		
		public virtual int EndHour
		{
			get{ return Deserializer.Int(GetField("EndHour"));}
			set{ SetField("EndHour", value);}
		}
		
		public virtual int EndMin
		{
			get{ return Deserializer.Int(GetField("EndMin"));}
			set{ SetField("EndMin", value);}
		}
		
		public virtual int HomeGeoLoc
		{
			get{ return Deserializer.Int(GetField("HomeGeoLoc"));}
			set{ SetField("HomeGeoLoc", value);}
		}
		
		public virtual int Id
		{
			get{ return Deserializer.Int(GetField("Id"));}
			set{ SetField("Id", value);}
		}
		
		public virtual long MotId
		{
			get{ return Deserializer.Long(GetField("MotId"));}
			set{ SetField("MotId", value);}
		}
		
		public virtual string Offset
		{
			get{ return Deserializer.String(GetField("Offset"));}
			set{ SetField("Offset", value);}
		}
		
		public virtual int OperationType
		{
			get{ return Deserializer.Int(GetField("OperationType"));}
			set{ SetField("OperationType", value);}
		}
		
		public virtual string RejectionReason
		{
			get{ return Deserializer.String(GetField("RejectionReason"));}
			set{ SetField("RejectionReason", value);}
		}
		
		public virtual int StartHour
		{
			get{ return Deserializer.Int(GetField("StartHour"));}
			set{ SetField("StartHour", value);}
		}
		
		public virtual int StartMin
		{
			get{ return Deserializer.Int(GetField("StartMin"));}
			set{ SetField("StartMin", value);}
		}
		
		public virtual int Status
		{
			get{ return Deserializer.Int(GetField("Status"));}
			set{ SetField("Status", value);}
		}
		
		public virtual string TimeZone
		{
			get{ return Deserializer.String(GetField("TimeZone"));}
			set{ SetField("TimeZone", value);}
		}
		
		public virtual string Title
		{
			get{ return Deserializer.String(GetField("Title"));}
			set{ SetField("Title", value);}
		}
		
		/// <summary>
		/// Starts the query and returns at once; rows reach the caller only through handler via
		/// onResult. A null handler is allowed, because adding null to an event leaves it
		/// unchanged, but then this method delivers the result nowhere. No MaxRecord is set here,
		/// so the request keeps QueryRequest's own default.
		/// </summary>
		public static void Execute(DateTime startDate, DateTime endDate, int[] statusList, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			qr.AddParameter("statusList", statusList);
			qr.RetrieveCount = retrieveCount;
			// A null dictionary adds nothing; otherwise each pair is added after the three fixed
			// parameters, in the dictionary's enumeration order.
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.onResult += handler;
			qr.execute();
		}
		
		/// <summary>
		/// Runs the query on the calling thread and passes the raw result to
		/// ParseSingleResult&lt;T&gt;, so the caller chooses which BaseClass type the row becomes.
		/// </summary>
		public static T GetSingleSynchronous<T>(DateTime startDate, DateTime endDate, int[] statusList, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			qr.AddParameter("statusList", statusList);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			// Caps the fetch at two rows instead of NumRecordFetch, so ParseSingleResult never
			// receives more than two rows, however many match.
			qr.MaxRecord = 2;
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(qr.executeSync());
		}

		/// <summary>
		/// Blocking list fetch in which ParseResultList&lt;T&gt; turns each returned row into a T.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime startDate, DateTime endDate, int[] statusList, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			qr.AddParameter("statusList", statusList);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			// A null maxRec falls back to the inherited NumRecordFetch. For example, maxRec 50
			// sets MaxRecord to 50, and maxRec 0 is passed through as 0.
			qr.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return ParseResultList<T>(qr.executeSync());
		}

		/// <summary>
		/// Same as the overload above, but ct is handed to executeSync so the blocking call can be
		/// cancelled; ct itself may be null.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime startDate, DateTime endDate, int[] statusList, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			qr.AddParameter("statusList", statusList);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			qr.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return ParseResultList<T>(qr.executeSync(ct));
		}

		/// <summary>
		/// Fills result in place once the query completes, while the method itself returns before
		/// any row is added.
		/// </summary>
		public static void GetListAsychrounous<T>(DateTime startDate, DateTime endDate, int[] statusList,  QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			// Checked before any request is built, so a null collection fails here with a
			// translated message instead of later inside the callback.
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			qr.AddParameter("statusList", statusList);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			qr.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			// The callback closes over result, so that same instance receives the rows. If Init
			// returns false, no row is added and LoadingComplete is not called.
			qr.onResult += (QueryResult qRes) => {
				if(result.Init(qRes)){
					// Change notification is switched off while rows are added and switched back
					// on afterwards. One NotifyCollectionChanged call then covers the whole batch.
					result.CollectionChangedActive = false;
					while(qRes.getNext()){
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qr.execute();
		}

		/// <summary>
		/// Builds the same request as GetListSynchrounous but returns it without running it,
		/// leaving execution, handlers and parsing to the caller.
		/// </summary>
		public static QueryRequest GetQueryRequest(DateTime startDate, DateTime endDate, int[] statusList, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			qr.AddParameter("statusList", statusList);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			qr.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return qr;
		}

		/// <summary>
		/// Maps one row to CalendarInfos: Title becomes Activity, and Begin and End are copied as
		/// nullable values. The row has no region or partition column, so both get the fixed text
		/// "--".
		/// </summary>
		public MOT.ViewModel.ResourceStatus.CalendarInfos ToCalendarInfos()
		{
			var info = new MOT.ViewModel.ResourceStatus.CalendarInfos();
			info.Activity = Title;
			info.Start = Begin;
			info.End = End;
			info.Region = "--";
			info.PartitionName = "--";
			return info;
		}
		
	}
}
