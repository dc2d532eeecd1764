/*
 * Binds one row of a server-side query to typed properties and supplies static helpers that build
 * and run that query. Each property reads or writes a named field through the inherited GetField
 * and SetField, so the string names must match the columns the query returns. Every static helper
 * builds a fresh QueryRequest with the fixed query ID and SQL version. It then copies in optional
 * parameters, where and order-by fragments and the count flag. Finally it runs the request
 * asynchronously with a callback, runs it synchronously and parses rows into T, or returns it
 * unexecuted.
 */
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
    public class QrTaskVisit : BaseClass
    {
        private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskVisit";
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// The nullable DateTime properties cast the stored field directly instead of using
        /// Deserializer, so that field has to hold a DateTime or null for the read to succeed.
        /// </summary>
        public virtual System.Nullable<DateTime> EndWork
        {
            get { return (System.Nullable<DateTime>)GetField("EndWork"); }
            set { SetField("EndWork", value); }
        }
        public virtual System.Nullable<DateTime> EnterField
        {
            get { return (System.Nullable<DateTime>)GetField("EnterField"); }
            set { SetField("EnterField", value); }
        }
        public virtual string FirstName
        {
            get { return MOT.Query.Deserializer.String(GetField("FirstName")); }
            set { SetField("FirstName", value); }
        }
        public virtual int Id
        {
            get { return MOT.Query.Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }
        public virtual string LastName
        {
            get { return MOT.Query.Deserializer.String(GetField("LastName")); }
            set { SetField("LastName", value); }
        }
        public virtual System.Nullable<DateTime> LeaveField
        {
            get { return (System.Nullable<DateTime>)GetField("LeaveField"); }
            set { SetField("LeaveField", value); }
        }
        public virtual int master_id
        {
            get { return MOT.Query.Deserializer.Int(GetField("master_id")); }
            set { SetField("master_id", value); }
        }
        public virtual System.Nullable<DateTime> StartWork
        {
            get { return (System.Nullable<DateTime>)GetField("StartWork"); }
            set { SetField("StartWork", value); }
        }
        public virtual int WorkTime
        {
            get { return MOT.Query.Deserializer.Int(GetField("WorkTime")); }
            set { SetField("WorkTime", value); }
        }
        public virtual int TACID
        {
            get { return MOT.Query.Deserializer.Int(GetField("TACID")); }
            set { SetField("TACID", value); }
        }
        public virtual int TAID
        {
            get { return MOT.Query.Deserializer.Int(GetField("TAID")); }
            set { SetField("TAID", value); }
        }

        /// <summary>
        /// Runs the query asynchronously and leaves the rows to handler. Unlike the other helpers
        /// it never sets MaxRecord, so the row cap is whatever a new QueryRequest starts with. If
        /// handler stays null, nothing is subscribed and the result goes unread.
        /// </summary>
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            MOT.Query.QueryRequest req = new MOT.Query.QueryRequest();
            req.QueryID = Queryname;
            req.SqlVersion = QuerySqlVersion;
            req.RetrieveCount = retrieveCount;

            // A null dictionary is skipped; otherwise each pair becomes a named request parameter,
            // and because dictionary keys are unique this loop never adds the same name twice.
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
        /// Blocks until the query finishes and returns one row parsed into T by the inherited
        /// ParseSingleResult. It takes no maxRec, so callers cannot change the fixed cap set below.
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

            // Only a null maxRec falls back to the inherited NumRecordFetch; a caller passing 0 or
            // 500 gets exactly 0 or 500, since ?? replaces null and nothing else.
            req.MaxRecord = maxRec ?? QrTaskVisit.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T>(req.executeSync()); // Synchronously execute query and pass null instead of CancellationToken
        }

        /// <summary>
        /// Same request as the overload above, except that ct, which may itself be null, is handed
        /// to executeSync unchanged.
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

            req.MaxRecord = maxRec ?? QrTaskVisit.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;

            return BaseClass.ParseResultList<T>(req.executeSync(ct)); // Synchronously execute query and pass CancellationToken
        }

        /// <summary>
        /// Returns at once and fills the caller's collection later, from the onResult callback. The
        /// null check runs first, so a missing target throws a translated message before any
        /// request is built or sent.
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

            req.MaxRecord = maxRec ?? QrTaskVisit.NumRecordFetch;
            req.RetrieveCount = retrieveCount;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;

            req.onResult += (qRes) =>
            {
                var _this = result;

                // Init decides whether this result is used; when it returns false the collection
                // gets no rows and LoadingComplete is never called.
                if (_this.Init(qRes))
                {
                    // Notifications are off while rows are added one at a time. They are switched
                    // back on before NotifyCollectionChanged is called once for the whole batch,
                    // so the order of these three lines matters.
                    _this.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        // ParseResult is the inherited BaseClass member reached through this
                        // class; it turns the row getNext just advanced to into a T.
                        _this.Add(QrTaskVisit.ParseResult<T>(qRes));
                    }
                    _this.CollectionChangedActive = true;
                    _this.NotifyCollectionChanged();
                    // The result's RowCount is reported last, after observers have been notified.
                    _this.LoadingComplete(qRes.RowCount);
                }
            };

            req.execute(); // async Execution, we pass null as CancellationToken
        }

        /// <summary>
        /// Builds the same request as the list helpers but neither executes it nor attaches
        /// onResult, so the caller has to subscribe and call execute or executeSync itself.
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

            req.MaxRecord = maxRec ?? QrTaskVisit.NumRecordFetch;
            req.AdditionalClause = whereClause;
            req.AdditionalOrder = orderByClause;
            req.RetrieveCount = retrieveCount;
            return req;
        }

    }

}
