/*
 * Wraps a named server query whose rows pair a master_id with an integer COUNT, and offers several
 * ways to run it. Each static method creates its own QueryRequest, stamps it with this class's
 * query ID and SQL version, and adds the caller's parameters and where and order fragments. It
 * then runs the request blocking, runs it with a callback, streams the rows into an observable
 * collection, or returns it unrun. The two properties read and write the row's values through the
 * inherited keyed field store.
 */
namespace MOT.Sql.sync
{
    using System;
    using System.Data.Common;
    using System.Threading;
    using System.Collections.Generic;
    using ch.evvirel.mlogistics.core;
    using EvviRel.AppBase;
    using MOT;
    using MOT.Query;
    
    /// <summary>
    /// Row type and query entry point in one class. The generic helpers accept any BaseClass
    /// subtype with a parameterless constructor as the parsed row type.
    /// </summary>
    public class QrPulledTaskCounter : BaseClass {
        
        /// <summary>
        /// Identifies the server query for every request built in this class.
        /// </summary>
        private const string Queryname = "MOT.Sql.sync.QrPulledTaskCounter";
        
        private const int QuerySqlVersion = 0;
        
        #region Static execute methodes to get required SQL results
        /// <summary>
        /// Fire-and-forget form: control returns before any result exists, and handler is called
        /// through onResult later. No MaxRecord is set, so QueryRequest's own default applies.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, 
                                   List<string> whereClause = null, 
                                   List<string> orderByClause = null, 
                                   Dictionary<string, Object> additionalParameter = null,
                                   bool retrieveCount = false) {
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.RetrieveCount = retrieveCount;
            
            // Extra parameters are optional; a null dictionary simply adds none.
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            
            // A null handler leaves onResult without a subscriber, so the result is discarded.
            req.onResult += handler;
            
            req.execute(null);
        }
        
        /// <summary>
        /// Reads one row synchronously. The fixed MaxRecord below limits what ParseSingleResult is
        /// given, and no argument can change it.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, 
                                                  List<string> orderByClause = null, 
                                                  Dictionary<string, Object> additionalParameter = null,
                                  bool retrieveCount = false) where T : BaseClass, new() {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }

            req.MaxRecord = 2;   // only 2 record fetched, to see if it is uniq
            
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            
            return ParseSingleResult<T>(req.executeSync(null));
 
        }
		  
        /// <summary>
        /// Synchronous list read without cancellation: executeSync receives null for its token.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, 
                                                          List<string> orderByClause = null, 
                                                          Dictionary<string, Object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false) where T : BaseClass, new() {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            // Only a null maxRec is replaced by NumRecordFetch. For example, 0 stays 0 and 25
            // stays 25.
            req.MaxRecord = maxRec ?? NumRecordFetch;

            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            
            return ParseResultList<T>(req.executeSync(null));

        }
            
        /// <summary>
        /// Same steps as the previous overload, but the caller's ct is forwarded to executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, 
                                                          List<string> whereClause = null, 
                                                          List<string> orderByClause = null, 
                                                          Dictionary<string, Object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false) where T : BaseClass, new() {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            req.MaxRecord = maxRec ?? NumRecordFetch;

            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            
            return ParseResultList<T>(req.executeSync(ct));
        }
        
        /// <summary>
        /// Asynchronous fill of a caller-owned collection. Nothing is returned, and rows arrive
        /// when onResult fires.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, 
                                                  List<string> whereClause = null, 
                                                  List<string> orderByClause = null, 
                                                  Dictionary<string, Object> additionalParameter = null,
                                                  int? maxRec = null,
                                                  bool retrieveCount = false) where T : BaseClass, new() {

            // Fails before a request exists, so no query is sent when there is nowhere to put its
            // rows.
            if (result == null) {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to.")); 
            }
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            req.MaxRecord = maxRec ?? NumRecordFetch;
            
            req.RetrieveCount = retrieveCount;
            
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            
            // Rows are only added when Init accepts the result. If Init returns false, the
            // collection is neither filled nor marked complete.
            req.onResult += delegate(QueryResult qRes) {
				    if(result.Init(qRes)) {
          		// The flag is false while the loop adds rows. It is set back to true before the
          		// one NotifyCollectionChanged call after the loop.
          		result.CollectionChangedActive = false;
     				// Each getNext call moves to the next row until it returns false, and each row
     				// is converted by ParseResult into a new T.
     				while (qRes.getNext()) {
     					result.Add(ParseResult<T>(qRes));
          		}//end while 
        			result.CollectionChangedActive = true;
     				result.NotifyCollectionChanged();
                    // Runs last, after all rows are in and the notification has gone out, and
                    // passes the result's RowCount.
                    result.LoadingComplete(qRes.RowCount);
          	}
            };
                 
            req.execute(null);
        }
        
        /// <summary>
        /// Returns a fully configured request without a handler and without running it. Running it
        /// and receiving its result are up to the caller.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, 
                                                   List<string> orderByClause = null, 
                                                   Dictionary<string, Object> additionalParameter = null,
                                                   int? maxRec = null,
                                                   bool retrieveCount = false) {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            req.MaxRecord = maxRec ?? NumRecordFetch;

            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            
            return req;
        }
		#endregion
		
		#region Getter methods for fields
		
		/// <summary>
		/// Converted with Deserializer.Int on read and stored unconverted on write, both under the
		/// same key string.
		/// </summary>
		public virtual int master_id
        {
			get {
				return Deserializer.Int(GetField("master_id"));
			}
            set {
                SetField("master_id", value);
            }
		}
        
		/// <summary>
		/// Read and written like master_id, under its own upper-case key.
		/// </summary>
		public virtual int COUNT
        {
			get {
				return Deserializer.Int(GetField("COUNT"));
			}
            set {
                SetField("COUNT", value);
            }
		}
        #endregion

    }
}
