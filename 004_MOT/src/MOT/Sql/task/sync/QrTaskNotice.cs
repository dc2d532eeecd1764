/*
 * Maps one row of the task-notice query onto a record object and provides static helpers that run
 * that query. Each property is bound to a field key given as a string literal, written through
 * SetField and read back through GetField, usually converted by Deserializer. Every static helper
 * builds a new QueryRequest carrying this class's query id and SQL version, and copies in the
 * optional named parameters and the extra where and order clauses. The request is then run with a
 * completion callback, run synchronously with the rows parsed into T, or returned unsent.
 * TextFormatted adds a line-by-line view of Text, and Attachments adds a list slot.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Task;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MOT.Sql.task.sync
{
    public class QrTaskNotice : BaseClass, ITaskNotice
    {
        /* query parameter object definition */
        private const string Queryname = "MOT.Sql.task.sync.QrTaskNotice";
        /// <summary>
        /// Copied together with Queryname into every QueryRequest built below, as SqlVersion and
        /// QueryID, so the pair selects the query this class runs.
        /// </summary>
        private const int QuerySqlVersion = 0;


        /* query parameter member variable get/set method */
		public virtual string ContactName { get=>Deserializer.String(GetField("ContactName")); set=>SetField("ContactName", value); }
		public virtual string ContactPhone { get=>Deserializer.String(GetField("ContactPhone")); set=>SetField("ContactPhone", value); }
		public virtual string ContactTitle { get=>Deserializer.String(GetField("ContactTitle")); set=>SetField("ContactTitle", value); }
		/// <summary>
		/// Read through NullableInt, so a missing duration comes back as null. Id, master_id and
		/// NoticeType use Int and can never yield null.
		/// </summary>
		public virtual int? Duration { get=>Deserializer.NullableInt(GetField("Duration")); set=>SetField("Duration", value); }
		public virtual int Id { get=>Deserializer.Int(GetField("Id")); set=>SetField("Id", value); }
		public virtual int master_id { get=>Deserializer.Int(GetField("master_id")); set=>SetField("master_id", value); }
		/// <summary>
		/// Unboxed with a plain cast instead of a Deserializer call, so the stored field must be a
		/// boxed DateTime or null; any other type throws InvalidCastException on read.
		/// </summary>
		public virtual DateTime? NoticeDate { get=>(DateTime?)GetField("NoticeDate"); set=>SetField("NoticeDate", value); }
		public virtual int NoticeType { get=>Deserializer.Int(GetField("NoticeType")); set=>SetField("NoticeType", value); }
		public virtual string Text { get=>Deserializer.String(GetField("Text")); set=>SetField("Text", value); }
		public virtual string User { get=>Deserializer.String(GetField("User")); set=>SetField("User", value); }


        /// <summary>
        /// Starts the query and returns without waiting; rows reach only the handler. MaxRecord is
        /// not set here, so the QueryRequest default applies. With the default null handler nothing
        /// is subscribed to onResult.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler=null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNotice.Queryname;
            request.SqlVersion = QrTaskNotice.QuerySqlVersion;
            request.RetrieveCount = retrieveCount;


             // A null dictionary adds no parameters; otherwise each key/value pair becomes one
             // named parameter, in the dictionary's enumeration order.
             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Subscribed before execute is called, so the handler is already attached when the
            // request starts.
            request.onResult += handler;
            request.execute();
        }

        /// <summary>
        /// Blocks on executeSync and hands the result to ParseSingleResult to build one T, with
        /// where and order clauses applied as in the list helpers.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNotice.Queryname;
            request.SqlVersion = QrTaskNotice.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            // Caps the fetch at two rows. One row is the expected match, and a second is enough to
            // show that the filter matched more than one, without transferring a larger set.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            return ParseSingleResult<T>(request.executeSync());
        }

        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNotice.Queryname;
            request.SqlVersion = QrTaskNotice.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            // A null maxRec falls back to BaseClass.NumRecordFetch; any given value, even 0, is
            // used as is, e.g. maxRec 50 caps the fetch at 50 rows.
            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
        }

        /// <summary>
        /// Identical to the overload above except that ct is handed to executeSync, which is left
        /// to honour the cancellation; a null ct is passed through unchanged.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNotice.Queryname;
            request.SqlVersion = QrTaskNotice.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync(ct));
        }

        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a missing target list fails at once with a
            // translated message instead of later inside the callback.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNotice.Queryname;
            request.SqlVersion = QrTaskNotice.QuerySqlVersion;


             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // Runs when the result arrives. Init decides whether the rows are taken; when it
            // returns false, nothing is added and LoadingComplete is not called.
            request.onResult += (QueryResult qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Change notifications are switched off while rows are added one by one, then
                    // switched back on and raised once, so listeners see one update for the whole
                    // batch instead of one per row.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                        result.Add(ParseResult<T>(qRes));

                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Completion is reported only after the notification, with the row count taken
                    // from the query result.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            request.execute();
        }

        /// <summary>
        /// Builds the same request as the list helpers but neither subscribes nor executes it. The
        /// caller then attaches handlers and calls execute or executeSync.
        /// </summary>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest request = new QueryRequest();

            request.QueryID = QrTaskNotice.Queryname;
            request.SqlVersion = QrTaskNotice.QuerySqlVersion;

             if (additionalParameter != null)
                foreach (KeyValuePair<string, object> keyValuePair in additionalParameter)
                    request.AddParameter(keyValuePair.Key, keyValuePair.Value);

            request.MaxRecord =  maxRec ?? BaseClass.NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return request;
        }

        /// <summary>
        /// Splits at every single CR or LF character, so a CR LF pair leaves an empty entry:
        /// "a\r\nb" yields ["a", "", "b"]. A null Text returns null, and an empty Text gives a list
        /// holding one empty string.
        /// </summary>
        [Transient]
        public List<string> TextFormatted
        {
            get
            {
                if (Text == null)
                    return null;
                string[] splitted = Text.Split(new[] { '\r', '\n' });
                if (splitted.Length == 0)
                    return null;
                return new System.Collections.Generic.List<string>(splitted);
            }
        }

        /// <summary>
        /// Stored in the field slot like the other properties, but read with an as cast instead of
        /// a Deserializer. It returns null when GetField returns null or any object that is not a
        /// List&lt;MNoticeAttachment&gt;.
        /// </summary>
        public List<MNoticeAttachment> Attachments
        {
            get
            {
                return GetField("Attachments") as List<MNoticeAttachment>;
            }
            set
            {
                SetField("Attachments", value);
            }
        }
    }
}
