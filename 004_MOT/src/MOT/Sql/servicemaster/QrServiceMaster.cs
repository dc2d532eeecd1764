/*
 * Maps one row of a named server-side query onto typed properties that also satisfy the
 * IServiceMaster interface, and offers static ways to run that query. Properties read and write
 * named fields through the inherited GetField and SetField, converting reads with Deserializer.
 * Each static method takes a nullable syncDate, adds it as the first parameter of a new
 * QueryRequest with SqlVersion 1, then copies in optional parameters, extra where clauses and
 * ordering. The request is then fired with a callback, run synchronously and parsed into T, or
 * returned unrun. Calls share no state beyond the constant query name.
 */
using System;
using System.Collections.Generic;
using MOT.Query;
using AppBase=EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using System.Threading;
using MOT;

namespace MOT.Sql.servicemaster
{		 
/// <summary>
/// Rows of this query can be passed anywhere an IServiceMaster is expected, and the static methods
/// produce them by parsing into T.
/// </summary>
public class QrServiceMaster:BaseClass , MOT.Communication.Datatypes.Warehousing.IServiceMaster
	{
		/// <summary>
		/// Sent as QueryID on every request built in this class.
		/// </summary>
		const string Queryname = "MOT.Sql.servicemaster.QrServiceMaster";
		const int QuerySqlVersion = 1;
		public virtual bool Active {
		get{
			return Deserializer.Boolean(GetField("Active"));
			}
		set{
			SetField("Active" , value);
			}
		}
		public virtual string AddInfo1 {
		get{
			return Deserializer.String(GetField("AddInfo1"));
			}
		set{
			SetField("AddInfo1" , value);
			}
		}
		public virtual string AddInfo2 {
		get{
			return Deserializer.String(GetField("AddInfo2"));
			}
		set{
			SetField("AddInfo2" , value);
			}
		}
		public virtual string AddInfo3 {
		get{
			return Deserializer.String(GetField("AddInfo3"));
			}
		set{
			SetField("AddInfo3" , value);
			}
		}
		public virtual string AddInfo4 {
		get{
			return Deserializer.String(GetField("AddInfo4"));
			}
		set{
			SetField("AddInfo4" , value);
			}
		}
		public virtual string AddInfo5 {
		get{
			return Deserializer.String(GetField("AddInfo5"));
			}
		set{
			SetField("AddInfo5" , value);
			}
		}
		public virtual string AddInfo6 {
		get{
			return Deserializer.String(GetField("AddInfo6"));
			}
		set{
			SetField("AddInfo6" , value);
			}
		}
		public virtual string AddInfo7 {
		get{
			return Deserializer.String(GetField("AddInfo7"));
			}
		set{
			SetField("AddInfo7" , value);
			}
		}
		public virtual string AddInfo8 {
		get{
			return Deserializer.String(GetField("AddInfo8"));
			}
		set{
			SetField("AddInfo8" , value);
			}
		}
		public virtual string AddInfo9 {
		get{
			return Deserializer.String(GetField("AddInfo9"));
			}
		set{
			SetField("AddInfo9" , value);
			}
		}
		public virtual int BoId {
		get{
			return Deserializer.Int(GetField("BoId"));
			}
		set{
			SetField("BoId" , value);
			}
		}
		public virtual bool Chargeable {
		get{
			return Deserializer.Boolean(GetField("Chargeable"));
			}
		set{
			SetField("Chargeable" , value);
			}
		}
		public virtual string CustomerGroup {
		get{
			return Deserializer.String(GetField("CustomerGroup"));
			}
		set{
			SetField("CustomerGroup" , value);
			}
		}
		public virtual string CustomerMaingroup {
		get{
			return Deserializer.String(GetField("CustomerMaingroup"));
			}
		set{
			SetField("CustomerMaingroup" , value);
			}
		}
		public virtual string CustomerSubgroup {
		get{
			return Deserializer.String(GetField("CustomerSubgroup"));
			}
		set{
			SetField("CustomerSubgroup" , value);
			}
		}
		public virtual string Description {
		get{
			return Deserializer.String(GetField("Description"));
			}
		set{
			SetField("Description" , value);
			}
		}
		public virtual double Duration {
		get{
			return Deserializer.Double(GetField("Duration"));
			}
		set{
			SetField("Duration" , value);
			}
		}
		public virtual int Id {
		get{
			return Deserializer.Int(GetField("Id"));
			}
		set{
			SetField("Id" , value);
			}
		}
		public virtual string Key {
		get{
			return Deserializer.String(GetField("Key"));
			}
		set{
			SetField("Key" , value);
			}
		}
		public virtual string PriceCurrency {
		get{
			return Deserializer.String(GetField("PriceCurrency"));
			}
		set{
			SetField("PriceCurrency" , value);
			}
		}
		public virtual string ServiceGroup {
		get{
			return Deserializer.String(GetField("ServiceGroup"));
			}
		set{
			SetField("ServiceGroup" , value);
			}
		}
		/// <summary>
		/// Read by direct unboxing rather than through Deserializer, so the field must hold a boxed
		/// DateTime; null or another type throws on read.
		/// </summary>
		public virtual DateTime SyncDate {
		get{
			return (DateTime)GetField("SyncDate");
			}
		set{
			SetField("SyncDate" , value);
			}
		}
		/// <summary>
		/// Read through NullableInt, so unlike the plain int properties this can hand back null.
		/// </summary>
		public virtual Int32? TaskTypeId {
		get{
			return Deserializer.NullableInt(GetField("TaskTypeId"));
			}
		set{
			SetField("TaskTypeId" , value);
			}
		}
		public virtual string Type {
		get{
			return Deserializer.String(GetField("Type"));
			}
		set{
			SetField("Type" , value);
			}
		}
		public virtual string UnitOfMeasure {
		get{
			return Deserializer.String(GetField("UnitOfMeasure"));
			}
		set{
			SetField("UnitOfMeasure" , value);
			}
		}
		/// <summary>
		/// Both price fields are kept and returned as strings; no numeric conversion happens here.
		/// </summary>
		public virtual string UnitPrice {
		get{
			return Deserializer.String(GetField("UnitPrice"));
			}
		set{
			SetField("UnitPrice" , value);
			}
		}
		public virtual string UnitPrice2 {
		get{
			return Deserializer.String(GetField("UnitPrice2"));
			}
		set{
			SetField("UnitPrice2" , value);
			}
		}
		public virtual Int32? QUANTITYN {
		get{
			return Deserializer.NullableInt(GetField("QUANTITYN"));
			}
		set{
			SetField("QUANTITYN" , value);
			}
		}
		/// <summary>
		/// Fire-and-forget form: nothing is returned, and rows arrive only through handler, which
		/// may be null.
		/// </summary>
		public static void Execute(DateTime? syncDate , QueryExecutionCompletedEventHandler handler = null,List<string>whereClause=null,List<string>orderByClause=null,Dictionary<string,object>additionalParameter=null,bool retrieveCount = false){
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 1;
      // The syncDate parameter is always added, even when null, and before any entries from
      // additionalParameter.
      qr.AddParameter("syncDate", syncDate);    
		  qr.RetrieveCount = retrieveCount;
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;		  	 
		  qr.onResult+=handler;
		  qr.execute ();
		}
		/// <summary>
		/// Runs the query on the calling thread and parses the outcome into a single T with the
		/// inherited ParseSingleResult.
		/// </summary>
		public static T GetSingleSynchronous<T>(DateTime? syncDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T :BaseClass,  new() {        
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 1;
      qr.AddParameter("syncDate", syncDate);    
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  // Caps the fetch at two rows, so at most two rows reach ParseSingleResult.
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
		public static QueryList<T> GetListSynchrounous<T>(DateTime? syncDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,bool retrieveCount = false) where T :BaseClass,  new() {
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 1;
      qr.AddParameter("syncDate", syncDate);    
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  // A null maxRec uses the inherited NumRecordFetch; passing 100 sets MaxRecord to exactly
		  // 100.
		  qr.MaxRecord = maxRec??NumRecordFetch;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;      
		  qr.RetrieveCount = retrieveCount;
		  return ParseResultList<T> (qr.executeSync ());
		}
		/// <summary>
		/// Same as the overload above, but ct goes to executeSync so the blocking call can observe
		/// cancellation.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime? syncDate, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,bool retrieveCount = false) where T :BaseClass,  new() {
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 1;
      qr.AddParameter("syncDate", syncDate);    
		  if (additionalParameter!=null){
		  foreach (var ap in additionalParameter){
		  qr.AddParameter(ap.Key,ap.Value);
		  }
		  }
		  qr.MaxRecord = maxRec??NumRecordFetch;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;      
		  qr.RetrieveCount = retrieveCount;
		  // A null token is passed through unchanged to executeSync.
		  return ParseResultList<T> (qr.executeSync (ct));
		}
		/// <summary>
		/// Non-blocking form that fills the caller's collection from an onResult callback once the
		/// query answers.
		/// </summary>
		public static void GetListAsychrounous<T>(DateTime? syncDate, QueryObservableCollection<T> result,List<string>whereClause=null,List<string>orderByClause=null,Dictionary<string,object>additionalParameter=null,int? maxRec = null,bool retrieveCount = false)where T :BaseClass, new() {			
			if (result == null) {
				// Checked before the request exists, so a null collection throws without sending a
				// query.
				throw new Exception (EvviRel.AppBase.MApplication.Translate("DefineResultList","Please define list to store result to."));
			}			
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 1;
      qr.AddParameter("syncDate", syncDate);    
		  if (additionalParameter!=null){
		    // Entries are added after syncDate, in the dictionary's enumeration order.
		    foreach (var ap in additionalParameter){
		    qr.AddParameter(ap.Key,ap.Value);
		    }
		  }
		  qr.MaxRecord = maxRec??NumRecordFetch;
		  qr.RetrieveCount = retrieveCount;
		  qr.AdditionalClause=whereClause;
		  qr.AdditionalOrder=orderByClause;
			qr.onResult+= (QueryResult qRes) => {
				// A false from Init means this result leaves the collection untouched and raises
				// nothing.
				if (result.Init (qRes)) {
					// Switched off for the whole loop and back on before the single
					// NotifyCollectionChanged call that follows.
					result.CollectionChangedActive =false;
					while (qRes.getNext()) {
						result.Add(ParseResult<T>(qRes));										
					}
					// Turned back on only after every row is added, so the notification that
					// follows covers the full batch.
					result.CollectionChangedActive=true;	
					result.NotifyCollectionChanged();				
					// Runs after the notification and passes the row count reported by the query
					// result.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qr.execute();
		}
		/// returns a query request.
		public static QueryRequest GetQueryRequest(DateTime? syncDate, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,bool retrieveCount = false) {
		  // Builds the same request the synchronous list form would, without running it or
		  // attaching a handler.
		  QueryRequest qr = new QueryRequest ();
		  qr.QueryID=Queryname;
		  qr.SqlVersion = 1;
      // syncDate is set here too, so running the returned request supplies the same first
      // parameter as the other methods.
      qr.AddParameter("syncDate", syncDate);    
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
	} //QrServiceMaster
} //servicemaster
