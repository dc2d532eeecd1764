namespace MOT.Sql.sync {
	/**
	 * Class for MOT.Sql.sync.QrUser
	 * @group Sql Query Data Models 
	 * 
	 */
    public class QrUser : BaseClass {
        /// <summary>
        /// The query ID is sent with every request of this class and must match the query name
        /// known to the query layer. GetQueryRequest exposes it so that application code never has
        /// to spell it out.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.sync.QrUser"; 
        private const int QuerySqlVersion = 0; 
        /// <summary>
        /// The field key must match the column name returned by the query exactly. The Deserializer
        /// turns the raw value into a bool.
        /// </summary>
        public virtual bool ClearCacheRequest {
            get {
                return MOT.Query.Deserializer.Boolean(GetField("ClearCacheRequest")); 
            }
            set {
                SetField("ClearCacheRequest", value); 
            }
        }
        /// <summary>
        /// The field key must match the column name exactly. The same key is used in
        /// QrVanstockCacheSync.
        /// </summary>
        public virtual int master_id {
            get {
                return MOT.Query.Deserializer.Int(GetField("master_id")); 
            }
            set {
                SetField("master_id", value); 
            }
        }
        /**
         * execute a query for zero, one or multiple MOT.Sql.sync.QrUser records. When a callback on the handler object is provided this calls asynchronously. 
         * @param MOT.Query.QueryExecutionCompletedEventHandler Query handler object. Specify either this or MOT.Query.QueryRequest.execute() / MOT.Query.QueryRequest.executeSync()
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         */
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null,System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, bool retrieveCount = false) {
            // MaxRecord is not set here, so the request keeps the limit QueryRequest starts with
            // instead of NumRecordFetch. A null handler leaves onResult without a subscriber.
            var qr = new MOT.Query.QueryRequest {
                QueryID = Queryname, 
                SqlVersion = QuerySqlVersion, 
                RetrieveCount = retrieveCount
            }; 
	        // The temporary parameters are added one by one to this request only. A null
	        // dictionary adds nothing, and an empty one behaves the same.
	        if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
	        // The where and order lists are handed over as references. Changing them after this
	        // call but before the query runs could change what is sent.
	        qr.AdditionalClause = whereClause; 
	        qr.AdditionalOrder = orderByClause;
            qr.onResult += handler;
            qr.execute();
        }

        /**
         * Gets a single MOT.Sql.sync.QrUser record in synchronous mode. When no object is found, null is returned. 
         * If multiple data objects are found, only the first one is returned and a warning is logged. 
         * This therefore assumes, that your query only retrieves one distinct record.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param retrieveCount Set to true to retrieve RowCount when true. 
        */
        public static T GetSingleSynchronous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            // We need to use maxrec = 2, because a value of 1 will stop after reading the first row and
            // therefore does not set eof = true when not even one record was found. 
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // With MaxRecord at 2, at most two rows are read. The second row serves only to tell
            // that more than one record matched. It is never returned.
            return ParseSingleResult<T>(qr.executeSync());
        }
        /**
         * Gets mulitple MOT.Sql.sync.QrUser records in synchronuous mode as ch.evvirel.mlogistics.core.QueryList<MOT.Sql.sync.QrUser>.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            // A null maxRec falls back to NumRecordFetch. An explicit value, including 0, is
            // passed on unchanged.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qr.executeSync());
        }

        /**
         * Gets mulitple MOT.Sql.sync.QrUser records in synchronuous mode as ch.evvirel.mlogistics.core.QueryList<MOT.Sql.sync.QrUser>.
         * @param ct Cancellation Token to stop query. must be provided from outside.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The token is passed through as given. A null token runs the query without a
            // cancellation token.
            return ParseResultList<T>(qr.executeSync(ct));
        }


        /**
         * Gets mulitple MOT.Sql.sync.QrUser records in asynchrounous mode into an ch.evvirel.mlogistics.core.QueryObservableCollection<T>. 
         * You can specify any application defined DataModel that inherits from MOT.Sql.sync.QrUser in the QueryObservableCollection.
         * @param result ch.evvirel.mlogistics.core.QueryObservableCollection<MOT.Sql.sync.QrUser> as result
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            // The check runs before any request is built, so a missing collection throws right
            // away and no query is sent. The message is looked up through Translate, with the
            // English text as the fallback.
            if (result == null) {
                throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); 
            }
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The handler is attached before execute() so that a result arriving right away is not
            // missed.
            qr.onResult += (qRes) => {
                // Rows are only added when Init accepts the result. When it returns false, nothing
                // is added, no notification is raised and LoadingComplete is never called, so a
                // caller waiting on LoadingComplete keeps waiting.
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
            qr.execute();
        }
        /**
         * For debugging purposes. Retrieves the query request object for this collection. You can modify this object and use it to call
         * qr.execute() or qr.executeSync() manually. This function is used to avoid application side knowledge of the QueryID.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static MOT.Query.QueryRequest GetQueryRequest(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The request is built exactly as the list methods build it, but it is not executed.
            // The caller decides whether to call execute() or executeSync() and may change it
            // first.
            return qr;
        }
    }

	/**
	 * Class for MOT.Sql.sync.QrUserForcePasswordChange
	 * @group Sql Query Data Models 
	 * 
	 */
    public class QrUserForcePasswordChange : BaseClass {
        /// <summary>
        /// The query ID must match the query name known to the query layer. Every method of this
        /// class sends it unchanged.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.sync.QrUserForcePasswordChange"; 
        private const int QuerySqlVersion = 0; 
        /// <summary>
        /// This is an int, not a bool. Any value the Deserializer yields is passed on as it is,
        /// with no mapping to true or false.
        /// </summary>
        public virtual int ForcePasswordChange {
            get {
                return MOT.Query.Deserializer.Int(GetField("ForcePasswordChange")); 
            }
            set {
                SetField("ForcePasswordChange", value); 
            }
        }
        /**
         * execute a query for zero, one or multiple MOT.Sql.sync.QrUserForcePasswordChange records. When a callback on the handler object is provided this calls asynchronously. 
         * @param MOT.Query.QueryExecutionCompletedEventHandler Query handler object. Specify either this or MOT.Query.QueryRequest.execute() / MOT.Query.QueryRequest.executeSync()
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         */
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null,System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, bool retrieveCount = false) {
            // MaxRecord is not set here, so the request keeps the limit QueryRequest starts with
            // instead of NumRecordFetch. A null handler leaves onResult without a subscriber.
            var qr = new MOT.Query.QueryRequest {
                QueryID = Queryname, 
                SqlVersion = QuerySqlVersion, 
                RetrieveCount = retrieveCount
            }; 
	        // The temporary parameters are added to this request only. A null dictionary adds
	        // nothing.
	        if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
	        qr.AdditionalClause = whereClause; 
	        qr.AdditionalOrder = orderByClause;
            qr.onResult += handler;
            qr.execute();
        }

        /**
         * Gets a single MOT.Sql.sync.QrUserForcePasswordChange record in synchronous mode. When no object is found, null is returned. 
         * If multiple data objects are found, only the first one is returned and a warning is logged. 
         * This therefore assumes, that your query only retrieves one distinct record.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param retrieveCount Set to true to retrieve RowCount when true. 
        */
        public static T GetSingleSynchronous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            // We need to use maxrec = 2, because a value of 1 will stop after reading the first row and
            // therefore does not set eof = true when not even one record was found. 
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // At most two rows are read. A second row only tells that the query matched more than
            // one record, and only the first one is returned.
            return ParseSingleResult<T>(qr.executeSync());
        }
        /**
         * Gets mulitple MOT.Sql.sync.QrUserForcePasswordChange records in synchronuous mode as ch.evvirel.mlogistics.core.QueryList<MOT.Sql.sync.QrUserForcePasswordChange>.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            // A null maxRec falls back to NumRecordFetch. An explicit value, including 0, is
            // passed on unchanged.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qr.executeSync());
        }

        /**
         * Gets mulitple MOT.Sql.sync.QrUserForcePasswordChange records in synchronuous mode as ch.evvirel.mlogistics.core.QueryList<MOT.Sql.sync.QrUserForcePasswordChange>.
         * @param ct Cancellation Token to stop query. must be provided from outside.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The token is passed through as given. A null token runs the query without a
            // cancellation token.
            return ParseResultList<T>(qr.executeSync(ct));
        }


        /**
         * Gets mulitple MOT.Sql.sync.QrUserForcePasswordChange records in asynchrounous mode into an ch.evvirel.mlogistics.core.QueryObservableCollection<T>. 
         * You can specify any application defined DataModel that inherits from MOT.Sql.sync.QrUserForcePasswordChange in the QueryObservableCollection.
         * @param result ch.evvirel.mlogistics.core.QueryObservableCollection<MOT.Sql.sync.QrUserForcePasswordChange> as result
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            // The check runs before any request is built, so a missing collection throws right
            // away and no query is sent.
            if (result == null) {
                throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); 
            }
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The handler is attached before execute() so that a result arriving right away is not
            // missed.
            qr.onResult += (qRes) => {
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
            qr.execute();
        }
        /**
         * For debugging purposes. Retrieves the query request object for this collection. You can modify this object and use it to call
         * qr.execute() or qr.executeSync() manually. This function is used to avoid application side knowledge of the QueryID.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static MOT.Query.QueryRequest GetQueryRequest(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The request is returned without being executed, so nothing is sent until the caller
            // runs it.
            return qr;
        }
    }

	/**
	 * Class for MOT.Sql.sync.QrVanstockCacheSync
	 * @group Sql Query Data Models 
	 * 
	 */
    public class QrVanstockCacheSync : BaseClass, MOT.Sql.warehousing.IVanstockCache, MOT.Sql.warehousing.IStorageLocation {
        /// <summary>
        /// The query ID must match the query name known to the query layer. Every request built
        /// below carries it together with QuerySqlVersion.
        /// </summary>
        private const string Queryname = "FENTEVEX.Sql.sync.QrVanstockCacheSync"; 
        /// <summary>
        /// This value is sent as SqlVersion with every request built by this class. It is 5 here,
        /// while the two user queries in this namespace send 0. The request only carries the value
        /// and does not adjust it, so changing it changes what every method below asks the server
        /// for.
        /// </summary>
        private const int QuerySqlVersion = 5; 
        public virtual bool Active {
            get {
                return MOT.Query.Deserializer.Boolean(GetField("Active")); 
            }
            set {
                SetField("Active", value); 
            }
        }
        public virtual string AddInfo1 {
            get {
                return MOT.Query.Deserializer.String(GetField("AddInfo1")); 
            }
            set {
                SetField("AddInfo1", value); 
            }
        }
        public virtual string Address {
            get {
                return MOT.Query.Deserializer.String(GetField("Address")); 
            }
            set {
                SetField("Address", value); 
            }
        }
        /// <summary>
        /// This is the only nullable number in the record. A missing attached resource stays null
        /// instead of becoming 0, so checks should test HasValue.
        /// </summary>
        public virtual int? AttachedResourceId {
            get {
                return MOT.Query.Deserializer.NullableInt(GetField("AttachedResourceId")); 
            }
            set {
                SetField("AttachedResourceId", value); 
            }
        }
        public virtual string AttachedResourceName {
            get {
                return MOT.Query.Deserializer.String(GetField("AttachedResourceName")); 
            }
            set {
                SetField("AttachedResourceName", value); 
            }
        }
        /// <summary>
        /// BoId and Id are separate fields read from separate columns. One is never derived from
        /// the other here.
        /// </summary>
        public virtual int BoId {
            get {
                return MOT.Query.Deserializer.Int(GetField("BoId")); 
            }
            set {
                SetField("BoId", value); 
            }
        }
        /// <summary>
        /// BoLogisticsProvider and LogisticsProvider are separate columns, each read on its own.
        /// </summary>
        public virtual int BoLogisticsProvider {
            get {
                return MOT.Query.Deserializer.Int(GetField("BoLogisticsProvider")); 
            }
            set {
                SetField("BoLogisticsProvider", value); 
            }
        }
        public virtual int DeliveryTimeAvailable {
            get {
                return MOT.Query.Deserializer.Int(GetField("DeliveryTimeAvailable")); 
            }
            set {
                SetField("DeliveryTimeAvailable", value); 
            }
        }
        public virtual string Description {
            get {
                return MOT.Query.Deserializer.String(GetField("Description")); 
            }
            set {
                SetField("Description", value); 
            }
        }
        /// <summary>
        /// ExternalId and BOEXTERNALID are kept as two separate fields and are never merged here.
        /// </summary>
        public virtual string ExternalId {
            get {
                return MOT.Query.Deserializer.String(GetField("ExternalId")); 
            }
            set {
                SetField("ExternalId", value); 
            }
        }
        public virtual int Id {
            get {
                return MOT.Query.Deserializer.Int(GetField("Id")); 
            }
            set {
                SetField("Id", value); 
            }
        }
        /// <summary>
        /// This is read as int through the Deserializer. What a missing value turns into depends on
        /// Deserializer.Int.
        /// </summary>
        public virtual int LastDetectedKm {
            get {
                return MOT.Query.Deserializer.Int(GetField("LastDetectedKm")); 
            }
            set {
                SetField("LastDetectedKm", value); 
            }
        }
        public virtual string LicensePlateNr {
            get {
                return MOT.Query.Deserializer.String(GetField("LicensePlateNr")); 
            }
            set {
                SetField("LicensePlateNr", value); 
            }
        }
        public virtual int LogisticsProvider {
            get {
                return MOT.Query.Deserializer.Int(GetField("LogisticsProvider")); 
            }
            set {
                SetField("LogisticsProvider", value); 
            }
        }
        public virtual bool Managed {
            get {
                return MOT.Query.Deserializer.Boolean(GetField("Managed")); 
            }
            set {
                SetField("Managed", value); 
            }
        }
        public virtual int master_id {
            get {
                return MOT.Query.Deserializer.Int(GetField("master_id")); 
            }
            set {
                SetField("master_id", value); 
            }
        }
        public virtual string Name1 {
            get {
                return MOT.Query.Deserializer.String(GetField("Name1")); 
            }
            set {
                SetField("Name1", value); 
            }
        }
        public virtual string Name2 {
            get {
                return MOT.Query.Deserializer.String(GetField("Name2")); 
            }
            set {
                SetField("Name2", value); 
            }
        }
        public virtual string Name3 {
            get {
                return MOT.Query.Deserializer.String(GetField("Name3")); 
            }
            set {
                SetField("Name3", value); 
            }
        }
        public virtual string PvbNumber {
            get {
                return MOT.Query.Deserializer.String(GetField("PvbNumber")); 
            }
            set {
                SetField("PvbNumber", value); 
            }
        }
        public virtual int SlDirection {
            get {
                return MOT.Query.Deserializer.Int(GetField("SlDirection")); 
            }
            set {
                SetField("SlDirection", value); 
            }
        }
        public virtual int StockRestriction {
            get {
                return MOT.Query.Deserializer.Int(GetField("StockRestriction")); 
            }
            set {
                SetField("StockRestriction", value); 
            }
        }
        /// <summary>
        /// Setting a value stores it as given. The getter expects it to stay a DateTime.
        /// </summary>
        public virtual System.DateTime SynchronizationDate {
            get {
                // Unlike the other properties, this one does not go through the Deserializer. It
                // unboxes the raw field value directly, so the field must hold a boxed DateTime. A
                // null or otherwise typed value makes the getter throw rather than return a
                // default.
                return (System.DateTime)GetField("SynchronizationDate"); 
            }
            set {
                SetField("SynchronizationDate", value); 
            }
        }
        public virtual string Type {
            get {
                return MOT.Query.Deserializer.String(GetField("Type")); 
            }
            set {
                SetField("Type", value); 
            }
        }
        public virtual int VehicleCategory {
            get {
                return MOT.Query.Deserializer.Int(GetField("VehicleCategory")); 
            }
            set {
                SetField("VehicleCategory", value); 
            }
        }
        /// <summary>
        /// The key is all upper case and differs from ExternalId. Both fields are read separately,
        /// so each needs its own column.
        /// </summary>
        public virtual string BOEXTERNALID {
            get {
                return MOT.Query.Deserializer.String(GetField("BOEXTERNALID")); 
            }
            set {
                SetField("BOEXTERNALID", value); 
            }
        }
        /**
         * execute a query for zero, one or multiple MOT.Sql.sync.QrVanstockCacheSync records. When a callback on the handler object is provided this calls asynchronously. 
         * @param MOT.Query.QueryExecutionCompletedEventHandler Query handler object. Specify either this or MOT.Query.QueryRequest.execute() / MOT.Query.QueryRequest.executeSync()
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         */
        public static void Execute(MOT.Query.QueryExecutionCompletedEventHandler handler = null,System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, bool retrieveCount = false) {
            // This method never sets MaxRecord, so the request keeps whatever limit QueryRequest
            // starts with. It does not use NumRecordFetch the way the list methods do.
            var qr = new MOT.Query.QueryRequest {
                QueryID = Queryname, 
                SqlVersion = QuerySqlVersion, 
                RetrieveCount = retrieveCount
            }; 
	        // The temporary parameters are added to this request only. A null dictionary adds
	        // nothing.
	        if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
	        // The where and order lists are handed over as references, not copied here. Changing
	        // them while an asynchronous query is pending could change what is sent.
	        qr.AdditionalClause = whereClause; 
	        qr.AdditionalOrder = orderByClause;
            // If handler is null, adding it to the event leaves onResult without a subscriber, and
            // execute() still runs.
            qr.onResult += handler;
            qr.execute();
        }

        /**
         * Gets a single MOT.Sql.sync.QrVanstockCacheSync record in synchronous mode. When no object is found, null is returned. 
         * If multiple data objects are found, only the first one is returned and a warning is logged. 
         * This therefore assumes, that your query only retrieves one distinct record.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param retrieveCount Set to true to retrieve RowCount when true. 
        */
        public static T GetSingleSynchronous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            // We need to use maxrec = 2, because a value of 1 will stop after reading the first row and
            // therefore does not set eof = true when not even one record was found. 
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // At most two rows are read. A second row only tells that the query matched more than
            // one record, and only the first one is returned.
            return ParseSingleResult<T>(qr.executeSync());
        }
        /**
         * Gets mulitple MOT.Sql.sync.QrVanstockCacheSync records in synchronuous mode as ch.evvirel.mlogistics.core.QueryList<MOT.Sql.sync.QrVanstockCacheSync>.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            // A null maxRec falls back to NumRecordFetch. An explicit value, including 0, is
            // passed on unchanged. For example, maxRec = 10 limits the list to 10 rows whatever
            // NumRecordFetch is.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qr.executeSync());
        }

        /**
         * Gets mulitple MOT.Sql.sync.QrVanstockCacheSync records in synchronuous mode as ch.evvirel.mlogistics.core.QueryList<MOT.Sql.sync.QrVanstockCacheSync>.
         * @param ct Cancellation Token to stop query. must be provided from outside.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The token is passed through as given. A null token runs the query without a
            // cancellation token. Cancelling it affects only this call's request.
            return ParseResultList<T>(qr.executeSync(ct));
        }


        /**
         * Gets mulitple MOT.Sql.sync.QrVanstockCacheSync records in asynchrounous mode into an ch.evvirel.mlogistics.core.QueryObservableCollection<T>. 
         * You can specify any application defined DataModel that inherits from MOT.Sql.sync.QrVanstockCacheSync in the QueryObservableCollection.
         * @param result ch.evvirel.mlogistics.core.QueryObservableCollection<MOT.Sql.sync.QrVanstockCacheSync> as result
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
            // The check runs before any request is built, so a missing collection throws right
            // away and no query is sent.
            if (result == null) {
                throw new System.Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")); 
            }
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // The handler is attached before execute() so that a result arriving right away is not
            // missed.
            qr.onResult += (qRes) => {
                // The lambda captures the caller's collection and fills it later, when the result
                // arrives. The collection must therefore stay alive and must not be reused for
                // another query until this callback has run.
                if (result.Init(qRes)) {
                    // Change notifications are switched off while the rows are added, so that a
                    // result of, say, 50 rows raises one collection-changed notification at the
                    // end instead of 50 separate ones. It must be switched back on before
                    // NotifyCollectionChanged is called below, or that final notification would
                    // also be suppressed.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext()) {
                        result.Add(ParseResult<T>(qRes)); 
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // RowCount is passed on whether or not retrieveCount was set. Callers should
                    // only rely on it when they asked for the count.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qr.execute();
        }
        /**
         * For debugging purposes. Retrieves the query request object for this collection. You can modify this object and use it to call
         * qr.execute() or qr.executeSync() manually. This function is used to avoid application side knowledge of the QueryID.
         * @param TList<string> Specify a temporary where clause to only restrict the query in this call.
         * @param TList<string> Specify a temporary sort order to only apply in this query call.
         * @param TDictionary<string,object> Specify a dictionary with additional temporary parameters for this query. If a parameter is missing here, the parameter that has been added via MOT.Query.QueryRequest.AddParameter is used.
         * @param maxRec Specify maximum number of records to retrieve. 
         * @param retrieveCount Set to true to retrieve RowCount when true. 
         */
        public static MOT.Query.QueryRequest GetQueryRequest(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string,object> additionalParameter=null, int? maxRec = null, bool retrieveCount = false) {
            // The request is built exactly as the list methods build it, but it is never executed
            // here. The caller owns it and may change it before running it.
            var qr = new MOT.Query.QueryRequest();
            qr.QueryID = Queryname; 
            qr.SqlVersion = QuerySqlVersion; 
            if (additionalParameter != null) {
                foreach (var par in additionalParameter) {
                    qr.AddParameter(par.Key, par.Value); 
                }
            }
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return qr;
        }
    }

}
