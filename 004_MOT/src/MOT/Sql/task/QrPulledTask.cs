/*
 * Binds rows of the "MOT.Sql.task.QrPulledTask" query to typed properties and offers static ways
 * to run that query. Each property reads and writes one named field through the inherited GetField
 * and SetField. Strings and ints pass through MOT.Query.Deserializer, while dates are unboxed
 * directly. Every static method fills a fresh QueryRequest with the query id, SqlVersion, the
 * required "ordering" parameter, any extra parameters, the clause lists and RetrieveCount, and all
 * but Execute also set a row limit. The methods differ only in how that request is run:
 * asynchronously with a caller handler, synchronously for one item or a list, asynchronously into
 * an observable collection, or not at all.
 */
using System.Collections.Generic;
using System;
using System.Threading;

namespace MOT.Sql.task {
    /// <summary>
    /// An instance holds one result row. The static methods keep no state between calls: each
    /// creates, configures and runs or returns its own QueryRequest, so concurrent calls do not
    /// share a request.
    /// </summary>
    public class QrPulledTask : BaseClass, ITaskListItem
    {
        // Query name
        private const string Queryname = "MOT.Sql.task.QrPulledTask";
        // Version for internal use
        private const int QuerySqlVersion = 0;
        // ************************************************
        //  Result properties
        // ************************************************
        public virtual string City
        {
            // Each accessor pair passes the same literal key to GetField and SetField. That key,
            // not the property name, ties the property to the stored field, so both literals must
            // change together.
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
        public virtual DateTime? TaskDeadlineDt
        {
            // The explicit unboxing cast has three outcomes: a stored null gives null, a boxed
            // DateTime gives its value, and any other stored type, such as a string, throws
            // InvalidCastException. No Deserializer conversion happens for the date properties.
            get { return (DateTime?)this.GetField("TaskDeadlineDt"); }
            set {  SetField("TaskDeadlineDt", value); }
        }
        public virtual int TaskId
        {
            // An int cannot hold null, so whatever Deserializer.Int returns for a missing or empty
            // field is what callers see as TaskId.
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
            // The key "TaskStatsus" is spelled exactly like the property and must stay matched to
            // the key the row's field is stored under.
            get { return MOT.Query.Deserializer.Int(this.GetField("TaskStatsus")); }
            set {  SetField("TaskStatsus", value); }
        }
        public virtual string TaskTypeName
        {
            get { return MOT.Query.Deserializer.String(this.GetField("TaskTypeName")); }
            set {  SetField("TaskTypeName", value); }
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
        public static void Execute(int ordering
            , MOT.Query.QueryExecutionCompletedEventHandler handler = null
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , bool retrieveCount = false)
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            // The fixed "ordering" parameter goes in first. If additionalParameter also holds an
            // "ordering" key, AddParameter receives that name a second time, after this one.
            rq.AddParameter("ordering", ordering);
            // Execute sets RetrieveCount before the extra parameters and never sets MaxRecord. The
            // row limit is therefore whatever a new QueryRequest starts with, not NumRecordFetch
            // as in the list methods.
            rq.RetrieveCount = retrieveCount;
            
            if (additionalParameter != null)
            {
                // A null dictionary skips the loop and an empty one adds nothing. Dictionary keys
                // are unique, so the loop itself never repeats a name.
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            // The handler defaults to null. The request is still executed, just without a caller
            // callback subscribed here.
            rq.onResult += handler;
            // Execute returns void, so rows reach the caller only through the onResult handler
            // subscribed above.
            rq.execute();
        }

        // ************************************************
        //  Synchron method to get single item from query
        // ************************************************
        public static T GetSingleSynchronous<T>(int ordering
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("ordering", ordering);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            // The limit is fixed at 2 rather than taken from a parameter. ParseSingleResult
            // therefore receives at most two records and decides which single item to return.
            rq.MaxRecord = 2;
            rq.RetrieveCount = retrieveCount;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            // T need not be QrPulledTask; any BaseClass with a parameterless constructor satisfies
            // the constraint and is what ParseSingleResult builds.
            return ParseSingleResult<T>(rq.executeSync());
        }
        // ************************************************
        //  Synchron method to get list of items from query
        // ************************************************
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int ordering
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("ordering", ordering);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> entry in additionalParameter)
                {
                    rq.AddParameter(entry.Key, entry.Value);
                }
            }
            // ?? replaces only null. For example, maxRec null gives NumRecordFetch, maxRec 50
            // gives 50, and maxRec 0 stays 0.
            rq.MaxRecord = maxRec ?? NumRecordFetch;
            rq.AdditionalClause = whereClause;
            rq.AdditionalOrder = orderByClause;
            rq.RetrieveCount = retrieveCount;
            return ParseResultList<T>(rq.executeSync());
        }
        // ************************************************
        //  Synchron method to get list of items from query
        // ************************************************
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(int ordering
            , CancellationToken? ct
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("ordering", ordering);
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
            // This overload differs from the one above only in handing ct to executeSync. Because
            // ct has no default, GetListSynchrounous<T>(1, null) fits both overloads and does not
            // compile; a typed or named argument picks one.
            return ParseResultList<T>(rq.executeSync(ct));
        }

        // ************************************************
        //  Asynchron method to get list of items from query
        // ************************************************
        public static void GetListAsychrounous<T>(int ordering
            , ch.evvirel.mlogistics.core.QueryObservableCollection<T> result
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false) where T : BaseClass, new()
        {
            // The collection is checked before any request is built. A null result throws a plain
            // Exception with a translated message, and nothing is sent.
            if (result == null)
            {
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("ordering", ordering);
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
            // The delegate captures result, so the collection passed in is the one filled when
            // onResult fires.
            rq.onResult += delegate (MOT.Query.QueryResult qRes)
            {
                // When Init returns false, the result is ignored: no rows are added and
                // LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Rows are added with CollectionChangedActive off, and the flag is turned back
                    // on before one NotifyCollectionChanged call. For three rows, getNext is true
                    // three times, three items are added, then there is one notify and one
                    // LoadingComplete.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // LoadingComplete gets qRes.RowCount from the result, not a count of the items
                    // added in the loop.
                    result.LoadingComplete(qRes.RowCount);
                } 
            };
            rq.execute();
        }

        /// <summary>
        /// Builds the same request as GetListSynchrounous without running it or subscribing a
        /// handler. The caller gets the QueryRequest and must attach onResult and call execute, or
        /// call executeSync, to obtain rows.
        /// </summary>
        public static MOT.Query.QueryRequest GetQueryRequest(int ordering
            , List<string> whereClause = null
            , List<string> orderByClause = null
            , Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false)
        {
            MOT.Query.QueryRequest rq = new MOT.Query.QueryRequest();
            rq.QueryID = Queryname;
            rq.SqlVersion = QuerySqlVersion;
            rq.AddParameter("ordering", ordering);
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
            return rq;
        }
    }
}
