/*
 * Maps the rows of one named query to eight properties keyed in upper case, and runs that query in
 * several ways. Each property reads and writes one field through GetField and SetField, using its
 * own name as the key, and converts on read with Deserializer. The static methods share one way of
 * building a request: QueryID and SqlVersion come from the class constants, caller parameters are
 * added with AddParameter, and then the where and order lists are attached. The request is then
 * run synchronously into T, run with a callback that fills a QueryObservableCollection, or
 * returned unexecuted.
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
	/// One instance holds one row. The keys are the upper-case property names as written, and each
	/// getter and setter pair uses the same key.
	/// </summary>
	public class QrTaskForms:BaseClass
    {
        /// <summary>
        /// This is the QueryID for every request built in this class, sent together with
        /// QuerySqlVersion.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskForms";
        private const int QuerySqlVersion = 0;
        public virtual int CONFIGID
        {
            get
            {
                // Int fields convert with Deserializer.Int, and each read fetches the field again.
                return Deserializer.Int(this.GetField("CONFIGID"));
            }
            set
            {
            	this.SetField("CONFIGID", value);
            }
        }
        public virtual int? FORMID
        {
            get
            {
                // FORMID is the only nullable property. It is read with Deserializer.NullableInt
                // and typed int?, so the property admits null, unlike the plain int fields.
                return Deserializer.NullableInt(this.GetField("FORMID"));
            }
            set
            {
            	this.SetField("FORMID", value);
            }
        }
        public virtual int ID
        {
            get
            {
                return Deserializer.Int(this.GetField("ID"));
            }
            set
            {
            	this.SetField("ID", value);
            }
        }
        public virtual int MASTER_ID
        {
            get
            {
                return Deserializer.Int(this.GetField("MASTER_ID"));
            }
            set
            {
            	this.SetField("MASTER_ID", value);
            }
        }
        public virtual int SEQUENCE
        {
            get
            {
                return Deserializer.Int(this.GetField("SEQUENCE"));
            }
            set
            {
            	this.SetField("SEQUENCE", value);
            }
        }
        public virtual string SUBTYPE
        {
            get
            {
                // String fields convert with Deserializer.String.
                return Deserializer.String(this.GetField("SUBTYPE"));
            }
            set
            {
            	this.SetField("SUBTYPE", value);
            }
        }
        public virtual int TASKID
        {
            get
            {
                return Deserializer.Int(this.GetField("TASKID"));
            }
            set
            {
            	this.SetField("TASKID", value);
            }
        }
        public virtual string TEMPLATENAME
        {
            get
            {
                return Deserializer.String(this.GetField("TEMPLATENAME"));
            }
            set
            {
            	this.SetField("TEMPLATENAME", value);
            }
        }
        
        /// <summary>
        /// Fire-and-forget run: the result reaches only handler, which is subscribed to onResult
        /// before execute. No MaxRecord is set here.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskForms.Queryname;
            qRequest.SqlVersion = QrTaskForms.QuerySqlVersion;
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
        /// Blocking run capped at MaxRecord 2, with ParseSingleResult turning the result into one T
        /// of the caller's choosing.
        /// </summary>
        public static T GetSingleSynchronous<T>( List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskForms.Queryname;
            qRequest.SqlVersion = QrTaskForms.QuerySqlVersion;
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
        
        public static QueryList<T> GetListSynchrounous<T>( List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskForms.Queryname;
            qRequest.SqlVersion = QrTaskForms.QuerySqlVersion;         
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
            // For example, maxRec 10 sets MaxRecord to 10, and a null maxRec sets it to
            // NumRecordFetch.
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            QueryResult qRes = qRequest.executeSync();
            QueryList<T> rList = ParseResultList<T>(qRes);
            return rList;
        }        

        /// <summary>
        /// Cancellable variant; ct is forwarded to executeSync unchanged, null included.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskForms.Queryname;
            qRequest.SqlVersion = QrTaskForms.QuerySqlVersion;         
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
        /// Throws a translated exception for a null result before any request is built. Otherwise
        /// rows are delivered into result later from onResult.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
			if(result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
	        QueryRequest qRequest = new QueryRequest();
	        qRequest.QueryID = QrTaskForms.Queryname;
	        qRequest.SqlVersion = QrTaskForms.QuerySqlVersion;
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
				// No rows are added and LoadingComplete is not called when Init returns false.
				if(result.Init(qRes))
	            {

					// With notification off during the loop, n rows mean n Add calls, then one
					// NotifyCollectionChanged and a LoadingComplete call with qRes.RowCount.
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
        /// Builds the same request as the list methods and returns it without a subscription or
        /// execution, so the caller chooses how to run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
	        QueryRequest qRequest = new QueryRequest();
	        qRequest.QueryID = QrTaskForms.Queryname;
	        qRequest.SqlVersion = QrTaskForms.QuerySqlVersion;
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
