/*
 * Runs a named query that takes a required fatherId parameter and maps each returned row to a
 * single Id property. Every static method puts fatherId onto the QueryRequest before any
 * caller-supplied additional parameters, then sets clauses, limits and the count flag as in the
 * other sync query classes. The request is run asynchronously through onResult, run synchronously
 * through executeSync(), or handed back unexecuted by GetQueryRequest.
 */
namespace MOT.Sql.task.sync{

    using System;
    using System.Collections.Generic;
    using MOT.Query;


public class QrChildTaskSyncSet: BaseClass {
private const string Queryname="MOT.Sql.task.sync.QrChildTaskSyncSet";
private const int QuerySqlVersion=0;
        /// <summary>
        /// Read with Deserializer.Int, so it is a plain int rather than a nullable one.
        /// </summary>
        public virtual int Id { set { SetField("Id",value); } get { return Deserializer.Int(GetField("Id")); } }

/// <summary>
/// fatherId is the only required argument and is added before the optional dictionary, so it is
/// always present on the request.
/// </summary>
public static void Execute(int fatherId, QueryExecutionCompletedEventHandler handler=null,List<string> whereClause=null, List<string> orderByClause=null, Dictionary<string,dynamic> additionalParameter=null, bool retrieveCount=false){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.AddParameter("fatherId",fatherId);
qr.RetrieveCount=retrieveCount;
// If the dictionary also holds a "fatherId" key, AddParameter is called a second time with that
// name, and which value wins is decided by AddParameter.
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
/// Same single-row pattern as elsewhere: fatherId is added first, MaxRecord is fixed at 2, and the
/// executeSync() result goes to ParseSingleResult.
/// </summary>
public static T GetSingleSynchronous<T>(int fatherId, List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null, bool retrieveCount=false)where T : BaseClass, new(){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.AddParameter("fatherId",fatherId);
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
/// For example, with fatherId 5 and maxRec null, the request carries fatherId 5 and MaxRecord
/// NumRecordFetch. With maxRec 10, it carries MaxRecord 10.
/// </summary>
public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int fatherId, List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false)where T : BaseClass, new(){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.AddParameter("fatherId",fatherId);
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
/// fatherId stays first and ct second, so this overload is chosen only when a token or explicit
/// null follows fatherId.
/// </summary>
public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int fatherId, System.Threading.CancellationToken? ct, List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false)where T : BaseClass, new(){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.AddParameter("fatherId",fatherId);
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
/// The null check on result runs before fatherId is added, so a null collection fails without
/// building any request.
/// </summary>
public static void GetListAsychrounous<T>(int fatherId, ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false)where T : BaseClass, new(){
if(result==null){
throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList","Please define list to store result to."));
}
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.AddParameter("fatherId",fatherId);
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
        // Nothing is added unless Init(qRes) returns true. On success every row is parsed in order
        // and LoadingComplete receives qRes.RowCount.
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
/// Returns the request with fatherId and every other setting applied, but unexecuted and without a
/// result handler.
/// </summary>
public static QueryRequest GetQueryRequest(int fatherId, List<string> whereClause=null, List<string> orderByClause =null, Dictionary<string,dynamic> additionalParameter=null,int? maxRec=null, bool retrieveCount=false){
QueryRequest qr= new QueryRequest();
qr.QueryID=Queryname;
qr.SqlVersion=QuerySqlVersion;
qr.AddParameter("fatherId",fatherId);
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
