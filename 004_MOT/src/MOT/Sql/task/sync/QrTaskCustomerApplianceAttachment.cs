//#################################################################
//
//                           MOT.Sql.task.sync.QrTaskCustomerApplianceAttachment
//
//#################################################################

using MOT;
using MOT.Query;
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
    /// <summary>
    /// Typed row for one named server query. Each property reads its column from the inherited
    /// field store through GetField and converts it with a Deserializer method. The static methods
    /// build a QueryRequest for that query and then either run it or return it.
    /// </summary>
    public class QrTaskCustomerApplianceAttachment : BaseClass
    {
        /// <summary>
        /// Identifier assigned to QueryID in every request this class builds. It must match the
        /// name under which the executing side knows the query.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrTaskCustomerApplianceAttachment";
        /// <summary>
        /// Sent as SqlVersion together with QueryID in every request built here.
        /// </summary>
        private const int QuerySqlVersion = 0;

        /// <summary>
        /// Every property uses the same pattern. The getter converts the raw field with the
        /// Deserializer method that matches the property type, and the setter stores the value
        /// under the same key. The key string must therefore be identical in both accessors.
        /// </summary>
        public virtual int ClientQueryStreamCid { get { return Deserializer.Int(GetField("ClientQueryStreamCid")); } set { SetField("ClientQueryStreamCid", value); } }
        public virtual string Comments { get { return Deserializer.String(GetField("Comments")); } set { SetField("Comments", value); } }
        public virtual string CreatedBy { get { return Deserializer.String(GetField("CreatedBy")); } set { SetField("CreatedBy", value); } }
        public virtual int Id { get { return Deserializer.Int(GetField("Id")); } set { SetField("Id", value); } }
        public virtual int master_id { get { return Deserializer.Int(GetField("master_id")); } set { SetField("master_id", value); } }
        public virtual string Name { get { return Deserializer.String(GetField("Name")); } set { SetField("Name", value); } }
        public virtual int OwnerCid { get { return Deserializer.Int(GetField("OwnerCid")); } set { SetField("OwnerCid", value); } }
        public virtual int OwnerId { get { return Deserializer.Int(GetField("OwnerId")); } set { SetField("OwnerId", value); } }
        public virtual string PathURL { get { return Deserializer.String(GetField("PathURL")); } set { SetField("PathURL", value); } }
        /// <summary>
        /// Read through Deserializer.Boolean rather than by a direct cast, like the other
        /// value-typed columns here.
        /// </summary>
        public virtual bool Printable { get { return Deserializer.Boolean(GetField("Printable")); } set { SetField("Printable", value); } }
        public virtual int Size { get { return Deserializer.Int(GetField("Size")); } set { SetField("Size", value); } }
        public virtual int Type { get { return Deserializer.Int(GetField("Type")); } set { SetField("Type", value); } }
        public virtual string TypeName { get { return Deserializer.String(GetField("TypeName")); } set { SetField("TypeName", value); } }
        public virtual string HID { get { return Deserializer.String(GetField("HID")); } set { SetField("HID", value); } }

        /// <summary>
        /// Starts the query without waiting for it. Results reach the caller only through handler,
        /// which is attached to onResult before execute is called. MaxRecord is never set here, so
        /// the request keeps its own default limit instead of NumRecordFetch. Adding a null handler
        /// leaves the event unchanged.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            qR.RetrieveCount = retrieveCount;
            // Each dictionary entry becomes a named query parameter. A null dictionary adds none.
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.onResult += handler;
            qR.execute();
        }

        /// <summary>
        /// Runs the query synchronously, blocking until it returns. The result is passed to the
        /// inherited ParseSingleResult to produce one T.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            // Two rows are enough to tell a single match from several. A filter that matches seven
            // rows still transfers only two.
            qR.MaxRecord = 2;//use 2 to check for 1
            qR.RetrieveCount = retrieveCount;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;

            return ParseSingleResult<T>(qR.executeSync());
        }

        /// <summary>
        /// Blocking list fetch. ParseResultList turns the complete result into a QueryList of T.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qR = new QueryRequest();
            qR.QueryID = Queryname;
            qR.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
                foreach (var kvp in additionalParameter)
                    qR.AddParameter(kvp.Key, kvp.Value);
            // A null maxRec falls back to the inherited NumRecordFetch. Passing 20 caps the fetch
            // at 20 rows.
            qR.MaxRecord = maxRec ?? NumRecordFetch;
            qR.AdditionalClause = whereClause;
            qR.AdditionalOrder = orderByClause;
            qR.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qR.executeSync());
        }

        /// <summary>
        /// Identical to the overload above, except that the optional cancellation token is passed
        /// on to executeSync.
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
        /// Fills a collection owned by the caller once the asynchronous query answers. The method
        /// returns as soon as the query has been started, not when rows arrive.
        /// </summary>
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // This check runs before any request is built, so a missing target fails immediately
            // instead of inside the result callback.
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
            // The callback captures result. Rows are added only when result.Init accepts the
            // answer; otherwise the collection is left alone.
            qR.onResult += (qRes) =>
            {
                if (result.Init(qRes))
                {
                    // Change events stay switched off while rows are appended one at a time.
                    result.CollectionChangedActive = false;
                    // getNext advances through the rows, and each row is turned into a new T by
                    // ParseResult.
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    // Events are switched back on before the single collection-wide notification
                    // is raised.
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    //call is added as the add routine does not call any event (performance!). So result.NotifyCollectionChanged(); triggers the notification of changed.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qR.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods but neither attaches a handler nor executes
        /// it. Both steps are left to the caller.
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
