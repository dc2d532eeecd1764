/*
 * Wraps three server queries as row classes: active service engineers, add-on positions of a task
 * type, and fulfilled PDF report data for a task. Typed properties read and write fields through
 * the inherited GetField/SetField store. Each class pairs a query ID and SQL version with static
 * entry points that build a Query.QueryRequest the same way: fixed parameters first, then any
 * caller-supplied extras, the count flag, extra WHERE/ORDER BY fragments and, except in Execute, a
 * row limit. The entry points differ only in how the request runs. Execute and GetListAsychrounous
 * fire it and deliver results through onResult, the GetSingle/GetList methods block on executeSync
 * and parse into the caller's T, and GetQueryRequest returns the request unexecuted.
 */
using System;
using ch.evvirel.mlogistics.core;
using MOT.Query;

namespace MOT.Sql.task {

    /// <summary xml:lang="en">
    /// 	Fetch all active service engineers
    /// </summary>
    public class QrActiveServiceEngineer : BaseClass, IActiveServiceEngineer {
        /// <summary>
        /// Sent as QueryID, together with QuerySqlVersion, on every request this class builds.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.task.QrActiveServiceEngineer";
        private const int QuerySqlVersion = 1;
        /// <summary>
        /// Each property is stored in the inherited field store under a key equal to its own name.
        /// The getter passes the raw field through a Deserializer helper, so this column comes back
        /// as int? through NullableInt, while Id below uses the non-nullable Int conversion.
        /// </summary>
        public virtual int? DefaultSchedulerPartitionId { get { return Deserializer.NullableInt(GetField("DefaultSchedulerPartitionId")); } set { SetField("DefaultSchedulerPartitionId", value); } }
        public virtual string FirstName { get { return Deserializer.String(GetField("FirstName")); } set { SetField("FirstName", value); } }
        public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }
        public virtual string LastName { get { return Deserializer.String(GetField("LastName")); } set { SetField("LastName", value); } }
        public virtual string Mobile { get { return Deserializer.String(GetField("Mobile")); } set { SetField("Mobile", value); } }
        public virtual string UserName { get { return Deserializer.String(GetField("UserName")); } set { SetField("UserName", value); } }
        public virtual string WorkingRegion { get { return Deserializer.String(GetField("WorkingRegion")); } set { SetField("WorkingRegion", value); } }

        /// <summary>
        /// Fires the query without setting MaxRecord, so the row limit is whatever QueryRequest
        /// holds by default. Results reach the caller only through handler, unparsed, and a null
        /// handler adds no subscriber to onResult.
        /// </summary>
        public static void Execute(
                string filter
                , bool onlyWorkbasketEnabled
                , Query.QueryExecutionCompletedEventHandler handler = null
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
                bool retrieveCount = false
        ) {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            // The string keys, not the C# argument names, are what the request carries; filter is
            // handed to AddParameter even when it is null.
            request.AddParameter("filter", filter);
            request.AddParameter("onlyWorkbasketEnabled", onlyWorkbasketEnabled);
            request.RetrieveCount = retrieveCount;
            // Extras are added after the two fixed parameters and a null dictionary is skipped. A
            // key repeating filter or onlyWorkbasketEnabled reaches AddParameter a second time,
            // with the outcome left to AddParameter.
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Extra WHERE and ORDER BY fragments travel as lists of strings beside the named
            // parameters rather than as parameters themselves.
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The handler is attached before execute is called and receives the raw
            // Query.QueryResult, not rows parsed into T.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Blocks on executeSync and hands the whole result to ParseSingleResult&lt;T&gt;; unlike
        /// the list methods it takes no maxRec argument.
        /// </summary>
        public static T GetSingleSynchronous<T>(
                string filter
                , bool onlyWorkbasketEnabled
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
                , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("filter", filter);
            request.AddParameter("onlyWorkbasketEnabled", onlyWorkbasketEnabled);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // The record limit is fixed at 2 here, independent of NumRecordFetch and of any caller
            // input, and ParseSingleResult<T> works on the result of that capped request.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Blocking list fetch in which executeSync holds the calling thread until the result is
        /// back, then ParseResultList&lt;T&gt; builds the QueryList&lt;T&gt;. This overload has no
        /// cancellation.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            string filter
            , bool onlyWorkbasketEnabled
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("filter", filter);
            request.AddParameter("onlyWorkbasketEnabled", onlyWorkbasketEnabled);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Example: maxRec null falls back to the inherited NumRecordFetch, and maxRec 50
            // requests 50. maxRec 0 is not null, so it is passed on as 0 rather than replaced by
            // the default.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            var qRes = request.executeSync();
            return ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Differs from the overload above only in that ct is required in third position, between
        /// onlyWorkbasketEnabled and whereClause, and is forwarded to executeSync. A
        /// List&lt;string&gt; in third position can only bind to the other overload.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            string filter
            , bool onlyWorkbasketEnabled
            , System.Threading.CancellationToken? ct
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("filter", filter);
            request.AddParameter("onlyWorkbasketEnabled", onlyWorkbasketEnabled);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // ct may be null and is passed on unchanged, so what a null or cancelled token does is
            // decided by executeSync.
            var qRes = request.executeSync(ct);
            return ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Instead of returning rows, fills the caller's collection from the onResult callback once
        /// the query completes. The method itself returns after calling execute.
        /// </summary>
        public static void GetListAsychrounous<T>(
                string filter
                , bool onlyWorkbasketEnabled
                , QueryObservableCollection<T> result
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
                , int? maxRec = null
                , bool retrieveCount = false) where T : BaseClass, new() {
            // Fails before any request is built, since the callback below has no other place to
            // put rows; the message text comes from Translate with the key DefineResultList.
            if (result == null) {
                throw new Exception(EvviRel.AppBase.MApplication.Translate( "DefineResultList", "Please define list to store result to."));
            }
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("filter", filter);
            request.AddParameter("onlyWorkbasketEnabled", onlyWorkbasketEnabled);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // The lambda captures result, so the collection stays referenced through the request's
            // onResult subscription until the callback runs.
            request.onResult += (Query.QueryResult qRes) => {
                // Init decides whether this result is loaded. When it returns false, no rows are
                // added and neither NotifyCollectionChanged nor LoadingComplete is called.
                if (result.Init(qRes)) {
                    // Rows are appended with CollectionChangedActive off. The flag is switched
                    // back on before the single NotifyCollectionChanged call, which announces the
                    // batch.
                    result.CollectionChangedActive = false;
                    // The loop stops when getNext returns false; each row it advances to is parsed
                    // into a new T by ParseResult<T>.
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // LoadingComplete is the last step, after notification, and receives the row
                    // count reported by the result.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Builds the same request as GetListSynchrounous but neither subscribes a handler nor
        /// executes it. The caller must attach to onResult and call execute, or call executeSync,
        /// for anything to run.
        /// </summary>
        public static Query.QueryRequest GetQueryRequest(
            string filter
            , bool onlyWorkbasketEnabled
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("filter", filter);
            request.AddParameter("onlyWorkbasketEnabled", onlyWorkbasketEnabled);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Same fallback as the list methods: null maxRec means NumRecordFetch, while any
            // explicit value, zero included, is kept.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return request;
        }
    }

    /// <summary xml:lang="en">
    /// 	Fetch add-on positions of a task type
    /// </summary>
    public class QrAddOnPositions : BaseClass {
        /// <summary>
        /// SQL version 0 here, against 1 for the other two queries; both values travel with the
        /// query ID on every request.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.task.QrAddOnPositions";
        private const int QuerySqlVersion = 0;
        public virtual string Description { get { return Deserializer.String(GetField("Description")); } set { SetField("Description", value); } }
        /// <summary>
        /// Id and Duration use Deserializer.Int and return a plain int; how an empty field is
        /// converted is left to Deserializer.
        /// </summary>
        public virtual int Duration { get { return Deserializer.Int(GetField("Duration")); } set { SetField("Duration", value); } }
        public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }
        public virtual string Name { get { return Deserializer.String(GetField("Name")); } set { SetField("Name", value); } }

        /// <summary>
        /// The only fixed parameter is taskTypeId, an int, so there is no null-filter case. As with
        /// the engineer query, Execute leaves MaxRecord unset and passes the raw result to handler.
        /// </summary>
        public static void Execute(
                int taskTypeId
                , Query.QueryExecutionCompletedEventHandler handler = null
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
                bool retrieveCount = false
        ) {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskTypeId", taskTypeId);
            request.RetrieveCount = retrieveCount;
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // No ParseResult<T> step runs on this path, so the handler reads the fields from the
            // Query.QueryResult itself.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Blocking single-row fetch for one task type; any further narrowing comes only from
        /// whereClause or additionalParameter.
        /// </summary>
        public static T GetSingleSynchronous<T>(
                int taskTypeId
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
                , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskTypeId", taskTypeId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // Fixed limit of 2 again, since maxRec is not a parameter of this method.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Example: GetListSynchrounous&lt;QrAddOnPositions&gt;(7) requests NumRecordFetch rows for
        /// task type 7, and GetListSynchrounous&lt;QrAddOnPositions&gt;(7, maxRec: 10) requests 10;
        /// neither call can bind to the cancellable overload.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            int taskTypeId
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskTypeId", taskTypeId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            var qRes = request.executeSync();
            return ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Because ct is required, any call that omits it binds to the overload above.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            int taskTypeId
            , System.Threading.CancellationToken? ct
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskTypeId", taskTypeId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // Cancellation handling, including a null ct, is left to executeSync; parsing is the
            // same as without a token.
            var qRes = request.executeSync(ct);
            return ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Same asynchronous fill as in QrActiveServiceEngineer, keyed by taskTypeId. The null
        /// check on result runs before the request exists and throws to the caller directly, not
        /// through the callback.
        /// </summary>
        public static void GetListAsychrounous<T>(
                int taskTypeId
                , QueryObservableCollection<T> result
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
                , int? maxRec = null
                , bool retrieveCount = false) where T : BaseClass, new() {
            if (result == null) {
                throw new Exception(EvviRel.AppBase.MApplication.Translate( "DefineResultList", "Please define list to store result to."));
            }
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskTypeId", taskTypeId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Until this callback runs, the method does not touch result. It runs once per
            // delivery of onResult.
            request.onResult += (Query.QueryResult qRes) => {
                if (result.Init(qRes)) {
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Returns a configured request without a handler. A caller that runs it with execute must
        /// subscribe to onResult first to see any rows.
        /// </summary>
        public static Query.QueryRequest GetQueryRequest(
            int taskTypeId
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskTypeId", taskTypeId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return request;
        }
    }

    /// <summary xml:lang="en">
    /// 	Fetch fulfilled data for pdf report
    /// </summary>
    public class QrFulfilledPDFReport : BaseClass {
        /// <summary>
        /// Query ID for the fulfilled-report lookup, keyed by a task id, at SQL version 1.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.task.QrFulfilledPDFReport";
        private const int QuerySqlVersion = 1;
        public virtual string CreateUser { get { return Deserializer.String(GetField("CreateUser")); } set { SetField("CreateUser", value); } }
        /// <summary>
        /// Unlike the other properties, CreationDt casts the raw field directly to DateTime? with
        /// no Deserializer helper. Null gives null and a boxed DateTime converts, but any other
        /// stored type throws InvalidCastException.
        /// </summary>
        public virtual DateTime? CreationDt { get { return (DateTime?)GetField("CreationDt"); } set { SetField("CreationDt", value); } }
        public virtual string Description { get { return Deserializer.String(GetField("Description")); } set { SetField("Description", value); } }
        public virtual int ReportId { get { return Deserializer.Int(GetField("ReportId")); } set { SetField("ReportId", value); } }
        public virtual string ReportName { get { return Deserializer.String(GetField("ReportName")); } set { SetField("ReportName", value); } }
        public virtual string HID { get { return Deserializer.String(GetField("HID")); } set { SetField("HID", value); } }

        /// <summary>
        /// Raw asynchronous execution keyed by taskId; as in the other classes, no record limit is
        /// set here.
        /// </summary>
        public static void Execute(
                int taskId
                , Query.QueryExecutionCompletedEventHandler handler = null
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
                bool retrieveCount = false
        ) {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            request.RetrieveCount = retrieveCount;
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Single fetch for one task id. When several rows match, the fixed MaxRecord of 2 caps the
        /// request before ParseSingleResult&lt;T&gt; sees the result.
        /// </summary>
        public static T GetSingleSynchronous<T>(
                int taskId
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
                , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        /// <summary>
        /// Blocking list fetch of the rows for taskId, parsed into QueryList&lt;T&gt;; T can be any
        /// BaseClass with a parameterless constructor.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            int taskId
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            // NumRecordFetch is the fallback limit, and maxRec overrides it in either direction.
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            var qRes = request.executeSync();
            return ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Cancellable overload, with the token as the second positional argument right after
        /// taskId.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(
            int taskId
            , System.Threading.CancellationToken? ct
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) where T : BaseClass, new() {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // Blocks like the overload above, but hands ct to executeSync.
            var qRes = request.executeSync(ct);
            return ParseResultList<T>(qRes);
        }

        /// <summary>
        /// Loads rows into result once the query completes. A null result throws a plain Exception
        /// with a translated message before any request is built.
        /// </summary>
        public static void GetListAsychrounous<T>(
                int taskId
                , QueryObservableCollection<T> result
                , System.Collections.Generic.List<string> whereClause = null
                , System.Collections.Generic.List<string> orderByClause = null
                , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
                , int? maxRec = null
                , bool retrieveCount = false) where T : BaseClass, new() {
            if (result == null) {
                throw new Exception(EvviRel.AppBase.MApplication.Translate( "DefineResultList", "Please define list to store result to."));
            }
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Subscribed before execute so the callback is attached when the result arrives. It
            // adds rows only if Init accepts the result.
            request.onResult += (Query.QueryResult qRes) => {
                if (result.Init(qRes)) {
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // RowCount from the result goes to LoadingComplete after the collection has
                    // been notified.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Builds but does not run the request. MaxRecord, RetrieveCount and the extra clauses are
        /// set as in GetListSynchrounous, and no handler is attached.
        /// </summary>
        public static Query.QueryRequest GetQueryRequest(
            int taskId
            , System.Collections.Generic.List<string> whereClause = null
            , System.Collections.Generic.List<string> orderByClause = null
            , System.Collections.Generic.Dictionary<string, object> additionalParameter = null
            , int? maxRec = null
            , bool retrieveCount = false
            ) {
            var request = new Query.QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskId", taskId);
            if (additionalParameter != null) {
                foreach (var kvp in additionalParameter) {
                    request.AddParameter(kvp.Key, kvp.Value);
                }
            }
            request.MaxRecord = maxRec ?? NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return request;
        }
    }

}
