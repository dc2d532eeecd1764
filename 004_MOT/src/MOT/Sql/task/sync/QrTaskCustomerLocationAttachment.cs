namespace MOT.Sql.task.sync
{

    /// <summary>
    /// Describes one server query, identified by Queryname and QuerySqlVersion, and the columns of
    /// its rows. The column set is the same as in QrTaskCustomerAttachment, but requests go under
    /// this class's own query identifier.
    /// </summary>
    public class QrTaskCustomerLocationAttachment : BaseClass
	{
        //Identification of query and its version
        private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskCustomerLocationAttachment";
        /// <summary>
        /// Every request from this class sends this pair. Changing either value makes every method
        /// ask the server for a different query definition.
        /// </summary>
        private const int QuerySqlVersion = 0;
        
        #region Properties

        /// <summary>
        /// Columns returned by query
        /// </summary>

		public virtual int ClientQueryStreamCid
        {
            // The field name string must match the column name exactly. The Deserializer call
            // turns the raw field value into an int.
            get { return MOT.Query.Deserializer.Int(GetField("ClientQueryStreamCid")); }
            set { SetField("ClientQueryStreamCid", value); }
        }

		public virtual string Comments
        {
            get { return MOT.Query.Deserializer.String(GetField("Comments")); }
            set { SetField("Comments", value); }
        }

		public virtual string CreatedBy
        {
            get { return MOT.Query.Deserializer.String(GetField("CreatedBy")); }
            set { SetField("CreatedBy", value); }
        }

		/// <summary>
		/// The getter and setter use the same literal. If the two drift apart, a value that is set
		/// is never read back.
		/// </summary>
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

		public virtual string Name
        {
            get { return MOT.Query.Deserializer.String(GetField("Name")); }
            set { SetField("Name", value); }
        }

		public virtual int OwnerCid
        {
            get { return MOT.Query.Deserializer.Int(GetField("OwnerCid")); }
            set { SetField("OwnerCid", value); }
        }

		public virtual int OwnerId
        {
            get { return MOT.Query.Deserializer.Int(GetField("OwnerId")); }
            set { SetField("OwnerId", value); }
        }

		public virtual string PathURL
        {
            get { return MOT.Query.Deserializer.String(GetField("PathURL")); }
            set { SetField("PathURL", value); }
        }

		/// <summary>
		/// The raw value goes through Deserializer.Boolean rather than a cast, so the getter does
		/// not depend on the exact runtime type the result carries.
		/// </summary>
		public virtual bool Printable
        {
            get { return MOT.Query.Deserializer.Boolean(GetField("Printable")); }
            set { SetField("Printable", value); }
        }

		public virtual int Size
        {
            get { return MOT.Query.Deserializer.Int(GetField("Size")); }
            set { SetField("Size", value); }
        }

		public virtual int Type
        {
            get { return MOT.Query.Deserializer.Int(GetField("Type")); }
            set { SetField("Type", value); }
        }

		public virtual string TypeName
        {
            get { return MOT.Query.Deserializer.String(GetField("TypeName")); }
            set { SetField("TypeName", value); }
        }

		public virtual string HID
        {
            get { return MOT.Query.Deserializer.String(GetField("HID")); }
            set { SetField("HID", value); }
        }

        #endregion
        /// <summary>
        /// The false argument makes the compiler issue only a warning, so existing callers still
        /// build.
        /// </summary>
        [System.Obsolete("Use the asynchronous method instead to prevent interruption of user-input.", false)]
        public static void Execute(
            MOT.Query.QueryExecutionCompletedEventHandler handler = null,
            System.Collections.Generic.List<string> whereClause = null,
            System.Collections.Generic.List<string> orderByClause = null,
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
            bool retrieveCount = false
        )
        {
            // No MaxRecord is set here, unlike the list methods. The row limit is whatever a new
            // QueryRequest carries by default.
            MOT.Query.QueryRequest q = new MOT.Query.QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            q.RetrieveCount = retrieveCount;
            // A null dictionary means no extra parameters. Each key is sent once, because
            // dictionary keys are unique.
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> param in additionalParameter)
                    q.AddParameter(param.Key, param.Value);
            }
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            // With a null handler, += adds nothing, so the query still runs but no caller sees the
            // result.
            q.onResult += handler;
            q.execute();
        }
        
        /// <summary>
        /// Run query on server and parse first item to object instance. If Result is empty null will be returned
        /// </summary>
        /// <param name="whereClause">Used to define query filter. Use exactly the same as LINQ query.</param>
        /// <param name="orderByClause">Used to sort result. Use exactly the same as LINQ query.</param>
        /// <param name="additionalParameter">Parameters not derived of query condition but used by client e.g. date for pivot table generation.</param>
        /// <returns>Instance of the result object.</returns>
        public static T GetSingleSynchronous<T>
        (
            System.Collections.Generic.List<string> whereClause = null,
            System.Collections.Generic.List<string> orderByClause = null,
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
            bool retrieveCount = false
        ) where T : BaseClass, new()
        {
            // This blocks the calling thread until executeSync returns.
            MOT.Query.QueryRequest q = new MOT.Query.QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> param in additionalParameter)
                    q.AddParameter(param.Key, param.Value);
            }
            // The request asks for at most two rows. ParseSingleResult receives only those two,
            // whatever the filter would match.
            q.MaxRecord = 2;
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            // The summary says an empty result yields null. Callers must check for null before
            // using the returned object.
            return BaseClass.ParseSingleResult<T>(q.executeSync());
        }
        
        /// <summary>
        /// Run query on server and parse result to QueryList instance.
        /// </summary>
        /// <param name="whereClause">Used to define query filter. Use exactly the same as LINQ query.</param>
        /// <param name="orderByClause">Used to sort result. Use exactly the same as LINQ query.</param>
        /// <param name="additionalParameter">Parameters not derived of query condition but used by client e.g. date for pivot table generation.</param>
        /// <param name="maxRec">Maximum record imported to client. Do not overload number with huge number to start with to prevent timeout.</param>
        /// <returns>Instance of the result list.</returns>
        [System.Obsolete("Use the asynchronous method instead to prevent interruption of user-input.", false)]
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>
        (
            System.Collections.Generic.List<string> whereClause = null,
            System.Collections.Generic.List<string> orderByClause = null,
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
            int? maxRec = null,
            bool retrieveCount = false
        ) where T : BaseClass, new()
        {
            MOT.Query.QueryRequest q = new MOT.Query.QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> param in additionalParameter)
                    q.AddParameter(param.Key, param.Value);
            }
            // Only a null maxRec falls back to the inherited NumRecordFetch. An explicit 0 or
            // negative value is sent unchanged. For example, maxRec = 50 sends 50, and maxRec =
            // null sends NumRecordFetch.
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            q.RetrieveCount = retrieveCount;
            return BaseClass.ParseResultList<T>(q.executeSync());
        }
        
		/// <summary>
		/// Run query on server and parse result to QueryList instance.
		/// </summary>
		/// <param name="whereClause">Used to define query filter. Use exactly the same as LINQ query.</param>
		/// <param name="orderByClause">Used to sort result. Use exactly the same as LINQ query.</param>
		/// <param name="additionalParameter">Parameters not derived of query condition but used by client e.g. date for pivot table generation.</param>
		/// <param name="maxRec">Maximum record imported to client. Do not overload number with huge number to start with to prevent timeout.</param>
		/// <returns>Instance of the result list.</returns>
		public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>
		(
			System.Threading.CancellationToken? ct,
			System.Collections.Generic.List<string> whereClause = null,
			System.Collections.Generic.List<string> orderByClause = null,
			System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
			int? maxRec = null,
			bool retrieveCount = false
		) where T : BaseClass, new()
		{
			// This is the same as the overload above, except the optional token is passed to
			// executeSync so a caller can abandon the blocking call. This overload carries no
			// Obsolete attribute.
			MOT.Query.QueryRequest q = new MOT.Query.QueryRequest();
			q.QueryID = Queryname;
			q.SqlVersion = QuerySqlVersion;
			if (additionalParameter != null)
			{
				foreach (System.Collections.Generic.KeyValuePair<string, object> param in additionalParameter)
					q.AddParameter(param.Key, param.Value);
			}
			q.MaxRecord = maxRec ?? NumRecordFetch;
			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;
			// The nullable token is forwarded as is. Passing null means no token reaches
			// executeSync.
			return BaseClass.ParseResultList<T>(q.executeSync(ct));
		}
		
        /// <summary>
        /// Asynchronous method to get a list of result. Notify subscribers.
        /// </summary>
        /// <param name="result">Pointer to the list where new result has to be added to.</param>
        /// <param name="whereClause">Used to define query filter. Use exactly the same as LINQ query.</param>
        /// <param name="orderByClause">Used to sort result. Use exactly the same as LINQ query.</param>
        /// <param name="additionalParameter">Parameters not derived of query condition but used by client e.g. date for pivot table generation.</param>
        /// <param name="maxRec">Maximum record imported to client. Do not overload number with huge number to start with to prevent timeout.</param>
        public static void GetListAsychrounous<T>
        (
            ch.evvirel.mlogistics.core.QueryObservableCollection<T> result,
            System.Collections.Generic.List<string> whereClause = null,
            System.Collections.Generic.List<string> orderByClause = null,
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
            int? maxRec = null,
            bool retrieveCount = false
        ) where T : BaseClass, new()
        {
        
            // The target list is checked before any request is built, so a missing list fails at
            // once instead of inside the callback.
            if (result == null)
                throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
                
            MOT.Query.QueryRequest q = new MOT.Query.QueryRequest();
            q.QueryID = Queryname;
            q.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> param in additionalParameter)
                    q.AddParameter(param.Key, param.Value);
            }
            // As in the blocking list methods, a null maxRec falls back to NumRecordFetch.
            q.MaxRecord = maxRec ?? NumRecordFetch;
            q.RetrieveCount = retrieveCount;
            q.AdditionalClause = whereClause;
            q.AdditionalOrder = orderByClause;
            // The callback captures result. Rows are added to the list the caller passed in, not
            // to a new one.
            q.onResult += delegate (MOT.Query.QueryResult qRes)
            {
                // Rows are added only when Init accepts the result. Otherwise the list is left
                // untouched and LoadingComplete is not called.
                if (result.Init(qRes))
                {
                    // Change notifications are suppressed while rows are added one by one.
                    // Subscribers then get a single notification afterwards instead of one per
                    // row.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    // The flag is restored before NotifyCollectionChanged is raised, so that
                    // notification is not itself suppressed.
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // RowCount is reported after all rows are added and subscribers have been
                    // notified.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            // execute returns without waiting. The list fills only when onResult fires.
            q.execute();
        }

        /// <summary>
        /// Makes a preprepared querre you can alsways add additional params or clauses
        /// </summary>
        /// <param name="whereClause">Used to define query filter. Use exactly the same as LINQ query.</param>
        /// <param name="orderByClause">Used to sort result. Use exactly the same as LINQ query.</param>
        /// <param name="additionalParameter">Parameters not derived of query condition but used by client e.g. date for pivot table generation.</param>
        /// <param name="maxRec">Maximum record imported to client. Do not overload number with huge number to start with to prevent timeout.</param>
        public static MOT.Query.QueryRequest GetQueryRequest
        (
            System.Collections.Generic.List<string> whereClause = null,
            System.Collections.Generic.List<string> orderByClause = null,
            System.Collections.Generic.Dictionary<string, object> additionalParameter = null,
            int? maxRec = null,
            bool retrieveCount = false
        ){
            // The request is returned unexecuted, and no onResult handler is attached. The caller
            // may add parameters or clauses and must run it itself.
            MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> param in additionalParameter)
                    qr.AddParameter(param.Key, param.Value);
            }
            // Null falls back to NumRecordFetch, the same as the list methods, so running this
            // request unchanged uses the same limit.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return qr;
        }
    }
}
