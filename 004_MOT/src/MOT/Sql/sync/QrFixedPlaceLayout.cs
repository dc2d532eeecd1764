/*
 * Runs one server-side query, keyed by an inventory task id and an hid string, whose rows carry
 * Id, MaterialMasterId, Place, StorageLocationId and ITHID. Each row is mapped onto this BaseClass
 * type. Every static helper creates a fresh QueryRequest with Queryname and QuerySqlVersion,
 * always adds invTaskId and hid first, then any extra parameters and clauses. From there it either
 * runs the request with a callback, runs it blocking and parses rows into T, fills a
 * caller-supplied observable collection when the result arrives, or returns the request
 * unexecuted. Nothing is shared between calls except the two constants.
 */
using System;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.sync
{
    /// <summary>QrFixedPlaceLayout	</summary>
    public class QrFixedPlaceLayout: BaseClass				{
				//Uniquie query name (serverside): QrFixedPlaceLayout
        private const string Queryname = "MOT.Sql.sync.QrFixedPlaceLayout"; 
				/// <summary>
				/// Sent as SqlVersion with every request here. Unlike the two neighbouring query
				/// classes, this value is 1, and no helper overrides it.
				/// </summary>
				private const int QuerySqlVersion = 1;
        /// <summary>
        /// Id is read as a string under the literal key Id, not as an int, and written back under
        /// the same key.
        /// </summary>
        public virtual string Id {
            get => Deserializer.String(GetField("Id")); 
            set => SetField("Id", value ); 
         }
        /// <summary>
        /// Int field keyed MaterialMasterId. Getter and setter share the literal, so both must
        /// change together.
        /// </summary>
        public virtual int MaterialMasterId {
            get => Deserializer.Int(GetField("MaterialMasterId")); 
            set => SetField("MaterialMasterId", value ); 
         }
        /// <summary>
        /// String field keyed Place, read through Deserializer.String.
        /// </summary>
        public virtual string Place {
            get => Deserializer.String(GetField("Place")); 
            set => SetField("Place", value ); 
         }
        /// <summary>
        /// Int field keyed StorageLocationId, read through Deserializer.Int.
        /// </summary>
        public virtual int StorageLocationId {
            get => Deserializer.Int(GetField("StorageLocationId")); 
            set => SetField("StorageLocationId", value ); 
         }
        /// <summary>
        /// String field keyed ITHID. The key text is the name exactly as written, and renaming the
        /// property leaves the key untouched.
        /// </summary>
        public virtual string ITHID {
            get => Deserializer.String(GetField("ITHID")); 
            set => SetField("ITHID", value ); 
         }

        /// <summary>Execute method: QrFixedPlaceLayout	</summary>
        public static void Execute(int invTaskId,string hid,
                                   QueryExecutionCompletedEventHandler handler = null,
                                   List<string> whereClause = null,
                                   List<string> orderByClause = null,
                                   Dictionary<string, object> additionalParameter = null,
                                   bool retrieveCount = false)
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion };
            // The two required values are always added before the optional dictionary, in the
            // order invTaskId then hid. A null hid is forwarded without any check here.
            request.AddParameter("invTaskId", invTaskId);
            request.AddParameter("hid", hid);
            // RetrieveCount is set before the extra parameters, whereas the other helpers set it
            // after. It is a plain assignment, so the position does not change what is sent.
            request.RetrieveCount = retrieveCount;
            // Extra pairs follow the two named parameters. If the dictionary repeats invTaskId or
            // hid, what happens is up to AddParameter.
            if (additionalParameter != null)
                foreach(var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Execute sets no MaxRecord, so the limit is the QueryRequest default. A null handler
            // subscribes nothing, and the request runs unobserved.
            request.onResult += handler;
            request.execute();
        }
        /// <summary>Execute synchronous method: QrFixedPlaceLayout (returns a single object)	</summary>
        public static T GetSingleSynchronous<T>(int invTaskId,string hid,
                                                List<string> whereClause = null,
                                                List<string> orderByClause = null,
                                                Dictionary<string, object> additionalParameter = null,
                                                bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            request.AddParameter("invTaskId", invTaskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null)
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            // Two rows, not one, are requested, so a second match can still reach
            // ParseSingleResult when invTaskId and hid select several rows.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Blocks in executeSync, then builds a single T from the result.
            return BaseClass.ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>Execute synchronous method: QrFixedPlaceLayout (returns a list with type T)	</summary>
        public static QueryList<T> GetListSynchrounous<T>(int invTaskId,string hid,
                                                          List<string> whereClause = null,
                                                          List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion };
            // Same fixed parameter pair as every other helper in this class. Callers of each
            // overload must supply both values.
            request.AddParameter("invTaskId", invTaskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            // maxRec of null means NumRecordFetch. For example, maxRec 10 sends MaxRecord 10.
            request.MaxRecord = maxRec ?? NumRecordFetch ;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // Blocking call, and every returned row becomes an entry of the QueryList<T>.
            return BaseClass.ParseResultList<T>(request.executeSync());
        }
        /// <summary>Execute synchronous method with cancellation token: QrFixedPlaceLayout (returns a list with type T)	</summary>
        public static QueryList<T> GetListSynchrounous<T>(int invTaskId,string hid, CancellationToken? ct, 
                                                          List<string> whereClause = null,
                                                          List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion };
            // This overload takes ct after the two required values and is otherwise identical. The
            // nullable token is passed straight to executeSync.
            request.AddParameter("invTaskId", invTaskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch ;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T>(request.executeSync(ct));
        }
        /// <summary>Execute asynchronous method: QrFixedPlaceLayout (returns a list with type T)	</summary>
        public static void GetListAsychrounous<T>(int invTaskId,string hid, QueryObservableCollection<T> result,
                                                  List<string> whereClause = null,
                                                  List<string> orderByClause = null,
                                                  Dictionary<string, object> additionalParameter = null,
                                                  int? maxRec = null,
                                                  bool retrieveCount = false)
            where T : BaseClass, new()
        {			    if (result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion };
            // The null check on result has already run, so a missing collection throws before
            // these parameters are added.
            request.AddParameter("invTaskId", invTaskId);
            request.AddParameter("hid", hid);
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Rows are written into the captured result collection when the request reports back,
            // after this method has returned.
            request.onResult += (qRes) =>
                    {
                        // When Init refuses the result, the handler does nothing further: no rows,
                        // no notification and no LoadingComplete.
                        if(result.Init(qRes))
                        {
                            // Notifications are suppressed while rows are added one by one. Five
                            // rows give five Add calls but a single NotifyCollectionChanged
                            // afterwards.
                            result.CollectionChangedActive = false;
                            while(qRes.getNext())
                                result.Add(BaseClass.ParseResult<T>(qRes));
                            result.CollectionChangedActive = true;
                            result.NotifyCollectionChanged();
                            // Signals the end of loading with the result's RowCount, only after
                            // getNext has returned false.
                            result.LoadingComplete(qRes.RowCount);
                        }
                    };
            request.execute();
        }

        /// <summary>
        /// Returns the configured request without executing it and without a result handler, so the
        /// caller decides when and how it runs.
        /// </summary>
        public static QueryRequest GetQueryRequest(int invTaskId,string hid,
                                                   List<string> whereClause = null,
                                                   List<string> orderByClause = null,
                                                   Dictionary<string, object> additionalParameter = null,
                                                   int? maxRec = null,
                                                   bool retrieveCount = false)
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion };
            // Matches the other helpers: the fixed pair first, then extras, limit and clauses.
            request.AddParameter("invTaskId", invTaskId);
            request.AddParameter("hid", hid);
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
