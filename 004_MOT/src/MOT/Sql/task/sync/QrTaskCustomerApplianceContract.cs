//#################################################################
//
//                           MOT.Sql.task.sync.QrTaskCustomerApplianceContract
//
//#################################################################

using MOT;
using MOT.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MOT.Sql.task.sync
{
    /// <summary>
    /// Typed contract row backed by a named query, and it also serves as an
    /// ICustomerApplianceContract. Property getters convert stored fields on every read. The static
    /// helpers build a QueryRequest and run it synchronously, run it asynchronously, or hand it
    /// back unexecuted.
    /// </summary>
    public class QrTaskCustomerApplianceContract : BaseClass, MOT.Communication.Datatypes.Task.ICustomerApplianceContract
    {
        /// <summary>
        /// Query identifier assigned to QueryID by every helper below.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrTaskCustomerApplianceContract";
        /// <summary>
        /// Version number sent as SqlVersion alongside the query identifier.
        /// </summary>
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// The getter converts the stored field through Deserializer on every read. The setter
        /// stores the value under the same key.
        /// </summary>
        public virtual bool Active { get { return Deserializer.Boolean(GetField("Active")); } set { SetField("Active", value); } }
        public virtual int BillingType { get { return Deserializer.Int(GetField("BillingType")); } set { SetField("BillingType", value); } }
        public virtual string ContractCode { get { return Deserializer.String(GetField("ContractCode")); } set { SetField("ContractCode", value); } }
        /// <summary>
        /// Unlike most properties, this one unboxes the stored object directly. The field must
        /// therefore hold either null or a DateTime; any other type throws InvalidCastException on
        /// read.
        /// </summary>
        public virtual DateTime? ContractEnd { get { return (DateTime?)GetField("ContractEnd"); } set { SetField("ContractEnd", value); } }
        public virtual string ContractNo { get { return Deserializer.String(GetField("ContractNo")); } set { SetField("ContractNo", value); } }
        /// <summary>
        /// Uses the same direct cast as ContractEnd, with the same requirement on the stored type.
        /// </summary>
        public virtual DateTime? ContractStart { get { return (DateTime?)GetField("ContractStart"); } set { SetField("ContractStart", value); } }
        public virtual string ContractType { get { return Deserializer.String(GetField("ContractType")); } set { SetField("ContractType", value); } }
        public virtual int CustApplianceId { get { return Deserializer.Int(GetField("CustApplianceId")); } set { SetField("CustApplianceId", value); } }
        public virtual string Description { get { return Deserializer.String(GetField("Description")); } set { SetField("Description", value); } }
        /// <summary>
        /// Nullable column, so a missing amount stays null through NullableDecimal instead of
        /// becoming zero.
        /// </summary>
        public virtual decimal? InsuranceAmount { get { return Deserializer.NullableDecimal(GetField("InsuranceAmount")); } set { SetField("InsuranceAmount", value); } }
        /// <summary>
        /// Kept as a string even though its name suggests a count.
        /// </summary>
        public virtual string MaintenanceCount { get { return Deserializer.String(GetField("MaintenanceCount")); } set { SetField("MaintenanceCount", value); } }
        public virtual string MaintenanceVariantDescription { get { return Deserializer.String(GetField("MaintenanceVariantDescription")); } set { SetField("MaintenanceVariantDescription", value); } }
        /// <summary>
        /// NullableInt keeps an absent variant id as null.
        /// </summary>
        public virtual int? MaintenanceVariantId { get { return Deserializer.NullableInt(GetField("MaintenanceVariantId")); } set { SetField("MaintenanceVariantId", value); } }
        /// <summary>
        /// Direct reference cast. The stored object must be an MMaintenanceVariant or null,
        /// otherwise the read throws.
        /// </summary>
        public virtual MOT.Communication.Datatypes.Task.MMaintenanceVariant MaintenanceVariant { get { return (MOT.Communication.Datatypes.Task.MMaintenanceVariant)GetField("MaintenanceVariant"); } set { SetField("MaintenanceVariant", value); } }
        /// <summary>
        /// Nullable, like RecoverTime, so an unset time stays distinguishable from zero.
        /// </summary>
        public virtual int? ReactionTime { get { return Deserializer.NullableInt(GetField("ReactionTime")); } set { SetField("ReactionTime", value); } }
        public virtual int? RecoverTime { get { return Deserializer.NullableInt(GetField("RecoverTime")); } set { SetField("RecoverTime", value); } }
        public virtual string Remarks { get { return Deserializer.String(GetField("Remarks")); } set { SetField("Remarks", value); } }

        /// <summary>
        /// Asynchronous run. Results are delivered only to handler, which joins onResult before
        /// execute starts the query. No MaxRecord is assigned, so the request's own default limit
        /// applies instead of NumRecordFetch.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.RetrieveCount = retrieveCount;
            // Copies each caller-supplied parameter into the request by name. Nothing is added
            // when the dictionary is null.
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.onResult += handler;
            qR.execute();
        }

        /// <summary>
        /// Blocking single-row fetch. The executed result goes to the inherited ParseSingleResult,
        /// which produces one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            // Capping the fetch at two rows is the minimum needed to see that more than one row
            // matched. A filter that hits forty rows still transfers only two.
            qR.MaxRecord = 2;//use 2 to check for 1
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(qR.executeSync());
        }

        /// <summary>
        /// Blocking list fetch. The result is converted by ParseResultList into a QueryList of T.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            // Without maxRec the limit is the inherited NumRecordFetch. With maxRec set to 100, at
            // most 100 rows are requested.
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qR.executeSync());
        }

        /// <summary>
        /// Same request as the overload above, but the optional cancellation token goes to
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
        /// Loads rows into a caller-supplied observable collection when the asynchronous query
        /// completes. The call itself returns right after execute.
        /// </summary>
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // A null target throws a translated message before any request exists.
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
            // The lambda captures result and fills it only if result.Init accepts the returned
            // query result.
            qR.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Each Add would otherwise raise its own change event, so events are paused
                    // for the whole loop.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        // ParseResult builds one T from the row that getNext has just moved to.
                        result.Add(ParseResult<T>(qRes));
                    }
                    // Events are turned back on first, and then one collection-wide notification
                    // covers all added rows.
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    //call is added as the add routine does not call any event (performance!). So result.NotifyCollectionChanged(); triggers the notification of changed.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qR.execute();
        }

        /// <summary>
        /// Prepares the request with the same settings as the list fetches and returns it without
        /// executing. The caller decides how to run it and where its results go.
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
