/*
 * Wraps one named server query so callers can run it in several ways and read each returned row
 * through typed properties. Every static method builds a new QueryRequest with the same query ID
 * and SQL version, then copies the caller's extra parameters and where and order fragments onto
 * it. The request is then run with a callback, run blocking, used to fill an observable
 * collection, or returned unrun. No state is shared between calls, since each request exists only
 * within its own call.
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
    /// Acts both as the row type and as the home of the static helpers. The helpers' generic T only
    /// needs to be a BaseClass with a parameterless constructor, so rows can be parsed into a
    /// different subclass than this one.
    /// </summary>
    public class QrPersonalText : BaseClass {
        
        /// <summary>
        /// Query ID put on every request built here; changing it points all the helpers at another
        /// server query.
        /// </summary>
        private const string Queryname = "MOT.Sql.sync.QrPersonalText";
        
        private const int QuerySqlVersion = 0;
        
        #region Static execute methodes to get required SQL results
        /// <summary>
        /// Starts the query and returns at once, and results reach handler through onResult.
        /// MaxRecord is never set here, so the request keeps whatever limit QueryRequest starts
        /// with.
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
            
            // A null dictionary adds nothing. Otherwise each entry goes to AddParameter in the
            // dictionary's enumeration order.
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            
            // Adding a null delegate does nothing in C#, so without a handler the query still runs
            // but no one receives its result.
            req.onResult += handler;
            
            // Called last so that every setting above is already on the request when it starts.
            req.execute(null);
        }
        
        /// <summary>
        /// Blocking read of one row: the raw executeSync result goes to ParseSingleResult, which
        /// turns it into a T. This overload has no maxRec, so callers cannot change the cap set
        /// below.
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
        /// Blocking list read; null is passed to executeSync where the next overload passes its
        /// token.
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
            
            // A null maxRec falls back to the inherited NumRecordFetch, and any given value is
            // used as it is, including 0, because ?? only replaces null. Example: maxRec 50 gives
            // MaxRecord 50, while maxRec null gives NumRecordFetch.
            req.MaxRecord = maxRec ?? NumRecordFetch;

            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            
            return ParseResultList<T>(req.executeSync(null));

        }
            
        /// <summary>
        /// Identical to the overload above except that ct is handed to executeSync instead of null.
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
        /// Returns as soon as the request is started. result is filled later, inside the onResult
        /// callback, not through a return value.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, 
                                                  List<string> whereClause = null, 
                                                  List<string> orderByClause = null, 
                                                  Dictionary<string, Object> additionalParameter = null,
                                                  int? maxRec = null,
                                                  bool retrieveCount = false) where T : BaseClass, new() {

            // Checked before any request is built, so a missing collection fails on the caller's
            // thread and not inside the callback.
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
            
            // The delegate captures result, so this same collection is filled when the query
            // completes. If Init returns false, no rows are added and LoadingComplete is not
            // called.
            req.onResult += delegate(QueryResult qRes) {
				    if(result.Init(qRes)) {
          		// Change notification stays off while rows are added one at a time. It is turned
          		// back on before the single NotifyCollectionChanged call that follows the loop.
          		result.CollectionChangedActive = false;
     				// getNext advances one row and returns false after the last, so each row
     				// becomes one new T, in result order.
     				while (qRes.getNext()) {
     					result.Add(ParseResult<T>(qRes));
          		}//end while 
        			result.CollectionChangedActive = true;
     				result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
          	}
            };
                 
            req.execute(null);
        }
        
        /// <summary>
        /// Builds the same request as the list methods but neither subscribes a handler nor runs
        /// it. The caller must attach onResult and then call execute or executeSync.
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
		/// Each property reads its value from the base field store by a string key and converts it
		/// with Deserializer. The setter stores the value unconverted under the same key, so the
		/// getter and setter key strings must stay identical.
		/// </summary>
		public virtual int Cid
        {
			get {
				return Deserializer.Int(GetField("Cid"));
			}
            set {
                SetField("Cid", value);
            }
		}
        
		public virtual string GroupName
        {
			get {
				return Deserializer.String(GetField("GroupName"));
			}
            set {
                SetField("GroupName", value);
            }
		}
        
		public virtual int Id
        {
			get {
				return Deserializer.Int(GetField("Id"));
			}
            set {
                SetField("Id", value);
            }
		}
        
		public virtual int master_id
        {
			get {
				return Deserializer.Int(GetField("master_id"));
			}
            set {
                SetField("master_id", value);
            }
		}
        
		public virtual string Name
        {
			get {
				return Deserializer.String(GetField("Name"));
			}
            set {
                SetField("Name", value);
            }
		}
        
		public virtual string Value
        {
			get {
				return Deserializer.String(GetField("Value"));
			}
            set {
                SetField("Value", value);
            }
		}
        #endregion

    }
}
