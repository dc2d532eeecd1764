/*
 * Holds user rows with an id, first name, last name and user name, and runs the named query that
 * returns them, either blocking or through a callback. Every static method builds a fresh
 * QueryRequest stamped with the same Queryname and QuerySqlVersion. It then copies any extra
 * parameters, where and order-by clauses and the count flag onto that request. Finally it runs the
 * request, hands it back unexecuted, or parses the rows into objects of the caller's
 * BaseClass-derived type T. Instances keep their values in the base field store, reached by field
 * name through GetField and SetField.
 */
using System;
using EvviRel.AppBase;
using MOT.Query;
using static MOT.ViewModel.Forms.Components.Pickers.UIUserPicker;
using ch.evvirel.mlogistics.core;


namespace MOT.Sql.entitypickers
{
    /// <summary>
    /// QrNttPickerUsers
    /// </summary>





    public class QrNttPickerUsers : BaseClass, IQrNttPickerUser
    {
	
	
	    /// <summary>
	    /// Identifier and SQL version written onto every request this class creates, so a change
	    /// here affects all static methods at once.
	    /// </summary>
	    private const string Queryname = "MOT.Sql.entitypickers.QrNttPickerUsers";	
	    private const int QuerySqlVersion = 0;
	
	
        #region Attributes
        /// <summary>
        /// Each attribute stores its value under a key equal to the property name. The getter
        /// passes the raw field through Deserializer to get the declared type back, and the setter
        /// writes the value as given. Getter and setter must use the identical key, or a value that
        /// is set will not be the one read back.
        /// </summary>
        public virtual string FirstName
        {
            get { return Deserializer.String(GetField("FirstName")); }
            set { SetField("FirstName", value); }
        }

        public virtual int Id
        {
            get { return Deserializer.Int(GetField("Id")); }
            set { SetField("Id", value); }
        }

        public virtual string LastName
        {
            get { return Deserializer.String(GetField("LastName")); }
            set { SetField("LastName", value); }
        }

        public virtual string UserName
        {
            get { return Deserializer.String(GetField("UserName")); }
            set { SetField("UserName", value); }
        }
        #endregion




	

		/// <summary>
		/// QrNttPickerUsers (Asychrounous)
		/// </summary>
		/// <exception cref="Exception">Error while executing query</exception>	   		
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			QueryRequest _qRequest = new QueryRequest();
			_qRequest.QueryID = Queryname;
			_qRequest.SqlVersion = QuerySqlVersion;

            _qRequest.RetrieveCount = retrieveCount;
			
            // Extra parameters are added one by one in the dictionary's enumeration order. A null
            // dictionary adds none.
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    _qRequest.AddParameter(item.Key, item.Value);
                }
            }
			
			_qRequest.AdditionalClause = whereClause;
			_qRequest.AdditionalOrder = orderByClause;
			
			// The handler is subscribed before execute is called. A null handler adds no
			// subscriber, so nothing receives the result.
			_qRequest.onResult += handler;
			
			_qRequest.execute();
		}

		/// <summary>
		/// GetSingle of QrNttPickerUsers (Synchrounous)
		/// </summary>
		/// <exception cref="Exception">Error while executing query</exception>					
		public static T GetSingleSynchronous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest _qRequest = new QueryRequest();
			_qRequest.QueryID = Queryname;
			_qRequest.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    _qRequest.AddParameter(item.Key, item.Value);
                }
            }
			// Caps the fetch at two records rather than one. ParseSingleResult then turns the
			// result into a single T, unlike the list methods, which default to NumRecordFetch.
			_qRequest.MaxRecord = 2;

            _qRequest.RetrieveCount = retrieveCount;
			_qRequest.AdditionalClause = whereClause;
			_qRequest.AdditionalOrder = orderByClause;
			
			QueryResult qResult = _qRequest.executeSync();
			T param = BaseClass.ParseSingleResult<T>(qResult);
			return param;
		}

		/// <summary>
		/// QrNttPickerUsers (Synchrounous)
		/// </summary>
		/// <exception cref="Exception">Error while executing query</exception>		
		
		public static QueryList<T> GetListSynchrounous<T>(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			QueryRequest qRequest = new QueryRequest();
			qRequest.QueryID = Queryname;
			qRequest.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
			// Row cap: an explicit maxRec wins, so maxRec 25 fetches at most 25 rows. A null
			// maxRec falls back to NumRecordFetch.
			qRequest.MaxRecord = maxRec ?? NumRecordFetch;
			qRequest.AdditionalClause = whereClause;
			qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;

            QueryResult qResult = qRequest.executeSync();
			QueryList<T> ret = BaseClass.ParseResultList<T>(qResult);
			return ret;
		}

        /// <summary>
        /// Same as the overload above, except that the nullable token is passed on to executeSync.
        /// It has no default and must be given as the first argument.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qRequest = new QueryRequest();
            qRequest.QueryID = Queryname;
            qRequest.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
            qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.AdditionalClause = whereClause;
            qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
            QueryResult qResult = qRequest.executeSync(ct);
            QueryList<T> ret = BaseClass.ParseResultList<T>(qResult);
            return ret;
        }

        /// <summary>
        /// QrNttPickerUsers (Asychrounous)
        /// </summary>
        /// <exception cref="Exception">Error while executing query</exception>		
		
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			// The target collection is checked before any request is built. A missing list
			// therefore fails at once with a translated message rather than inside the callback.
			if (result == null){
				throw new Exception(MApplication.Translate("DefineResultList","Please define list to store result to."));
			}
			QueryRequest qRequest = new QueryRequest();
			qRequest.QueryID = Queryname;
			qRequest.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
			qRequest.MaxRecord = maxRec ?? NumRecordFetch;
            qRequest.RetrieveCount = retrieveCount;
			qRequest.AdditionalClause = whereClause;
			qRequest.AdditionalOrder = orderByClause;
			qRequest.onResult += delegate (QueryResult qRes)
            {
            	// Rows are appended only when result.Init accepts this result. Otherwise the
            	// collection stays as Init left it and LoadingComplete is not called.
            	if (result.Init(qRes)){
            		// Change notification is switched off while rows are appended and back on
            		// before one explicit NotifyCollectionChanged call, so listeners see a single
            		// update for the whole batch. LoadingComplete then receives the RowCount the
            		// result reports.
            		result.CollectionChangedActive = false ;
            		while (qRes.getNext())
                    {
						result.Add(BaseClass.ParseResult<T>(qRes));
                    }                   
		            result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
            	}
            };
			qRequest.execute();
		}
		
		/// <summary>
		/// Builds the same request as the list methods but neither executes it nor attaches a
		/// handler. The caller must subscribe to onResult and call execute, or call executeSync, to
		/// get any rows.
		/// </summary>
		public static QueryRequest GetQueryRequest(System.Collections.Generic.List<string> whereClause = null, System.Collections.Generic.List<string> orderByClause = null, System.Collections.Generic.Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			QueryRequest qRequest = new QueryRequest();
			qRequest.QueryID = Queryname;
			qRequest.SqlVersion = QuerySqlVersion;
            if (additionalParameter != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> item in additionalParameter)
                {
                    qRequest.AddParameter(item.Key, item.Value);
                }
            }
			qRequest.MaxRecord = maxRec ?? NumRecordFetch;
			qRequest.AdditionalClause = whereClause;
			qRequest.AdditionalOrder = orderByClause;
            qRequest.RetrieveCount = retrieveCount;
			return qRequest;
		}
    }
}
