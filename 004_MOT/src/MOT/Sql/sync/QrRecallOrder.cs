/*
 * Wraps a named server query that always takes a lastSyncDt parameter, and exposes each result
 * row's ADDRESS, EXPECTEDFULFILTIME and ID through typed properties. Every static method requires
 * that date, adds it first as a named parameter, and then adds the caller's optional parameters,
 * where clauses and ordering. The request is then run with a callback, run synchronously for one
 * row or a list, used to fill an observable collection, or returned unrun for the caller. Each
 * call builds and owns its own request.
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
    /// Doubles as the row object and the holder of the static query helpers. The generic T can be
    /// any BaseClass subtype that has a parameterless constructor.
    /// </summary>
    public class QrRecallOrder : BaseClass {
        
        /// <summary>
        /// Query ID stamped on every request this class creates.
        /// </summary>
        private const string Queryname = "MOT.Sql.sync.QrRecallOrder";
        
        private const int QuerySqlVersion = 0;
        
        #region Static execute methodes to get required SQL results
        /// <summary>
        /// lastSyncDt is a non-nullable DateTime, so a date value is always sent. Results come back
        /// through handler after the method has returned, and no MaxRecord is set.
        /// </summary>
        public static void Execute(DateTime lastSyncDt,
                                   QueryExecutionCompletedEventHandler handler = null, 
                                   List<string> whereClause = null, 
                                   List<string> orderByClause = null, 
                                   Dictionary<string, Object> additionalParameter = null,
                                   bool retrieveCount = false) {
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            // Added before the caller's dictionary, so the dictionary entries are passed to
            // AddParameter after the date. What a duplicate "lastSyncDt" key in the dictionary
            // leads to depends on AddParameter.
            req.AddParameter("lastSyncDt", lastSyncDt);
            req.RetrieveCount = retrieveCount;
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            
            // A null handler adds no subscriber, and the query then runs with its result going
            // nowhere.
            req.onResult += handler;
            
            req.execute(null);
        }
        
        /// <summary>
        /// Synchronous single-row form. It takes no maxRec, and its row cap is fixed below before
        /// ParseSingleResult receives the executeSync result.
        /// </summary>
        public static T GetSingleSynchronous<T>(DateTime lastSyncDt,
                                                  List<string> whereClause = null, 
                                                  List<string> orderByClause = null, 
                                                  Dictionary<string, Object> additionalParameter = null,
                                  bool retrieveCount = false) where T : BaseClass, new() {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("lastSyncDt", lastSyncDt);
            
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
        /// Synchronous list form without cancellation; executeSync is called with null.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt,
                                                          List<string> whereClause = null, 
                                                          List<string> orderByClause = null, 
                                                          Dictionary<string, Object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false) where T : BaseClass, new() {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("lastSyncDt", lastSyncDt);
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            // Falls back to NumRecordFetch only when maxRec is null. For example, maxRec 10 gives
            // MaxRecord 10.
            req.MaxRecord = maxRec ?? NumRecordFetch;

            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            
            return ParseResultList<T>(req.executeSync(null));

        }
            
        /// <summary>
        /// The token comes right after the date and is forwarded to executeSync. Otherwise this
        /// matches the overload above.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt,
                                                          CancellationToken? ct, 
                                                          List<string> whereClause = null, 
                                                          List<string> orderByClause = null, 
                                                          Dictionary<string, Object> additionalParameter = null,
                                                          int? maxRec = null,
                                                          bool retrieveCount = false) where T : BaseClass, new() {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("lastSyncDt", lastSyncDt);
            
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
        /// The date comes before the target collection in this signature. The method returns once
        /// the request is started, and rows are added later by the callback.
        /// </summary>
        public static void GetListAsychrounous<T>(DateTime lastSyncDt, 
                                                  QueryObservableCollection<T> result, 
                                                  List<string> whereClause = null, 
                                                  List<string> orderByClause = null, 
                                                  Dictionary<string, Object> additionalParameter = null,
                                                  int? maxRec = null,
                                                  bool retrieveCount = false) where T : BaseClass, new() {

            // Checked before the request is built, so no query is issued without a target
            // collection.
            if (result == null) {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to.")); 
            }
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("lastSyncDt", lastSyncDt);
            
            if (additionalParameter != null) {
                foreach(KeyValuePair<string, Object> kvp in additionalParameter) {
                    req.AddParameter(kvp.Key, kvp.Value);
                }
            }
            
            req.MaxRecord = maxRec ?? NumRecordFetch;
            
            req.RetrieveCount = retrieveCount;
            
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            
            // The closure keeps a reference to result. If Init returns false, the callback adds no
            // rows and does not call LoadingComplete.
            req.onResult += delegate(QueryResult qRes) {
				    if(result.Init(qRes)) {
          		// Notification is suspended while rows are appended and re-enabled before a single
          		// NotifyCollectionChanged call for the whole batch.
          		result.CollectionChangedActive = false;
     				// Loops until getNext reports no further row, and each row is turned into one
     				// T by ParseResult.
     				while (qRes.getNext()) {
     					result.Add(ParseResult<T>(qRes));
          		}//end while 
        			result.CollectionChangedActive = true;
     				result.NotifyCollectionChanged();
                    // Called after the batch notification, with the result's RowCount.
                    result.LoadingComplete(qRes.RowCount);
          	}
            };
                 
            req.execute(null);
        }
        
        /// <summary>
        /// Produces the configured request, date included, but subscribes no handler and does not
        /// execute it.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime lastSyncDt,
                                                   List<string> whereClause = null, 
                                                   List<string> orderByClause = null, 
                                                   Dictionary<string, Object> additionalParameter = null,
                                                   int? maxRec = null,
                                                   bool retrieveCount = false) {
            
            QueryRequest req = new QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("lastSyncDt", lastSyncDt);
            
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
		/// The string key names the field for both read and write. The getter converts with
		/// Deserializer.String and the setter stores the value as given.
		/// </summary>
		public virtual string ADDRESS
        {
			get {
				return Deserializer.String(GetField("ADDRESS"));
			}
            set {
                SetField("ADDRESS", value);
            }
		}
        
		/// <summary>
		/// Unlike the other properties, this one is a plain cast instead of a Deserializer call. A
		/// null field gives null and a boxed DateTime unboxes to a value, but any other stored type
		/// throws InvalidCastException.
		/// </summary>
		public virtual DateTime? EXPECTEDFULFILTIME
        {
			get {
                return ((DateTime?)(GetField("EXPECTEDFULFILTIME")));
			}
            set {
                SetField("EXPECTEDFULFILTIME", value);
            }
		}
        
		/// <summary>
		/// Read through Deserializer.Int under the "ID" key and written back unconverted under the
		/// same key.
		/// </summary>
		public virtual int ID
        {
			get {
				return Deserializer.Int(GetField("ID"));
			}
            set {
                SetField("ID", value);
            }
		}
                #endregion

    }
}
