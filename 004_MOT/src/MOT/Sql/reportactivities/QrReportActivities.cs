/*
 * Maps one row of a named server-side query onto typed properties and offers static ways to run
 * that query. Each property reads or writes a named field through the inherited GetField and
 * SetField, and reads convert the stored value with Deserializer. Every static method builds a
 * fresh QueryRequest with the same query ID and SqlVersion 0, then copies in the optional
 * parameters, extra where clauses and ordering. The request is then fired with a result callback,
 * run synchronously and parsed into T, or handed back unrun. Calls share no state beyond the
 * constant query name.
 */
using System;
using System.Collections.Generic;
using MOT.Query;
using AppBase=EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using System.Threading;
using MOT;

namespace MOT.Sql.reportactivities
{		 
/// <summary>
/// Instances are rows of this query; the static methods create such rows by passing T to the
/// inherited parse helpers.
/// </summary>
public class QrReportActivities:BaseClass 
	{
		/// <summary>
		/// Sent as QueryID on every request built here, so it selects which query runs.
		/// </summary>
		const string Queryname = "MOT.Sql.reportactivities.QrReportActivities";
		const int QuerySqlVersion = 0;
		public virtual string ACTIVITYDESC {
		get{
			return Deserializer.String(GetField("ACTIVITYDESC"));
			}
		set{
			SetField("ACTIVITYDESC" , value);
			}
		}
		public virtual string ACTIVITYTYPE {
		get{
			return Deserializer.String(GetField("ACTIVITYTYPE"));
			}
		set{
			SetField("ACTIVITYTYPE" , value);
			}
		}
		public virtual string ASSIGNMENTGROUPNAME {
		get{
			return Deserializer.String(GetField("ASSIGNMENTGROUPNAME"));
			}
		set{
			SetField("ASSIGNMENTGROUPNAME" , value);
			}
		}
		public virtual string CUSTOMERCITY {
		get{
			return Deserializer.String(GetField("CUSTOMERCITY"));
			}
		set{
			SetField("CUSTOMERCITY" , value);
			}
		}
		public virtual string CUSTOMERCOUNTRYCODE {
		get{
			return Deserializer.String(GetField("CUSTOMERCOUNTRYCODE"));
			}
		set{
			SetField("CUSTOMERCOUNTRYCODE" , value);
			}
		}
		public virtual string CUSTOMERNAME {
		get{
			return Deserializer.String(GetField("CUSTOMERNAME"));
			}
		set{
			SetField("CUSTOMERNAME" , value);
			}
		}
		public virtual string CUSTOMERNO {
		get{
			return Deserializer.String(GetField("CUSTOMERNO"));
			}
		set{
			SetField("CUSTOMERNO" , value);
			}
		}
		/// <summary>
		/// Integer columns go through Deserializer.Int, so how an empty or non-numeric field is
		/// converted depends on that helper.
		/// </summary>
		public virtual int DAYS {
		get{
			return Deserializer.Int(GetField("DAYS"));
			}
		set{
			SetField("DAYS" , value);
			}
		}
		public virtual int NETWORKID {
		get{
			return Deserializer.Int(GetField("NETWORKID"));
			}
		set{
			SetField("NETWORKID" , value);
			}
		}
		public virtual int NETWORKREPORTID {
		get{
			return Deserializer.Int(GetField("NETWORKREPORTID"));
			}
		set{
			SetField("NETWORKREPORTID" , value);
			}
		}
		public virtual int NODEID {
		get{
			return Deserializer.Int(GetField("NODEID"));
			}
		set{
			SetField("NODEID" , value);
			}
		}
		public virtual string NODENAME {
		get{
			return Deserializer.String(GetField("NODENAME"));
			}
		set{
			SetField("NODENAME" , value);
			}
		}
		public virtual string NODESTATE {
		get{
			return Deserializer.String(GetField("NODESTATE"));
			}
		set{
			SetField("NODESTATE" , value);
			}
		}
		public virtual string REPORTSTATETXT {
		get{
			return Deserializer.String(GetField("REPORTSTATETXT"));
			}
		set{
			SetField("REPORTSTATETXT" , value);
			}
		}
		public virtual string REPORTSTATEVALUE {
		get{
			return Deserializer.String(GetField("REPORTSTATEVALUE"));
			}
		set{
			SetField("REPORTSTATEVALUE" , value);
			}
		}
		public virtual int REPORTTEMPLATEID {
		get{
			return Deserializer.Int(GetField("REPORTTEMPLATEID"));
			}
		set{
			SetField("REPORTTEMPLATEID" , value);
			}
		}
		public virtual string REPORTTYPE {
		get{
			return Deserializer.String(GetField("REPORTTYPE"));
			}
		set{
			SetField("REPORTTYPE" , value);
			}
		}
		public virtual int REPORTTYPEVALUE {
		get{
			return Deserializer.Int(GetField("REPORTTYPEVALUE"));
			}
		set{
			SetField("REPORTTYPEVALUE" , value);
			}
		}
		public virtual int TASKID {
		get{
			return Deserializer.Int(GetField("TASKID"));
			}
		set{
			SetField("TASKID" , value);
			}
		}
		/// <summary>
		/// Unlike the other properties this unboxes directly instead of going through Deserializer,
		/// so the field must hold a boxed DateTime; a null or any other stored type throws on read.
		/// </summary>
		public virtual DateTime TASKREPORTCREATEDT {
		get{
			return (DateTime)GetField("TASKREPORTCREATEDT");
			}
		set{
			SetField("TASKREPORTCREATEDT" , value);
			}
		}
		public virtual string TASKREPORTDESCRIPTION {
		get{
			return Deserializer.String(GetField("TASKREPORTDESCRIPTION"));
			}
		set{
			SetField("TASKREPORTDESCRIPTION" , value);
			}
		}
		public virtual int TASKREPORTID {
		get{
			return Deserializer.Int(GetField("TASKREPORTID"));
			}
		set{
			SetField("TASKREPORTID" , value);
			}
		}
		public virtual string TASKREPORTNAME {
		get{
			return Deserializer.String(GetField("TASKREPORTNAME"));
			}
		set{
			SetField("TASKREPORTNAME" , value);
			}
		}
		public virtual int TASKREPORTSTATE {
		get{
			return Deserializer.Int(GetField("TASKREPORTSTATE"));
			}
		set{
			SetField("TASKREPORTSTATE" , value);
			}
		}
		public virtual int TASKSTATEVALUE {
		get{
			return Deserializer.Int(GetField("TASKSTATEVALUE"));
			}
		set{
			SetField("TASKSTATEVALUE" , value);
			}
		}
		public virtual string TASKTYPE {
		get{
			return Deserializer.String(GetField("TASKTYPE"));
			}
		set{
			SetField("TASKTYPE" , value);
			}
		}
		/// <summary>
		/// Fire-and-forget form: nothing is returned and rows reach the caller only through
		/// handler. MaxRecord is left at whatever QueryRequest starts with.
		/// </summary>
		public static void Execute(QueryExecutionCompletedEventHandler handler = null,List<string>whereClause=null,List<string>orderByClause=null,Dictionary<string,object>additionalParameter=null,bool retrieveCount = false){
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 0;
		  qr.RetrieveCount = retrieveCount;
		  // A null dictionary adds nothing; otherwise every entry becomes a query parameter, in
		  // the dictionary's enumeration order.
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;		  	 
		  // Adding a null handler to the event is a no-op, so with the default handler the query
		  // still runs but its result goes nowhere.
		  qr.onResult+=handler;
		  qr.execute ();
		}
		/// <summary>
		/// Runs the query on the calling thread and parses the outcome into a single T through the
		/// inherited ParseSingleResult.
		/// </summary>
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T :BaseClass,  new() {		  
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 0;
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  // At most two rows are requested, so ParseSingleResult can receive a second row while
		  // larger results are never fetched.
		  qr.MaxRecord = 2;      
		  qr.RetrieveCount = retrieveCount;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;		  
		  return ParseSingleResult<T>(qr.executeSync());
		}
		/// <summary>
		/// Blocking list form: the whole result is parsed into a QueryList&lt;T&gt; before this
		/// returns.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,bool retrieveCount = false) where T :BaseClass,  new() {
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 0;
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  // A null maxRec falls back to the inherited NumRecordFetch; passing 50 sets MaxRecord to
		  // exactly 50.
		  qr.MaxRecord = maxRec??NumRecordFetch;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;      
		  qr.RetrieveCount = retrieveCount;
		  return ParseResultList<T> (qr.executeSync ());
		}
		/// <summary>
		/// Same as the overload above, except that ct is handed to executeSync so the blocking call
		/// can observe cancellation; a null token is passed through as null.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,bool retrieveCount = false) where T :BaseClass,  new() {
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 0;
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  qr.MaxRecord = maxRec??NumRecordFetch;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;      
		  qr.RetrieveCount = retrieveCount;
		  return ParseResultList<T> (qr.executeSync (ct));
		}
		/// <summary>
		/// Builds the request like the synchronous list form, but fills the caller's collection
		/// when the result arrives, through an onResult callback.
		/// </summary>
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,List<string>whereClause=null,List<string>orderByClause=null,Dictionary<string,object>additionalParameter=null,int? maxRec = null,bool retrieveCount = false)where T :BaseClass, new() {			
			if (result == null) {
				// The check runs before any request is built, so a null collection fails at once
				// and no query is sent.
				throw new Exception (EvviRel.AppBase.MApplication.Translate("DefineResultList","Please define list to store result to."));
			}			
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 0;
		  if (additionalParameter!=null){
		    foreach (var ap in additionalParameter){
		    qr.AddParameter(ap.Key,ap.Value);
		    }
		  }
		  qr.MaxRecord = maxRec??NumRecordFetch;
		  qr.RetrieveCount = retrieveCount;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;
			qr.onResult+= (QueryResult qRes) => {
				// When Init returns false, no rows are added and neither the notification nor
				// LoadingComplete is raised for this result.
				if (result.Init (qRes)) {
					// The flag is off for the whole loop and back on before a single
					// NotifyCollectionChanged call, so 30 rows give 30 Add calls but one change
					// notification.
					result.CollectionChangedActive =false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));										
					}
					result.CollectionChangedActive=true;	
					result.NotifyCollectionChanged();				
					// Called last, after the notification, with the row count taken from the query
					// result.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qr.execute();
		}
		/// returns a query request.
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,bool retrieveCount = false) {
		  // Sets up exactly what GetListSynchrounous sets up but neither runs nor attaches a
		  // handler; the caller owns running the returned request.
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 0;
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  qr.MaxRecord = maxRec??NumRecordFetch;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;      
		  qr.RetrieveCount = retrieveCount;
			return qr;					
		}
	} //QrReportActivities
} //reportactivities
