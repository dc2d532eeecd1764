/*
 * Builds and runs requests for an inventory query that takes a storageLocationId argument, and
 * maps each row to an object with batch, serial and tag numbers, a quantity, a split value, ids
 * and an optional bin location. Every static method adds storageLocationId to the request first,
 * then the caller's extra parameters, clauses, ordering and count flag, and sends SqlVersion 1
 * with the query name. Execute and GetListAsychrounous finish through onResult, the synchronous
 * methods block on executeSync, and GetQueryRequest returns the request unexecuted. Instances also
 * carry a MaterialMaster object in their field map, which Initialize resets to null after the base
 * initialization.
 */
namespace MOT.Sql.warehousing
{
    using System;
    using System.Collections.Generic;
    using MOT.Communication.Datatypes;
    using MOT.Communication.Datatypes.Warehousing.Materials;
    using core = ch.evvirel.mlogistics.core;
    using AppBase = EvviRel.AppBase;

    public class QrInventory: BaseClass, IInventory
    {
        private const string Queryname = "FENTEVEX.Sql.warehousing.QrInventory";
        /// <summary>
        /// Sent alongside Queryname on every request from this class; the two together identify
        /// which query text is asked for.
        /// </summary>
        private const int QuerySqlVersion = 1;

        public virtual String BatchNumber { get { return Query.Deserializer.String(this.GetField("BatchNumber")); } set { this.SetField("BatchNumber", value); } }
        /// <summary>
        /// The only nullable column here: NullableInt lets a row without a bin location read as
        /// null instead of a number.
        /// </summary>
        public virtual Int32? BinLocationId { get { return Query.Deserializer.NullableInt(this.GetField("BinLocationId")); } set { this.SetField("BinLocationId", value); } }
        public virtual String ExternalId { get { return Query.Deserializer.String(this.GetField("ExternalId")); } set { this.SetField("ExternalId", value); } }
        public virtual Int32 Id { get { return Query.Deserializer.Int(this.GetField("Id")); } set { this.SetField("Id", value); } }
        public virtual Int32 MaterialMasterId { get { return Query.Deserializer.Int(this.GetField("MaterialMasterId")); } set { this.SetField("MaterialMasterId", value); } }
        public virtual Int32 Quantity { get { return Query.Deserializer.Int(this.GetField("Quantity")); } set { this.SetField("Quantity", value); } }
        public virtual String SerialNumber { get { return Query.Deserializer.String(this.GetField("SerialNumber")); } set { this.SetField("SerialNumber", value); } }
        public virtual Int32 SplitValue { get { return Query.Deserializer.Int(this.GetField("SplitValue")); } set { this.SetField("SplitValue", value); } }
        public virtual String TagNumber { get { return Query.Deserializer.String(this.GetField("TagNumber")); } set { this.SetField("TagNumber", value); } }
        /// <summary>
        /// Starts the request and returns immediately, and results reach handler through onResult.
        /// The handler is attached before execute() so it cannot miss the result. No MaxRecord is
        /// set, so the request keeps QueryRequest's starting limit.
        /// </summary>
        public static void Execute(int storageLocationId, Query.QueryExecutionCompletedEventHandler handler = null, List<String> whereClause = null
                                   , List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false)
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            // Added before the caller's dictionary. If that dictionary also holds a
            // storageLocationId key, AddParameter is called twice with the same name, and
            // AddParameter decides which value counts.
            req.AddParameter("storageLocationId", storageLocationId);
            req.RetrieveCount = retrieveCount;
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.onResult += handler;
            req.execute();
        }

        /// <summary>
        /// Returns the single row parsed by ParseSingleResult for the given storage location, using
        /// the same parameter order as the other methods.
        /// </summary>
        public static T GetSingleSynchronous<T> (int storageLocationId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("storageLocationId", storageLocationId);
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            // Only two rows are requested, so ParseSingleResult never sees more than two even when
            // many rows match.
            req.MaxRecord = 2;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            var qRes = req.executeSync();
            return BaseClass.ParseSingleResult<T>(qRes);
        }

        /// <summary>
        /// Runs synchronously and returns every fetched row as a QueryList of T, with
        /// storageLocationId bound ahead of any extra parameters.
        /// </summary>
        public static core.QueryList<T> GetListSynchrounous<T> (int storageLocationId, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("storageLocationId", storageLocationId);
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            // maxRec null falls back to NumRecordFetch, and any given value, including 0, is used
            // unchanged; for example, maxRec 25 fetches at most 25 rows.
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            var qRes = req.executeSync();
            return BaseClass.ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Identical to the overload above except that the token reaches executeSync. With
        /// storageLocationId first, a bare null as second argument could match either
        /// List&lt;String&gt; or CancellationToken?, which the compiler rejects as ambiguous.
        /// </summary>
        public static core.QueryList<T> GetListSynchrounous<T> (int storageLocationId, System.Threading.CancellationToken? ct, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("storageLocationId", storageLocationId);
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            var qRes = req.executeSync(ct);
            return BaseClass.ParseResultList<T>(qRes);
        }

        public static void GetListAsychrounous<T> (int storageLocationId, core.QueryObservableCollection<T> result, List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String, Object> additionalParameter = null, int? maxRec = null, Boolean retrieveCount = false) where T : BaseClass, new()
        {
            // Validated before the request exists, so a null collection throws the translated
            // message and nothing is sent.
            if (result == null)
                throw new Exception(AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));

            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("storageLocationId", storageLocationId);
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            // Executes later, when the query completes. If result.Init rejects qRes, the
            // collection is left without new rows and without a LoadingComplete call.
            req.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Cleared for the whole loop and restored before the one
                    // NotifyCollectionChanged call; LoadingComplete then gets the row count
                    // reported by qRes.
                    result.CollectionChangedActive = false;
                    // The loop stops when getNext returns false, and each row it yields is parsed
                    // with ParseResult and added to result.
                    while (qRes.getNext())
                        result.Add(BaseClass.ParseResult<T>(qRes));

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            req.execute();
        }

        /// <summary>
        /// Returns QueryRequest for use with task executor
        /// </summary>
        /// <param name="storageLocationId"></param>
        /// <param name="whereClause"></param>
        /// <param name="orderByClause"></param>
        /// <param name="additionalParameter"></param>
        /// <param name="maxRec"></param>
        /// <param name="retrieveCount"></param>
        /// <returns>QueryRequest</returns>
        public static Query.QueryRequest GetQueryRequest (int storageLocationId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Same setup as the synchronous list methods, including the storageLocationId
            // parameter, but without a handler or execution; whoever receives the request runs it.
            var req = new Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.AddParameter("storageLocationId", storageLocationId);
            if (additionalParameter != null)
                foreach (KeyValuePair<String, Object> kv in additionalParameter)
                    req.AddParameter(kv.Key, kv.Value);
            req.MaxRecord = maxRec ?? NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return req;
        }
        #region custom code part
        #endregion //custom code part

        /// <summary>
        /// Stored as an object in the field map and cast on read: a null entry reads as null, and
        /// an entry of any other type makes the getter throw InvalidCastException.
        /// </summary>
        public IMaterialMaster? MaterialMaster
        {
            get { return (IMaterialMaster?)this.GetField("MaterialMaster"); }
            set { this.SetField("MaterialMaster", value); }
        }
        /// <summary>
        /// Runs the base initialization with fieldMap first and only then clears MaterialMaster, so
        /// the last value written to that field during this call is null.
        /// </summary>
        protected override void Initialize(Dictionary<string, Object> fieldMap)
        {
            base.Initialize(fieldMap);

            // reinitialize child objects
            this.MaterialMaster = null;


        }
    }
}
