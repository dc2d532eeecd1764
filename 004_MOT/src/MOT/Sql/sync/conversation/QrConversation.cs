/*
 * Runs a second named server query that takes two timestamps, and maps each returned row to a set
 * of typed properties. The class also implements IConversation, so parsed rows can be passed
 * wherever that interface is expected. Each entry point builds its own QueryRequest in the same
 * order: query name, SQL version, lastConvSyncDt, lastConvItemSyncDt, caller parameters, extra
 * where and order clauses, and, except in Execute, a row limit. Execute and GetListAsychrounous
 * start the request with execute() and a result callback. GetSingleSynchronous and both
 * GetListSynchrounous overloads block on executeSync and parse the rows, and GetQueryRequest
 * returns the request unrun. Calls share nothing except the two constants.
 */
using EvviRel.AppBase;
using MOT.Query;
using MOT.Messaging;
using ch.evvirel.mlogistics.core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MOT.Sql.sync.conversation
{
    /// <summary>
    /// Category: QrConversation
    /// Try to load last 5 closed and all not closed conversations
    /// </summary> 

    public class QrConversation : BaseClass, IConversation
    {
        /// <summary>
        /// Every property keys the inherited field store by its alias string, so the key, not the
        /// property name, decides which column is read. Both must stay in step with the query's
        /// select list.
        /// </summary>
        public virtual string FromName // ALIAS:FromName
        {
            get { return Deserializer.String(GetField("FromName")); }
            set { SetField("FromName", value); }
        }
        
        public virtual string ToName // ALIAS:ToName
        {
            get { return Deserializer.String(GetField("ToName")); }
            set { SetField("ToName", value); }
        }
        
        /// <summary>
        /// Integer columns go through Deserializer.Int, so converting the row's value is left to
        /// that helper rather than to a cast.
        /// </summary>
        public virtual int CONVERSATION_TYPE // ALIAS:CONVERSATION_TYPE
        {
            get { return Deserializer.Int(GetField("CONVERSATION_TYPE")); }
            set { SetField("CONVERSATION_TYPE", value); }
        }
        
        /// <summary>
        /// CREATE_DT is unboxed directly, so the field must hold a boxed DateTime; a null value
        /// throws at the cast.
        /// </summary>
        public virtual DateTime CREATE_DT // ALIAS:CREATE_DT
        {
            get { return (DateTime)GetField("CREATE_DT"); }
            set { SetField("CREATE_DT", value); }
        }
        
        /// <summary>
        /// ENTITY_CID and ENTITY_ID are read through the Nullable helpers, so a row without them
        /// yields null instead of a number.
        /// </summary>
        public virtual int? ENTITY_CID // ALIAS:ENTITY_CID
        {
            get { return Deserializer.NullableInt(GetField("ENTITY_CID")); }
            set { SetField("ENTITY_CID", value); }
        }
        
        public virtual long? ENTITY_ID // ALIAS:ENTITY_ID
        {
            get { return Deserializer.NullableLong(GetField("ENTITY_ID")); }
            set { SetField("ENTITY_ID", value); }
        }
        
        /// <summary>
        /// FROM_CID/FROM_ID and TO_CID/TO_ID are each read as an int and a long with no nullable
        /// form, unlike ENTITY_CID and ENTITY_ID.
        /// </summary>
        public virtual int FROM_CID // ALIAS:FROM_CID
        {
            get { return Deserializer.Int(GetField("FROM_CID")); }
            set { SetField("FROM_CID", value); }
        }
        
        public virtual long FROM_ID // ALIAS:FROM_ID
        {
            get { return Deserializer.Long(GetField("FROM_ID")); }
            set { SetField("FROM_ID", value); }
        }
        
        public virtual long ID // ALIAS:ID
        {
            get { return Deserializer.Long(GetField("ID")); }
            set { SetField("ID", value); }
        }
        
        /// <summary>
        /// The cast to DateTime? returns null for a null field, but any other non-DateTime value
        /// still throws at the cast.
        /// </summary>
        public virtual DateTime? MAX_ITEM_UPDATE_DT // ALIAS:MAX_ITEM_UPDATE_DT
        {
            get { return (DateTime?)GetField("MAX_ITEM_UPDATE_DT"); }
            set { SetField("MAX_ITEM_UPDATE_DT", value); }
        }
        
        public virtual int STATUS // ALIAS:STATUS
        {
            get { return Deserializer.Int(GetField("STATUS")); }
            set { SetField("STATUS", value); }
        }
        
        public virtual int TO_CID // ALIAS:TO_CID
        {
            get { return Deserializer.Int(GetField("TO_CID")); }
            set { SetField("TO_CID", value); }
        }
        
        public virtual long TO_ID // ALIAS:TO_ID
        {
            get { return Deserializer.Long(GetField("TO_ID")); }
            set { SetField("TO_ID", value); }
        }
        
        public virtual int UNREAD_MSG_COUNTER // ALIAS:UNREAD_MSG_COUNTER
        {
            get { return Deserializer.Int(GetField("UNREAD_MSG_COUNTER")); }
            set { SetField("UNREAD_MSG_COUNTER", value); }
        }
        
        /// <summary>
        /// UPDATE_DT uses the same direct unboxing as CREATE_DT, so a non-null DateTime must be
        /// present.
        /// </summary>
        public virtual DateTime UPDATE_DT // ALIAS:UPDATE_DT
        {
            get { return (DateTime)GetField("UPDATE_DT"); }
            set { SetField("UPDATE_DT", value); }
        }

        /// <summary>
        /// Query name and SQL version together select the query definition; every method below sets
        /// both on each request it builds.
        /// </summary>
        private const string Queryname = "MOT.Sql.sync.conversation.QrConversation";
        private const int QuerySqlVersion = 1;

        /// <summary>
        /// Executes the QrConversation query (asynchrounous)
        /// </summary>   
        /// <param name="lastConvSyncDt">Parameter 'ConversationContract.lastConvSyncDt'</param>
        /// <param name="lastConvItemSyncDt">Parameter 'IConversation.LastConvItemSyncDt'</param>
        /// 
        /// <param name="additionalParameter"> Additional query filter parameters, added to the Query Select as Parameter</param>
        /// <param name="whereClause"> Additional query filter clauses, added at position AdditionalWhereClause</param>
        /// <param name="orderByClause"> Additional order by clauses, added at the end</param>
        /// <param name="retrieveCount"> Add RowCount as extra column to result</param>
        /// <param name="handler">Handler called when loading data is completed.</param>      
        public static void Execute(System.DateTime lastConvSyncDt, System.DateTime lastConvItemSyncDt, MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            QueryRequest q = new QueryRequest();            
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;

            // Both timestamps are always sent, in this order, before any caller parameters.
            q.AddParameter("lastConvSyncDt", lastConvSyncDt);
            q.AddParameter("lastConvItemSyncDt", lastConvItemSyncDt);
            q.RetrieveCount = retrieveCount;
            // A null additionalParameter adds nothing; otherwise each entry is added in
            // enumeration order after the two fixed timestamps.
            if (additionalParameter != null)
            {
                foreach(KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }
            // Where and order lists are assigned as given, null included. Execute sets no
            // MaxRecord, so its request keeps whatever limit QueryRequest starts with.
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            // The handler is subscribed before execute() so it is attached whenever the result is
            // raised. With handler left null, the += adds nothing and the result reaches no caller
            // code.
            q.onResult += handler;
            q.execute();
        }

        /// <summary>
        /// Get a datamodel object by Executing the QrConversation query (synchrounous)
        /// </summary> 
        /// <param name="lastConvSyncDt">Parameter 'ConversationContract.lastConvSyncDt'</param>
        /// <param name="lastConvItemSyncDt">Parameter 'IConversation.LastConvItemSyncDt'</param>
        public static T GetSingleSynchronous<T>(System.DateTime lastConvSyncDt, System.DateTime lastConvItemSyncDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {            
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastConvSyncDt", lastConvSyncDt);
            q.AddParameter("lastConvItemSyncDt", lastConvItemSyncDt);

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
        /// Get a List object by Executing the QrConversation query (synchrounous)         
        /// </summary>      
        /// <param name="lastConvSyncDt">Parameter 'ConversationContract.lastConvSyncDt'</param>
        /// <param name="lastConvItemSyncDt">Parameter 'IConversation.LastConvItemSyncDt'</param>
        public static QueryList<T> GetListSynchrounous<T>(System.DateTime lastConvSyncDt, System.DateTime lastConvItemSyncDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastConvSyncDt", lastConvSyncDt);
            q.AddParameter("lastConvItemSyncDt", lastConvItemSyncDt);

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> e in additionalParameter)
                {
                    q.AddParameter(e.Key, e.Value);
                }
            }

            // A null maxRec falls back to the inherited NumRecordFetch. For example, maxRec 20
            // gives MaxRecord 20, and maxRec 0 is kept as 0 rather than using the fallback.
            q.MaxRecord = maxRec != null ? (int)maxRec : NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;

             
            // Blocks until the result arrives and builds the QueryList<T> through the inherited
            // ParseResultList.
            return ParseResultList<T>(q.executeSync());
        }

        /// <summary>
        /// Get a List object by Executing the QrConversation query (synchrounous)         
        /// </summary>      
        /// <param name="lastConvSyncDt">Parameter 'ConversationContract.lastConvSyncDt'</param>
        /// <param name="lastConvItemSyncDt">Parameter 'IConversation.LastConvItemSyncDt'</param>
        public static QueryList<T> GetListSynchrounous<T>(System.DateTime lastConvSyncDt, System.DateTime lastConvItemSyncDt, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Builds the same request as the overload above; the only change is that the
            // cancellation token goes to executeSync.
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastConvSyncDt", lastConvSyncDt);
            q.AddParameter("lastConvItemSyncDt", lastConvItemSyncDt);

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


            // The token is nullable and is forwarded unchanged, so passing null runs the query
            // without one.
            return ParseResultList<T>(q.executeSync(ct));
        }


        /// <summary>
        /// Get a List object by Executing the QrConversation query (asynchrounous)         
        /// </summary>
        /// <param name="lastConvSyncDt">Parameter 'ConversationContract.lastConvSyncDt'</param>
        /// <param name="lastConvItemSyncDt">Parameter 'IConversation.LastConvItemSyncDt'</param>
        /// <param name="result"> !Must be initialized! QrConversation datamodel, that is used to get data from  QrConversation query. Already populated QueryObservableCollection will be reset!</param>
        public static void GetListAsychrounous<T>(System.DateTime lastConvSyncDt, System.DateTime lastConvItemSyncDt, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // The null check comes first, so a missing target collection throws before any query
            // is sent. The message comes from MApplication.Translate with the given default text.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastConvSyncDt", lastConvSyncDt);
            q.AddParameter("lastConvItemSyncDt", lastConvItemSyncDt);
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
             
            // The delegate closes over result and runs when the query completes, which may be
            // after GetListAsychrounous has returned. The caller must therefore keep and observe
            // the same collection instance.
            q.onResult += delegate( QueryResult qRes)
            {
                // Init decides whether this result is used. If it returns false, the collection
                // gets no rows, no change notification and no LoadingComplete call.
                if (result.Init(qRes))
                {
                    // Notification is suspended during the loop and switched back on before one
                    // NotifyCollectionChanged call, so observers are told once for the batch
                    // instead of once per row.
                    result.CollectionChangedActive = false;            
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called last, after the rows and the notification, with the RowCount taken
                    // from the result.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // Starts the query; the method returns without waiting for the rows.
            q.execute(); 
        }


        /// <summary>
        /// Return the Query Request object which can be used to execute the QrConversation query explicitly          
        /// </summary>
        /// <param name="lastConvSyncDt">Parameter 'ConversationContract.lastConvSyncDt'</param>
        /// <param name="lastConvItemSyncDt">Parameter 'IConversation.LastConvItemSyncDt'</param>
        public static QueryRequest GetQueryRequest(System.DateTime lastConvSyncDt, System.DateTime lastConvItemSyncDt, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Builds the same request as the list methods, including the NumRecordFetch fallback,
            // but attaches no handler and does not execute it. The caller subscribes to onResult
            // and calls execute, or calls executeSync.
            QueryRequest q = new QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.AddParameter("lastConvSyncDt", lastConvSyncDt);
            q.AddParameter("lastConvItemSyncDt", lastConvItemSyncDt);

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

            // Each call returns a new instance, so changes the caller makes to it do not affect
            // later calls.
            return q;
        }
    } 
}
