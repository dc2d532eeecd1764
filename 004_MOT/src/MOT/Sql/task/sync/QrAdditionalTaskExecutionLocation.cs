/*
 * Runs one named query and maps each returned row to typed location and customer properties. Each
 * property reads and writes a single named field through SetField and GetField, and Deserializer
 * converts the value on read. Every static method builds a QueryRequest from Queryname and
 * QuerySqlVersion, then copies the additional parameters, the where and order clauses and the
 * count flag onto it. The methods differ only in how the request runs. Execute and
 * GetListAsychrounous call execute() and get rows through onResult, the synchronous methods block
 * on executeSync() and parse the result, and GetQueryRequest returns the request without running
 * it.
 */
namespace MOT.Sql.task.sync{

    using System;
    using System.Collections.Generic;
    using MOT.Query;


public class QrAdditionalTaskExecutionLocation: BaseClass {
/// <summary>
/// Every method sends this as QueryID, and it spells out the class's namespace-qualified name, so
/// moving or renaming the class leaves the query identity unchanged unless this string is edited
/// too.
/// </summary>
private const string Queryname="MOT.Sql.task.sync.QrAdditionalTaskExecutionLocation";
private const int QuerySqlVersion=0;
        /// <summary>
        /// Each property's getter and setter use the same string key, which equals the property
        /// name, so renaming a property must keep both strings in step.
        /// </summary>
        public virtual String CustAddLine { set { SetField("CustAddLine",value); } get { return Deserializer.String(GetField("CustAddLine")); } }
        public virtual String CustCity { set { SetField("CustCity",value); } get { return Deserializer.String(GetField("CustCity")); } }
        public virtual String CustCompany { set { SetField("CustCompany",value); } get { return Deserializer.String(GetField("CustCompany")); } }
        public virtual String CustContact { set { SetField("CustContact",value); } get { return Deserializer.String(GetField("CustContact")); } }
        public virtual String CustCountryCode { set { SetField("CustCountryCode",value); } get { return Deserializer.String(GetField("CustCountryCode")); } }
        public virtual String CustEmail { set { SetField("CustEmail",value); } get { return Deserializer.String(GetField("CustEmail")); } }
        public virtual String CustFirstName { set { SetField("CustFirstName",value); } get { return Deserializer.String(GetField("CustFirstName")); } }
        public virtual String CustFloor { set { SetField("CustFloor",value); } get { return Deserializer.String(GetField("CustFloor")); } }
        public virtual String CustHouseNr { set { SetField("CustHouseNr",value); } get { return Deserializer.String(GetField("CustHouseNr")); } }
        public virtual String CustHouseNrInternal { set { SetField("CustHouseNrInternal",value); } get { return Deserializer.String(GetField("CustHouseNrInternal")); } }
        public virtual String CustLanguage { set { SetField("CustLanguage",value); } get { return Deserializer.String(GetField("CustLanguage")); } }
        public virtual String CustLastName { set { SetField("CustLastName",value); } get { return Deserializer.String(GetField("CustLastName")); } }
        public virtual String CustLocation { set { SetField("CustLocation",value); } get { return Deserializer.String(GetField("CustLocation")); } }
        public virtual String CustName { set { SetField("CustName",value); } get { return Deserializer.String(GetField("CustName")); } }
        public virtual String CustName2 { set { SetField("CustName2",value); } get { return Deserializer.String(GetField("CustName2")); } }
        public virtual String CustOrganization { set { SetField("CustOrganization",value); } get { return Deserializer.String(GetField("CustOrganization")); } }
        public virtual String CustPhone { set { SetField("CustPhone",value); } get { return Deserializer.String(GetField("CustPhone")); } }
        public virtual String CustPhone2 { set { SetField("CustPhone2",value); } get { return Deserializer.String(GetField("CustPhone2")); } }
        public virtual String CustPhone3 { set { SetField("CustPhone3",value); } get { return Deserializer.String(GetField("CustPhone3")); } }
        public virtual String CustRoom { set { SetField("CustRoom",value); } get { return Deserializer.String(GetField("CustRoom")); } }
        public virtual String CustStreet { set { SetField("CustStreet",value); } get { return Deserializer.String(GetField("CustStreet")); } }
        public virtual String CustSubCity { set { SetField("CustSubCity",value); } get { return Deserializer.String(GetField("CustSubCity")); } }
        public virtual String CustTitle { set { SetField("CustTitle",value); } get { return Deserializer.String(GetField("CustTitle")); } }
        public virtual String CustZipCode { set { SetField("CustZipCode",value); } get { return Deserializer.String(GetField("CustZipCode")); } }
        public virtual String Description { set { SetField("Description",value); } get { return Deserializer.String(GetField("Description")); } }
        public virtual int Id { set { SetField("Id",value); } get { return Deserializer.Int(GetField("Id")); } }
        /// <summary>
        /// Latitude and Longitude are the only nullable properties and are read with
        /// NullableDouble, while int fields such as Id and LocationType go through Deserializer.Int
        /// and return a plain int.
        /// </summary>
        public virtual double? Latitude { set { SetField("Latitude",value); } get { return Deserializer.NullableDouble(GetField("Latitude")); } }
        public virtual String LocationName { set { SetField("LocationName",value); } get { return Deserializer.String(GetField("LocationName")); } }
        public virtual int LocationType { set { SetField("LocationType",value); } get { return Deserializer.Int(GetField("LocationType")); } }
        public virtual double? Longitude { set { SetField("Longitude",value); } get { return Deserializer.NullableDouble(GetField("Longitude")); } }
        public virtual int master_id { set { SetField("master_id",value); } get { return Deserializer.Int(GetField("master_id")); } }
        public virtual String NetCity { set { SetField("NetCity",value); } get { return Deserializer.String(GetField("NetCity")); } }
        public virtual int NetId { set { SetField("NetId",value); } get { return Deserializer.Int(GetField("NetId")); } }
        public virtual String NetName { set { SetField("NetName",value); } get { return Deserializer.String(GetField("NetName")); } }
        public virtual String NetShortName { set { SetField("NetShortName",value); } get { return Deserializer.String(GetField("NetShortName")); } }
        public virtual String NetStreet { set { SetField("NetStreet",value); } get { return Deserializer.String(GetField("NetStreet")); } }
        public virtual String NetZipCode { set { SetField("NetZipCode",value); } get { return Deserializer.String(GetField("NetZipCode")); } }

/// <summary>
/// Runs the query without blocking, and results reach the caller only through handler. Unlike the
/// list methods this sets no MaxRecord, so the limit is whatever a new QueryRequest holds. A null
/// handler adds nothing to onResult.
/// </summary>
public static void Execute(QueryExecutionCompletedEventHandler handler=null,List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string,dynamic> additionalParameter=null, bool retrieveCount=false){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.RetrieveCount=retrieveCount;
// Entries go to AddParameter in dictionary enumeration order, and a null dictionary adds none.
if(additionalParameter!=null){
foreach (KeyValuePair<string,dynamic> kvp in additionalParameter){
qr.AddParameter(kvp.Key, kvp.Value); 
}
}

qr.AdditionalClause=whereClause;
qr.AdditionalOrder=orderByClause;
// The handler is subscribed before execute() so it is already attached when the result is raised.
qr.onResult+=handler;
qr.execute();
}
/// <summary>
/// Blocks on executeSync() and hands the result to ParseSingleResult. MaxRecord is fixed at 2 and
/// there is no maxRec parameter, so at most two rows are requested no matter what the caller wants.
/// </summary>
public static T GetSingleSynchronous<T>(List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null, bool retrieveCount=false)where T : BaseClass, new(){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
if(additionalParameter!=null){
foreach (KeyValuePair<string,dynamic> kvp in additionalParameter){
qr.AddParameter(kvp.Key, kvp.Value); 
}
}
qr.MaxRecord=2;
qr.RetrieveCount=retrieveCount;
qr.AdditionalClause=whereClause;
qr.AdditionalOrder=orderByClause;
    return ParseSingleResult<T>(qr.executeSync());
}
/// <summary>
/// Blocks until executeSync() returns, then converts the rows with ParseResultList. The limit is
/// maxRec ?? NumRecordFetch: a null maxRec uses NumRecordFetch, while a maxRec of 0 stays 0,
/// because ?? only replaces null.
/// </summary>
public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false)where T : BaseClass, new(){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
if(additionalParameter!=null){
foreach (KeyValuePair<string,dynamic> kvp in additionalParameter){
qr.AddParameter(kvp.Key, kvp.Value); 
}
}
qr.MaxRecord=maxRec ?? NumRecordFetch;
qr.AdditionalClause=whereClause;
qr.AdditionalOrder=orderByClause;
qr.RetrieveCount=retrieveCount;
    return ParseResultList<T>(qr.executeSync());
}
/// <summary>
/// Works like the overload above but passes ct to executeSync(ct). Because ct is required and comes
/// first, a call that passes only a where list positionally binds to the other overload.
/// </summary>
public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false)where T : BaseClass, new(){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
if(additionalParameter!=null){
foreach (KeyValuePair<string,dynamic> kvp in additionalParameter){
qr.AddParameter(kvp.Key, kvp.Value); 
}
}
qr.MaxRecord=maxRec ?? NumRecordFetch;
qr.AdditionalClause=whereClause;
qr.AdditionalOrder=orderByClause;
qr.RetrieveCount=retrieveCount;
    return ParseResultList<T>(qr.executeSync(ct));
}
/// <summary>
/// Fills a caller-owned collection when the query completes instead of returning rows. A null
/// result throws before any QueryRequest is created, so no query is sent.
/// </summary>
public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false)where T : BaseClass, new(){
if(result==null){
throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList","Please define list to store result to."));
}
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
if(additionalParameter!=null){
foreach (KeyValuePair<string,dynamic> kvp in additionalParameter){
qr.AddParameter(kvp.Key, kvp.Value); 
}
}
qr.MaxRecord=maxRec ?? NumRecordFetch;
qr.RetrieveCount=retrieveCount;
qr.AdditionalClause=whereClause;
qr.AdditionalOrder=orderByClause;
qr.onResult+=(qRes) => {
        // If Init returns false, no row is added and LoadingComplete is not called.
        if (result.Init(qRes))
        {
          // CollectionChangedActive stays false for the whole loop and is set back to true before
          // a single NotifyCollectionChanged call after the last row.
          result.CollectionChangedActive = false;
          while (qRes.getNext())
          {
            // The loop runs while getNext() returns true and parses each row into a new T. An
            // empty result skips the loop but still reaches LoadingComplete with qRes.RowCount.
            result.Add(ParseResult<T>(qRes));
          }
          result.CollectionChangedActive = true;
          result.NotifyCollectionChanged();
          result.LoadingComplete(qRes.RowCount);
        }
        return;
      };
qr.execute();
}
/// <summary>
/// Builds the same request as GetListSynchrounous, with the same maxRec ?? NumRecordFetch limit,
/// but neither subscribes a handler nor runs it. The caller must attach onResult or call execute()
/// or executeSync() itself.
/// </summary>
public static QueryRequest GetQueryRequest( List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
if(additionalParameter!=null){
foreach (KeyValuePair<string,dynamic> kvp in additionalParameter){
qr.AddParameter(kvp.Key, kvp.Value); 
}
}
qr.MaxRecord=maxRec ?? NumRecordFetch;
qr.AdditionalClause=whereClause;
qr.AdditionalOrder=orderByClause;
qr.RetrieveCount=retrieveCount;

return qr;
}
}
}
