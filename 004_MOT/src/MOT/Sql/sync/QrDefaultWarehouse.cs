/*
 * Runs one server-side query whose rows carry DefaultWarehouseId and master_id, and maps each row
 * onto this BaseClass type. Each static helper builds a new QueryRequest stamped with Queryname
 * and QuerySqlVersion, copies in the optional parameters and where and order clauses, and then
 * does one of three things: runs it with a callback, runs it blocking and parses the rows into T,
 * or hands it back unexecuted. No state outlives a call except the two constants. The properties
 * read and write fields of one parsed row.
 */
using System;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.sync
{
    /// <summary>QrDefaultWarehouse	</summary>
    public class QrDefaultWarehouse: BaseClass				{
				//Uniquie query name (serverside): QrDefaultWarehouse
        private const string Queryname = "MOT.Sql.sync.QrDefaultWarehouse"; 
				/// <summary>
				/// Sent as SqlVersion next to QueryID on every request built below. No method
				/// overrides it, so editing it changes what each helper sends.
				/// </summary>
				private const int QuerySqlVersion = 0;
        /// <summary>
        /// Reads the field keyed DefaultWarehouseId through Deserializer.Int and writes under the
        /// same literal key. Getter and setter stay in step only while both strings match.
        /// </summary>
        public virtual int DefaultWarehouseId {
            get => Deserializer.Int(GetField("DefaultWarehouseId")); 
            set => SetField("DefaultWarehouseId", value ); 
         }
        /// <summary>
        /// Same pattern under the literal key master_id. Renaming the property does not rename the
        /// field it reads.
        /// </summary>
        public virtual int master_id {
            get => Deserializer.Int(GetField("master_id")); 
            set => SetField("master_id", value ); 
         }

        /// <summary>Execute method: QrDefaultWarehouse	</summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null,
                                   List<string> whereClause = null,
                                   List<string> orderByClause = null,
                                   Dictionary<string, object> additionalParameter = null,
                                   bool retrieveCount = false)
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion,RetrieveCount = retrieveCount };
            // A null dictionary skips the loop. Otherwise each pair goes to AddParameter in the
            // dictionary's enumeration order.
            if (additionalParameter != null)
                foreach(var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            // Execute never sets MaxRecord, so its row limit is whatever QueryRequest starts with
            // rather than NumRecordFetch. The clause lists are handed over as given, null
            // included.
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // handler defaults to null, and subscribing null adds nothing, so the request still
            // runs with no caller code receiving the result. The subscription comes before
            // execute() so it is already attached when the request starts.
            request.onResult += handler;
            request.execute();
        }
        /// <summary>Execute synchronous method: QrDefaultWarehouse (returns a single object)	</summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null,
                                                List<string> orderByClause = null,
                                                Dictionary<string, object> additionalParameter = null,
                                                bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            if (additionalParameter != null)
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            // Caps the fetch at two rows rather than one. That leaves room for a second match to
            // reach ParseSingleResult when the filters select more than one row.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // executeSync blocks until the result is back, and ParseSingleResult turns it into one
            // T. T only needs to derive from BaseClass and have a parameterless constructor.
            return BaseClass.ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>Execute synchronous method: QrDefaultWarehouse (returns a list with type T)	</summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null,
                                                          List<string> orderByClause = null,
                                                          Dictionary<string, object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false)
            where T : BaseClass, new()
        {			    var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            // A null maxRec falls back to NumRecordFetch. Passing 50 sends MaxRecord 50, and
            // passing 0 is forwarded unchanged.
            request.MaxRecord = maxRec ?? NumRecordFetch ;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T>(request.executeSync());
        }
        /// <summary>Execute synchronous method with cancellation token: QrDefaultWarehouse (returns a list with type T)	</summary>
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
            // Same request as the overload above, except that ct, which may be null, goes to
            // executeSync so the caller can cancel the blocking wait.
            return BaseClass.ParseResultList<T>(request.executeSync(ct));
        }
        /// <summary>Execute asynchronous method: QrDefaultWarehouse (returns a list with type T)	</summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result,
                                                  List<string> whereClause = null,
                                                  List<string> orderByClause = null,
                                                  Dictionary<string, object> additionalParameter = null,
                                                  int? maxRec = null,
                                                  bool retrieveCount = false)
            where T : BaseClass, new()
        {			    if (result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));var request = new QueryRequest()  { QueryID = Queryname, SqlVersion=QuerySqlVersion};
            // Reaching this line means result is non-null, because a null collection throws before
            // any request object exists.
            if (additionalParameter != null) 
                foreach (var par in additionalParameter) request.AddParameter(par.Key, par.Value);
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The lambda captures result, so rows land in the caller's collection when the request
            // reports back, not when this method returns.
            request.onResult += (qRes) =>
                    {
                        // Init gates the whole load. When it returns false, no row is added and
                        // LoadingComplete is never called.
                        if(result.Init(qRes))
                        {
                            // Change notifications stay off during the bulk add. Three rows
                            // therefore mean three Add calls but only the one
                            // NotifyCollectionChanged after the loop.
                            result.CollectionChangedActive = false;
                            while(qRes.getNext())
                                result.Add(BaseClass.ParseResult<T>(qRes));
                            result.CollectionChangedActive = true;
                            result.NotifyCollectionChanged();
                            // Runs only after getNext has walked every row, and passes the
                            // result's own RowCount.
                            result.LoadingComplete(qRes.RowCount);
                        }
                    };
            request.execute();
        }

        /// <summary>
        /// Builds the same request as the list helpers but neither runs it nor attaches a handler,
        /// so execution and subscription are left to whoever receives it.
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
