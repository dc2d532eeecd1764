/*
 * Runs one server-side query whose rows carry GroupName, master_id, Permission, RoleDescription
 * and RoleName, and maps each row onto this BaseClass type. Every static helper starts a new
 * QueryRequest with Queryname and QuerySqlVersion, then copies in optional parameters and the
 * where and order clauses. It then either runs the request with a callback, runs it blocking and
 * parses the result into T or a QueryList<T>, streams it into an observable collection, or returns
 * it unexecuted. The query needs no fixed parameters, so every argument is optional. Only the two
 * constants persist between calls.
 */
using System;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.sync
{
    /// <summary>QrGrant	</summary>
    public class QrGrant: BaseClass				{
				//Uniquie query name (serverside): QrGrant
        private const string Queryname = "MOT.Sql.sync.QrGrant"; 
				/// <summary>
				/// Paired with Queryname as SqlVersion on each request. Every helper below uses it
				/// unchanged.
				/// </summary>
				private const int QuerySqlVersion = 0;
        /// <summary>
        /// String field read and written under the literal key GroupName.
        /// </summary>
        public virtual string GroupName {
            get => Deserializer.String(GetField("GroupName")); 
            set => SetField("GroupName", value ); 
         }
        /// <summary>
        /// Int field keyed master_id, read through Deserializer.Int.
        /// </summary>
        public virtual int master_id {
            get => Deserializer.Int(GetField("master_id")); 
            set => SetField("master_id", value ); 
         }
        /// <summary>
        /// String field keyed Permission. Getter and setter use the same literal, so renaming one
        /// without the other would split them.
        /// </summary>
        public virtual string Permission {
            get => Deserializer.String(GetField("Permission")); 
            set => SetField("Permission", value ); 
         }
        /// <summary>
        /// String field keyed RoleDescription.
        /// </summary>
        public virtual string RoleDescription {
            get => Deserializer.String(GetField("RoleDescription")); 
            set => SetField("RoleDescription", value ); 
         }
        /// <summary>
        /// String field keyed RoleName.
        /// </summary>
        public virtual string RoleName {
            get => Deserializer.String(GetField("RoleName")); 
            set => SetField("RoleName", value ); 
         }

        /// <summary>Execute method: QrGrant	</summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null,
                                   List<string> whereClause = null,
                                   List<string> orderByClause = null,
                                   Dictionary<string, object> additionalParameter = null,
                                   bool retrieveCount = false)
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion,RetrieveCount = retrieveCount };
            // Optional extras: a null dictionary skips the loop, and the request then carries only
            // QueryID, SqlVersion, RetrieveCount and the clauses.
            if (additionalParameter != null)
                foreach(var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // No MaxRecord is set in Execute, so the QueryRequest default applies. The handler is
            // attached before execute(), and a null handler simply leaves the result unobserved.
            request.onResult += handler;
            request.execute();
        }
        /// <summary>Execute synchronous method: QrGrant (returns a single object)	</summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null,
                                                List<string> orderByClause = null,
                                                Dictionary<string, object> additionalParameter = null,
                                                bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            if (additionalParameter != null)
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            // Limits the fetch to two rows. This keeps the transfer small while still letting a
            // second match reach ParseSingleResult.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Synchronous: executeSync blocks, and ParseSingleResult produces the one T returned.
            return BaseClass.ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>Execute synchronous method: QrGrant (returns a list with type T)	</summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null,
                                                          List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            // With maxRec null, NumRecordFetch decides the limit. An explicit 25 is sent as 25.
            request.MaxRecord = maxRec ?? NumRecordFetch ;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // Every returned row is parsed into the QueryList<T> handed back.
            return BaseClass.ParseResultList<T>(request.executeSync());
        }
        /// <summary>Execute synchronous method with cancellation token: QrGrant (returns a list with type T)	</summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, 
                                                          List<string> whereClause = null,
                                                          List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch ;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // Same request as the previous overload. The nullable ct is passed to executeSync so a
            // caller can abandon the blocking wait.
            return BaseClass.ParseResultList<T>(request.executeSync(ct));
        }
        /// <summary>Execute asynchronous method: QrGrant (returns a list with type T)	</summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,
                                                  List<string> whereClause = null,
                                                  List<string> orderByClause = null,
                                                  Dictionary<string, object> additionalParameter = null,
                                                  int? maxRec = null,
                                                  bool retrieveCount = false)
            where T : BaseClass, new()
        {			    if (result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            // result has already been checked, so a null collection fails with the translated
            // message before any request is built.
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The callback closes over result, so the caller's collection fills later, when the
            // request reports back.
            request.onResult += (qRes) =>
                    {
                        // Init decides whether this result is taken. On false, nothing is added
                        // and LoadingComplete is skipped.
                        if(result.Init(qRes))
                        {
                            // Per-item notifications stay off for the whole loop. Four rows mean
                            // four Add calls and then exactly one NotifyCollectionChanged.
                            result.CollectionChangedActive = false;
                            while(qRes.getNext())
                                result.Add(BaseClass.ParseResult<T>(qRes));
                            result.CollectionChangedActive = true;
                            result.NotifyCollectionChanged();
                            // Reached only once getNext has returned false, and reports the
                            // result's RowCount.
                            result.LoadingComplete(qRes.RowCount);
                        }
                    };
            request.execute();
        }

        /// <summary>
        /// Builds but does not run the request and attaches no handler, leaving both to the caller.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null,
                                                   List<string> orderByClause = null,
                                                   Dictionary<string, object> additionalParameter = null,
                                                   int? maxRec = null,
                                                   bool retrieveCount = false)
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }

    }    
}
