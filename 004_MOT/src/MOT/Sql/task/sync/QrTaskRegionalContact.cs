/*
 * Maps rows of a server-side query to typed properties and provides static entry points that build
 * a QueryRequest for that query. Each property reads its value by column name through GetField and
 * converts it with Deserializer; each setter writes back through SetField. Every entry point
 * stamps the request with the same Queryname and QuerySqlVersion, copies any extra parameters, and
 * attaches the where and order clauses. It then does one of four things: runs the request with a
 * callback, runs it blocking and parses rows into T, fills an observable collection when the
 * answer arrives, or hands back the unexecuted request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;

using MOT;
using MOT.Query;
using ch.evvirel.mlogistics.core;



namespace MOT.Sql.task.sync{
     /// <summary>
     /// The static methods are generic over T, so a result can be parsed into this class or any
     /// other BaseClass type with a parameterless constructor. The properties below only return
     /// data when the row carries columns with the keys they use.
     /// </summary>
     public class QrTaskRegionalContact : BaseClass{

        
            /// <summary>
            /// Sent as QueryID on every request built in this class, so all entry points address
            /// the same query.
            /// </summary>
            private const string Queryname = "MOT.Sql.task.sync.QrTaskRegionalContact";
            /// <summary>
            /// Sent as SqlVersion together with the query ID on every request built here.
            /// </summary>
            private const int QuerySqlVersion = 1;

        
             /// <summary>
             /// The string passed to GetField and SetField is the column key. That literal, not the
             /// property name, must match the result column, so renaming one without the other
             /// breaks the mapping.
             /// </summary>
             public  virtual String  City { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("City"));
                }
                set{ 
                   
                    SetField("City",value);
                }
             } 
        
             /// <summary>
             /// Integer columns go through Deserializer.Int instead of String. Whatever an absent
             /// or null field becomes is decided there.
             /// </summary>
             public  virtual int  ContactType { 
            
                get { 
                    return MOT.Query.Deserializer.Int( GetField("ContactType"));
                }
                set{ 
                   
                    SetField("ContactType",value);
                }
             } 
        
             public  virtual String  ContactTypeName { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("ContactTypeName"));
                }
                set{ 
                   
                    SetField("ContactTypeName",value);
                }
             } 
        
             public  virtual String  CountryCode { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("CountryCode"));
                }
                set{ 
                   
                    SetField("CountryCode",value);
                }
             } 
        
             public  virtual String  Email { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("Email"));
                }
                set{ 
                   
                    SetField("Email",value);
                }
             } 
        
             public  virtual String  FirstName { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("FirstName"));
                }
                set{ 
                   
                    SetField("FirstName",value);
                }
             } 
        
             public  virtual String  Language { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("Language"));
                }
                set{ 
                   
                    SetField("Language",value);
                }
             } 
        
             public  virtual String  LastName { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("LastName"));
                }
                set{ 
                   
                    SetField("LastName",value);
                }
             } 
        
             /// <summary>
             /// The property keeps the lower-case name of its column key as it stands.
             /// </summary>
             public  virtual int  master_id { 
            
                get { 
                    return MOT.Query.Deserializer.Int( GetField("master_id"));
                }
                set{ 
                   
                    SetField("master_id",value);
                }
             } 
        
             public  virtual String  Phone { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("Phone"));
                }
                set{ 
                   
                    SetField("Phone",value);
                }
             } 
        
             public  virtual String  Phone3 { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("Phone3"));
                }
                set{ 
                   
                    SetField("Phone3",value);
                }
             } 
        
             public  virtual String  Street { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("Street"));
                }
                set{ 
                   
                    SetField("Street",value);
                }
             } 
        
             public  virtual String  Zip { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("Zip"));
                }
                set{ 
                   
                    SetField("Zip",value);
                }
             } 
        

        /// <summary>
        /// Fires the request and returns at once, and results reach only the supplied handler.
        /// MaxRecord is not set here, so the request's own default limit applies, unlike the list
        /// methods. With the default null handler, += adds no subscriber, and this method does not
        /// observe the result.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<String >  whereClause = null, List<String > orderByClause = null, Dictionary<String,object> additionalParameter = null,bool retrieveCount = false){
            QueryRequest Q = new QueryRequest();
            Q.QueryID = Queryname;
            Q.SqlVersion = QuerySqlVersion;
            Q.RetrieveCount = retrieveCount;
          
            // A null dictionary adds no parameters. Otherwise each key/value pair becomes one
            // request parameter, added in the dictionary's enumeration order.
            if(additionalParameter != null){
                foreach(KeyValuePair<String, object>kvp in additionalParameter) {
                    Q.AddParameter(kvp.Key, kvp.Value);
                }
            }
           
            // Both lists are assigned as given, null included. When they are omitted, no extra
            // clause or ordering is set.
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;
            // Attached before execute() is called, so the handler is already in place however soon
            // the result is raised.
            Q.onResult += handler;
            Q.execute();

        }


        /// <summary>
        /// Runs the query while blocking the caller, then turns the result into one T through
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<String>  whereClause = null, List<String> orderByClause = null, Dictionary<String,object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Q = new QueryRequest();

            Q.QueryID = Queryname;
            Q.SqlVersion = QuerySqlVersion;

            if(additionalParameter != null){
                foreach(KeyValuePair<String, object>kvp in additionalParameter) {
                    Q.AddParameter(kvp.Key, kvp.Value);
                }
            }

            // Caps the fetch at two rows rather than one, so ParseSingleResult is handed at most
            // two rows. Lowering the cap to 1 changes what that parser sees when the filter
            // matches several rows.
            Q.MaxRecord = 2;
            Q.RetrieveCount= retrieveCount;
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;


            return BaseClass.ParseSingleResult<T>(Q.executeSync());
        }

        /// <summary>
        /// Blocking variant that returns every fetched row parsed into T as a QueryList.
        /// </summary>
        public static QueryList<T> GetListSynchrounous<T>(List<String>  whereClause = null, List<String> orderByClause = null, Dictionary<String,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest Q = new QueryRequest();

            Q.QueryID = Queryname;
            Q.SqlVersion = QuerySqlVersion;

            if(additionalParameter != null){
                foreach(KeyValuePair<String, object>kvp in additionalParameter) {
                    Q.AddParameter(kvp.Key, kvp.Value);
                }
            }

            // An explicit maxRec wins, and null falls back to the inherited NumRecordFetch. For
            // example, maxRec 50 fetches at most 50 rows, while omitting it uses NumRecordFetch.
            Q.MaxRecord = maxRec ?? NumRecordFetch;
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;
            Q.RetrieveCount= retrieveCount;

            return BaseClass.ParseResultList<T>(Q.executeSync());
        }
        /// <summary>
		/// Executes the Query and returns the result QueryList synchronously
		/// </summary>
		/// <param name="ct">Optional. The CancellationToken token to monitor for cancellation requests</param>
		/// <param name="whereClause">Additional Where clause to add to the Request</param>
		/// <param name="orderByClause">Additional order clause to add to the Request</param>
		/// <param name="additionalParameter">Additional Params</param>
		/// <param name="maxRec">Max number of records to fetch</param>
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<String>  whereClause = null, List<String> orderByClause = null, Dictionary<String,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            var Q = new QueryRequest();

            Q.QueryID = Queryname;
            Q.SqlVersion = QuerySqlVersion;

            if(additionalParameter != null){
                foreach(KeyValuePair<String, object>kvp in additionalParameter) {
                    Q.AddParameter(kvp.Key, kvp.Value);
                }
            }

            Q.MaxRecord = maxRec ?? NumRecordFetch;
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;
            Q.RetrieveCount= retrieveCount;

            // Builds the same request as the overload without a token; the only difference is that
            // the nullable token is passed through to executeSync.
            return BaseClass.ParseResultList<T>(Q.executeSync(ct));
        }
        /// <summary>
        /// Starts the query without blocking and fills the caller's collection once the answer
        /// arrives. The caller holds on to the collection and watches it for the loaded rows.
        /// </summary>
        public static void  GetListAsychrounous<T>(QueryObservableCollection<T> result, List<String>  whereClause = null, List<String> orderByClause = null, Dictionary<String,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
      	{
			// A missing collection is rejected before any request is built, so nothing is sent.
			// The message comes from Translate with an English fallback.
			if (result == null) {
				throw new Exception(
					EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to.")
				);
			}
            QueryRequest Q = new QueryRequest();

            Q.QueryID = Queryname;
            Q.SqlVersion = QuerySqlVersion;

            if(additionalParameter != null){
                foreach(KeyValuePair<String, object>kvp in additionalParameter) {
                    Q.AddParameter(kvp.Key, kvp.Value);
                }
            }

            Q.MaxRecord = maxRec ?? NumRecordFetch;
            Q.RetrieveCount= retrieveCount;

            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;
            // The lambda captures result, so the collection passed in is the one filled whenever
            // onResult fires.
            Q.onResult += (qRes) =>{
                // Rows are added only when Init accepts this result. When Init returns false, the
                // collection is left as is and LoadingComplete is not called.
                if(result.Init(qRes)){
                    // Change notification is switched off while rows are added and switched back
                    // on afterwards. One explicit NotifyCollectionChanged follows, so observers
                    // get a single notice for the whole batch.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called last, after the batch notice, with the row count taken from the
                    // result object.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
          
            Q.execute();
        }

        /// <summary>
        /// Builds the same request as the list methods but neither subscribes a handler nor
        /// executes it. The caller must run it, for example with execute() or executeSync().
        /// </summary>
        public static QueryRequest GetQueryRequest(List<String> whereClause = null, List<String> orderByClause = null, Dictionary<String,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            QueryRequest Q = new QueryRequest();

            Q.QueryID = Queryname;
            Q.SqlVersion = QuerySqlVersion;

            if(additionalParameter != null){
                foreach(KeyValuePair<String, object>kvp in additionalParameter) {
                    Q.AddParameter(kvp.Key, kvp.Value);
                }
            }

            Q.MaxRecord = maxRec ?? NumRecordFetch;
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;
            Q.RetrieveCount= retrieveCount;


            return Q;
        }

        
        
        
	}
}
