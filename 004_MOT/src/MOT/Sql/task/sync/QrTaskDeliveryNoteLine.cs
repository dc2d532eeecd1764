/*
 * Maps the rows of one named query to typed properties, and offers several ways to run that query.
 * Each property reads and writes a field through the inherited GetField and SetField under a key
 * string equal to its own name, and converts on read with Deserializer. Every static method builds
 * a QueryRequest the same way: it sets QueryID and SqlVersion from the class constants, copies in
 * each additionalParameter entry with AddParameter, and attaches the where and order lists. The
 * request is then either run synchronously with its rows parsed into T, run with a callback, or
 * handed back unexecuted. T can be any BaseClass type with a parameterless constructor, not only
 * this class.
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
	/// One instance holds one row. Each getter and its setter share the same key string, so
	/// changing one of the two strings alone would make reads and writes use different fields.
	/// </summary>
	public class QrTaskDeliveryNoteLine:BaseClass
    {
        /// <summary>
        /// This is sent as QueryID on every request built below. All five static entry points read
        /// this one constant, so changing it redirects all of them together.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskDeliveryNoteLine";
        /// <summary>
        /// This is sent as SqlVersion next to QueryID on every request.
        /// </summary>
        private const int QuerySqlVersion = 0;
        public virtual string Comments
        {
            get
            {
                // Each read fetches the named field again and converts it with
                // Deserializer.String. The property keeps no cached value of its own.
                return Deserializer.String(this.GetField("Comments"));
            }
            set
            {
            	// The setter stores the raw value under the same key the getter reads.
            	this.SetField("Comments", value);
            }
        }
        public virtual int DeliveryNoteId
        {
            get
            {
                return Deserializer.Int(this.GetField("DeliveryNoteId"));
            }
            set
            {
            	this.SetField("DeliveryNoteId", value);
            }
        }
        public virtual int DemandLineId
        {
            get
            {
                return Deserializer.Int(this.GetField("DemandLineId"));
            }
            set
            {
            	this.SetField("DemandLineId", value);
            }
        }
        public virtual string ExpectedSerialNumber
        {
            get
            {
                return Deserializer.String(this.GetField("ExpectedSerialNumber"));
            }
            set
            {
            	this.SetField("ExpectedSerialNumber", value);
            }
        }
        public virtual int Id
        {
            get
            {
                return Deserializer.Int(this.GetField("Id"));
            }
            set
            {
            	this.SetField("Id", value);
            }
        }
        public virtual int LineNumber
        {
            get
            {
                return Deserializer.Int(this.GetField("LineNumber"));
            }
            set
            {
            	this.SetField("LineNumber", value);
            }
        }
        public virtual int master_id
        {
            get
            {
                // The key is written in lower case with an underscore, exactly as the property
                // name is, unlike the casing of the neighbouring keys.
                return Deserializer.Int(this.GetField("master_id"));
            }
            set
            {
            	this.SetField("master_id", value);
            }
        }
        public virtual int MaterialId
        {
            get
            {
                return Deserializer.Int(this.GetField("MaterialId"));
            }
            set
            {
            	this.SetField("MaterialId", value);
            }
        }
        public virtual int OrderedQuantity
        {
            get
            {
                return Deserializer.Int(this.GetField("OrderedQuantity"));
            }
            set
            {
            	this.SetField("OrderedQuantity", value);
            }
        }
        public virtual int Quantity
        {
            get
            {
                return Deserializer.Int(this.GetField("Quantity"));
            }
            set
            {
            	this.SetField("Quantity", value);
            }
        }
        public virtual int ReceivedQuantity
        {
            get
            {
                return Deserializer.Int(this.GetField("ReceivedQuantity"));
            }
            set
            {
            	this.SetField("ReceivedQuantity", value);
            }
        }
        public virtual bool StockTypeDefective
        {
            get
            {
                // The flag fields convert through Deserializer.Boolean, unlike the Int and String
                // fields around them.
                return Deserializer.Boolean(this.GetField("StockTypeDefective"));
            }
            set
            {
            	this.SetField("StockTypeDefective", value);
            }
        }
        public virtual string StockTypeDiscriminator
        {
            get
            {
                return Deserializer.String(this.GetField("StockTypeDiscriminator"));
            }
            set
            {
            	this.SetField("StockTypeDiscriminator", value);
            }
        }
        public virtual string StockTypeQualifier
        {
            get
            {
                return Deserializer.String(this.GetField("StockTypeQualifier"));
            }
            set
            {
            	this.SetField("StockTypeQualifier", value);
            }
        }
        public virtual bool StockTypeReturned
        {
            get
            {
                return Deserializer.Boolean(this.GetField("StockTypeReturned"));
            }
            set
            {
            	this.SetField("StockTypeReturned", value);
            }
        }
        public virtual bool StockTypeUsed
        {
            get
            {
                return Deserializer.Boolean(this.GetField("StockTypeUsed"));
            }
            set
            {
            	this.SetField("StockTypeUsed", value);
            }
        }
        
        /// <summary>
        /// Starts the query without waiting, and the result reaches the caller only through handler
        /// on onResult. MaxRecord is not set here, unlike in the other entry points, so the request
        /// keeps whatever value a new QueryRequest starts with.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskDeliveryNoteLine.Queryname;
            qRequest.SqlVersion = QrTaskDeliveryNoteLine.QuerySqlVersion;
            qRequest.RetrieveCount = retrieveCount;
            if(additionalParameter != null)
            {
        		// Entries are added in dictionary enumeration order, with one AddParameter call
        		// per key. A null dictionary adds nothing.
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            // The handler is subscribed before execute is called, because the result is delivered
            // through this event.
            qRequest.onResult += handler;
            qRequest.execute();
        }
        
        /// <summary>
        /// Runs the query on the calling thread and turns the result into a single T with
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>( List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskDeliveryNoteLine.Queryname;
            qRequest.SqlVersion = QrTaskDeliveryNoteLine.QuerySqlVersion;
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
   			// The limit is 2 rather than 1, so up to two rows come back for ParseSingleResult to
   			// work with.
   			qRequest.MaxRecord = 2;
   			qRequest.RetrieveCount = retrieveCount;
   			qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            QueryResult qRes = qRequest.executeSync();
            T rObj = ParseSingleResult<T>(qRes);
            return rObj;
        }
        
        /// <summary>
        /// Blocks until executeSync returns, then parses the returned rows into a QueryList of T.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>( List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskDeliveryNoteLine.Queryname;
            qRequest.SqlVersion = QrTaskDeliveryNoteLine.QuerySqlVersion;         
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
            // Only a null maxRec falls back to the inherited NumRecordFetch. For example, maxRec
            // 50 gives MaxRecord 50, and maxRec 0 stays 0 because ?? replaces null only.
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            QueryResult qRes = qRequest.executeSync();
            QueryList<T> rList = ParseResultList<T>(qRes);
            return rList;
        }        

        /// <summary>
        /// Behaves like the overload above, except that ct is passed to executeSync as given, null
        /// included.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = QrTaskDeliveryNoteLine.Queryname;
            qRequest.SqlVersion = QrTaskDeliveryNoteLine.QuerySqlVersion;         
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
        /// Fills the caller's collection when the query completes instead of returning rows. The
        /// null check runs before any request is built, so a null result throws a translated
        /// message and no query is sent.
        /// </summary>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T:BaseClass, new()
        {
			if(result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
	        QueryRequest qRequest = new QueryRequest();
	        qRequest.QueryID = QrTaskDeliveryNoteLine.Queryname;
	        qRequest.SqlVersion = QrTaskDeliveryNoteLine.QuerySqlVersion;
            if(additionalParameter != null)
            {
        		foreach (KeyValuePair<string, object> kvPair in additionalParameter)
        		{ 					
 					qRequest.AddParameter(kvPair.Key, kvPair.Value);
 				}
 			}
   			qRequest.MaxRecord = maxRec ?? NumRecordFetch;
   			qRequest.RetrieveCount = retrieveCount;
	        // The callback captures result, so the rows go into that same collection object
	        // whenever onResult fires.
	        qRequest.onResult += delegate(QueryResult qRes)
	        {
				// If Init returns false, no rows are added and LoadingComplete is not called.
				if(result.Init(qRes))
	            {

					// Rows are added while CollectionChangedActive is off; the flag is then
					// switched back on and one NotifyCollectionChanged call follows the loop. For
					// 30 rows that means 30 Add calls and a single notification call.
					result.CollectionChangedActive = false;
					while(qRes.getNext())
					{
						T rObj = ParseResult<T>(qRes);
						result.Add(rObj);
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
	            	// LoadingComplete receives qRes.RowCount as reported by the result, not a
	            	// count of the rows added in the loop.
	            	result.LoadingComplete(qRes.RowCount);
                }
	        };
	        // The where and order lists are set after the subscription but still before execute,
	        // so they are part of the request that is sent.
	        qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
	        qRequest.execute();
        }
        
        /// <summary>
        /// Builds the same request as the list methods but neither subscribes to onResult nor
        /// executes it. The caller decides how and when to run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
	        QueryRequest qRequest = new QueryRequest();
	        qRequest.QueryID = QrTaskDeliveryNoteLine.Queryname;
	        qRequest.SqlVersion = QrTaskDeliveryNoteLine.QuerySqlVersion;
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
