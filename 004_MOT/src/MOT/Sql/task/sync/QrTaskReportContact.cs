/*
 * Maps rows of a report-contact query to typed properties and provides static entry points that
 * build and run a QueryRequest for it. Properties read their column by key through GetField and
 * convert it with Deserializer; setters store the value back through SetField. All entry points
 * share one request setup: the fixed query ID and SQL version, copied extra parameters, and the
 * where and order clauses. They differ in how the request is run: callback, blocking parse into T,
 * asynchronous fill of an observable collection, or returning the request unexecuted.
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
     /// Instances expose a row through the properties below. The static methods can also parse into
     /// any other BaseClass type that has a parameterless constructor.
     /// </summary>
     public class QrTaskReportContact : BaseClass{

        
            /// <summary>
            /// Sent as QueryID by every entry point, so all of them run the same query.
            /// </summary>
            private const string Queryname = "MOT.Sql.task.sync.QrTaskReportContact";
            /// <summary>
            /// Sent as SqlVersion next to the query ID on every request.
            /// </summary>
            private const int QuerySqlVersion = 1;

        
             /// <summary>
             /// The literal passed to GetField and SetField is the column key. It, not the property
             /// name, has to match the result column.
             /// </summary>
             public  virtual String  ContactEmail { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("ContactEmail"));
                }
                set{ 
                   
                    SetField("ContactEmail",value);
                }
             } 
        
             /// <summary>
             /// Integer columns are converted with Deserializer.Int; what an empty field yields is
             /// decided there.
             /// </summary>
             public  virtual int  ContactId { 
            
                get { 
                    return MOT.Query.Deserializer.Int( GetField("ContactId"));
                }
                set{ 
                   
                    SetField("ContactId",value);
                }
             } 
        
             public  virtual String  ContactName { 
            
                get { 
                    return MOT.Query.Deserializer.String( GetField("ContactName"));
                }
                set{ 
                   
                    SetField("ContactName",value);
                }
             } 
        
             // The contact as the report shows it.
             public  virtual String  FullName { get { return MOT.Query.Deserializer.String( GetField("FullName")); } set { SetField("FullName",value); } }
             /// <summary>
             /// The compact properties use the same pattern as the expanded ones: the literal key
             /// goes to GetField for reads and to SetField for writes.
             /// </summary>
             public  virtual String  FirstName { get { return MOT.Query.Deserializer.String( GetField("FirstName")); } set { SetField("FirstName",value); } }
             public  virtual String  LastName { get { return MOT.Query.Deserializer.String( GetField("LastName")); } set { SetField("LastName",value); } }
             public  virtual String  JuristicName1 { get { return MOT.Query.Deserializer.String( GetField("JuristicName1")); } set { SetField("JuristicName1",value); } }
             public  virtual String  JuristicName2 { get { return MOT.Query.Deserializer.String( GetField("JuristicName2")); } set { SetField("JuristicName2",value); } }
             public  virtual String  Street { get { return MOT.Query.Deserializer.String( GetField("Street")); } set { SetField("Street",value); } }
             public  virtual String  StreetNr { get { return MOT.Query.Deserializer.String( GetField("StreetNr")); } set { SetField("StreetNr",value); } }
             public  virtual String  Zipcode { get { return MOT.Query.Deserializer.String( GetField("Zipcode")); } set { SetField("Zipcode",value); } }
             public  virtual String  City { get { return MOT.Query.Deserializer.String( GetField("City")); } set { SetField("City",value); } }
             public  virtual String  Country { get { return MOT.Query.Deserializer.String( GetField("Country")); } set { SetField("Country",value); } }
             public  virtual String  Region { get { return MOT.Query.Deserializer.String( GetField("Region")); } set { SetField("Region",value); } }
             public  virtual String  Phone1 { get { return MOT.Query.Deserializer.String( GetField("Phone1")); } set { SetField("Phone1",value); } }
             public  virtual String  Phone2 { get { return MOT.Query.Deserializer.String( GetField("Phone2")); } set { SetField("Phone2",value); } }
             public  virtual String  Fax { get { return MOT.Query.Deserializer.String( GetField("Fax")); } set { SetField("Fax",value); } }
             public  virtual String  Email { get { return MOT.Query.Deserializer.String( GetField("Email")); } set { SetField("Email",value); } }
             public  virtual String  Mobile { get { return MOT.Query.Deserializer.String( GetField("Mobile")); } set { SetField("Mobile",value); } }
             public  virtual String  Mobile2 { get { return MOT.Query.Deserializer.String( GetField("Mobile2")); } set { SetField("Mobile2",value); } }
             public  virtual String  Salutatory { get { return MOT.Query.Deserializer.String( GetField("Salutatory")); } set { SetField("Salutatory",value); } }

             /// <summary>
             /// The property name matches its lower-case column key exactly.
             /// </summary>
             public  virtual int  master_id { 
            
                get { 
                    return MOT.Query.Deserializer.Int( GetField("master_id"));
                }
                set{ 
                   
                    SetField("master_id",value);
                }
             } 
        
             /// <summary>
             /// Read and written as an integer column through Deserializer.Int.
             /// </summary>
             public  virtual int  TaskReportTemplate { 
            
                get { 
                    return MOT.Query.Deserializer.Int( GetField("TaskReportTemplate"));
                }
                set{ 
                   
                    SetField("TaskReportTemplate",value);
                }
             } 
        

        /// <summary>
        /// Fires the request and returns immediately, delivering results only to the handler. No
        /// MaxRecord is set here, so the request's default limit applies rather than
        /// NumRecordFetch. A null handler adds no subscriber.
        /// </summary>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<String >  whereClause = null, List<String > orderByClause = null, Dictionary<String,object> additionalParameter = null,bool retrieveCount = false){
            QueryRequest Q = new QueryRequest();
            Q.QueryID = Queryname;
            Q.SqlVersion = QuerySqlVersion;
            Q.RetrieveCount = retrieveCount;
          
            // When the dictionary is null nothing is added. Otherwise every entry becomes a
            // request parameter under its own key.
            if(additionalParameter != null){
                foreach(KeyValuePair<String, object>kvp in additionalParameter) {
                    Q.AddParameter(kvp.Key, kvp.Value);
                }
            }
           
            // Null lists are assigned unchanged, meaning no additional clause or ordering.
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;
            // Subscribed before execute() runs, so the handler is attached whenever the result is
            // raised.
            Q.onResult += handler;
            Q.execute();

        }


        /// <summary>
        /// Runs the query while blocking, and ParseSingleResult reduces the result to one T.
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

            // The limit is two, not one, so the single-result parser receives up to two rows. With
            // a limit of 1 it would see only the first row even when more match.
            Q.MaxRecord = 2;
            Q.RetrieveCount= retrieveCount;
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;


            return BaseClass.ParseSingleResult<T>(Q.executeSync());
        }

        /// <summary>
        /// Blocking variant that parses every fetched row into T and returns them as a QueryList.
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

            // A given maxRec is used as is, and null falls back to the inherited NumRecordFetch.
            // For example, maxRec 10 limits the fetch to 10 rows.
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

            // Same request setup as the overload without a token. The nullable token is handed on
            // to executeSync unchanged.
            return BaseClass.ParseResultList<T>(Q.executeSync(ct));
        }
        /// <summary>
        /// Non-blocking variant: it returns before any row exists, and the rows appear later in the
        /// collection the caller passed in.
        /// </summary>
        public static void  GetListAsychrounous<T>(QueryObservableCollection<T> result, List<String>  whereClause = null, List<String> orderByClause = null, Dictionary<String,object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
      	{
			// Throws before building a request when no collection is given, using a translated
			// message with an English fallback.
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
            // The handler closes over result, so rows go into the caller's collection whenever
            // onResult fires.
            Q.onResult += (qRes) =>{
                // Only a result accepted by Init is loaded. When Init returns false, no rows are
                // added and LoadingComplete is skipped.
                if(result.Init(qRes)){
                    // Notifications stay off during the row loop and are turned back on before one
                    // NotifyCollectionChanged. Watchers therefore get one update for the batch
                    // instead of one per row.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext())
                    {
                        result.Add(BaseClass.ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Runs after the batch notice and passes the row count reported by the result
                    // object.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
          
            Q.execute();
        }

        /// <summary>
        /// Returns a fully configured request that has not been executed and has no result handler.
        /// The caller attaches a handler if needed and runs it.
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

            // Same fallback as the list methods: maxRec if given, otherwise NumRecordFetch.
            Q.MaxRecord = maxRec ?? NumRecordFetch;
            Q.AdditionalClause = whereClause;
            Q.AdditionalOrder = orderByClause;
            Q.RetrieveCount= retrieveCount;


            return Q;
        }

        
        
        
	}
}
