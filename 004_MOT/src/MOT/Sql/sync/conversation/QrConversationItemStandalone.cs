/*
 * Wraps the server query named in Queryname. Each instance exposes one result row with the same
 * typed columns as QrConversationItem, and the class offers the same five ways to run the query.
 * Every request carries two fixed parameters, lastSyncDt and then the conversationIds array,
 * followed by the caller's extra parameters, optional where and order-by fragments, a row cap and
 * the count flag. Execute and GetListAsychrounous start the query and deliver rows through
 * onResult, the synchronous methods block on executeSync and parse rows into T, and
 * GetQueryRequest returns the request without running it. There are no ITEM_TYPE constants and no
 * read or type flags here.
 */
namespace MOT.Sql.sync.conversation
{
    //default imports for all
    using MOT.Query;
    using MOT.Messaging;
    using EvviRel.AppBase;
    using ch.evvirel.mlogistics.core;

    using System;
    using System.Threading;
    using System.Collections.Generic;

    /**
        Managed code for query : QrConversationItemStandalone.
        SQL version: 1
        Generated on : 2021-06-09 11:26:12

    **/

    //class
    public class QrConversationItemStandalone : BaseClass, IConversationItem
    {
        //query info
        private const string Queryname = "MOT.Sql.sync.conversation.QrConversationItemStandalone";
        /// <summary>
        /// Sent with Queryname on every request, so all builders below address the same query at
        /// the same version.
        /// </summary>
        private const int QuerySqlVersion = 1;

        // column properties

        public virtual String FromName
        {
            // Each property reads and writes its column through the string name. A typo in that
            // name silently targets a different field instead of failing at compile time.
            get { return Deserializer.String(GetField("FromName")); }
            set { SetField("FromName", value); }
        }
        public virtual Int64 master_id
        {
            get { return Deserializer.Long(GetField("master_id")); }
            set { SetField("master_id", value); }
        }
        public virtual String ProfileName
        {
            get { return Deserializer.String(GetField("ProfileName")); }
            set { SetField("ProfileName", value); }
        }
        public virtual DateTime CREATE_DT
        {
            // The plain unboxing cast throws if the stored value is null or not a DateTime.
            // UPDATE_DT behaves the same way, so both columns are expected to be filled.
            get { return (DateTime)GetField("CREATE_DT"); }
            set { SetField("CREATE_DT", value); }
        }
        public virtual Int32 FEEDBACK
        {
            get { return Deserializer.Int(GetField("FEEDBACK")); }
            set { SetField("FEEDBACK", value); }
        }
        public virtual Int32 FEEDBACK_USER
        {
            get { return Deserializer.Int(GetField("FEEDBACK_USER")); }
            set { SetField("FEEDBACK_USER", value); }
        }
        public virtual Int32 FROM_CID
        {
            get { return Deserializer.Int(GetField("FROM_CID")); }
            set { SetField("FROM_CID", value); }
        }
        public virtual Int64 FROM_ID
        {
            get { return Deserializer.Long(GetField("FROM_ID")); }
            set { SetField("FROM_ID", value); }
        }
        public virtual Int64 ID
        {
            get { return Deserializer.Long(GetField("ID")); }
            set { SetField("ID", value); }
        }
        public virtual Int32 ITEM_TYPE
        {
            get { return Deserializer.Int(GetField("ITEM_TYPE")); }
            set { SetField("ITEM_TYPE", value); }
        }
        public virtual DateTime? LAST_FEEDBACK_CHANGE_DT
        {
            // With the nullable cast, a missing value returns null where the CREATE_DT and
            // UPDATE_DT getters would throw.
            get { return (DateTime?)GetField("LAST_FEEDBACK_CHANGE_DT"); }
            set { SetField("LAST_FEEDBACK_CHANGE_DT", value); }
        }
        public virtual String LAST_FEEDBACK_CHANGE_USER
        {
            get { return Deserializer.String(GetField("LAST_FEEDBACK_CHANGE_USER")); }
            set { SetField("LAST_FEEDBACK_CHANGE_USER", value); }
        }
        public virtual String MESSAGE_TEXT
        {
            get { return Deserializer.String(GetField("MESSAGE_TEXT")); }
            set { SetField("MESSAGE_TEXT", value); }
        }
        public virtual Int32 STATUS
        {
            get { return Deserializer.Int(GetField("STATUS")); }
            set { SetField("STATUS", value); }
        }
        public virtual DateTime UPDATE_DT
        {
            get { return (DateTime)GetField("UPDATE_DT"); }
            set { SetField("UPDATE_DT", value); }
        }

        // query execution methods

        /// <summary>
        ///  This executes the query QrConversationItemStandalone as an asynchronous request.
        /// </summary>
        
        public static void Execute(DateTime lastSyncDt,Int64[] conversationIds,
            QueryExecutionCompletedEventHandler handler = null,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String,Object> additionalParameter = null,            
            bool retrieveCount = false)
        {
            // No MaxRecord is assigned in this async variant, so the row cap is whatever the new
            // QueryRequest starts with.
            QueryRequest qr = new QueryRequest() { QueryID = Queryname, SqlVersion = QuerySqlVersion };
            qr.AddParameter("lastSyncDt", lastSyncDt );
            // The whole array is passed as one parameter value, as given. Nothing here checks it
            // for null or emptiness.
            qr.AddParameter("conversationIds", conversationIds);            
            qr.RetrieveCount = retrieveCount;
            
           		if(additionalParameter != null)
			{
				foreach (var kvp in additionalParameter)
				{
					// Extra parameters follow both fixed ones. A key named lastSyncDt or
					// conversationIds makes AddParameter run again with that name.
					qr.AddParameter(kvp.Key, kvp.Value );
				}
			}			
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;            
            // With a null handler, += leaves the event unchanged, so the query runs with nothing
            // listening.
            qr.onResult += handler;
            // Control returns right after the request starts. Results reach the handler only when
            // onResult fires.
            qr.execute();
        }

        /// <summary>
        ///  This executes the query QrConversationItemStandalone as an synchronous request, and retrieve only single result.
        /// </summary>
        public static T GetSingleSynchronous<T>(DateTime lastSyncDt,Int64[] conversationIds,
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String,Object> additionalParameter = null,            
            bool retrieveCount = false) where T : BaseClass, new() // class definition can be used for all constructor
        {                       
            QueryRequest qr = new QueryRequest() { QueryID = Queryname, SqlVersion = QuerySqlVersion };
            qr.AddParameter("lastSyncDt", lastSyncDt);
            qr.AddParameter("conversationIds", conversationIds);
           		if(additionalParameter != null)
			{
				foreach (var kvp in additionalParameter )
				{
					 qr.AddParameter(kvp.Key, kvp.Value );
				}
			}			
            // The fetch is hard-capped at two rows, and ParseSingleResult reduces that result to
            // one T. The method has no maxRec parameter to change the cap.
            qr.MaxRecord = 2;
                        		
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The caller's thread waits in executeSync until the result is returned and parsed.
            return ParseSingleResult<T>(qr.executeSync());
        }

        /// <summary>
        ///  This executes the query QrConversationItemStandalone as an synchronous request, but retrieve multiple rows of result.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt,Int64[] conversationIds, 
            List<String> whereClause = null, 
            List<String> orderByClause = null, 
            Dictionary<String,Object> additionalParameter = null, 
            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() // class definition can be used for all constructor
        {            
            QueryRequest qr = new QueryRequest() { QueryID = Queryname, SqlVersion = QuerySqlVersion };
            qr.AddParameter("lastSyncDt", lastSyncDt);
            qr.AddParameter("conversationIds", conversationIds);
           		if(additionalParameter != null) 
			{
				foreach (var kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}			
            // Without maxRec the shared NumRecordFetch applies. For example, maxRec 20 sets
            // MaxRecord to 20, and maxRec 0 is sent as 0.
            qr.MaxRecord = (maxRec == null) ? NumRecordFetch : maxRec.Value;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qr.executeSync());
        }

        /// <summary>
        ///  This executes the query QrConversationItemStandalone as an synchronous request, but retrieve multiple rows of result, but cancellable.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(DateTime lastSyncDt,Int64[] conversationIds, CancellationToken? ct, 
            List<String> whereClause = null, 
            List<String> orderByClause = null, 
            Dictionary<String,Object> additionalParameter = null, 
            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() // class definition can be used for all constructor
        {
            QueryRequest qr = new QueryRequest() { QueryID = Queryname, SqlVersion = QuerySqlVersion };            
            qr.AddParameter("lastSyncDt", lastSyncDt);
            qr.AddParameter("conversationIds", conversationIds);
           		if(additionalParameter != null) 
			{
				foreach (var kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}			 
            qr.MaxRecord = (maxRec == null) ? NumRecordFetch : maxRec.Value;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // Same steps as the overload above, except the nullable token is handed to
            // executeSync, which decides what cancellation does.
            return ParseResultList<T>(qr.executeSync(ct));
        }

        /// <summary>
        ///  This executes the query QrConversationItemStandalone as an asynchronous request, retrieve multiple rows of result into provided IResultSet.
        /// </summary>
        public static void GetListAsychrounous<T>(DateTime lastSyncDt,Int64[] conversationIds, QueryObservableCollection<T> result, 
            List<String> whereClause = null, 
            List<String> orderByClause = null, 
            Dictionary<String,Object> additionalParameter = null, 
            int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() // class definition can be used for all constructor
        {
            // Rejecting a null target here, before anything is sent, makes the error surface on
            // the caller's thread instead of inside the callback.
            if (result == null)
            {
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
             }

            QueryRequest qr = new QueryRequest() { QueryID = Queryname, SqlVersion = QuerySqlVersion }; 
            qr.AddParameter("lastSyncDt", lastSyncDt);
            qr.AddParameter("conversationIds", conversationIds);
                        		if(additionalParameter != null)
			{
				foreach (var kvp in additionalParameter)
				{
					qr.AddParameter(kvp.Key, kvp.Value);
				}
			}
                        qr.MaxRecord = (maxRec == null) ? NumRecordFetch : maxRec.Value;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The callback closes over result, which is filled in only after execute has returned
            // control to the caller.
            qr.onResult += (qRes) =>
            {
                // If Init returns false, the callback does nothing more: no rows are added and
                // LoadingComplete is skipped.
                if (result.Init(qRes))
                {
                    // Per-row change events are muted while the loop adds rows. They are turned
                    // back on before NotifyCollectionChanged so that the single notification is
                    // actually raised.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called once, after all rows are added and listeners notified, with the
                    // result's RowCount.
                    result.LoadingComplete(qRes.RowCount);
                }                
            };
            qr.execute();
            return;
        }

        /// <summary>
        /// Export Query Request
        /// </summary>

        public static QueryRequest GetQueryRequest(DateTime lastSyncDt,Int64[] conversationIds,            
            List<String> whereClause = null,
            List<String> orderByClause = null,
            Dictionary<String, Object> additionalParameter = null,
            int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest qr = new QueryRequest() { QueryID = Queryname, SqlVersion = QuerySqlVersion };
            // Both fixed parameters are added in the same order as in the other builders, ahead of
            // the caller's extras.
            qr.AddParameter("lastSyncDt", lastSyncDt);		qr.AddParameter("conversationIds", conversationIds);			
            if (additionalParameter != null)
            {
                foreach (var kvp in additionalParameter)
                {
                    qr.AddParameter(kvp.Key, kvp.Value);
                }
            }
            qr.MaxRecord = (maxRec == null) ? NumRecordFetch : maxRec.Value;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The request goes back unsent and has no onResult handler, so the caller must run it
            // and consume its result.
            return qr;
        } 

    }
}
