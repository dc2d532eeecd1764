/*
 * Builds requests for one named query keyed by a single resource identifier, in six shapes: a
 * callback run, a single-row fetch, two synchronous list fetches (one taking a cancellation
 * token), an asynchronous fill of an observable collection, and a request returned without
 * running. Each shape sets the same query name, SQL version and resourceID parameter, then adds
 * caller parameters, extra where and order clauses and the count flag. The one instance property
 * reads and writes a boolean field on a row of this type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using MOT.Sql;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;


namespace EvveTra.Sql.SE
{
	public class QrResourceExtraInfo : BaseClass
	{
		/// <summary>
		/// Every request built below carries this name and version, so changing either one changes
		/// all six methods at once.
		/// </summary>
		private const string Queryname = "EvveTra.Sql.SE.QrResourceExtraInfo";
		private const int QuerySqlVersion = 1;

		public virtual bool retMaterialList
		{
			// The getter and setter use the same key string, so the two must change together.
			get { return Deserializer.Boolean(GetField("retMaterialList")); }
			set { SetField("retMaterialList", value); }
		}

		/// <summary>
		/// Starts the query and passes its result to handler. MaxRecord is not set here, so the row
		/// limit is whatever a new QueryRequest holds, not the 300 default of the list methods.
		/// With the default null handler, this call attaches nothing to onResult.
		/// </summary>
		public static void Execute( int resourceID,
									QueryExecutionCompletedEventHandler handler = null,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									bool retrieveCount = false )
		{
			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("resourceID", resourceID );
			request.RetrieveCount = retrieveCount;
			// Caller parameters are added after resourceID, in dictionary enumeration order. A
			// null dictionary skips the loop.
			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.onResult += handler;
			request.execute();
		}
		
		public static T GetSingleSynchronous<T>( int resourceID,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									bool retrieveCount = false ) where T : BaseClass,new()
		{
			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("resourceID", resourceID );
			
			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			// Caps the fetch at two rows. That is one more than a single result needs, so a second
			// matching row is not cut off before parsing.
			request.MaxRecord = 2;
			request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>( request.executeSync() );
		}

		/// <summary>
		/// Result class with default size of 300 records.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>( int resourceID,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									int? maxRec = default,
									bool retrieveCount = false ) where T : BaseClass,new()
		{
			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("resourceID", resourceID );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			// Only null falls back to 300. A maxRec of 50 gives 50, and 0 is passed on as 0 rather
			// than replaced.
			request.MaxRecord = maxRec ?? 300;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return ParseResultList<T>( request.executeSync() );
		}

		/// <summary>
		/// Result class with flexible size of records. The query can be cancelled
		/// with the given token.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>( int resourceID,
									CancellationToken? ct,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									int? maxRec = default,
									bool retrieveCount = false ) where T : BaseClass,new()
		{
			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("resourceID", resourceID );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			request.MaxRecord = maxRec ?? 300;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			// The only difference from the overload above is that ct is passed to executeSync.
			// Because ct has no default, a call must supply it, even as null, to reach this
			// overload.
			return ParseResultList<T>( request.executeSync( ct ) );
		}

		/// <summary>
		/// Use this for Controller
		/// </summary>
		public static void GetListAsychrounous<T>( int resourceID, 
									QueryObservableCollection<T> result,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									int? maxRec = default,
									bool retrieveCount = false ) where T : BaseClass, new()
		{
			// Checked before any request is built, so a missing collection fails at once on the
			// calling thread rather than later inside the result callback.
			if ( result == null ) {
				throw new Exception( MApplication.Translate( "DefineResultList", "Please define list to store result to." ) );
			}

			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("resourceID", resourceID );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			request.MaxRecord = maxRec ?? 300;
			request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.onResult += (qRes) => {
				// Rows are added only when Init accepts this result. Change notification is
				// switched off during the loop and back on before one NotifyCollectionChanged
				// call, and LoadingComplete then gets the row count.
				if( result.Init( qRes ) ) {
					result.CollectionChangedActive = false;
					while( qRes.getNext() ) {
						result.Add( ParseResult<T>(qRes) );
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete( qRes.RowCount );
				}
				
			};
			request.execute();
		}

		/// <summary>
		/// Use this if you want to change query parameter later, i.e. to show the query dialogue 
		/// with current values filled in.
		/// </summary>
		public static QueryRequest GetQueryRequest( int resourceID, 
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									int? maxRec = default,
									bool retrieveCount = false )
		{
			// Built the same way as the list methods but not executed, so the caller can change
			// parameters and run it later.
			QueryRequest request = new QueryRequest();

			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("resourceID", resourceID );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			request.MaxRecord = maxRec ?? 300;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return request;
		}
	}
}
