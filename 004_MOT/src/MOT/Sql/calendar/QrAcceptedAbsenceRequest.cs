/*
 * Holds one row of the query named by Queryname and offers static helpers that run it over a date
 * range. Properties map to named columns through GetField/SetField: integer, long and string
 * columns go through Deserializer, while Begin and End are unboxed directly as DateTime?. The six
 * static helpers share one build order: query id, SQL version, startDate and endDate, extra
 * parameters, row limit, extra WHERE/ORDER BY fragments and count flag. Unlike QrAbsenceRequest,
 * no status list parameter is sent. The helpers then differ only in whether the request runs
 * asynchronously, blocks, or is returned unrun, and ToCalendarInfos projects a row onto the
 * calendar view model.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using System.Diagnostics;
using MOT.Query;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.calendar {
	public class QrAcceptedAbsenceRequest: BaseClass, ICalendarItem{
		private const string Queryname = "MOT.Sql.calendar.QrAcceptedAbsenceRequest";
		/// <summary>
		/// Sent as SqlVersion by all six helpers below, so raising it changes every request this
		/// class builds.
		/// </summary>
		private const int QuerySqlVersion = 5;
		
		public virtual int AbsenceType
		{
			get{ return Deserializer.Int(GetField("AbsenceType"));}
			set{ SetField("AbsenceType", value);}
		}
		
		public virtual int ActivityId
		{
			get{ return Deserializer.Int(GetField("ActivityId"));}
			set{ SetField("ActivityId", value);}
		}
		
		public virtual int ActivityType
		{
			get{ return Deserializer.Int(GetField("ActivityType"));}
			set{ SetField("ActivityType", value);}
		}
		
		public virtual DateTime? Begin
		{
			// Direct unboxing cast: null stays null and a boxed DateTime is returned, while any
			// other stored type throws InvalidCastException. End below behaves the same way.
			get{ return (DateTime?)GetField("Begin");}
			set{ SetField("Begin", value);}
		}
		
		public virtual int CalendarActivityAbsence
		{
			get{ return Deserializer.Int(GetField("CalendarActivityAbsence"));}
			set{ SetField("CalendarActivityAbsence", value);}
		}
		
		public virtual int CalendarActivityType
		{
			get{ return Deserializer.Int(GetField("CalendarActivityType"));}
			set{ SetField("CalendarActivityType", value);}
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
		
		public virtual int CreateOnMot
		{
			get{ return Deserializer.Int(GetField("CreateOnMot"));}
			set{ SetField("CreateOnMot", value);}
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
		
		public virtual int IsLastGroupable
		{
			get{ return Deserializer.Int(GetField("IsLastGroupable"));}
			set{ SetField("IsLastGroupable", value);}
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
		
		public virtual int Scheduling
		{
			get{ return Deserializer.Int(GetField("Scheduling"));}
			set{ SetField("Scheduling", value);}
		}
		
		public virtual int ShowOnMot
		{
			get{ return Deserializer.Int(GetField("ShowOnMot"));}
			set{ SetField("ShowOnMot", value);}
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
		/// Starts the query and returns at once; results reach the caller only through handler. The
		/// handler is attached to onResult before execute is called, so it is in place when the
		/// result is raised, and a null handler leaves the event unchanged.
		/// </summary>
		public static void Execute(DateTime startDate, DateTime endDate, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			qr.RetrieveCount = retrieveCount;
			// A null dictionary is skipped; otherwise each pair is added after startDate and
			// endDate, in the dictionary's enumeration order.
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
		/// Blocking single-row fetch in which ParseSingleResult&lt;T&gt; builds the T from the
		/// result.
		/// </summary>
		public static T GetSingleSynchronous<T>(DateTime startDate, DateTime endDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			// Fixed limit of two rows that overrides NumRecordFetch, regardless of how many rows
			// fall in the date range.
			qr.MaxRecord = 2;
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(qr.executeSync());
		}

		/// <summary>
		/// Blocking list fetch over the date range in which each returned row becomes a T in the
		/// QueryList.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime startDate, DateTime endDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			// maxRec overrides NumRecordFetch only when it is given: null gives NumRecordFetch,
			// and 200 gives 200.
			qr.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return ParseResultList<T>(qr.executeSync());
		}

		/// <summary>
		/// Overload that forwards ct to executeSync so the caller can cancel the wait; the nullable
		/// type lets callers pass null.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime startDate, DateTime endDate, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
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
		/// Non-blocking: result is filled when onResult fires, after this method has already
		/// returned.
		/// </summary>
		public static void GetListAsychrounous<T>(DateTime startDate, DateTime endDate,  QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			// Rejects a null collection up front with a translated message, because the callback
			// below uses result without checking it.
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
			if(additionalParameter != null){
				foreach(var p in additionalParameter){
					qr.AddParameter(p.Key, p.Value);
				}
			}
			qr.MaxRecord = maxRec == null ? NumRecordFetch : (int)maxRec;
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.onResult += (QueryResult qRes) => {
				// Rows are added only when Init accepts qRes; otherwise the collection stays as
				// Init left it and LoadingComplete is never called.
				if(result.Init(qRes)){
					// Notifications are paused during the loop. Afterwards, one
					// NotifyCollectionChanged call and LoadingComplete with qRes.RowCount signal
					// the finished batch.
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
		/// Returns the configured request without executing it, for callers that attach their own
		/// handler or run it themselves.
		/// </summary>
		public static QueryRequest GetQueryRequest(DateTime startDate, DateTime endDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest qr = new QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.AddParameter("startDate", startDate);
			qr.AddParameter("endDate", endDate);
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
        /// Copies Title, Begin and End into a new CalendarInfos. Region and PartitionName get the
        /// fixed text "--", because this row has no column for either.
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
