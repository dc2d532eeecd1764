/*
 * Maps result rows onto typed properties, for a query filtered by a set of int states, a date
 * range and a zip code filter. It builds requests for that query in the same six shapes as the
 * resource query class: callback run, single-row fetch, two synchronous list fetches, asynchronous
 * collection fill and an unexecuted request. Each property reads and writes one named field
 * through GetField and SetField. String and number fields go through Deserializer, while the four
 * DateTime properties unbox the raw field with a direct cast. Every request carries the four
 * filter values as named parameters before any caller-supplied ones.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using Types = MOT.Query.Types;
using MOT.Sql;
using EvviRel.AppBase;
using ch.evvirel.mlogistics.core;



/*
 * The query is used to retrieve the service orders in a specific fulfillment State 
 * for a region, within a time period.
 * 
 * And the arguments are:
 * the state value you want to filter
 * the start date from 
 * the end date
 * optional zip code filter
 *
 * With "where" and "orderBy" clause you can append additional filter criteria or 
 * change the order of the list. 
 *
 **/

namespace EvveTra.Sql.SE
{
	/// <summary>
	/// One instance holds the fields of one result row. The static methods use no instance state
	/// and only build or run requests.
	/// </summary>
	public class QrRetrieveTaskListForResourceInRegion : BaseClass
	{
		private const string Queryname = "EvveTra.Sql.SE.QrRetrieveTaskListForResourceInRegion";
		/// <summary>
		/// Sent as SqlVersion with every request from this class, next to the query name. The
		/// resource query class sends 1.
		/// </summary>
		private const int QuerySqlVersion = 2;

		public virtual string AdditionalLine
		{
			get { return Deserializer.String(GetField("AdditionalLine")); }
			set { SetField("AdditionalLine", value); }
		}

		public virtual string ApplianceBrand
		{
			get { return Deserializer.String(GetField("ApplianceBrand")); }
			set { SetField("ApplianceBrand", value); }
		}

		public virtual string ApplianceCommercialCod
		{
			get { return Deserializer.String(GetField("ApplianceCommercialCod")); }
			set { SetField("ApplianceCommercialCod", value); }
		}

		public virtual string ApplianceModelNumber
		{
			get { return Deserializer.String(GetField("ApplianceModelNumber")); }
			set { SetField("ApplianceModelNumber", value); }
		}

		public virtual string ApplianceProductFamily
		{
			get { return Deserializer.String(GetField("ApplianceProductFamily")); }
			set { SetField("ApplianceProductFamily", value); }
		}

		public virtual DateTime AppliancePurchaseDate
		{
			// Unlike the string and number properties, this value is unboxed with a direct cast. A
			// null field, or one holding another type, makes the getter throw instead of going
			// through Deserializer.
			get { return (DateTime)GetField("AppliancePurchaseDate"); }
			set { SetField("AppliancePurchaseDate", value); }
		}

		public virtual string ApplianceSerialNumber
		{
			get { return Deserializer.String(GetField("ApplianceSerialNumber")); }
			set { SetField("ApplianceSerialNumber", value); }
		}

		public virtual string ApplianceSubArtGroup
		{
			get { return Deserializer.String(GetField("ApplianceSubArtGroup")); }
			set { SetField("ApplianceSubArtGroup", value); }
		}

		public virtual Int64 CalendarId
		{
			// Read through Deserializer.Long into a 64-bit value, while Id and Status are read as
			// int.
			get { return Deserializer.Long(GetField("CalendarId")); }
			set { SetField("CalendarId", value); }
		}

		public virtual DateTime CallDt
		{
			// Same direct DateTime cast as AppliancePurchaseDate, so this field must hold a
			// DateTime whenever the getter is used.
			get { return (DateTime)GetField("CallDt"); }
			set { SetField("CallDt", value); }
		}

		public virtual string City
		{
			get { return Deserializer.String(GetField("City")); }
			set { SetField("City", value); }
		}

		public virtual DateTime DeadlineDt
		{
			// Direct DateTime cast; a null field throws here.
			get { return (DateTime)GetField("DeadlineDt"); }
			set { SetField("DeadlineDt", value); }
		}

		public virtual string Description
		{
			get { return Deserializer.String(GetField("Description")); }
			set { SetField("Description", value); }
		}

		public virtual int Duration
		{
			get { return Deserializer.Int(GetField("Duration")); }
			set { SetField("Duration", value); }
		}

		public virtual string ExternalId2
		{
			get { return Deserializer.String(GetField("ExternalId2")); }
			set { SetField("ExternalId2", value); }
		}

		public virtual string FaultDescriptionText
		{
			get { return Deserializer.String(GetField("FaultDescriptionText")); }
			set { SetField("FaultDescriptionText", value); }
		}

		public virtual string FirstName
		{
			get { return Deserializer.String(GetField("FirstName")); }
			set { SetField("FirstName", value); }
		}

		public virtual double GeoLatitude
		{
			get { return Deserializer.Double(GetField("GeoLatitude")); }
			set { SetField("GeoLatitude", value); }
		}

		public virtual double GeoLongitude
		{
			get { return Deserializer.Double(GetField("GeoLongitude")); }
			set { SetField("GeoLongitude", value); }
		}

		public virtual string HouseNr
		{
			get { return Deserializer.String(GetField("HouseNr")); }
			set { SetField("HouseNr", value); }
		}

		public virtual int Id
		{
			// Read as a 32-bit int through Deserializer.Int, unlike the 64-bit CalendarId above.
			get { return Deserializer.Int(GetField("Id")); }
			set { SetField("Id", value); }
		}

		public virtual string InfoSe
		{
			get { return Deserializer.String(GetField("InfoSe")); }
			set { SetField("InfoSe", value); }
		}

		public virtual string JobNotes
		{
			get { return Deserializer.String(GetField("JobNotes")); }
			set { SetField("JobNotes", value); }
		}

		public virtual string LastName
		{
			get { return Deserializer.String(GetField("LastName")); }
			set { SetField("LastName", value); }
		}

		public virtual string LocationName
		{
			get { return Deserializer.String(GetField("LocationName")); }
			set { SetField("LocationName", value); }
		}

		public virtual string NoteSecondVisitOnHold
		{
			get { return Deserializer.String(GetField("NoteSecondVisitOnHold")); }
			set { SetField("NoteSecondVisitOnHold", value); }
		}

		public virtual string Phone
		{
			get { return Deserializer.String(GetField("Phone")); }
			set { SetField("Phone", value); }
		}

		public virtual string Phone2
		{
			get { return Deserializer.String(GetField("Phone2")); }
			set { SetField("Phone2", value); }
		}

		public virtual DateTime PlanDt
		{
			// Last of the four DateTime properties read with a direct cast, with the same rule
			// that the field must hold a DateTime.
			get { return (DateTime)GetField("PlanDt"); }
			set { SetField("PlanDt", value); }
		}

		public virtual string RegionName
		{
			get { return Deserializer.String(GetField("RegionName")); }
			set { SetField("RegionName", value); }
		}

		public virtual string RequiredMatInMinimalInfo
		{
			get { return Deserializer.String(GetField("RequiredMatInMinimalInfo")); }
			set { SetField("RequiredMatInMinimalInfo", value); }
		}

		public virtual string SchedPartitionName
		{
			get { return Deserializer.String(GetField("SchedPartitionName")); }
			set { SetField("SchedPartitionName", value); }
		}

		public virtual int Status
		{
			get { return Deserializer.Int(GetField("Status")); }
			set { SetField("Status", value); }
		}

		public virtual string Street
		{
			get { return Deserializer.String(GetField("Street")); }
			set { SetField("Street", value); }
		}

		public virtual string Zipcode
		{
			get { return Deserializer.String(GetField("Zipcode")); }
			set { SetField("Zipcode", value); }
		}

		public virtual string THID
		{
			get { return Deserializer.String(GetField("THID")); }
			set { SetField("THID", value); }
		}
		
		/// <summary>
		/// Starts the query and passes the raw result to handler. MaxRecord is not set, so the row
		/// limit is whatever a new QueryRequest holds, not the 300 of the list methods.
		/// </summary>
		public static void Execute( Types.T_INTARRAY states, DateTime fromDate, DateTime toDate, string zipCodeFilter,
									QueryExecutionCompletedEventHandler handler = null,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									bool retrieveCount = false )
		{
			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			// The four fixed parameters are added in this order in every method of the class,
			// before caller parameters. zipCodeFilter has no null check and is added whatever its
			// value.
			request.AddParameter("states", states );
			request.AddParameter("fromDate", fromDate );
			request.AddParameter("toDate", toDate );
			request.AddParameter("zipCodeFilter", zipCodeFilter );
			request.RetrieveCount = retrieveCount;
			// Caller parameters follow the fixed ones, in dictionary enumeration order. A null
			// dictionary adds nothing.
			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			// With the default null handler, nothing is attached to onResult by this call, so the
			// result is not handed to any callback from here.
			request.onResult += handler;
			request.execute();
		}
		
		public static T GetSingleSynchronous<T>( Types.T_INTARRAY states, DateTime fromDate, DateTime toDate, string zipCodeFilter,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									bool retrieveCount = false ) where T : BaseClass,new()
		{
			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("states", states );
			request.AddParameter("fromDate", fromDate );
			request.AddParameter("toDate", toDate );
			request.AddParameter("zipCodeFilter", zipCodeFilter );
			
			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			// Two rows at most are fetched. That is one more than a single result needs, so a
			// second matching row still reaches ParseSingleResult rather than being dropped by the
			// limit.
			request.MaxRecord = 2;
			request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			// executeSync returns the finished result, which ParseSingleResult turns into one T
			// before this method returns.
			return ParseSingleResult<T>( request.executeSync() );
		}

		/// <summary>
		/// Result class with default size of 300 records.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>( Types.T_INTARRAY states, DateTime fromDate, DateTime toDate, string zipCodeFilter,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									int? maxRec = default,
									bool retrieveCount = false ) where T : BaseClass,new()
		{
			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("states", states );
			request.AddParameter("fromDate", fromDate );
			request.AddParameter("toDate", toDate );
			request.AddParameter("zipCodeFilter", zipCodeFilter );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			// Only a null maxRec becomes 300. Passing 25 gives 25, and 0 stays 0 because ??
			// replaces nothing but null.
			request.MaxRecord = maxRec ?? 300;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			// ParseResultList builds the typed list from the finished result of executeSync.
			return ParseResultList<T>( request.executeSync() );
		}

		/// <summary>
		/// Result class with flexible size of records. The query can be cancelled
		/// with the given token.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>( Types.T_INTARRAY states, DateTime fromDate, DateTime toDate, string zipCodeFilter,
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
			request.AddParameter("states", states );
			request.AddParameter("fromDate", fromDate );
			request.AddParameter("toDate", toDate );
			request.AddParameter("zipCodeFilter", zipCodeFilter );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			request.MaxRecord = maxRec ?? 300;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			// The only change from the overload above is that ct is passed to executeSync. ct has
			// no default value, so callers reach this overload only by giving it explicitly, even
			// as null.
			return ParseResultList<T>( request.executeSync( ct ) );
		}

		/// <summary>
		/// Use this for Controller
		/// </summary>
		public static void GetListAsychrounous<T>( Types.T_INTARRAY states, DateTime fromDate, DateTime toDate, string zipCodeFilter,
									QueryObservableCollection<T> result,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									int? maxRec = default,
									bool retrieveCount = false ) where T : BaseClass, new()
		{
			// Checked before the request is built, so a missing collection throws at once, not
			// later inside the callback.
			if ( result == null ) {
				throw new Exception( MApplication.Translate( "DefineResultList", "Please define list to store result to." ) );
			}

			QueryRequest request = new QueryRequest();
			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("states", states );
			request.AddParameter("fromDate", fromDate );
			request.AddParameter("toDate", toDate );
			request.AddParameter("zipCodeFilter", zipCodeFilter );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			request.MaxRecord = maxRec ?? 300;
			request.RetrieveCount = retrieveCount;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			// The lambda captures result and runs when onResult fires, not when this method is
			// called. The same collection instance receives all rows of that result.
			request.onResult += (qRes) => {
				// Nothing is added when Init rejects the result, and in that case LoadingComplete
				// is not called either.
				if( result.Init( qRes ) ) {
					// Notification stays off while rows are added and is turned back on before the
					// single NotifyCollectionChanged call, so that one notice is raised with every
					// row already in place.
					result.CollectionChangedActive = false;
					while( qRes.getNext() ) {
						result.Add( ParseResult<T>(qRes) );
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Called last, after the notification, with the RowCount of the finished
					// result.
					result.LoadingComplete( qRes.RowCount );
				}
				
			};
			request.execute();
		}

		/// <summary>
		/// Use this if you want to change query parameter later, i.e. to show the query dialogue 
		/// with current values filled in.
		/// </summary>
		public static QueryRequest GetQueryRequest( Types.T_INTARRAY states, DateTime fromDate, DateTime toDate, string zipCodeFilter,
									List<string> whereClause = null, 
									List<string> orderByClause = null,	
									Dictionary<string,object> additionalParameter = null,
									int? maxRec = default,
									bool retrieveCount = false )
		{
			// Filled exactly like the list requests, including the 300-row default, but not run.
			// The caller owns the returned request and decides when to execute it.
			QueryRequest request = new QueryRequest();

			request.QueryID = Queryname;
			request.SqlVersion = QuerySqlVersion;
			request.AddParameter("states", states );
			request.AddParameter("fromDate", fromDate );
			request.AddParameter("toDate", toDate );
			request.AddParameter("zipCodeFilter", zipCodeFilter );

			if( additionalParameter != null ) {
				foreach( KeyValuePair<string,object> param in additionalParameter )
				request.AddParameter( param.Key, param.Value );
			}
			// The same ?? rule applies here: null gives 300, and any given number, 0 included, is
			// kept.
			request.MaxRecord = maxRec ?? 300;
			request.AdditionalClause = whereClause;
			request.AdditionalOrder = orderByClause;
			request.RetrieveCount = retrieveCount;
			return request;
		}
	}
}
