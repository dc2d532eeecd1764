/*
 * Wraps one row of a named server query that describes the task behind a delivery line: customer
 * name, address, phone numbers, external task ids and scheduling times. Each property reads its
 * value by field name from the inherited field store and writes it back under the same name. Text
 * and id fields go through MOT.Query.Deserializer, while the date fields are cast directly from
 * the stored object. The static methods build a QueryRequest tagged with this class's query name
 * and SQL version, add the caller's parameters and clauses, and run it with a callback, run it
 * synchronously, fill an observable collection, or hand it back unexecuted.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using System.Threading;
using MOT.Query;

namespace MOT.Sql.warehousing.delivery {
    /// <summary>
    /// Read-only by use: nothing here initializes fields beyond what the base class does, so every
    /// property holds only what the query row or a caller sets.
    /// </summary>
    public class QrDeliveryLineTaskInfo : BaseClass, IDeliveryLineTaskInfo
    {
        /// <summary>
        /// Identifies the server query for every request built below; QuerySqlVersion travels with
        /// it as SqlVersion.
        /// </summary>
        private const string Queryname = "MOT.Sql.warehousing.delivery.QrDeliveryLineTaskInfo";
        private const int QuerySqlVersion = 1;
   		
        public virtual string City
        {
            get { return MOT.Query.Deserializer.String(GetField("City")); } 
            set { SetField("City", value); } 
        }
		
        public virtual string CommonKey
        {
            get { return MOT.Query.Deserializer.String(GetField("CommonKey")); } 
            set { SetField("CommonKey", value); } 
        }
		
        public virtual string CustomerName
        {
            get { return MOT.Query.Deserializer.String(GetField("CustomerName")); } 
            set { SetField("CustomerName", value); } 
        }
		
        public virtual DateTime? DeadlineDt
        {
            // Cast directly instead of deserialized, so the stored value must be null or a boxed
            // DateTime; a null field yields null, and any other type throws InvalidCastException.
            get { return (DateTime?)GetField("DeadlineDt"); } 
            set { SetField("DeadlineDt", value); } 
        }
		
        public virtual int master_id
        {
            // Read with Deserializer.Int, unlike TaskId below, which is read as a nullable int.
            get { return MOT.Query.Deserializer.Int(GetField("master_id")); } 
            set { SetField("master_id", value); } 
        }
		
        public virtual string Phone
        {
            get { return MOT.Query.Deserializer.String(GetField("Phone")); } 
            set { SetField("Phone", value); } 
        }
		
        public virtual string Phone2
        {
            get { return MOT.Query.Deserializer.String(GetField("Phone2")); } 
            set { SetField("Phone2", value); } 
        }
		
        public virtual string Phone3
        {
            get { return MOT.Query.Deserializer.String(GetField("Phone3")); } 
            set { SetField("Phone3", value); } 
        }
		
        public virtual string Phone4
        {
            get { return MOT.Query.Deserializer.String(GetField("Phone4")); } 
            set { SetField("Phone4", value); } 
        }
		
        public virtual DateTime? PlanDt
        {
            get { return (DateTime?)GetField("PlanDt"); } 
            set { SetField("PlanDt", value); } 
        }
		
        public virtual DateTime? SchedEndDt
        {
            get { return (DateTime?)GetField("SchedEndDt"); } 
            set { SetField("SchedEndDt", value); } 
        }
		
        public virtual DateTime? SchedStartDt
        {
            get { return (DateTime?)GetField("SchedStartDt"); } 
            set { SetField("SchedStartDt", value); } 
        }
		
        public virtual string Street
        {
            get { return MOT.Query.Deserializer.String(GetField("Street")); } 
            set { SetField("Street", value); } 
        }

        public virtual string TaskExtId1
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskExtId1")); } 
            set { SetField("TaskExtId1", value); } 
        }
		
        public virtual string TaskExtId2
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskExtId2")); } 
            set { SetField("TaskExtId2", value); } 
        }
		
        public virtual int? TaskId
        {
            // Nullable, so a row without a task id reads back as null.
            get { return MOT.Query.Deserializer.NullableInt(GetField("TaskId")); } 
            set { SetField("TaskId", value); } 
        }
		
        public virtual string TaskTypeName
        {
            get { return MOT.Query.Deserializer.String(GetField("TaskTypeName")); } 
            set { SetField("TaskTypeName", value); } 
        }
		
        public virtual string ZipCode
        {
            get { return MOT.Query.Deserializer.String(GetField("ZipCode")); } 
            set { SetField("ZipCode", value); } 
        }
		
        public virtual string THID
        {
            get { return MOT.Query.Deserializer.String(GetField("THID")); } 
            set { SetField("THID", value); } 
        }

        /// <summary>
        /// Runs the query and passes its QueryResult to handler through onResult; a null handler
        /// adds no subscriber. No MaxRecord is set, so the request keeps the default limit of
        /// QueryRequest.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.RetrieveCount = retrieveCount;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Runs on the calling thread and hands the result to ParseSingleResult to build one
        /// instance of T.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // Caps the fetch at two rows whatever the where-clause matches.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }
        
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            // maxRec, when given, sets the row limit; null falls back to the inherited
            // NumRecordFetch.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }
        /// <summary>
        /// Same as the overload above, except that the optional cancellation token is passed on to
        /// executeSync.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync(ct));
        }

        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Fails before any request is built, with the message looked up through
            // MApplication.Translate under the key DefineResultList.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Does nothing unless result.Init accepts the result. Otherwise change notification is
            // switched off, each row is parsed into T and added, notification is switched back on,
            // and a single NotifyCollectionChanged call follows. LoadingComplete then receives
            // qRes.RowCount.
            request.onResult += delegate (QueryResult qRes)
               {
                   if (result.Init(qRes))
                   {
                       result.CollectionChangedActive = false;
                       while (qRes.getNext())
                       {
                           result.Add(ParseResult<T>(qRes));
                       }
                       result.CollectionChangedActive = true;
                       result.NotifyCollectionChanged();
                       result.LoadingComplete(qRes.RowCount);
                   }
               };
            request.execute();
        }

        /// <summary>
        /// Returns a fully configured but unexecuted request, with the same row-limit fallback as
        /// the list methods, for callers that run it themselves.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (var parameter in additionalParameter)
                {
                    request.AddParameter(parameter.Key, parameter.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }
    }
}
