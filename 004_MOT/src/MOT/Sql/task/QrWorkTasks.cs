/*
 * Maps rows of the "MOT.Sql.task.QrWorkTasks" query to typed properties: every property of
 * QrPulledTask plus TaskAllocCId, TaskAllocId, TaskWorkId, TwEnterField and TwLeaveField. Unlike
 * the other two query classes, no parameter is fixed here. Every input is optional except the
 * collection of the async list method and the token of the cancellable list method. A request
 * therefore holds only the query id, SqlVersion and whatever the caller adds as parameters,
 * clauses, RetrieveCount and, outside Execute, a row limit. Execute passes rows to a handler, the
 * synchronous methods parse one item or a QueryList, the async method fills an observable
 * collection, and GetQueryRequest returns the request unexecuted.
 */
using System.Collections.Generic;
using System;
using System.Threading;

namespace MOT.Sql.task {
    /// <summary>
    /// Implements ITaskListItem like QrPulledTask. The properties the two classes share use
    /// identical field keys and conversions.
    /// </summary>
    public class QrWorkTasks : BaseClass, ITaskListItem
    {
        // Query name
        private const string Queryname = "MOT.Sql.task.QrWorkTasks";
        // Version for internal use
        private const int QuerySqlVersion = 0;
        // ************************************************
        //  Result properties
        // ************************************************
        public virtual string City
        {
            get { return MOT.Query.Deserializer.String(this.GetField("City")); }
            set {  SetField("City", value); }
        }
        public virtual string ExecLocDescr
        {
            get { return MOT.Query.Deserializer.String(this.GetField("ExecLocDescr")); }
            set {  SetField("ExecLocDescr", value); }
        }
        public virtual string ExecLocName
        {
            get { return MOT.Query.Deserializer.String(this.GetField("ExecLocName")); }
            set {  SetField("ExecLocName", value); }
        }
        public virtual string ExternalId
        {
            get { return MOT.Query.Deserializer.String(this.GetField("ExternalId")); }
            set {  SetField("ExternalId", value); }
        }
        public virtual string ExternalId1
        {
            get { return MOT.Query.Deserializer.String(this.GetField("ExternalId1")); }
            set {  SetField("ExternalId1", value); }
        }
        public virtual string HouseNr
        {
            get { return MOT.Query.Deserializer.String(this.GetField("HouseNr")); }
            set {  SetField("HouseNr", value); }
        }
        public virtual string InternalId
        {
            get { return MOT.Query.Deserializer.String(this.GetField("InternalId")); }
            set {  SetField("InternalId", value); }
        }
        public virtual string Street
        {
            get { return MOT.Query.Deserializer.String(this.GetField("Street")); }
            set {  SetField("Street", value); }
        }
        public virtual int TaskAllocCId
        {
            // The allocation and work ids are non-nullable ints read through Deserializer.Int, so
            // a missing value takes whatever form that method returns rather than null.
            get { return MOT.Query.Deserializer.Int(this.GetField("TaskAllocCId")); }
            set {  SetField("TaskAllocCId", value); }
        }
        public virtual int TaskAllocId
        {
            get { return MOT.Query.Deserializer.Int(this.GetField("TaskAllocId")); }
            set {  SetField("TaskAllocId", value); }
        }
        public virtual DateTime? TaskDeadlineDt
        {
            get { return (DateTime?)this.GetField("TaskDeadlineDt"); }
            set {  SetField("TaskDeadlineDt", value); }
        }
        public virtual int TaskId
        {
            get { return MOT.Query.Deserializer.Int(this.GetField("TaskId")); }
            set {  SetField("TaskId", value); }
        }
        public virtual DateTime? TaskPlanDt
        {
            get { return (DateTime?)this.GetField("TaskPlanDt"); }
            set {  SetField("TaskPlanDt", value); }
        }
        public virtual int TaskPrio
        {
            get { return MOT.Query.Deserializer.Int(this.GetField("TaskPrio")); }
            set {  SetField("TaskPrio", value); }
        }
        public virtual DateTime? TaskSlaEnd
        {
            get { return (DateTime?)this.GetField("TaskSlaEnd"); }
            set {  SetField("TaskSlaEnd", value); }
        }
        public virtual DateTime? TaskSlaStart
        {
            get { return (DateTime?)this.GetField("TaskSlaStart"); }
            set {  SetField("TaskSlaStart", value); }
        }
        public virtual int TaskStatsus
        {
            // The key "TaskStatsus" matches QrPulledTask's, so code reading either class through
            // the same property name gets the same field.
            get { return MOT.Query.Deserializer.Int(this.GetField("TaskStatsus")); }
            set {  SetField("TaskStatsus", value); }
        }
        public virtual string TaskTypeName
        {
            get { return MOT.Query.Deserializer.String(this.GetField("TaskTypeName")); }
            set {  SetField("TaskTypeName", value); }
        }
        public virtual int TaskWorkId
        {
            get { return MOT.Query.Deserializer.Int(this.GetField("TaskWorkId")); }
            set {  SetField("TaskWorkId", value); }
        }
        public virtual DateTime? TwEnterField
        {
            // TwEnterField and TwLeaveField use the same unboxing cast as the other dates. A
            // stored null gives null, a boxed DateTime gives its value, and any other type throws
            // InvalidCastException.
            get { return (DateTime?)this.GetField("TwEnterField"); }
            set {  SetField("TwEnterField", value); }
        }
        public virtual DateTime? TwLeaveField
        {
            get { return (DateTime?)this.GetField("TwLeaveField"); }
            set {  SetField("TwLeaveField", value); }
        }
        public virtual string ZipCode
        {
            get { return MOT.Query.Deserializer.String(this.GetField("ZipCode")); }
            set {  SetField("ZipCode", value); }
        }
        public virtual string THID
        {
            get { return MOT.Query.Deserializer.String(this.GetField("THID")); }
            set {  SetField("THID", value); }
        }

        // ************************************************
        //  Asynchrone interface
        // ************************************************
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , bool retrieveCount = false)
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            // Called with no arguments, Execute sends a request holding only the query id,
            // SqlVersion and RetrieveCount false, with no parameters and no caller handler.
            rq.RetrieveCount = retrieveCount;
            
            // Without a fixed parameter, additionalParameter is the only way to pass values. No
            // key here can clash with one set by this class.
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            // A null handler still lets execute() run, but nothing from this call receives the
            // rows.
            rq.onResult += handler;
            rq.execute();
        }

        // ************************************************
        //  Synchron method to get single item from query
        // ************************************************
        public static T GetSingleSynchronous<T>(List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            // The cap of 2 applies regardless of the caller's clauses. ParseSingleResult picks the
            // returned item from at most those records.
            rq.MaxRecord = 2;
            rq.RetrieveCount = retrieveCount;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            // The blocking executeSync result goes directly to ParseSingleResult<T>, and T can be
            // any BaseClass with a parameterless constructor.
            return ParseSingleResult<T>(rq.executeSync());
        }
        // ************************************************
        //  Synchron method to get list of items from query
        // ************************************************
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            // ?? only fills in null. GetListSynchrounous<T>() uses NumRecordFetch, maxRec 20 uses
            // 20, and maxRec 0 is sent as 0.
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.RetrieveCount = retrieveCount;
            // This is the overload chosen for a call with no arguments, because the cancellable
            // overload requires ct.
            return ParseResultList<T>(rq.executeSync());
        }
        // ************************************************
        //  Synchron method to get list of items from query
        // ************************************************
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(CancellationToken? ct
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.RetrieveCount = retrieveCount;
            // ct is the only difference from the overload above. Since whereClause and ct are both
            // first here, GetListSynchrounous<T>(null) is ambiguous; pass a typed list, a
            // CancellationToken or a named argument instead.
            return ParseResultList<T>(rq.executeSync(ct));
        }

        // ************************************************
        //  Asynchron method to get list of items from query
        // ************************************************
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            if (result == null)
            {
                // The check runs before the request is built, so a null collection throws a plain
                // Exception and no query is sent.
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.RetrieveCount = retrieveCount;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.onResult += delegate (MOT.Query.QueryResult qRes)
            {
                // Init decides whether this result is loaded. On false, the loop, the notification
                // and LoadingComplete are all skipped.
                if (result.Init(qRes))
                {
                    // Adding with CollectionChangedActive off and then calling
                    // NotifyCollectionChanged once means five rows end in one explicit notify, not
                    // one per Add.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // LoadingComplete is told qRes.RowCount, which comes from the result rather
                    // than from counting the added items.
                    result.LoadingComplete(qRes.RowCount);
                } 
            };
            rq.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods but leaves it unexecuted and without a
        /// handler. The caller attaches onResult or calls executeSync.
        /// </summary>
        public static MOT.Query.QueryRequest GetQueryRequest(List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false)
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.RetrieveCount = retrieveCount;
            // The returned request is fully configured, and nothing else holds a reference to it.
            return rq;
        }
    }
}
