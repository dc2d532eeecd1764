/*
 * Runs a named query whose rows carry only master_id and SlotType. It uses the same
 * request-building pattern as the location query class: one QueryRequest per call, tagged with
 * Queryname and QuerySqlVersion, then run asynchronously, run synchronously or returned
 * unexecuted.
 */
namespace MOT.Sql.task.sync{

    using System;
    using System.Collections.Generic;
    using MOT.Query;


public class QrAppBookingTimeSlotTypes: BaseClass {
/// <summary>
/// Every method here sends this as QueryID, so it must stay equal to the query's registered name.
/// </summary>
private const string Queryname="MOT.Sql.task.sync.QrAppBookingTimeSlotTypes";
private const int QuerySqlVersion=0;
        /// <summary>
        /// Both accessors use the key "master_id", spelled exactly like the property.
        /// </summary>
        public virtual int master_id { set { SetField("master_id",value); } get { return Deserializer.Int(GetField("master_id")); } }
        public virtual String SlotType { set { SetField("SlotType",value); } get { return Deserializer.String(GetField("SlotType")); } }

/// <summary>
/// Fire-and-forget execution with no MaxRecord set. Rows reach handler through onResult, which is
/// subscribed before execute() is called.
/// </summary>
public static void Execute(QueryExecutionCompletedEventHandler handler=null,List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string,dynamic> additionalParameter=null, bool retrieveCount=false){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.RetrieveCount=retrieveCount;
if(additionalParameter!=null){
foreach (KeyValuePair<string,dynamic> kvp in additionalParameter){
qr.AddParameter(kvp.Key, kvp.Value); 
}
}

qr.AdditionalClause=whereClause;
qr.AdditionalOrder=orderByClause;
qr.onResult+=handler;
qr.execute();
}
/// <summary>
/// Requests at most two rows through a fixed MaxRecord of 2, blocks on executeSync() and returns
/// whatever ParseSingleResult makes of it.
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
/// A null maxRec falls back to NumRecordFetch. Any non-null value, including 0, is used as given.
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
/// Identical to the overload above apart from forwarding ct to executeSync(ct).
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
/// Throws before building the request when result is null, so nothing is queried.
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
        // Rows are added only when Init accepts qRes. Notifications are off during the loop and
        // are issued once afterwards, followed by LoadingComplete with the row count.
        if (result.Init(qRes))
        {
          result.CollectionChangedActive = false;
          while (qRes.getNext())
          {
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
/// Returns a configured request that has not been run and has no onResult subscriber attached.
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
