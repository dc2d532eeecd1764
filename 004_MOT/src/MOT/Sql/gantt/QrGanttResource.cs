/*
 * Gives typed access to the rows of the server query MOT.Sql.gantt.QrGanttResource and builds the
 * requests that run it. Each property reads or writes one named column of the row held by
 * BaseClass through GetField and SetField. All builders send the same three parameters (startTime,
 * endTime, divisions), then any extra parameters, an optional where and order clause list, a row
 * cap and a count flag. The request then runs in one of several ways: asynchronously with a
 * handler, synchronously to one typed row or a typed list, asynchronously into an observable
 * collection, or not at all, returned for the caller to run.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using MOT;
using MOT.Query;
using MOT.Query.Types;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.gantt
{
	///<summary>
	///Query: MOT.Sql.gantt.QrGanttResource
	/// Output Fields and Types (Padmode):
	///   master_id	Int
	///   ADDINFO3	String
	///   AXLES	Int
	///   BRAKEWEIGHT	Int
	///   CATEGORYID	Int
	///   CATEGORYNAME	String
	///   CATEGORYTYPE	Int
	///   CATEGORYTYPETEXT	String
	///   CITY	String
	///   COMPANY	String
	///   COVEREDSKILLS	String
	///   CURRENTCALENDARID	Int
	///   CUSTOMSORTFIELD	String
	///   DEFAULTSTREAM	String
	///   DEFAULTSTREAMID	Int
	///   DEPARTMENT	String
	///   DISPATCHINGTYPE	Int
	///   DIVISIONALLOWEDRESID	Int
	///   DIVISIONBUID	Int
	///   DIVISIONGLOBALSEQUENCENR	Int
	///   DIVISIONID	Int
	///   DIVISIONMEMBERSHIPENDDT	DateTime
	///   DIVISIONMEMBERSHIPSTARTDT	DateTime
	///   DIVISIONSEQUENCENR	Int
	///   EMAIL	String
	///   EXTERNALKEY	String
	///   FAX	String
	///   FIRSTNAME	String
	///   HASWORKBASKET	Bool
	///   HOMELATITUDE	Double
	///   HOMELOCATION	String
	///   HOMELONGITUDE	Double
	///   ISHUMAN	Bool
	///   ISINTERN	Bool
	///   LASTNAME	String
	///   LENGTH	Int
	///   LOAD	Int
	///   MAXSPEED	Int
	///   MAXSPEEDDRAGGED	Int
	///   MOBILE	String
	///   OCCUPATIONLEVEL	Int
	///   PARENTDIVISIONID	Int
	///   PARTITIONNAME	String
	///   PERSONALNUMBER	String
	///   PHONE	String
	///   PLANNEDSKILLS	String
	///   POSITIONRANK	Int
	///   PREFERREDSKILLGROUP	String
	///   PREFERREDSKILLS	String
	///   REALFIRSTNAME	String
	///   REALLASTNAME	String
	///   REALRESNAME	String
	///   REGIONNAME	String
	///   RESNAME	String
	///   RESOURCECATEGORYSEQUENCE	Int
	///   RESOURCECOLOR	String
	///   RESOURCEDESCRIPTION	String
	///   RESOURCEHID	String
	///   RESOURCEID	Int
	///   RESOURCEROLE	String
	///   RESPARTITIONID	Int
	///   RESREGIONID	Int
	///   RESSTATUS	Int
	///   RESTYPE	Int
	///   SECAPACITYBLOCKENABLED	Bool
	///   SEDEFAULTPERFORMANCE	Double
	///   SEDISPATCHBLOCKENABLED	Bool
	///   SERVICEGRADE	String
	///   SESCHEDULERBLOCKENABLED	Bool
	///   SKILLS	String
	///   SORTFIELD	String
	///   STREET	String
	///   SUBCONTRACTOR	Bool
	///   TARGETLATITUDE	Double
	///   TARGETLOCATION	String
	///   TARGETLONGITUDE	Double
	///   USERID	Int
	///   USERNAME	String
	///   WEIGHT	Int
	///   ZIPCODE	String
	///</summary>
	public class QrGanttResource : BaseClass
	{
		/// <summary>
		/// Query identifier sent as QueryID by every builder below, so it must match the name the
		/// server knows the query by.
		/// </summary>
		private const String Queryname = "MOT.Sql.gantt.QrGanttResource";
		/// <summary>
		/// Sent as SqlVersion with every request alongside the identifier; both constants are
		/// shared by all five static builders.
		/// </summary>
		private const int QuerySqlVersion = 1;
		#region Output-Fields

		/// <summary>
		/// Every property here follows one pattern: the getter fetches the raw value stored under
		/// the column key and converts it with the Deserializer method for the type listed in the
		/// class summary, and the setter stores the value under the same key, so the key string
		/// must match the output column name exactly in both accessors.
		/// </summary>
		public virtual int master_id
		{
			get { return MOT.Query.Deserializer.Int(GetField("master_id")); }
			set { SetField("master_id", value); }
		}
		/// <summary>
		/// String columns go through Deserializer.String, so what a missing or null value reads as
		/// is decided there, not in this class.
		/// </summary>
		public virtual String ADDINFO3
		{
			get { return MOT.Query.Deserializer.String(GetField("ADDINFO3")); }
			set { SetField("ADDINFO3", value); }
		}
		public virtual int AXLES
		{
			get { return MOT.Query.Deserializer.Int(GetField("AXLES")); }
			set { SetField("AXLES", value); }
		}
		public virtual int BRAKEWEIGHT
		{
			get { return MOT.Query.Deserializer.Int(GetField("BRAKEWEIGHT")); }
			set { SetField("BRAKEWEIGHT", value); }
		}
		public virtual int CATEGORYID
		{
			get { return MOT.Query.Deserializer.Int(GetField("CATEGORYID")); }
			set { SetField("CATEGORYID", value); }
		}
		public virtual String CATEGORYNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("CATEGORYNAME")); }
			set { SetField("CATEGORYNAME", value); }
		}
		public virtual int CATEGORYTYPE
		{
			get { return MOT.Query.Deserializer.Int(GetField("CATEGORYTYPE")); }
			set { SetField("CATEGORYTYPE", value); }
		}
		public virtual String CATEGORYTYPETEXT
		{
			get { return MOT.Query.Deserializer.String(GetField("CATEGORYTYPETEXT")); }
			set { SetField("CATEGORYTYPETEXT", value); }
		}
		public virtual String CITY
		{
			get { return MOT.Query.Deserializer.String(GetField("CITY")); }
			set { SetField("CITY", value); }
		}
		public virtual String COMPANY
		{
			get { return MOT.Query.Deserializer.String(GetField("COMPANY")); }
			set { SetField("COMPANY", value); }
		}
		public virtual String COVEREDSKILLS
		{
			get { return MOT.Query.Deserializer.String(GetField("COVEREDSKILLS")); }
			set { SetField("COVEREDSKILLS", value); }
		}
		/// <summary>
		/// Integer columns such as this one use Deserializer.Int; an int property cannot hold null,
		/// so any null in the row must be turned into a number by that converter.
		/// </summary>
		public virtual int CURRENTCALENDARID
		{
			get { return MOT.Query.Deserializer.Int(GetField("CURRENTCALENDARID")); }
			set { SetField("CURRENTCALENDARID", value); }
		}
		public virtual String CUSTOMSORTFIELD
		{
			get { return MOT.Query.Deserializer.String(GetField("CUSTOMSORTFIELD")); }
			set { SetField("CUSTOMSORTFIELD", value); }
		}
		public virtual String DEFAULTSTREAM
		{
			get { return MOT.Query.Deserializer.String(GetField("DEFAULTSTREAM")); }
			set { SetField("DEFAULTSTREAM", value); }
		}
		public virtual int DEFAULTSTREAMID
		{
			get { return MOT.Query.Deserializer.Int(GetField("DEFAULTSTREAMID")); }
			set { SetField("DEFAULTSTREAMID", value); }
		}
		public virtual String DEPARTMENT
		{
			get { return MOT.Query.Deserializer.String(GetField("DEPARTMENT")); }
			set { SetField("DEPARTMENT", value); }
		}
		public virtual int DISPATCHINGTYPE
		{
			get { return MOT.Query.Deserializer.Int(GetField("DISPATCHINGTYPE")); }
			set { SetField("DISPATCHINGTYPE", value); }
		}
		public virtual int DIVISIONALLOWEDRESID
		{
			get { return MOT.Query.Deserializer.Int(GetField("DIVISIONALLOWEDRESID")); }
			set { SetField("DIVISIONALLOWEDRESID", value); }
		}
		public virtual int DIVISIONBUID
		{
			get { return MOT.Query.Deserializer.Int(GetField("DIVISIONBUID")); }
			set { SetField("DIVISIONBUID", value); }
		}
		public virtual int DIVISIONGLOBALSEQUENCENR
		{
			get { return MOT.Query.Deserializer.Int(GetField("DIVISIONGLOBALSEQUENCENR")); }
			set { SetField("DIVISIONGLOBALSEQUENCENR", value); }
		}
		public virtual int DIVISIONID
		{
			get { return MOT.Query.Deserializer.Int(GetField("DIVISIONID")); }
			set { SetField("DIVISIONID", value); }
		}
		/// <summary>
		/// The two membership dates are the only properties that skip the Deserializer, so changing
		/// how dates are stored in the row affects only these two getters.
		/// </summary>
		public virtual DateTime DIVISIONMEMBERSHIPENDDT
		{
			// Unlike the other fields, this one is a cast with no Deserializer call. A null
			// value reads as default(DateTime), and any other non-DateTime type throws
			// InvalidCastException.
			get { return (DateTime?) GetField("DIVISIONMEMBERSHIPENDDT") ?? default(DateTime); }
			set { SetField("DIVISIONMEMBERSHIPENDDT", value); }
		}
		public virtual DateTime DIVISIONMEMBERSHIPSTARTDT
		{
			// Same rule as the end date. A null value reads as default(DateTime), and a
			// non-DateTime value in this field throws when the property is read.
			get { return (DateTime?) GetField("DIVISIONMEMBERSHIPSTARTDT") ?? default(DateTime); }
			set { SetField("DIVISIONMEMBERSHIPSTARTDT", value); }
		}
		/// <summary>
		/// Back to the usual Deserializer pattern; only the two membership date properties above
		/// read their field with a direct cast.
		/// </summary>
		public virtual int DIVISIONSEQUENCENR
		{
			get { return MOT.Query.Deserializer.Int(GetField("DIVISIONSEQUENCENR")); }
			set { SetField("DIVISIONSEQUENCENR", value); }
		}
		public virtual String EMAIL
		{
			get { return MOT.Query.Deserializer.String(GetField("EMAIL")); }
			set { SetField("EMAIL", value); }
		}
		public virtual String EXTERNALKEY
		{
			get { return MOT.Query.Deserializer.String(GetField("EXTERNALKEY")); }
			set { SetField("EXTERNALKEY", value); }
		}
		public virtual String FAX
		{
			get { return MOT.Query.Deserializer.String(GetField("FAX")); }
			set { SetField("FAX", value); }
		}
		public virtual String FIRSTNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("FIRSTNAME")); }
			set { SetField("FIRSTNAME", value); }
		}
		/// <summary>
		/// Boolean columns are converted with Deserializer.Boolean; the setter stores the C# bool
		/// as given.
		/// </summary>
		public virtual bool HASWORKBASKET
		{
			get { return MOT.Query.Deserializer.Boolean(GetField("HASWORKBASKET")); }
			set { SetField("HASWORKBASKET", value); }
		}
		/// <summary>
		/// Coordinate and performance columns are doubles and read through Deserializer.Double;
		/// latitude and longitude are separate fields, so a position needs both read from the same
		/// row.
		/// </summary>
		public virtual double HOMELATITUDE
		{
			get { return MOT.Query.Deserializer.Double(GetField("HOMELATITUDE")); }
			set { SetField("HOMELATITUDE", value); }
		}
		public virtual String HOMELOCATION
		{
			get { return MOT.Query.Deserializer.String(GetField("HOMELOCATION")); }
			set { SetField("HOMELOCATION", value); }
		}
		public virtual double HOMELONGITUDE
		{
			get { return MOT.Query.Deserializer.Double(GetField("HOMELONGITUDE")); }
			set { SetField("HOMELONGITUDE", value); }
		}
		public virtual bool ISHUMAN
		{
			get { return MOT.Query.Deserializer.Boolean(GetField("ISHUMAN")); }
			set { SetField("ISHUMAN", value); }
		}
		public virtual bool ISINTERN
		{
			get { return MOT.Query.Deserializer.Boolean(GetField("ISINTERN")); }
			set { SetField("ISINTERN", value); }
		}
		public virtual String LASTNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("LASTNAME")); }
			set { SetField("LASTNAME", value); }
		}
		public virtual int LENGTH
		{
			get { return MOT.Query.Deserializer.Int(GetField("LENGTH")); }
			set { SetField("LENGTH", value); }
		}
		public virtual int LOAD
		{
			get { return MOT.Query.Deserializer.Int(GetField("LOAD")); }
			set { SetField("LOAD", value); }
		}
		public virtual int MAXSPEED
		{
			get { return MOT.Query.Deserializer.Int(GetField("MAXSPEED")); }
			set { SetField("MAXSPEED", value); }
		}
		public virtual int MAXSPEEDDRAGGED
		{
			get { return MOT.Query.Deserializer.Int(GetField("MAXSPEEDDRAGGED")); }
			set { SetField("MAXSPEEDDRAGGED", value); }
		}
		public virtual String MOBILE
		{
			get { return MOT.Query.Deserializer.String(GetField("MOBILE")); }
			set { SetField("MOBILE", value); }
		}
		public virtual int OCCUPATIONLEVEL
		{
			get { return MOT.Query.Deserializer.Int(GetField("OCCUPATIONLEVEL")); }
			set { SetField("OCCUPATIONLEVEL", value); }
		}
		public virtual int PARENTDIVISIONID
		{
			get { return MOT.Query.Deserializer.Int(GetField("PARENTDIVISIONID")); }
			set { SetField("PARENTDIVISIONID", value); }
		}
		public virtual String PARTITIONNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("PARTITIONNAME")); }
			set { SetField("PARTITIONNAME", value); }
		}
		public virtual String PERSONALNUMBER
		{
			get { return MOT.Query.Deserializer.String(GetField("PERSONALNUMBER")); }
			set { SetField("PERSONALNUMBER", value); }
		}
		public virtual String PHONE
		{
			get { return MOT.Query.Deserializer.String(GetField("PHONE")); }
			set { SetField("PHONE", value); }
		}
		public virtual String PLANNEDSKILLS
		{
			get { return MOT.Query.Deserializer.String(GetField("PLANNEDSKILLS")); }
			set { SetField("PLANNEDSKILLS", value); }
		}
		public virtual int POSITIONRANK
		{
			get { return MOT.Query.Deserializer.Int(GetField("POSITIONRANK")); }
			set { SetField("POSITIONRANK", value); }
		}
		public virtual String PREFERREDSKILLGROUP
		{
			get { return MOT.Query.Deserializer.String(GetField("PREFERREDSKILLGROUP")); }
			set { SetField("PREFERREDSKILLGROUP", value); }
		}
		public virtual String PREFERREDSKILLS
		{
			get { return MOT.Query.Deserializer.String(GetField("PREFERREDSKILLS")); }
			set { SetField("PREFERREDSKILLS", value); }
		}
		public virtual String REALFIRSTNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("REALFIRSTNAME")); }
			set { SetField("REALFIRSTNAME", value); }
		}
		public virtual String REALLASTNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("REALLASTNAME")); }
			set { SetField("REALLASTNAME", value); }
		}
		public virtual String REALRESNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("REALRESNAME")); }
			set { SetField("REALRESNAME", value); }
		}
		public virtual String REGIONNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("REGIONNAME")); }
			set { SetField("REGIONNAME", value); }
		}
		public virtual String RESNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("RESNAME")); }
			set { SetField("RESNAME", value); }
		}
		public virtual int RESOURCECATEGORYSEQUENCE
		{
			get { return MOT.Query.Deserializer.Int(GetField("RESOURCECATEGORYSEQUENCE")); }
			set { SetField("RESOURCECATEGORYSEQUENCE", value); }
		}
		public virtual String RESOURCECOLOR
		{
			get { return MOT.Query.Deserializer.String(GetField("RESOURCECOLOR")); }
			set { SetField("RESOURCECOLOR", value); }
		}
		public virtual String RESOURCEDESCRIPTION
		{
			get { return MOT.Query.Deserializer.String(GetField("RESOURCEDESCRIPTION")); }
			set { SetField("RESOURCEDESCRIPTION", value); }
		}
		public virtual String RESOURCEHID
		{
			get { return MOT.Query.Deserializer.String(GetField("RESOURCEHID")); }
			set { SetField("RESOURCEHID", value); }
		}
		public virtual int RESOURCEID
		{
			get { return MOT.Query.Deserializer.Int(GetField("RESOURCEID")); }
			set { SetField("RESOURCEID", value); }
		}
		public virtual String RESOURCEROLE
		{
			get { return MOT.Query.Deserializer.String(GetField("RESOURCEROLE")); }
			set { SetField("RESOURCEROLE", value); }
		}
		public virtual int RESPARTITIONID
		{
			get { return MOT.Query.Deserializer.Int(GetField("RESPARTITIONID")); }
			set { SetField("RESPARTITIONID", value); }
		}
		public virtual int RESREGIONID
		{
			get { return MOT.Query.Deserializer.Int(GetField("RESREGIONID")); }
			set { SetField("RESREGIONID", value); }
		}
		public virtual int RESSTATUS
		{
			get { return MOT.Query.Deserializer.Int(GetField("RESSTATUS")); }
			set { SetField("RESSTATUS", value); }
		}
		public virtual int RESTYPE
		{
			get { return MOT.Query.Deserializer.Int(GetField("RESTYPE")); }
			set { SetField("RESTYPE", value); }
		}
		/// <summary>
		/// The three SE block flags are independent booleans, each converted on its own read.
		/// </summary>
		public virtual bool SECAPACITYBLOCKENABLED
		{
			get { return MOT.Query.Deserializer.Boolean(GetField("SECAPACITYBLOCKENABLED")); }
			set { SetField("SECAPACITYBLOCKENABLED", value); }
		}
		public virtual double SEDEFAULTPERFORMANCE
		{
			get { return MOT.Query.Deserializer.Double(GetField("SEDEFAULTPERFORMANCE")); }
			set { SetField("SEDEFAULTPERFORMANCE", value); }
		}
		public virtual bool SEDISPATCHBLOCKENABLED
		{
			get { return MOT.Query.Deserializer.Boolean(GetField("SEDISPATCHBLOCKENABLED")); }
			set { SetField("SEDISPATCHBLOCKENABLED", value); }
		}
		public virtual String SERVICEGRADE
		{
			get { return MOT.Query.Deserializer.String(GetField("SERVICEGRADE")); }
			set { SetField("SERVICEGRADE", value); }
		}
		public virtual bool SESCHEDULERBLOCKENABLED
		{
			get { return MOT.Query.Deserializer.Boolean(GetField("SESCHEDULERBLOCKENABLED")); }
			set { SetField("SESCHEDULERBLOCKENABLED", value); }
		}
		public virtual String SKILLS
		{
			get { return MOT.Query.Deserializer.String(GetField("SKILLS")); }
			set { SetField("SKILLS", value); }
		}
		public virtual String SORTFIELD
		{
			get { return MOT.Query.Deserializer.String(GetField("SORTFIELD")); }
			set { SetField("SORTFIELD", value); }
		}
		public virtual String STREET
		{
			get { return MOT.Query.Deserializer.String(GetField("STREET")); }
			set { SetField("STREET", value); }
		}
		public virtual bool SUBCONTRACTOR
		{
			get { return MOT.Query.Deserializer.Boolean(GetField("SUBCONTRACTOR")); }
			set { SetField("SUBCONTRACTOR", value); }
		}
		public virtual double TARGETLATITUDE
		{
			get { return MOT.Query.Deserializer.Double(GetField("TARGETLATITUDE")); }
			set { SetField("TARGETLATITUDE", value); }
		}
		public virtual String TARGETLOCATION
		{
			get { return MOT.Query.Deserializer.String(GetField("TARGETLOCATION")); }
			set { SetField("TARGETLOCATION", value); }
		}
		public virtual double TARGETLONGITUDE
		{
			get { return MOT.Query.Deserializer.Double(GetField("TARGETLONGITUDE")); }
			set { SetField("TARGETLONGITUDE", value); }
		}
		public virtual int USERID
		{
			get { return MOT.Query.Deserializer.Int(GetField("USERID")); }
			set { SetField("USERID", value); }
		}
		public virtual String USERNAME
		{
			get { return MOT.Query.Deserializer.String(GetField("USERNAME")); }
			set { SetField("USERNAME", value); }
		}
		public virtual int WEIGHT
		{
			get { return MOT.Query.Deserializer.Int(GetField("WEIGHT")); }
			set { SetField("WEIGHT", value); }
		}
		public virtual String ZIPCODE
		{
			get { return MOT.Query.Deserializer.String(GetField("ZIPCODE")); }
			set { SetField("ZIPCODE", value); }
		}

		#endregion

		#region Execute and create results
		/// <summary>
		/// Fire-and-forget run: results reach the caller only through the handler attached to
		/// onResult, since the method returns nothing and does not wait.
		/// </summary>
		public static void Execute(DateTime startTime, DateTime endTime, T_INTARRAY divisions,
			QueryExecutionCompletedEventHandler handler = null,
			List<String> whereClause = null,
			List<String> orderByClause = null,
			Dictionary<String, Object> additionalParameter = null,		
			Boolean retrieveCount = false)

		{
			// A fresh request is built per call, so nothing is shared between calls except the two
			// constants.
			QueryRequest qr = new QueryRequest();
			qr.QueryID				= Queryname;
			qr.SqlVersion			= QuerySqlVersion;
			// The names startTime, endTime and divisions are the parameter keys the server query
			// receives; renaming any of them here changes what the query sees.
			qr.AddParameter("startTime",	startTime);
			qr.AddParameter("endTime",	endTime);
			qr.AddParameter("divisions",	divisions);
			// Unlike the other builders, this one never sets MaxRecord, so the request keeps
			// whatever row limit QueryRequest starts with.
			qr.RetrieveCount		= retrieveCount;
			if (additionalParameter != null) {
				// Extra parameters are added after the three fixed ones, in the dictionary's
				// enumeration order, through the same AddParameter call.
				foreach (var pair in additionalParameter)	qr.AddParameter(pair.Key, pair.Value);
			}
			// The clause lists are handed over as the same list objects, or null when the caller
			// leaves them out.
			qr.AdditionalClause		= whereClause;
			qr.AdditionalOrder = orderByClause;
			// Adding a null delegate to an event leaves it unchanged, so calling without a handler
			// still runs the query but nobody receives the result.
			qr.onResult  += handler;
			// Passing null gives the run no cancellation token.
			qr.execute(null);
		}
		
		/// <summary>
		/// Synchronous lookup of one row, returned as the caller's type T built by
		/// ParseSingleResult from the rows that come back.
		/// </summary>
		public static T GetSingleSynchronous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions,
			List<String> whereClause = null,
			List<String> orderByClause = null,
			Dictionary<String, Object> additionalParameter = null,		
			Boolean retrieveCount = false)  where T : BaseClass, new ()		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID				= Queryname;
			qr.SqlVersion			= QuerySqlVersion;
			qr.AddParameter("startTime",	startTime);
			qr.AddParameter("endTime",	endTime);
			qr.AddParameter("divisions",	divisions);
			if (additionalParameter != null) {
				foreach (var pair in additionalParameter)	qr.AddParameter(pair.Key, pair.Value);
			}
			// Caps the fetch at two rows, so ParseSingleResult never receives more than two rows
			// however many match.
			qr.MaxRecord			= 2;
			qr.RetrieveCount		= retrieveCount;
			qr.AdditionalClause		= whereClause;
			qr.AdditionalOrder = orderByClause;
			// executeSync returns the result to this call, so the caller waits here until the
			// query finishes.
			return ParseSingleResult<T>(qr.executeSync(null));
		}

		/// <summary>
		/// Synchronous list fetch without cancellation; the overload below differs only in taking a
		/// token.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions,
			List<String> whereClause = null,
			List<String> orderByClause = null,
			Dictionary<String, Object> additionalParameter = null,		
			Int32? maxRec = null, // use NumRecordFetch as maxRec
			Boolean retrieveCount = false)  where T : BaseClass, new ()		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID				= Queryname;
			qr.SqlVersion			= QuerySqlVersion;
			qr.AddParameter("startTime",	startTime);
			qr.AddParameter("endTime",	endTime);
			qr.AddParameter("divisions",	divisions);
			if (additionalParameter != null) {
				foreach (var pair in additionalParameter)	qr.AddParameter(pair.Key, pair.Value);
			}
			// A null maxRec falls back to the inherited NumRecordFetch; otherwise the value is
			// used as given, so maxRec 50 sets MaxRecord to 50 and a null sets it to
			// NumRecordFetch.
			qr.MaxRecord			= maxRec == null ? NumRecordFetch : (int) maxRec;
			qr.AdditionalClause		= whereClause;
			qr.AdditionalOrder      = orderByClause;
			qr.RetrieveCount		= retrieveCount;
			// ParseResultList builds the typed list from the finished result; order and filtering
			// come only from the server query plus the clause lists above.
			return ParseResultList<T>(qr.executeSync(null));
		}


		/// <summary>
		/// Same as the list fetch above, but the token has no default, so a call that gives only
		/// the first three arguments binds to the overload without it.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions,
			System.Threading.CancellationToken? ct,
			List<String> whereClause = null,
			List<String> orderByClause = null,
			Dictionary<String, Object> additionalParameter = null,		
			Int32? maxRec = null, // use NumRecordFetch as maxRec
			Boolean retrieveCount = false)  where T : BaseClass, new ()		{
			QueryRequest qr = new QueryRequest();
			qr.QueryID				= Queryname;
			qr.SqlVersion			= QuerySqlVersion;
			qr.AddParameter("startTime",	startTime);
			qr.AddParameter("endTime",	endTime);
			qr.AddParameter("divisions",	divisions);
			if (additionalParameter != null) {
				foreach (var pair in additionalParameter)	qr.AddParameter(pair.Key, pair.Value);
			}
			// Same row-cap rule as the overload without a token: null uses NumRecordFetch.
			qr.MaxRecord			= maxRec == null ? NumRecordFetch : (int) maxRec;
			qr.AdditionalClause		= whereClause;
			qr.AdditionalOrder      = orderByClause;
			qr.RetrieveCount		= retrieveCount;
			// The nullable token is passed straight to executeSync; a null token behaves like the
			// overload above, which passes null itself.
			return ParseResultList<T>(qr.executeSync(ct));
		}

		// DOES ADD ITEMS TO RESULT
		public static void GetListAsychrounous<T>(DateTime startTime, DateTime endTime, T_INTARRAY divisions, QueryObservableCollection<T> result,
			List<String> whereClause = null,
			List<String> orderByClause = null,
			Dictionary<String, Object> additionalParameter = null,		
			Int32? maxRec = null, // use NumRecordFetch as maxRec
			Boolean retrieveCount = false)  where T : BaseClass, new ()		{
			// The target collection is checked before any request is built, so a missing list
			// fails right away in the caller rather than later inside the result callback; the
			// message text goes through MApplication.Translate.
			if (result == null) throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			QueryRequest qr = new QueryRequest();
			qr.QueryID				= Queryname;
			qr.SqlVersion			= QuerySqlVersion;
			qr.AddParameter("startTime", startTime);
			qr.AddParameter("endTime",	endTime);
			qr.AddParameter("divisions",	divisions);
			if (additionalParameter != null) {
				foreach (var pair in additionalParameter)	qr.AddParameter(pair.Key, pair.Value);
			}
			// Same row-cap rule as the synchronous list methods: null means NumRecordFetch.
			qr.MaxRecord			= maxRec == null ? NumRecordFetch : (int) maxRec;
			qr.RetrieveCount		= retrieveCount;
			qr.AdditionalClause		= whereClause;
			qr.AdditionalOrder      = orderByClause;
			// The callback closes over result, so rows land in the caller's collection once the
			// query answers, after this method has already returned.
			qr.onResult  += (QueryResult qRes) => {
				// Init decides whether this result is taken at all; when it returns false no rows
				// are added and LoadingComplete is not called.
				if (result.Init(qRes)) {
					// Change notifications are switched off while rows are added one by one in the
					// loop that follows, so listeners are not told about each single Add.
					result.CollectionChangedActive	= false;
					while (qRes.getNext())  result.Add(ParseResult<T>(qRes));
					// Notifications are switched back on before the single
					// NotifyCollectionChanged, so the combined change is not suppressed by the
					// flag.
					result.CollectionChangedActive	= true;
					result.NotifyCollectionChanged();
					// Reports the row count from the query result, which may differ from the
					// number of rows added when MaxRecord capped the fetch.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			// Returns at once; everything in the callback above happens only when the query result
			// comes back.
			qr.execute(null);
		}
		#endregion

		/// <summary>
		/// Builds the same request as the list methods, with the same parameters, row cap and
		/// clauses, but neither attaches a handler nor runs it, leaving both to the caller.
		/// </summary>
		public static QueryRequest GetQueryRequest(DateTime startTime, DateTime endTime, T_INTARRAY divisions, 
				List<String> whereClause = null,
				List<String> orderByClause = null,
				Dictionary<String, Object> additionalParameter = null,
				Int32? maxRec = null, // use NumRecordFetch as maxRec
				Boolean retrieveCount = false) {
			QueryRequest qr = new QueryRequest();
			qr.QueryID				= Queryname;
			qr.SqlVersion			= QuerySqlVersion;
			qr.AddParameter("startTime",	startTime);
			qr.AddParameter("endTime",	endTime);
			qr.AddParameter("divisions",	divisions);
			if (additionalParameter != null) {
				foreach (var pair in additionalParameter)	qr.AddParameter(pair.Key, pair.Value);
			}
			// Null maxRec again falls back to NumRecordFetch, so a request built here runs with
			// the same cap as GetListSynchrounous given the same arguments.
			qr.MaxRecord			= maxRec == null ? NumRecordFetch : (int) maxRec;
			qr.AdditionalClause		= whereClause;
			qr.AdditionalOrder      = orderByClause;
			qr.RetrieveCount		= retrieveCount;
			// The request is returned unexecuted; the caller must attach onResult or call
			// executeSync before any rows are fetched.
			return qr;
		}
}	// CLASS QrGanttResource

}	// NAMESPACE
