using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.task.sync.incident
{   
	public class QrIncidentTask : BaseClass
	{	
        /// <summary>
        /// Query id sent to the server. It is this string, not the class name, that selects the
        /// server query.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.incident.QrIncidentTask";
        /// <summary>
        /// Sent with every request built here, next to the query id.
        /// </summary>
        private const int QuerySqlVersion = 2;
        
        /// <summary>
        /// <para>DB-Datatype: varchar(232)</para>
        /// </summary>
        public virtual string IncidentPriority
        {
            // Keys must match the returned column names as written, including the lowercase
            // master_id and the capitals of INCIDENTID.
            get { return Deserializer.String(this.GetField("IncidentPriority")); }
            set
            {
                  this.SetField("IncidentPriority", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(232)</para>
        /// </summary>
        public virtual string IncidentTypeGroupName
        {
            get { return Deserializer.String(this.GetField("IncidentTypeGroupName")); }
            set
            {
                  this.SetField("IncidentTypeGroupName", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(232)</para>
        /// </summary>
        public virtual string IncidentTypeName
        {
            get { return Deserializer.String(this.GetField("IncidentTypeName")); }
            set
            {
                  this.SetField("IncidentTypeName", value);

            }
        }

        /// <summary>
        /// <para>DB-Datatype: int</para>
        /// </summary>
        public virtual int master_id
        {
            get { return Deserializer.Int(this.GetField("master_id")); }
            set
            {
                  this.SetField("master_id", value);

            }
        }

        /// <summary>
        /// <para>DB-Datatype: int</para>
        /// </summary>
        public virtual int INCIDENTBUID
        {
            get { return Deserializer.Int(this.GetField("INCIDENTBUID")); }
            set
            {
                  this.SetField("INCIDENTBUID", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(128)</para>
        /// </summary>
        public virtual string INCIDENTEXTERNALID
        {
            get { return Deserializer.String(this.GetField("INCIDENTEXTERNALID")); }
            set
            {
                  this.SetField("INCIDENTEXTERNALID", value);

            }
        }

        /// <summary>
        /// <para>DB-Datatype: int</para>
        /// </summary>
        public virtual int INCIDENTID
        {
            get { return Deserializer.Int(this.GetField("INCIDENTID")); }
            set
            {
                  this.SetField("INCIDENTID", value);

            }
        }
        
        
        /// <summary>
        /// Execute and parse query result asynchronously
        /// </summary>
        /// <param name="handler">A reference to the method to be called when the query has been executed.</param>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // Returns at once, and the handler runs on the result. No MaxRecord is set here,
            // unlike the list methods, which fall back to NumRecordFetch. A null handler leaves
            // the event unchanged.
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.RetrieveCount = retrieveCount;
            
            if (additionalParameter != null)
            {
                // Each entry becomes a named parameter for the wildcards in the where and order
                // clauses.
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }

            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.onResult += handler;
            qr.execute();
        }
        
        /// <summary>
        /// Execute, parse single result synchronously (wait for the result)
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?param1?, ?param2? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }

            // Two rows rather than one, so a second match can still show up in the result.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(qr.executeSync());
        }

        /// <summary>
        /// Execute, parse query result synchrounously (wait for the result)
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="maxRec">Define the max record fetched</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }
            
            // A null maxRec means NumRecordFetch. Zero is passed on unchanged.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qr.executeSync());
        }
        
        /// <summary>
        /// Execute, parse query result synchrounously (wait for the result) with a CancellationToken
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="maxRec">Define the max record fetched</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }

            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // Same as the overload above, except that executeSync receives the token, which may be
            // null.
            return ParseResultList<T>(qr.executeSync(ct));
        }

        
        /// <summary>
        /// Execute query and put the result into the given collection. This methods initilize the collection. Usefull with databinding.
        /// </summary>
        /// <param name="result">Qslcollection where the query result will be stored</param>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <returns>Nothing, the result is put into the given collection</returns>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Thrown before the request exists, so no query runs without a target collection.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }
            
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            qr.onResult += (QueryResult qRes) =>
            {
                // A false Init skips both the filling and LoadingComplete.
                if (result.Init(qRes))
                {
                    // Notification is paused during the loop and then sent once for the whole
                    // batch.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext() == true)
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qr.execute();
        }
        
        /// <summary>
        /// Configure the QueryRequest and return it. This will allow user to dynamically modify the query
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Returned unexecuted and without a handler. The caller runs it.
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }

            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return qr;
        }
	}	
}
