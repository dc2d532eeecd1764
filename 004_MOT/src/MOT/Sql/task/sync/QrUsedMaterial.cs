/*
 * Represents one row of the used-material query, held by column name in the inherited field
 * storage. The row carries batch and serial numbers, category strings, consumption text, ids,
 * quantity and two optional integers. Static helpers issue that query in four ways: asynchronously
 * with a raw handler, blocking for one row, blocking for a list, or asynchronously into an
 * observable collection. A fifth helper only builds the request. Each starts from a fresh
 * QueryRequest carrying the fixed query ID and SQL version, so no request object is shared between
 * calls.
 */
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
    public class QrUsedMaterial : BaseClass
    {
        private const string Queryname = "FENTEVEX.Sql.task.sync.QrUsedMaterial";
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// String columns go through Deserializer.String and plain int columns through
        /// Deserializer.Int; setters pass the value to SetField as given.
        /// </summary>
        public virtual string BatchNr
        {
            get { return MOT.Query.Deserializer.String(GetField("BatchNr")); }
            set { SetField("BatchNr", value); }
        }
        public virtual string Cat1
        {
            get { return MOT.Query.Deserializer.String(GetField("Cat1")); }
            set { SetField("Cat1", value); }
        }
        public virtual string Cat2
        {
            get { return MOT.Query.Deserializer.String(GetField("Cat2")); }
            set { SetField("Cat2", value); }
        }
        public virtual string Cat3
        {
            get { return MOT.Query.Deserializer.String(GetField("Cat3")); }
            set { SetField("Cat3", value); }
        }
        public virtual string Cat6
        {
            get { return MOT.Query.Deserializer.String(GetField("Cat6")); }
            set { SetField("Cat6", value); }
        }
        public virtual string Cat7
        {
            get { return MOT.Query.Deserializer.String(GetField("Cat7")); }
            set { SetField("Cat7", value); }
        }
        public virtual string ConsumptionText
        {
            get { return MOT.Query.Deserializer.String(GetField("ConsumptionText")); }
            set { SetField("ConsumptionText", value); }
        }
        public virtual int Id
        {
            get { return MOT.Query.Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }
        public virtual int master_id
        {
            get { return MOT.Query.Deserializer.Int(GetField("master_id")); }
            set { SetField("master_id", value); }
        }
        public virtual int MaterialId
        {
            get { return MOT.Query.Deserializer.Int(GetField("MaterialId")); }
            set { SetField("MaterialId", value); }
        }
        public virtual string MaterialKey
        {
            get { return MOT.Query.Deserializer.String(GetField("MaterialKey")); }
            set { SetField("MaterialKey", value); }
        }
        /// <summary>
        /// Ownership and SplitValue are the only nullable ints here and use
        /// Deserializer.NullableInt, so their type lets a missing value reach callers as null,
        /// which Quantity and MaterialId cannot.
        /// </summary>
        public virtual System.Nullable<int> Ownership
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("Ownership")); }
            set { SetField("Ownership", value); }
        }
        public virtual int Quantity
        {
            get { return MOT.Query.Deserializer.Int(GetField("Quantity")); }
            set { SetField("Quantity", value); }
        }
        public virtual string SerialNr
        {
            get { return MOT.Query.Deserializer.String(GetField("SerialNr")); }
            set { SetField("SerialNr", value); }
        }
        public virtual System.Nullable<int> SplitValue
        {
            get { return MOT.Query.Deserializer.NullableInt(GetField("SplitValue")); }
            set { SetField("SplitValue", value); }
        }

        /// <summary>
        /// Starts the query without waiting and hands the raw result to handler; no row cap is set
        /// here and no rows are parsed.
        /// </summary>
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.RetrieveCount = retrieveCount;

            // Entries from additionalParameter are added as named parameters; a null dictionary
            // skips this.
            if (additionalParameter != null)
            {
                foreach (var parm in additionalParameter)
                {
                    req.AddParameter(parm.Key, parm.Value);
                }
            }

            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.onResult += handler;

            req.execute(); // Execute asynchronously, we pass null as CancellationToken
        }

        /// <summary>
        /// Blocking lookup for one row; the request is fully configured before executeSync runs,
        /// and its rows go straight to ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (var parm in additionalParameter)
                {
                    req.AddParameter(parm.Key, parm.Value);
                }
            }

            req.MaxRecord = 2; // Only one result allowed, return max. 2 records to get error if there is more than 1 record
            req.RetrieveCount = retrieveCount; // Pagination is not used here

            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;

            return BaseClass.ParseSingleResult<T>(req.executeSync()); // Execute synchronously, we pass null as CancellationToken
        }

        /// <summary>
        /// Blocking list fetch without a cancellation token; the whole parsed list is returned at
        /// once.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (var parm in additionalParameter)
                {
                    req.AddParameter(parm.Key, parm.Value);
                }
            }

            // If maxRec is null the cap is NumRecordFetch inherited from BaseClass; any supplied
            // value, including 0, is used as is.
            req.MaxRecord = maxRec ?? QrUsedMaterial.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T>(req.executeSync()); // Synchronously execute query and pass null instead of CancellationToken
        }

        /// <summary>
        /// Identical to the overload above apart from forwarding the nullable token ct to
        /// executeSync.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (var parm in additionalParameter)
                {
                    req.AddParameter(parm.Key, parm.Value);
                }
            }

            req.MaxRecord = maxRec ?? QrUsedMaterial.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T>(req.executeSync(ct)); // Synchronously execute query and pass CancellationToken
        }

        /// <summary>
        /// Asynchronous list load into a caller-supplied collection. A null collection is rejected
        /// with a translated exception before any request exists, because the callback below would
        /// have nowhere to put rows.
        /// </summary>
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            if (result == null)
            {
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (var parm in additionalParameter)
                {
                    req.AddParameter(parm.Key, parm.Value);
                }
            }

            req.MaxRecord = maxRec ?? QrUsedMaterial.NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;

            // Runs when the request raises onResult; result is captured by the lambda, so the
            // caller keeps its reference and sees the rows once the callback finishes.
            req.onResult += (qRes) =>
            {
                var _this = result;

                // If Init rejects the result, the block is skipped entirely: no rows, no
                // notification, no LoadingComplete.
                if (_this.Init(qRes))
                {
                    // Notifications are suspended for the add loop and restored before the single
                    // NotifyCollectionChanged call; reordering these lines would change when
                    // observers hear about the new rows.
                    _this.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        // Each row the cursor reaches via getNext is turned into a T by the
                        // inherited ParseResult and appended.
                        _this.Add(QrUsedMaterial.ParseResult<T>(qRes));
                    }
                    _this.CollectionChangedActive = true;
                    _this.NotifyCollectionChanged();
                    // Completion is signalled with the result's RowCount as the last step.
                    _this.LoadingComplete(qRes.RowCount);
                }
            };

            req.execute(); // async Execution, we pass null as CancellationToken
        }

        /// <summary>
        /// Builds, but does not run, the request the list helpers use, leaving subscription to
        /// onResult and the choice of execute or executeSync to the caller.
        /// </summary>
        public static MOT.Query.QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (var parm in additionalParameter)
                {
                    req.AddParameter(parm.Key, parm.Value);
                }
            }

            req.MaxRecord = maxRec ?? QrUsedMaterial.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return req;
        }

    }

}
