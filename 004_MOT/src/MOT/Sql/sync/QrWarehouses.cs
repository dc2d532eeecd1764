/*
 * Wraps the warehouse rows returned by the server query "MOT.Sql.sync.QrWarehouses" at SQL version
 * 4, and sends that query. Each property reads or writes one named field through GetField and
 * SetField from BaseClass, mostly converted by MOT.Query.Deserializer. Every static method builds
 * a fresh QueryRequest with the query name, the version and a mandatory "sync_dt" parameter, then
 * adds optional parameters, where and order clauses. The request is then run in one of four ways:
 * asynchronously into a handler, asynchronously into an observable collection, synchronously into
 * one object or a list, or handed back unexecuted by GetQueryRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using Newtonsoft.Json;
using MOT.Sql.warehousing;

namespace MOT.Sql.sync
{
    /// <summary>
    /// Each property maps to a result column by the literal string passed to GetField and SetField,
    /// so renaming a property does not change the column it reads; the key string is what must
    /// match the server result.
    /// </summary>
    public class QrWarehouses : BaseClass, IWarehouse, IStorageLocation
    {
        /// <summary>
        /// Both constants are copied into every request built below, so a change here affects all
        /// entry points of this class at once.
        /// </summary>
        private const String Queryname = "MOT.Sql.sync.QrWarehouses";
        private const int QuerySqlVersion = 4;
        
        public virtual bool Active
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Active")); }
            set { SetField("Active", value); }
        }
        public virtual string AddInfo1
        {
            get { return MOT.Query.Deserializer.String(GetField("AddInfo1")); }
            set { SetField("AddInfo1", value); }
        }
        public virtual string Address
        {
            get { return MOT.Query.Deserializer.String(GetField("Address")); }
            set { SetField("Address", value); }
        }
        public virtual int BoId
        {
            get { return MOT.Query.Deserializer.Int(GetField("BoId")); }
            set { SetField("BoId", value); }
        }
        public virtual int BoLogisticsProvider
        {
            get { return MOT.Query.Deserializer.Int(GetField("BoLogisticsProvider")); }
            set { SetField("BoLogisticsProvider", value); }
        }
        public virtual int Central
        {
            get { return MOT.Query.Deserializer.Int(GetField("Central")); }
            set { SetField("Central", value); }
        }
        public virtual string City
        {
            get { return MOT.Query.Deserializer.String(GetField("City")); }
            set { SetField("City", value); }
        }
        public virtual bool ConsumptionEnabled
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("ConsumptionEnabled")); }
            set { SetField("ConsumptionEnabled", value); }
        }
        public virtual int DeliveryTimeAvailable
        {
            get { return MOT.Query.Deserializer.Int(GetField("DeliveryTimeAvailable")); }
            set { SetField("DeliveryTimeAvailable", value); }
        }
        public virtual string Description
        {
            get { return MOT.Query.Deserializer.String(GetField("Description")); }
            set { SetField("Description", value); }
        }
        public virtual string ExternalId
        {
            get { return MOT.Query.Deserializer.String(GetField("ExternalId")); }
            set { SetField("ExternalId", value); }
        }
        public virtual string HouseNumber
        {
            get { return MOT.Query.Deserializer.String(GetField("HouseNumber")); }
            set { SetField("HouseNumber", value); }
        }
        public virtual int Id
        {
            get { return MOT.Query.Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }
        public virtual bool Managed
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Managed")); }
            set { SetField("Managed", value); }
        }
        public virtual string Name1
        {
            get { return MOT.Query.Deserializer.String(GetField("Name1")); }
            set { SetField("Name1", value); }
        }
        public virtual string Name2
        {
            get { return MOT.Query.Deserializer.String(GetField("Name2")); }
            set { SetField("Name2", value); }
        }
        public virtual string Name3
        {
            get { return MOT.Query.Deserializer.String(GetField("Name3")); }
            set { SetField("Name3", value); }
        }
        public virtual bool PurchasingEnabled
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("PurchasingEnabled")); }
            set { SetField("PurchasingEnabled", value); }
        }
        public virtual int Sequence
        {
            get { return MOT.Query.Deserializer.Int(GetField("Sequence")); }
            set { SetField("Sequence", value); }
        }
        public virtual bool Shared
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Shared")); }
            set { SetField("Shared", value); }
        }
        public virtual int SlDirection
        {
            get { return MOT.Query.Deserializer.Int(GetField("SlDirection")); }
            set { SetField("SlDirection", value); }
        }
        public virtual int StockRestriction
        {
            get { return MOT.Query.Deserializer.Int(GetField("StockRestriction")); }
            set { SetField("StockRestriction", value); }
        }
        public virtual string Street
        {
            get { return MOT.Query.Deserializer.String(GetField("Street")); }
            set { SetField("Street", value); }
        }
        /// <summary>
        /// Unlike the other getters this one casts the raw field value directly instead of going
        /// through Deserializer, so the stored value must already be a DateTime; a missing or
        /// differently typed value makes the cast throw.
        /// </summary>
        public virtual DateTime SynchronizationDate
        {
            get { return (DateTime) GetField("SynchronizationDate"); }
            set { SetField("SynchronizationDate", value); }
        }
        public virtual string Type
        {
            get { return MOT.Query.Deserializer.String(GetField("Type")); }
            set { SetField("Type", value); }
        }
        public virtual string ZipCode
        {
            get { return MOT.Query.Deserializer.String(GetField("ZipCode")); }
            set { SetField("ZipCode", value); }
        }
        /// <summary>
        /// This key is separate from "ExternalId" above; the two properties read different fields.
        /// </summary>
        public virtual string BOEXTERNALID
        {
            get { return MOT.Query.Deserializer.String(GetField("BOEXTERNALID")); }
            set { SetField("BOEXTERNALID", value); }
        }
        
        /// <summary>
        /// Fetch data from Server. The result will be given to handler
        /// </summary>
        /// <param name="sync_dt">field with type datetime -> send to server with parameter sync_dt</param>
        /// <param name="handler">the execution completed eventhandler listener</param>
        ///        <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        public static void Execute(DateTime sync_dt, QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false)
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            // sync_dt is added before the caller's extra parameters, so an entry named "sync_dt"
            // in additionalParameter is added after it; which one wins is decided by AddParameter.
            qr.AddParameter("sync_dt", sync_dt);
            qr.RetrieveCount = retrieveCount;
            
            // A null dictionary is skipped, and an empty one adds nothing; either way the request
            // carries only sync_dt.
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }

            // Null lists are assigned unchanged, so a call with defaults sends no extra where or
            // order clauses.
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // With the default null handler, += leaves the event without a subscriber, so the
            // query still runs but nobody receives the result.
            qr.onResult += handler;
            // This overload sets no MaxRecord, so the request keeps the QueryRequest default
            // rather than NumRecordFetch; results arrive only through onResult after this call
            // returns.
            qr.execute();
        }
        
        /// <summary>
        /// Send QueryRequest for synchronous execution
        /// </summary>
        /// <param name="sync_dt">field with type datetime -> send to server with parameter sync_dt</param>
        /// <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        /// <returns><T>the queried object</T></returns>
        public static T GetSingleSynchronous<T>(DateTime sync_dt, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.AddParameter("sync_dt", sync_dt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            // Two rows rather than one are requested, so the parsed result can show whether the
            // filter matched more than a single warehouse.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // Blocks until the server answers; the single object of type T is built from that
            // result.
            return BaseClass.ParseSingleResult<T>(qr.executeSync());
        }
        
        /// <summary>
        /// Send QueryRequest for synchronous execution
        /// </summary>
        /// <param name="sync_dt">field with type datetime -> send to server with parameter sync_dt</param>
        /// <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="maxRec">maximum records to fetch</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        /// <returns>result as <T>QueryList<T></returns>
        public static QueryList<T> GetListSynchrounous<T>(DateTime sync_dt, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.AddParameter("sync_dt", sync_dt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            // maxRec of 50 sends 50; a null maxRec falls back to NumRecordFetch from BaseClass. A
            // value of 0 is passed through as is, not replaced by the default.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The whole result set, up to MaxRecord rows, is parsed into a QueryList of T before
            // returning.
            return BaseClass.ParseResultList<T>(qr.executeSync());
        }
        
        
        /// <summary>
        /// Send QueryRequest for synchronous execution
        /// </summary>
        /// <param name="sync_dt">field with type datetime -> send to server with parameter sync_dt</param>
        /// <param name="ct">add cancellation token</param>
        /// <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="maxRec">maximum records to fetch</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        /// <returns>result as <T>QueryList<T></returns>
        public static QueryList<T> GetListSynchrounous<T>(DateTime sync_dt, CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // Same request as the overload above; the only difference is that the optional
            // cancellation token is handed to executeSync.
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.AddParameter("sync_dt", sync_dt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // A null ct is passed through unchanged, leaving cancellation handling to executeSync.
            return BaseClass.ParseResultList<T>(qr.executeSync(ct));
        }
        
        /// <summary>
        /// Send QueryRequest for asynchronous execution
        /// </summary>
        /// <param name="sync_dt">field with type datetime -> send to server with parameter sync_dt</param>
        /// <param name="result">result is saved to list as collection with notifiation</param>
        /// <param name="whereClause">addition where clause</param>
        /// <param name="orderByClause">additional order by..</param>
        /// <param name="additionalParameter">addtional parameters. key=name of query parameter, object=value</param>
        /// <param name="maxRec">maximum records to fetch</param>
        /// <param name="retrieveCount">if true, the total records are calculated send as well</param>
        public static void GetListAsychrounous<T>(DateTime sync_dt, QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // The check runs before any request is built, so a missing collection throws without
            // sending anything to the server.
            if (result == null)
            {
                // The message is looked up by the key "DefineResultList", with the English text as
                // the fallback passed to Translate.
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.AddParameter("sync_dt", sync_dt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
                }
            }
            
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The delegate captures result and fills it only when the server answers, after
            // GetListAsychrounous has already returned.
            qr.onResult += delegate(QueryResult qRes)
            {
                // When Init rejects the result, the rows are not read and LoadingComplete is not
                // called for this request.
                if (result.Init(qRes))
                {
                    // Add is called once per row while CollectionChangedActive is off; after the
                    // loop the flag is switched back on and NotifyCollectionChanged is raised once
                    // for the whole batch.
                    result.CollectionChangedActive = false;
                    
                    // getNext moves to the next row and returns false once the rows are used up,
                    // so an empty result adds nothing but still reaches the notification and
                    // LoadingComplete.
                    while(qRes.getNext())
                    {
                        // Each row is turned into a new T by ParseResult while the cursor of qRes
                        // points at it, so the parse must happen inside the loop.
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // RowCount from the query result is passed on, for example 120 when the server
                    // reports that total; it can differ from the number of rows added when
                    // MaxRecord limits the fetch.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            
            // The request is started only after the handler is attached, so the result cannot
            // arrive before the collection is ready to receive it.
            qr.execute();
        }
        
        /// <summary>
        /// Builds the same request as GetListSynchrounous, including the NumRecordFetch fallback,
        /// but neither attaches a handler nor executes it; the caller must subscribe to onResult
        /// and run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(DateTime sync_dt, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false)
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.AddParameter("sync_dt", sync_dt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> pair in additionalParameter)
                {
                    qr.AddParameter(pair.Key, pair.Value);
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
