    using System;
    using System.Collections.Generic;
    using System.Threading;

    using EvviRel.AppBase;
    using Newtonsoft.Json;

    using MOT.Query;
    using MOT;

    using ch.evvirel.mlogistics.core;
    

namespace MOT.Sql.task.sync
{
        public class QrTaskInvoicePositions: BaseClass
        {
            const string Queryname = "MOT.Sql.task.sync.QrTaskInvoicePositions";
            const int QuerySqlVersion = 1;
                    

            public virtual string AddInfo1
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo1"));
                }
                set
                {

                    SetField("AddInfo1", value);
                }
            }        

            public virtual string AddInfo10
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo10"));
                }
                set
                {

                    SetField("AddInfo10", value);
                }
            }        

            public virtual string AddInfo11
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo11"));
                }
                set
                {

                    SetField("AddInfo11", value);
                }
            }        

            public virtual string AddInfo12
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo12"));
                }
                set
                {

                    SetField("AddInfo12", value);
                }
            }        

            public virtual string AddInfo2
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo2"));
                }
                set
                {

                    SetField("AddInfo2", value);
                }
            }        

            public virtual string AddInfo3
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo3"));
                }
                set
                {

                    SetField("AddInfo3", value);
                }
            }        

            public virtual string AddInfo4
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo4"));
                }
                set
                {

                    SetField("AddInfo4", value);
                }
            }        

            public virtual string AddInfo5
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo5"));
                }
                set
                {

                    SetField("AddInfo5", value);
                }
            }        

            public virtual string AddInfo6
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo6"));
                }
                set
                {

                    SetField("AddInfo6", value);
                }
            }        

            public virtual string AddInfo7
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo7"));
                }
                set
                {

                    SetField("AddInfo7", value);
                }
            }        

            public virtual string AddInfo8
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo8"));
                }
                set
                {

                    SetField("AddInfo8", value);
                }
            }        

            public virtual string AddInfo9
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("AddInfo9"));
                }
                set
                {

                    SetField("AddInfo9", value);
                }
            }        

            public virtual string ArticleDescription
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("ArticleDescription"));
                }
                set
                {

                    SetField("ArticleDescription", value);
                }
            }        

            public virtual string ArticleNumber
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("ArticleNumber"));
                }
                set
                {

                    SetField("ArticleNumber", value);
                }
            }        

            public virtual string BusinessUnit
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("BusinessUnit"));
                }
                set
                {

                    SetField("BusinessUnit", value);
                }
            }        

            public virtual bool CsvPresent
            {
                get
                {
                    return MOT.Query.Deserializer.Boolean(GetField("CsvPresent"));
                }
                set
                {

                    SetField("CsvPresent", value);
                }
            }        

            public virtual string Description
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("Description"));
                }
                set
                {

                    SetField("Description", value);
                }
            }        

            public virtual long Id
            {
                get
                {
                    return MOT.Query.Deserializer.Long(GetField("Id"));
                }
                set
                {

                    SetField("Id", value);
                }
            }        

            public virtual int? InvoiceId
            {
                get
                {
                    return MOT.Query.Deserializer.NullableInt(GetField("InvoiceId"));
                }
                set
                {

                    SetField("InvoiceId", value);
                }
            }        

            public virtual string InvoiceNumber
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("InvoiceNumber"));
                }
                set
                {

                    SetField("InvoiceNumber", value);
                }
            }        

            public virtual long master_id
            {
                get
                {
                    return MOT.Query.Deserializer.Long(GetField("master_id"));
                }
                set
                {

                    SetField("master_id", value);
                }
            }
            

            public virtual Int64 Material
            {
                get
                {
                    return MOT.Query.Deserializer.Long(GetField("Material"));
                }
                set
                {
                    SetField("Material", value);
                }
            }         

            public virtual string notice
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("notice"));
                }
                set
                {

                    SetField("notice", value);
                }
            }        

            public virtual bool PdfPresent
            {
                get
                {
                    return MOT.Query.Deserializer.Boolean(GetField("PdfPresent"));
                }
                set
                {

                    SetField("PdfPresent", value);
                }
            }        

            public virtual DateTime PositionDate
            {
                get
                {
                    return (DateTime)GetField("PositionDate");
                }
                set
                {

                    SetField("PositionDate", value);
                }
            }        

            public virtual int PositionNumber
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("PositionNumber"));
                }
                set
                {

                    SetField("PositionNumber", value);
                }
            }        

            public virtual string PriceAmount
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("PriceAmount"));
                }
                set
                {

                    SetField("PriceAmount", value);
                }
            }        

            public virtual string PriceCurrency
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("PriceCurrency"));
                }
                set
                {

                    SetField("PriceCurrency", value);
                }
            }        

            public virtual int Quantity
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("Quantity"));
                }
                set
                {

                    SetField("Quantity", value);
                }
            }        

            public virtual string Region
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("Region"));
                }
                set
                {

                    SetField("Region", value);
                }
            }        

            public virtual int Status
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("Status"));
                }
                set
                {

                    SetField("Status", value);
                }
            }        

            public virtual int TaskReportId
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("TaskReportId"));
                }
                set
                {

                    SetField("TaskReportId", value);
                }
            }        

            public virtual int TaskState
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("TaskState"));
                }
                set
                {

                    SetField("TaskState", value);
                }
            }        

            public virtual string TaxRate
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("TaxRate"));
                }
                set
                {

                    SetField("TaxRate", value);
                }
            }        

            public virtual double TotalAmount
            {
                get
                {
                    return MOT.Query.Deserializer.Double(GetField("TotalAmount"));
                }
                set
                {

                    SetField("TotalAmount", value);
                }
            }        

            public virtual string TotalCurrency
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("TotalCurrency"));
                }
                set
                {

                    SetField("TotalCurrency", value);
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

            public virtual int UserId
            {
                get
                {
                    return MOT.Query.Deserializer.Int(GetField("UserId"));
                }
                set
                {

                    SetField("UserId", value);
                }
            }        

            public virtual string Username
            {
                get
                {
                    return MOT.Query.Deserializer.String(GetField("Username"));
                }
                set
                {

                    SetField("Username", value);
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
        }
        
    }
