/*
 * Runs one named server query that takes a single timestamp parameter, and maps each returned row
 * to an ID and an UPDATE_DT value. Every entry point builds its own QueryRequest in the same
 * order: query name, SQL version, the timestamp, any caller parameters, then where and order
 * clauses. The entry points differ only in how the request is run. Execute and GetListAsychrounous
 * start it with execute() and a result callback. GetSingleSynchronous and both GetListSynchrounous
 * overloads block on executeSync and hand the rows to the inherited parse helpers. GetQueryRequest
 * returns the request without running it. Calls share nothing except the two constants.
 */
using EvviRel.AppBase;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MOT.Sql.sync.conversation
{
    /// <summary>
    /// Category: QrClosedConversation
    /// Try to load all closed conversation
    /// </summary> 

    public class QrClosedConversation : BaseClass
    {
        /// <summary>
        /// Each property reads and writes the inherited field store under the column alias string,
        /// so that key, not the property name, decides which column is used and must match the
        /// query's select list.
        /// </summary>
        public virtual long ID // ALIAS:ID
        {
            // The stored value goes through Deserializer.Long rather than a cast, so converting
            // whatever type the row delivered is left to that helper.
            get { return Deserializer.Long(GetField("ID")); }
            set { SetField("ID", value); }
        }
        
        public virtual DateTime UPDATE_DT // ALIAS:UPDATE_DT
        {
            // Unlike ID, this getter unboxes directly, so the field must hold a boxed DateTime; a
            // null or differently typed value throws at the cast.
            get { return (DateTime)GetField("UPDATE_DT"); }
            set { SetField("UPDATE_DT", value); }
        }

        /// <summary>
        /// Together with QuerySqlVersion this selects the query definition; every method below
        /// copies both into each request it builds.
        /// </summary>
        private const string Queryname = "MOT.Sql.sync.conversation.QrClosedConversation";
        private const int QuerySqlVersion = 2;

        /// <summary>
        /// Executes the QrClosedConversation query (asynchrounous)
        /// </summary>   
        /// <param name="lastClosedConvSyncDt">Parameter 'ConversationContract.lastClosedConvSyncDt'</param>
        /// 
        /// <param name="additionalParameter"> Additional query filter parameters, added to the Query Select as Parameter</param>
        /// <param name="whereClause"> Additional query filter clauses, added at position AdditionalWhereClause</param>
        /// <param name="orderByClause"> Additional order by clauses, added at the end</param>
        /// <param name="retrieveCount"> Add RowCount as extra column to result</param>
        /// <param name="handler">Handler called when loading data is completed.</param>      
        public static void Execute(System.DateTime lastClosedConvSyncDt, MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // A new request is built for each call, so concurrent calls do not share request
            // state.
            QueryRequest q = new QueryRequest();            
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;

            // The fixed timestamp is added first, so any caller-supplied parameters are added
            // after it.
            q.AddParameter("lastClosedConvSyncDt", lastClosedConvSyncDt);
            q.RetrieveCount = retrieveCount;
            // A null dictionary adds nothing; otherwise entries are added in the dictionary's
            // enumeration order.
            if (additionalParameter != null)
            {
                foreach(KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }
            // The lists are assigned as given, null included. Execute sets no MaxRecord, so this
            // path keeps whatever row limit QueryRequest starts with.
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            // The handler is attached before execute() so it is in place whenever the result event
            // fires. Adding a null delegate with += is a no-op, so with the default argument the
            // result reaches no caller code.
            q.onResult += handler;
            q.execute();
        }

        /// <summary>
        /// Get a datamodel object by Executing the QrClosedConversation query (synchrounous)
        /// </summary> 
        /// <param name="lastClosedConvSyncDt">Parameter 'ConversationContract.lastClosedConvSyncDt'</param>
        public static T GetSingleSynchronous<T>(System.DateTime lastClosedConvSyncDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {            
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastClosedConvSyncDt", lastClosedConvSyncDt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }

            // Asking for two rows lets ParseSingleResult receive a second match if one exists,
            // which a limit of one would hide.
            q.MaxRecord = 2; // Probe a second record
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;

             
            // Blocks the calling thread until the result arrives; turning the row into T is done
            // by the inherited ParseSingleResult.
            return ParseSingleResult<T>(q.executeSync());
        }

        /// <summary>
        /// Get a List object by Executing the QrClosedConversation query (synchrounous)         
        /// </summary>      
        /// <param name="lastClosedConvSyncDt">Parameter 'ConversationContract.lastClosedConvSyncDt'</param>
        public static QueryList<T> GetListSynchrounous<T>(System.DateTime lastClosedConvSyncDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastClosedConvSyncDt", lastClosedConvSyncDt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }

            // A null maxRec falls back to the inherited NumRecordFetch. For example, maxRec 50
            // gives MaxRecord 50, while maxRec 0 is kept as 0 rather than using the fallback.
            q.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;

             
            // Blocks until the result arrives and builds the QueryList<T> through the inherited
            // ParseResultList.
            return ParseResultList<T>(q.executeSync());
        }

        /// <summary>
        /// Get a List object by Executing the QrClosedConversation query (synchrounous)         
        /// </summary>      
        /// <param name="lastClosedConvSyncDt">Parameter 'ConversationContract.lastClosedConvSyncDt'</param>
        public static QueryList<T> GetListSynchrounous<T>(System.DateTime lastClosedConvSyncDt, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Builds the same request as the overload above; the only difference is that the
            // cancellation token is passed to executeSync.
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastClosedConvSyncDt", lastClosedConvSyncDt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }

            q.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;


            // The token is nullable and is forwarded unchanged.
            return ParseResultList<T>(q.executeSync(ct));
        }


        /// <summary>
        /// Get a List object by Executing the QrClosedConversation query (asynchrounous)         
        /// </summary>
        /// <param name="lastClosedConvSyncDt">Parameter 'ConversationContract.lastClosedConvSyncDt'</param>
        /// <param name="result"> !Must be initialized! QrClosedConversation datamodel, that is used to get data from  QrClosedConversation query. Already populated QueryObservableCollection will be reset!</param>
        public static void GetListAsychrounous<T>(System.DateTime lastClosedConvSyncDt, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so a missing target collection fails at once
            // rather than inside the callback after the query has run.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastClosedConvSyncDt", lastClosedConvSyncDt);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }

            q.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
             
            // The anonymous handler captures result, so the collection is filled when the query
            // completes, which can be after this method has returned.
            q.onResult += delegate( QueryResult qRes)
            {
                // Rows are added only if Init accepts the result. When it returns false, no rows
                // are added and neither NotifyCollectionChanged nor LoadingComplete is called.
                if (result.Init(qRes))
                {
                    // Change notification is turned off for the bulk add and restored before a
                    // single NotifyCollectionChanged call, so listeners see one change for the
                    // whole batch rather than one per row.
                    result.CollectionChangedActive = false;            
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called last, once all rows are in, with the RowCount taken from the result.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // Starts the query and returns without waiting for the rows.
            q.execute(); 
        }


        /// <summary>
        /// Return the Query Request object which can be used to execute the QrClosedConversation query explicitly          
        /// </summary>
        /// <param name="lastClosedConvSyncDt">Parameter 'ConversationContract.lastClosedConvSyncDt'</param>
        public static QueryRequest GetQueryRequest(System.DateTime lastClosedConvSyncDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Builds the same request as the list methods, including the NumRecordFetch fallback,
            // but attaches no handler and does not run it. The caller must subscribe to onResult
            // and call execute, or call executeSync.
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastClosedConvSyncDt", lastClosedConvSyncDt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }

            q.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;

            return q;
        }
    } 
}
