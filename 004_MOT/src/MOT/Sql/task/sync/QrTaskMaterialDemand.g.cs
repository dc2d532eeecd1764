    using System;
    using System.Collections.Generic;
    using System.Threading;

    using EvviRel.AppBase;
    using Newtonsoft.Json;

    using MOT.Query;
    using MOT;

    using MOT.Communication.Datatypes.Warehousing.Delivery;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.task.sync
{
        public class QrTaskMaterialDemand: BaseClass, IMaterialDemand
        {
            const string Queryname = "MOT.Sql.task.sync.QrTaskMaterialDemand";
            const int QuerySqlVersion = 0;
                    

            public virtual int DestinationId
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("DestinationId"));
                }
                set
                {

                    SetField("DestinationId", value);
                }
            }        

            public virtual string DestinationName
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("DestinationName"));
                }
                set
                {

                    SetField("DestinationName", value);
                }
            }        

            public virtual int Id
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("Id"));
                }
                set
                {

                    SetField("Id", value);
                }
            }        

            public virtual int master_id
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("master_id"));
                }
                set
                {

                    SetField("master_id", value);
                }
            }        

            public virtual string Reference
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("Reference"));
                }
                set
                {

                    SetField("Reference", value);
                }
            }        

            public virtual int SourceId
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("SourceId"));
                }
                set
                {

                    SetField("SourceId", value);
                }
            }        

            public virtual string SourceName
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("SourceName"));
                }
                set
                {

                    SetField("SourceName", value);
                }
            }        

            public virtual string Type
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("Type"));
                }
                set
                {

                    SetField("Type", value);
                }
            }        

            public virtual string TypeCode
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("TypeCode"));
                }
                set
                {

                    SetField("TypeCode", value);
                }
            }        

                        
            public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, bool retrieveCount = false )
        {
                                    
            
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;
            qreq.RetrieveCount = retrieveCount;

            
            if (additionalParameter != null)
            {

                foreach(KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qreq.AddParameter(entry.Key, entry.Value);
                }
            }
            

            
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.onResult += handler;
            qreq.execute();
            
    }

			public static T GetSingleSynchronous<T>(List<String> whereClause = null, List<string> orderByClause = null, Dictionary<string, Object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                
                foreach(KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qreq.AddParameter(entry.Key, entry.Value);
                }
            }
            
            qreq.MaxRecord = 2;
            qreq.RetrieveCount = retrieveCount;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(qreq.executeSync());
         
            
        }

        public static QueryList<T> GetListSynchrounous<T>(List<String> whereClause = null, List<string> orderByClause = null, Dictionary<string, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                
                foreach(KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qreq.AddParameter(entry.Key, entry.Value);
                }
            }
            
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qreq.executeSync());
        }

        public static QueryList<T> GetListSynchrounous<T>(CancellationToken?  ct, List<String> whereClause = null, List<string> orderByClause = null, Dictionary<string, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                
                foreach(KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qreq.AddParameter(entry.Key, entry.Value);
                }
            }
            
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qreq.executeSync(ct));
        }



        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<String> whereClause = null, List<string> orderByClause = null, Dictionary<string, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                
                foreach(KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qreq.AddParameter(entry.Key, entry.Value);
                }
            }
            
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.RetrieveCount = retrieveCount;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.onResult += (QueryResult qRes) =>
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
            qreq.execute();
        }

        public static QueryRequest GetQueryRequest(List<String> whereClause = null, List<string> orderByClause = null, Dictionary<string, Object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest qreq = new QueryRequest();
            qreq.QueryID = Queryname;
            qreq.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                
                foreach(KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qreq.AddParameter(entry.Key, entry.Value);
                }
            }
            
            qreq.MaxRecord = maxRec ?? NumRecordFetch;
            qreq.AdditionalClause = whereClause;
            qreq.AdditionalOrder = orderByClause;
            qreq.RetrieveCount = retrieveCount;

            return qreq;
        }
        public List<IMaterialDemandLine> DemandLines
        {
            get
            {
                return (List<IMaterialDemandLine>)GetField("DemandLines");
            }
            set
            {
                SetField("DemandLines", value);
            }
        }
        
        public IDeliveryLineTaskInfo TaskInfo
        {
            get
            {
                return (IDeliveryLineTaskInfo)GetField("TaskInfo");
            }
            set{
                SetField("TaskInfo", value);
            }
        }
        }

        
    }
