/*
 * Wraps three query definitions as row classes derived from MOT.Sql.BaseClass, each with typed
 * properties that read result columns through GetField and write them through SetField. Each class
 * pairs a query name with an SQL version number. Its static methods build a MOT.Query.QueryRequest
 * in nearly the same way: set QueryID and SqlVersion, add parameters, then set the row limit, the
 * extra WHERE and ORDER BY lists and the count flag. The request is then started with execute,
 * which hands a QueryResult to an onResult subscriber, or run with executeSync, whose result is
 * parsed into one T or a QueryList<T>. GetQueryRequest returns the request without running it. The
 * first two queries take a taskWorkId parameter; the third takes only caller-supplied parameters.
 */
namespace MOT.Sql.task.sync {
    /// <summary>
    /// Row type and call surface for the entries query. Every property is virtual and keyed by its
    /// column name. The class has the implicit public parameterless constructor, so it meets the
    /// BaseClass, new() constraint and can itself be the T of the fetch methods below.
    /// </summary>
    public class QrFulfilledEntries : global::MOT.Sql.BaseClass {
        /// <summary>
        /// Every request built by this class carries this string as QueryID, so this value is the
        /// only tie between the class and the query it runs.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrFulfilledEntries";

        /// <summary>
        /// Sent as SqlVersion alongside the query name on each request. Each class in this
        /// namespace sends its own constant, never another class's.
        /// </summary>
        private const int QuerySqlVersion = 1;

        /// <summary>
        /// Each getter passes the raw object from GetField through the Deserializer helper for the
        /// property's type, and each setter stores the value under the same key. The string key is
        /// the only link between a property and its column, so renaming a property does not rename
        /// the key.
        /// </summary>
        public virtual global::System.String Category {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("Category"));
            }
            set {
                this.SetField("Category", value);
            }
        }

        /// <summary>
        /// Same string pattern as Category. FieldName and FieldValue are two separate keys, and
        /// each is read and written on its own.
        /// </summary>
        public virtual global::System.String FieldName {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("FieldName"));
            }
            set {
                this.SetField("FieldName", value);
            }
        }

        public virtual global::System.String FieldValue {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("FieldValue"));
            }
            set {
                this.SetField("FieldValue", value);
            }
        }

        /// <summary>
        /// Read with Deserializer.Int into a non-nullable int. This differs from Sequence and
        /// SubSequence below, which go through NullableInt and are typed int?.
        /// </summary>
        public virtual global::System.Int32 master_id {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("master_id"));
            }
            set {
                this.SetField("master_id", value);
            }
        }

        /// <summary>
        /// A non-nullable int, read like master_id. The report and report-entries classes also
        /// expose this column under the same key.
        /// </summary>
        public virtual global::System.Int32 ReportId {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("ReportId"));
            }
            set {
                this.SetField("ReportId", value);
            }
        }

        /// <summary>
        /// Typed int?, so a row with no sequence value stays distinct from a row whose sequence is
        /// 0.
        /// </summary>
        public virtual global::System.Int32? Sequence {
            get {
                return global::MOT.Query.Deserializer.NullableInt(this.GetField("Sequence"));
            }
            set {
                this.SetField("Sequence", value);
            }
        }

        /// <summary>
        /// Same nullable handling as Sequence, under its own key. Code that compares or sorts by
        /// these two values has to handle null.
        /// </summary>
        public virtual global::System.Int32? SubSequence {
            get {
                return global::MOT.Query.Deserializer.NullableInt(this.GetField("SubSequence"));
            }
            set {
                this.SetField("SubSequence", value);
            }
        }

        /// <summary>
        /// A non-nullable int read through Deserializer.Int, like master_id and ReportId.
        /// </summary>
        public virtual global::System.Int32 TaskAllocId {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("TaskAllocId"));
            }
            set {
                this.SetField("TaskAllocId", value);
            }
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        public static void Execute(global::System.Nullable<global::System.Int32> taskWorkId, global::MOT.Query.QueryExecutionCompletedEventHandler handler = null, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Boolean retrieveCount = false) {
            // Returns nothing, so results reach the caller only through handler. With the default
            // null handler, the += below subscribes nothing and the query runs with no listener.
            // Unlike the fetch methods, Execute never sets MaxRecord, so the request keeps
            // whatever limit a new QueryRequest starts with.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledEntries.QuerySqlVersion;
            // No null check is made, so a null taskWorkId goes to AddParameter like any other
            // value, even though the summary calls it mandatory.
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            queryRequest.RetrieveCount = retrieveCount;
            // Caller parameters are appended after taskWorkId in dictionary enumeration order. A
            // key equal to "taskWorkId" reaches AddParameter a second time, and AddParameter
            // decides which value the request keeps.
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // The default null for whereClause and orderByClause is assigned unchanged. No empty
            // list is put in its place.
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            // The handler is subscribed before execute is called, so it is in place before the
            // request can raise onResult.
            queryRequest.onResult += handler;
            queryRequest.execute();
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>A single result of type T or null</returns>
        public static T GetSingleSynchronous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // Runs the query with executeSync and returns what ParseSingleResult makes of the
            // result. There is no handler and no cancellation token, so the caller waits until the
            // result is back.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledEntries.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // The limit is fixed at two rows, not taken from NumRecordFetch, and no parameter
            // changes it. If the clauses match 40 rows, at most 2 are requested for
            // ParseSingleResult to work from.
            queryRequest.MaxRecord = 2;
            queryRequest.RetrieveCount = retrieveCount;
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            return global::MOT.Sql.BaseClass.ParseSingleResult<T>(queryRequest.executeSync());
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>ch.evvirel.mlogistics.core.CoreCollection.QueryList with the result of type T</returns>
        public static global::ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // Builds the same request as GetSingleSynchronous, except for the row limit, and
            // parses the synchronous result into a QueryList<T> through ParseResultList.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledEntries.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // NumRecordFetch, inherited from BaseClass, is used only when maxRec is null. For
            // example, maxRec 50 gives MaxRecord 50, and maxRec null gives NumRecordFetch. Because
            // ?? tests only for null, a maxRec of 0 is passed on as 0.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            return global::MOT.Sql.BaseClass.ParseResultList<T>(queryRequest.executeSync());
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>ch.evvirel.mlogistics.core.CoreCollection.QueryList with the result of type T</returns>
        public static global::ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Threading.CancellationToken? ct, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // Differs from the overload above only in forwarding ct to executeSync. ct comes
            // second and has no default, so a call that names just taskWorkId binds to the
            // overload above. Passing a CancellationToken value in second position selects this
            // one.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledEntries.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            // executeSync receives the nullable token as given. Cancellation behavior is left to
            // executeSync.
            return global::MOT.Sql.BaseClass.ParseResultList<T>(queryRequest.executeSync(ct));
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        public static void GetListAsychrounous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // The null check runs before any request is built, so a missing list fails at call
            // time rather than inside the result callback. The message is looked up through
            // Translate by key, with English fallback text.
            if ((result == null)) {
                throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            // The request is built the same way as in the synchronous list fetch. Only the
            // delivery path differs.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledEntries.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // Same limit rule as the synchronous list fetch: maxRec when non-null, otherwise
            // NumRecordFetch.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.RetrieveCount = retrieveCount;
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            // The delegate captures result and fills it when onResult fires. The method returns
            // right after execute, so the list should not be treated as complete until
            // LoadingComplete has been called on it.
            queryRequest.onResult += delegate (global::MOT.Query.QueryResult qRes) {
                // Rows are added only when Init accepts the result. When Init returns false, the
                // loop, the notification and LoadingComplete are all skipped.
                if (result.Init(qRes)) {
                    // CollectionChangedActive is cleared for the whole loop and set again before
                    // the single NotifyCollectionChanged call, so the notify step always runs with
                    // the flag back on. Reordering these steps changes what listeners are told.
                    result.CollectionChangedActive = false;
                    // getNext moves to the next row and ends the loop when it returns false.
                    // ParseResult<T> reads the row getNext has just reached.
                    while (qRes.getNext()) {
                        result.Add(global::MOT.Sql.BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // LoadingComplete receives qRes.RowCount, a value taken from the result object
                    // rather than from counting the rows added in the loop.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // No handler other than the delegate above is subscribed, so the filled result
            // collection is the only output.
            queryRequest.execute();
        }

        /// <summary>Get the query request for query [MOT.Sql.task.sync.QrFulfilledEntries].</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>MOT.Query.QueryRequest filled with the query informations</returns>
        public static global::MOT.Query.QueryRequest GetQueryRequest(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) {
            // Builds the same request as GetListSynchrounous but neither subscribes a handler nor
            // runs it. The caller attaches onResult and calls execute, or calls executeSync,
            // itself.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledEntries.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // The returned request already carries the limit, clauses and count flag. The caller
            // can still change any of them before running it.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            return queryRequest;
        }
    }

    /// <summary>
    /// Row type for the report-level query, with status, template, form, user and document columns.
    /// It takes the same taskWorkId parameter as QrFulfilledEntries, and its methods match that
    /// class's apart from the query name and version they send.
    /// </summary>
    public class QrFulfilledReport : global::MOT.Sql.BaseClass {
        /// <summary>
        /// Written into QueryID by every method of this class. It is independent of the other two
        /// classes' names.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrFulfilledReport";

        /// <summary>
        /// This class sends version 2 as SqlVersion on each request it builds.
        /// </summary>
        private const int QuerySqlVersion = 2;

        /// <summary>
        /// CreateUser, FirstName, LastName and UserName are each read through Deserializer.String
        /// under their own key.
        /// </summary>
        public virtual global::System.String CreateUser {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("CreateUser"));
            }
            set {
                this.SetField("CreateUser", value);
            }
        }

        /// <summary>
        /// Unlike the other properties, this getter casts the field object straight to DateTime?
        /// instead of using a Deserializer helper. A null field gives null and a boxed DateTime
        /// gives its value, but any other stored type makes the cast throw InvalidCastException.
        /// </summary>
        public virtual global::System.Nullable<global::System.DateTime> CreationDt {
            get {
                return ((global::System.Nullable<global::System.DateTime>)(this.GetField("CreationDt")));
            }
            set {
                this.SetField("CreationDt", value);
            }
        }

        /// <summary>
        /// DestinationStatus, Report_Status, SourceStatus and Status are four separate keys, each
        /// read with Deserializer.Int into a non-nullable int. Nothing in this class relates them
        /// to one another.
        /// </summary>
        public virtual global::System.Int32 DestinationStatus {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("DestinationStatus"));
            }
            set {
                this.SetField("DestinationStatus", value);
            }
        }

        /// <summary>
        /// Read through Deserializer.Boolean into a non-nullable bool.
        /// </summary>
        public virtual global::System.Boolean DocumentAvailable {
            get {
                return global::MOT.Query.Deserializer.Boolean(this.GetField("DocumentAvailable"));
            }
            set {
                this.SetField("DocumentAvailable", value);
            }
        }

        /// <summary>
        /// Links the fulfilled report to its report template on the task.
        /// </summary>
        public virtual global::System.Int32 EntityTemplReportTemplId {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("EntityTemplReportTemplId"));
            }
            set {
                this.SetField("EntityTemplReportTemplId", value);
            }
        }

        public virtual global::System.String FirstName {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("FirstName"));
            }
            set {
                this.SetField("FirstName", value);
            }
        }

        /// <summary>
        /// Typed int?, so a report without a form value reads as null rather than 0.
        /// </summary>
        public virtual global::System.Int32? FormId {
            get {
                return global::MOT.Query.Deserializer.NullableInt(this.GetField("FormId"));
            }
            set {
                this.SetField("FormId", value);
            }
        }

        public virtual global::System.String LastName {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("LastName"));
            }
            set {
                this.SetField("LastName", value);
            }
        }

        /// <summary>
        /// Same key and int reading as master_id in QrFulfilledEntries. Rows of both queries can be
        /// compared on it.
        /// </summary>
        public virtual global::System.Int32 master_id {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("master_id"));
            }
            set {
                this.SetField("master_id", value);
            }
        }

        public virtual global::System.Int32 Report_Status {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("Report_Status"));
            }
            set {
                this.SetField("Report_Status", value);
            }
        }

        public virtual global::System.Int32 ReportId {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("ReportId"));
            }
            set {
                this.SetField("ReportId", value);
            }
        }

        public virtual global::System.String ReportName {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("ReportName"));
            }
            set {
                this.SetField("ReportName", value);
            }
        }

        public virtual global::System.Int32 ReportType {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("ReportType"));
            }
            set {
                this.SetField("ReportType", value);
            }
        }

        public virtual global::System.Int32 SourceStatus {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("SourceStatus"));
            }
            set {
                this.SetField("SourceStatus", value);
            }
        }

        public virtual global::System.Int32 Status {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("Status"));
            }
            set {
                this.SetField("Status", value);
            }
        }

        public virtual global::System.Int32 TaskAllocId {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("TaskAllocId"));
            }
            set {
                this.SetField("TaskAllocId", value);
            }
        }

        public virtual global::System.String UserName {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("UserName"));
            }
            set {
                this.SetField("UserName", value);
            }
        }

        /// <summary>
        /// Read as a string through the same helper as the name columns above.
        /// </summary>
        public virtual global::System.String HID {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("HID"));
            }
            set {
                this.SetField("HID", value);
            }
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReport] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        public static void Execute(global::System.Nullable<global::System.Int32> taskWorkId, global::MOT.Query.QueryExecutionCompletedEventHandler handler = null, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Boolean retrieveCount = false) {
            // Starts the report query and returns at once. Rows reach the caller only through
            // handler, and no row limit is set here.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReport.Queryname;
            queryRequest.SqlVersion = QrFulfilledReport.QuerySqlVersion;
            // taskWorkId is added before any caller parameter. A duplicate key in
            // additionalParameter reaches AddParameter after it.
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            queryRequest.RetrieveCount = retrieveCount;
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            // Subscribed before execute so the handler is in place when the result is raised. A
            // null handler leaves the result with no listener.
            queryRequest.onResult += handler;
            queryRequest.execute();
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReport] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>A single result of type T or null</returns>
        public static T GetSingleSynchronous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // Synchronous single-report fetch that returns ParseSingleResult's output for the
            // result of executeSync.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReport.Queryname;
            queryRequest.SqlVersion = QrFulfilledReport.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // Fixed at two rows, as in QrFulfilledEntries. There is no maxRec parameter on this
            // method.
            queryRequest.MaxRecord = 2;
            queryRequest.RetrieveCount = retrieveCount;
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            return global::MOT.Sql.BaseClass.ParseSingleResult<T>(queryRequest.executeSync());
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReport] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>ch.evvirel.mlogistics.core.CoreCollection.QueryList with the result of type T</returns>
        public static global::ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // List fetch of report rows, parsed by ParseResultList into a QueryList<T>.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReport.Queryname;
            queryRequest.SqlVersion = QrFulfilledReport.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // maxRec when non-null, otherwise the inherited NumRecordFetch. For example, maxRec 10
            // requests at most 10 reports.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            return global::MOT.Sql.BaseClass.ParseResultList<T>(queryRequest.executeSync());
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReport] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>ch.evvirel.mlogistics.core.CoreCollection.QueryList with the result of type T</returns>
        public static global::ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Threading.CancellationToken? ct, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // Forwards ct to executeSync and is otherwise the same as the overload above. Overload
            // choice depends on a CancellationToken being passed second.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReport.Queryname;
            queryRequest.SqlVersion = QrFulfilledReport.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            return global::MOT.Sql.BaseClass.ParseResultList<T>(queryRequest.executeSync(ct));
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReport] to initialize result as MOT.Query.QueryResult.</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        public static void GetListAsychrounous<T>(global::System.Nullable<global::System.Int32> taskWorkId, global::ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // Rejects a null result before anything is built or sent, using the same translated
            // message as QrFulfilledEntries.
            if ((result == null)) {
                throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReport.Queryname;
            queryRequest.SqlVersion = QrFulfilledReport.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // Same limit rule as the other list fetches of this class.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.RetrieveCount = retrieveCount;
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            // The captured result is filled only when the query answers. The method itself returns
            // after execute.
            queryRequest.onResult += delegate (global::MOT.Query.QueryResult qRes) {
                // When Init returns false, no rows are added and LoadingComplete is not called.
                if (result.Init(qRes)) {
                    // Notifications stay off while rows are added, and NotifyCollectionChanged
                    // runs once after the flag is back on.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(global::MOT.Sql.BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called last, with the row count the result object reports.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            queryRequest.execute();
        }

        /// <summary>Get the query request for query [MOT.Sql.task.sync.QrFulfilledReport].</summary>
        /// <param name="taskWorkId"> (mandatory)</param>
        /// <returns>MOT.Query.QueryRequest filled with the query informations</returns>
        public static global::MOT.Query.QueryRequest GetQueryRequest(global::System.Nullable<global::System.Int32> taskWorkId, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) {
            // Returns the report request unsent, with the limit, clauses and count flag already
            // set, for the caller to run.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReport.Queryname;
            queryRequest.SqlVersion = QrFulfilledReport.QuerySqlVersion;
            queryRequest.AddParameter("taskWorkId", taskWorkId);
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            return queryRequest;
        }
    }

    /// <summary>
    /// Row type that combines report columns with the entry columns of QrFulfilledEntries. Its
    /// query takes no taskWorkId, so each method builds the request only from additionalParameter,
    /// the clauses and the limit. Its GetListAsychrounous is an instance method, unlike the static
    /// ones of the other two classes, so an object of this class is needed to call it.
    /// </summary>
    public class QrFulfilledReportEntries : global::MOT.Sql.BaseClass {
        private const string Queryname = "MOT.Sql.task.sync.QrFulfilledReportEntries";

        /// <summary>
        /// This class sends version 0 as SqlVersion.
        /// </summary>
        private const int QuerySqlVersion = 0;

        public virtual global::System.String Category {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("Category"));
            }
            set {
                this.SetField("Category", value);
            }
        }

        /// <summary>
        /// Cast directly to DateTime?, as in QrFulfilledReport. A null field gives null, a boxed
        /// DateTime gives its value, and any other type throws InvalidCastException.
        /// </summary>
        public virtual global::System.Nullable<global::System.DateTime> CreationDt {
            get {
                return ((global::System.Nullable<global::System.DateTime>)(this.GetField("CreationDt")));
            }
            set {
                this.SetField("CreationDt", value);
            }
        }

        /// <summary>
        /// DestinationStatus, SourceStatus and ReportType are read with Deserializer.Int into
        /// non-nullable ints, as in the report class.
        /// </summary>
        public virtual global::System.Int32 DestinationStatus {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("DestinationStatus"));
            }
            set {
                this.SetField("DestinationStatus", value);
            }
        }

        public virtual global::System.String FieldName {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("FieldName"));
            }
            set {
                this.SetField("FieldName", value);
            }
        }

        public virtual global::System.String FieldValue {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("FieldValue"));
            }
            set {
                this.SetField("FieldValue", value);
            }
        }

        public virtual global::System.Int32 master_id {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("master_id"));
            }
            set {
                this.SetField("master_id", value);
            }
        }

        public virtual global::System.Int32 ReportId {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("ReportId"));
            }
            set {
                this.SetField("ReportId", value);
            }
        }

        public virtual global::System.String ReportName {
            get {
                return global::MOT.Query.Deserializer.String(this.GetField("ReportName"));
            }
            set {
                this.SetField("ReportName", value);
            }
        }

        public virtual global::System.Int32 ReportType {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("ReportType"));
            }
            set {
                this.SetField("ReportType", value);
            }
        }

        /// <summary>
        /// Sequence and SubSequence are int? here too, so a missing value stays distinct from 0.
        /// </summary>
        public virtual global::System.Int32? Sequence {
            get {
                return global::MOT.Query.Deserializer.NullableInt(this.GetField("Sequence"));
            }
            set {
                this.SetField("Sequence", value);
            }
        }

        public virtual global::System.Int32 SourceStatus {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("SourceStatus"));
            }
            set {
                this.SetField("SourceStatus", value);
            }
        }

        public virtual global::System.Int32? SubSequence {
            get {
                return global::MOT.Query.Deserializer.NullableInt(this.GetField("SubSequence"));
            }
            set {
                this.SetField("SubSequence", value);
            }
        }

        public virtual global::System.Int32 TaskAllocId {
            get {
                return global::MOT.Query.Deserializer.Int(this.GetField("TaskAllocId"));
            }
            set {
                this.SetField("TaskAllocId", value);
            }
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReportEntries] to initialize result as MOT.Query.QueryResult.</summary>
        public static void Execute(global::MOT.Query.QueryExecutionCompletedEventHandler handler = null, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Boolean retrieveCount = false) {
            // No fixed parameter is added. With additionalParameter null, this method gives the
            // request no parameters at all.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReportEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledReportEntries.QuerySqlVersion;
            queryRequest.RetrieveCount = retrieveCount;
            // Every parameter this query receives comes from this dictionary, in its enumeration
            // order.
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            // Subscribed before execute. With the default null handler, nothing is subscribed.
            queryRequest.onResult += handler;
            queryRequest.execute();
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReportEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <returns>A single result of type T or null</returns>
        public static T GetSingleSynchronous<T>(global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // Synchronous single-row fetch with no required argument. A call with no arguments
            // runs the query with no parameters and no extra clauses.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReportEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledReportEntries.QuerySqlVersion;
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // The fetch is capped at two rows regardless of how many match.
            queryRequest.MaxRecord = 2;
            queryRequest.RetrieveCount = retrieveCount;
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            return global::MOT.Sql.BaseClass.ParseSingleResult<T>(queryRequest.executeSync());
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReportEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <returns>ch.evvirel.mlogistics.core.CoreCollection.QueryList with the result of type T</returns>
        public static global::ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // A call with no arguments binds to this overload, and the limit falls back to
            // NumRecordFetch.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReportEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledReportEntries.QuerySqlVersion;
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // For example, maxRec 25 sets MaxRecord 25, and maxRec null uses NumRecordFetch.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            return global::MOT.Sql.BaseClass.ParseResultList<T>(queryRequest.executeSync());
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReportEntries] to initialize result as MOT.Query.QueryResult.</summary>
        /// <returns>ch.evvirel.mlogistics.core.CoreCollection.QueryList with the result of type T</returns>
        public static global::ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(global::System.Threading.CancellationToken? ct, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // ct is the first and only required parameter. Passing a CancellationToken value
            // selects this overload, while a call with no arguments selects the one above.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReportEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledReportEntries.QuerySqlVersion;
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            // The token is forwarded to executeSync, which handles any cancellation.
            return global::MOT.Sql.BaseClass.ParseResultList<T>(queryRequest.executeSync(ct));
        }

        /// <summary>Execute the query [MOT.Sql.task.sync.QrFulfilledReportEntries] to initialize result as MOT.Query.QueryResult.</summary>
        public void GetListAsychrounous<T>(global::ch.evvirel.mlogistics.core.QueryObservableCollection<T> result = null, global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) where T : global::MOT.Sql.BaseClass, new() {
            // result has a null default, yet the callback below calls result.Init when the query
            // answers, so a collection has to be passed for the rows to be stored.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReportEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledReportEntries.QuerySqlVersion;
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // Same limit rule as the list fetches above.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.RetrieveCount = retrieveCount;
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            // This callback adds rows without changing CollectionChangedActive and without calling
            // NotifyCollectionChanged. After the loop it calls only LoadingComplete.
            queryRequest.onResult += delegate (global::MOT.Query.QueryResult qRes) {
                // Rows are added only when Init accepts the result. Otherwise LoadingComplete is
                // skipped.
                if (result.Init(qRes)) {
                    while (qRes.getNext()) {
                        result.Add(global::MOT.Sql.BaseClass.ParseResult<T>(qRes));
                    }
                    // LoadingComplete receives the row count from the result object, not from the
                    // loop.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // Returns immediately after starting the request. The collection is filled later,
            // inside the callback.
            queryRequest.execute();
        }

        /// <summary>Get the query request for query [MOT.Sql.task.sync.QrFulfilledReportEntries].</summary>
        /// <returns>MOT.Query.QueryRequest filled with the query informations</returns>
        public static global::MOT.Query.QueryRequest GetQueryRequest(global::System.Collections.Generic.List<global::System.String> whereClause = null, global::System.Collections.Generic.List<global::System.String> orderByClause = null, global::System.Collections.Generic.Dictionary<global::System.String, global::System.Object> additionalParameter = null, global::System.Nullable<global::System.Int32> maxRec = null, global::System.Boolean retrieveCount = false) {
            // Builds the parameterless request with its limit, clauses and count flag, and returns
            // it unsent and without a handler.
            global::MOT.Query.QueryRequest queryRequest = new global::MOT.Query.QueryRequest();
            queryRequest.QueryID = QrFulfilledReportEntries.Queryname;
            queryRequest.SqlVersion = QrFulfilledReportEntries.QuerySqlVersion;
            if ((additionalParameter != null)) {
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Object> item in additionalParameter) {
                    queryRequest.AddParameter(item.Key, item.Value);
                }
            }
            // maxRec when non-null, otherwise NumRecordFetch. The caller can still change
            // MaxRecord on the returned request.
            queryRequest.MaxRecord = (maxRec ?? NumRecordFetch);
            queryRequest.AdditionalClause = whereClause;
            queryRequest.AdditionalOrder = orderByClause;
            queryRequest.RetrieveCount = retrieveCount;
            return queryRequest;
        }
    }
}
