//#################################################################
//
//                           MOT.Sql.task.sync.QrTaskCustomerApplianceContractMaintItem
//
//#################################################################

using MOT;
using MOT.Query;
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
    /// <summary>
    /// Typed maintenance-item row for a named server query. Its getters convert stored fields
    /// through Deserializer. Its static helpers configure a QueryRequest with the query identifier,
    /// optional parameters, clauses and row limit, then execute it or return it.
    /// </summary>
    public class QrTaskCustomerApplianceContractMaintItem : BaseClass
    {
        /// <summary>
        /// Assigned to QueryID in every request. This string selects which query the executing side
        /// runs.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrTaskCustomerApplianceContractMaintItem";
        /// <summary>
        /// Sent as SqlVersion with every request built by this class.
        /// </summary>
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// The getter converts the raw field with Deserializer.String. The setter writes the value
        /// back under the same key, so both accessors must use the same string.
        /// </summary>
        public virtual string GroupName { get { return Deserializer.String(GetField("GroupName")); } set { SetField("GroupName", value); } }
        /// <summary>
        /// Converted with Deserializer.Boolean rather than cast from the stored object.
        /// </summary>
        public virtual bool Included { get { return Deserializer.Boolean(GetField("Included")); } set { SetField("Included", value); } }
        public virtual string MainGroup { get { return Deserializer.String(GetField("MainGroup")); } set { SetField("MainGroup", value); } }
        /// <summary>
        /// Not nullable here: the getter always returns an int produced by Deserializer.Int.
        /// </summary>
        public virtual int MaintenanceVariantId { get { return Deserializer.Int(GetField("MaintenanceVariantId")); } set { SetField("MaintenanceVariantId", value); } }
        public virtual string SubGroup { get { return Deserializer.String(GetField("SubGroup")); } set { SetField("SubGroup", value); } }

        /// <summary>
        /// Fire-and-forget execution. The handler is attached to onResult before execute, and
        /// results arrive only through that event. MaxRecord is not assigned, so the request keeps
        /// its default limit rather than NumRecordFetch.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.RetrieveCount = retrieveCount;
            // Adds each key and value as a query parameter. A null dictionary skips this step.
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.onResult += handler;
            qR.execute();
        }

        /// <summary>
        /// Synchronous single-row read. ParseSingleResult turns the executed result into one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            // Fetching two rows is enough to detect that a match is not unique. Ten matching rows
            // still produce only two in the result.
            qR.MaxRecord = 2;//use 2 to check for 1
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(qR.executeSync());
        }

        /// <summary>
        /// Synchronous list read. It returns the QueryList of T built by ParseResultList.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            // A null maxRec means the inherited NumRecordFetch limit. An explicit 5 limits the
            // request to five rows.
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qR.executeSync());
        }

        /// <summary>
        /// Differs from the previous overload only in passing the optional cancellation token to
        /// executeSync.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qR.executeSync(ct));
        }

        /// <summary>
        /// Starts the query and returns. Parsed rows land in result later, inside the onResult
        /// callback.
        /// </summary>
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Rejects a null collection before any request is created.
            if (result == null)
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            // The callback fills the captured collection only when result.Init accepts the
            // returned result.
            qR.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Pausing change events keeps each Add from raising its own notification.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    // Events are re-enabled before the one combined notification, so that
                    // notification is not suppressed.
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    //call is added as the add routine does not call any event (performance!). So result.NotifyCollectionChanged(); triggers the notification of changed.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qR.execute();
        }

        /// <summary>
        /// Returns a fully configured but unexecuted request. The caller attaches any handler and
        /// chooses how to run it.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;

            return qR;
        }
    }
}
