/*
 * Exposes a row of the time-constraint query as three typed properties and wraps the query in
 * static helpers for asynchronous, blocking single-row, blocking list and deferred use. Properties
 * store values by column name in the inherited field storage, so renaming a string here breaks the
 * mapping. All helpers share one setup: a new QueryRequest with the fixed query ID and SQL
 * version, optional named parameters, where and order-by fragments, and the count flag. They
 * differ only in row cap, how the request is run and where parsed rows go.
 */
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
    public class QrTimeConstraint : BaseClass
    {
        private const string Queryname = "FENTEVEX.Sql.task.sync.QrTimeConstraint";
        private const int QuerySqlVersion = 0;

        public virtual int master_id
        {
            get { return MOT.Query.Deserializer.Int(GetField("master_id")); }
            set { SetField("master_id", value); }
        }
        /// <summary>
        /// TimeLimit relies on a plain cast rather than Deserializer, so the stored field has to be
        /// a DateTime or null; no conversion is attempted.
        /// </summary>
        public virtual System.Nullable<DateTime> TimeLimit
        {
            get { return (System.Nullable<DateTime>)GetField("TimeLimit"); }
            set { SetField("TimeLimit", value); }
        }
        /// <summary>
        /// Type is an int column read through Deserializer.Int; this class attaches no meaning to
        /// its values.
        /// </summary>
        public virtual int Type
        {
            get { return MOT.Query.Deserializer.Int(GetField("Type")); }
            set { SetField("Type", value); }
        }

        /// <summary>
        /// The caller's handler receives the raw result and must do its own parsing. No MaxRecord
        /// is set here, so unlike the list helpers there is no NumRecordFetch fallback.
        /// </summary>
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.RetrieveCount = retrieveCount;

            // Parameters are copied one per dictionary entry; a null dictionary adds none.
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
        /// Single-row lookup that blocks the calling thread; the cap below is fixed and the rows
        /// that come back go straight to ParseSingleResult.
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
        /// Blocking list fetch: rows come back through executeSync with no token and are turned
        /// into a QueryList of T by ParseResultList.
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

            // Example: maxRec null gives NumRecordFetch from BaseClass, maxRec 10 gives 10; a zero
            // or negative value is passed through unchanged.
            req.MaxRecord = maxRec ?? QrTimeConstraint.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T>(req.executeSync()); // Synchronously execute query and pass null instead of CancellationToken
        }

        /// <summary>
        /// Token-taking overload; otherwise identical to the one above.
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

            req.MaxRecord = maxRec ?? QrTimeConstraint.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T>(req.executeSync(ct)); // Synchronously execute query and pass CancellationToken
        }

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

            req.MaxRecord = maxRec ?? QrTimeConstraint.NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;

            // The lambda captures result, so rows arrive in the caller's own collection after this
            // method has returned; nothing here waits for completion.
            req.onResult += (qRes) =>
            {
                var _this = result;

                if (_this.Init(qRes))
                {
                    _this.CollectionChangedActive = false;
                    // getNext advances through the rows until it returns false, and each row
                    // becomes a T added while notifications are held off.
                    while (qRes.getNext())
                    {
                        _this.Add(QrTimeConstraint.ParseResult<T>(qRes));
                    }
                    _this.CollectionChangedActive = true;
                    _this.NotifyCollectionChanged();
                    // Reached only after a successful Init, with the row count the result reports.
                    _this.LoadingComplete(qRes.RowCount);
                }
            };

            req.execute(); // async Execution, we pass null as CancellationToken
        }

        /// <summary>
        /// Returns a configured but unexecuted request with no onResult subscriber, for callers
        /// that want to attach their own handler or run it themselves.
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

            req.MaxRecord = maxRec ?? QrTimeConstraint.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return req;
        }

    }

}
