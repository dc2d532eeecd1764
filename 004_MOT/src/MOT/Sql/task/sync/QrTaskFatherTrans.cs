/*
 * Maps the rows of one named query to four properties, and runs that query in several ways, each
 * of which requires an updateDt value. Every static method builds a QueryRequest from the class
 * constants and adds updateDt as a parameter ahead of any caller-supplied ones. It then attaches
 * the optional where and order lists. Finally it runs the request synchronously, runs it with a
 * callback, or returns it unexecuted. Synchronous results are parsed into the caller's T, which
 * can be any BaseClass type with a parameterless constructor.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;
using MOT.Query;
using System.Threading;

namespace MOT.Sql.task.sync
{
	/// <summary>
	/// Each property is backed by a field whose key string equals the property name, and the getter
	/// and setter use that same key.
	/// </summary>
	public class QrTaskFatherTrans:BaseClass
    {
        /// <summary>
        /// This is the shared QueryID for every static entry point below, sent together with
        /// QuerySqlVersion.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskFatherTrans";
        private const int QuerySqlVersion = 0;
        public virtual int ActionType
        {
            get
            {
                // Each read fetches the field again and converts it with Deserializer.Int. The
                // setter stores the raw value under the same key.
                return Deserializer.Int(this.GetField("ActionType"));
            }
            set
            {
            	this.SetField("ActionType", value);
            }
        }
        public virtual int FromStatus
        {
            get
            {
                return Deserializer.Int(this.GetField("FromStatus"));
            }
            set
            {
            	this.SetField("FromStatus", value);
            }
        }
        public virtual string TaskEventClass
        {
            get
            {
                // TaskEventClass is the only string property here and converts with
                // Deserializer.String.
                return Deserializer.String(this.GetField("TaskEventClass"));
            }
            set
            {
            	this.SetField("TaskEventClass", value);
            }
        }
        public virtual int ToStatus
        {
            get
            {
                return Deserializer.Int(this.GetField("ToStatus"));
            }
            set
            {
            	this.SetField("ToStatus", value);
            }
        }
        
        /// <summary>
        /// Asynchronous run whose result goes only to handler via onResult. No MaxRecord is set, so
        /// the request keeps the value a new QueryRequest starts with.
        /// </summary>
        public static void Execute( DateTime updateDt, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskFatherTrans.Queryname;
            qRequest.SqlVersion = QrTaskFatherTrans.QuerySqlVersion;
			// Because updateDt is a required argument, every request from this class carries it,
			// added before the extra parameters. An additionalParameter entry with the key
			// updateDt would reach AddParameter a second time, after this one.
			qRequest.AddParameter("updateDt", updateDt);	   			
   			qRequest.RetrieveCount = retrieveCount;
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.onResult += handler;
            qRequest.execute();
        }
        
        /// <summary>
        /// Executes on the calling thread with MaxRecord 2 and parses the result into one T through
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>( DateTime updateDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskFatherTrans.Queryname;
            qRequest.SqlVersion = QrTaskFatherTrans.QuerySqlVersion;
			qRequest.AddParameter("updateDt", updateDt);	            
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
   			qRequest.MaxRecord = 2;
   			qRequest.RetrieveCount = retrieveCount;
   			qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            QueryResult qRes = qRequest.executeSync();
            T rObj = ParseSingleResult<T>(qRes);
            return rObj;
        }
        
        public static QueryList<T> GetListSynchrounous<T>( DateTime updateDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskFatherTrans.Queryname;
            qRequest.SqlVersion = QrTaskFatherTrans.QuerySqlVersion;         
			qRequest.AddParameter("updateDt", updateDt);	            
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
            // A null maxRec takes NumRecordFetch; any given value, 0 included, is used as it is.
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            QueryResult qRes = qRequest.executeSync();
            QueryList<T> rList = ParseResultList<T>(qRes);
            return rList;
        }        

        /// <summary>
        /// ct comes after updateDt and is passed unchanged to executeSync, null included. Otherwise
        /// this matches the previous overload.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime updateDt, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskFatherTrans.Queryname;
            qRequest.SqlVersion = QrTaskFatherTrans.QuerySqlVersion;         
			qRequest.AddParameter("updateDt", updateDt);	            
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            QueryResult qRes = qRequest.executeSync(ct);
            QueryList<T> rList = ParseResultList<T>(qRes);
            return rList;
        }        
        
        /// <summary>
        /// A null result throws before the request exists, so no query is sent. Otherwise the rows
        /// land in result when onResult fires.
        /// </summary>
        public static void GetListAsychrounous<T>(DateTime updateDt, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
			if(result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
	        QueryRequest qRequest = new QueryRequest();
	        qRequest.QueryID = QrTaskFatherTrans.Queryname;
	        qRequest.SqlVersion = QrTaskFatherTrans.QuerySqlVersion;
			qRequest.AddParameter("updateDt", updateDt);	            
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
   			qRequest.MaxRecord = maxRec ?? NumRecordFetch;
   			qRequest.RetrieveCount = retrieveCount;
	        qRequest.onResult += delegate(QueryResult qRes)
	        {
				// When Init returns false, the rows are skipped and LoadingComplete is not called.
				if(result.Init(qRes))
	            {

					// Change notification stays off while rows are added and is raised once
					// afterwards, followed by LoadingComplete with the result's RowCount.
					result.CollectionChangedActive = false;
					while(qRes.getNext())
					{
						T rObj = ParseResult<T>(qRes);
						result.Add(rObj);
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
	            	result.LoadingComplete(qRes.RowCount);
                }
	        };
	        qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
	        qRequest.execute();
        }
        
        /// <summary>
        /// Returns the configured request, updateDt included, without subscribing or executing it,
        /// and leaves both to the caller.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime updateDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
	        QueryRequest qRequest = new QueryRequest();
	        qRequest.QueryID = QrTaskFatherTrans.Queryname;
	        qRequest.SqlVersion = QrTaskFatherTrans.QuerySqlVersion;
			qRequest.AddParameter("updateDt", updateDt);	            
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
   			qRequest.MaxRecord = maxRec ?? NumRecordFetch;
   			qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
   			qRequest.RetrieveCount = retrieveCount;
   			return qRequest;
        }
    }
}
