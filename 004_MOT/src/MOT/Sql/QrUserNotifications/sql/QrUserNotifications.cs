/*
 * Maps each row of the query named by Queryname, run with one boolean login parameter, onto a
 * BaseClass object with fields such as MESSAGE, CATEGORY, STATUS and the ENTITY group. The
 * properties are thin accessors over BaseClass field storage keyed by upper-case strings. Most
 * convert through Deserializer, while the three date-time fields are cast directly. Each static
 * helper builds a new QueryRequest with QueryID, SqlVersion and login, then optional extra
 * parameters, where and order-by clauses and RetrieveCount. It then runs the request with a
 * callback, runs it blocking and parses the result, or, in GetQueryRequest, returns it without
 * running it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
#nullable disable

namespace MOT.Sql.QrUserNotifications.sql
{
	public class QrUserNotifications : BaseClass
	{
		private const string Queryname = "FENTEVEX.Sql.QrUserNotifications.sql.QrUserNotifications";
		private const int QuerySqlVersion = 2;
		
		/// <summary>
		/// ACTIONTYPE, ENTITY and ENTITYCID are int? read through NullableInt, while ID, STATUS,
		/// USERID and FROMUSERID are plain int read through Int. A new field should pair its
		/// converter with its declared type in the same way.
		/// </summary>
		public virtual System.Nullable<int> ACTIONTYPE
		{
			get { return Deserializer.NullableInt(GetField("ACTIONTYPE")); }
			set { SetField("ACTIONTYPE", value); }
		}

		public virtual string CATEGORY
		{
			get { return Deserializer.String(GetField("CATEGORY")); }
			set { SetField("CATEGORY", value); }
		}

		/// <summary>
		/// Casts the stored object straight to DateTime?. A null field gives null, a boxed DateTime
		/// gives its value, and any other stored type throws InvalidCastException. ENTITYENDDT and
		/// ENTITYSTARTDT behave the same way.
		/// </summary>
		public virtual System.Nullable<System.DateTime> DATETIME
		{
			get { return (System.Nullable<System.DateTime>) GetField("DATETIME"); }
			set { SetField("DATETIME", value); }
		}

		public virtual System.Nullable<int> ENTITY
		{
			get { return Deserializer.NullableInt(GetField("ENTITY")); }
			set { SetField("ENTITY", value); }
		}

		public virtual System.Nullable<int> ENTITYCID
		{
			get { return Deserializer.NullableInt(GetField("ENTITYCID")); }
			set { SetField("ENTITYCID", value); }
		}

		public virtual System.Nullable<System.DateTime> ENTITYENDDT
		{
			get { return (System.Nullable<System.DateTime>) GetField("ENTITYENDDT"); }
			set { SetField("ENTITYENDDT", value); }
		}

		public virtual System.Nullable<System.DateTime> ENTITYSTARTDT
		{
			get { return (System.Nullable<System.DateTime>) GetField("ENTITYSTARTDT"); }
			set { SetField("ENTITYSTARTDT", value); }
		}

		public virtual string ENTITYTYPE
		{
			get { return Deserializer.String(GetField("ENTITYTYPE")); }
			set { SetField("ENTITYTYPE", value); }
		}

		public virtual string FROMNAME
		{
			get { return Deserializer.String(GetField("FROMNAME")); }
			set { SetField("FROMNAME", value); }
		}

		public virtual int FROMUSERID
		{
			get { return Deserializer.Int(GetField("FROMUSERID")); }
			set { SetField("FROMUSERID", value); }
		}

		public virtual int ID
		{
			get { return Deserializer.Int(GetField("ID")); }
			set { SetField("ID", value); }
		}

		public virtual string MESSAGE
		{
			get { return Deserializer.String(GetField("MESSAGE")); }
			set { SetField("MESSAGE", value); }
		}

		/// <summary>
		/// Read through Deserializer.Boolean, so the getter returns a non-nullable bool.
		/// </summary>
		public virtual bool SHOWATLOGIN
		{
			get { return Deserializer.Boolean(GetField("SHOWATLOGIN")); }
			set { SetField("SHOWATLOGIN", value); }
		}

		public virtual int STATUS
		{
			get { return Deserializer.Int(GetField("STATUS")); }
			set { SetField("STATUS", value); }
		}

		public virtual string UHID
		{
			get { return Deserializer.String(GetField("UHID")); }
			set { SetField("UHID", value); }
		}

		public virtual int USERID
		{
			get { return Deserializer.Int(GetField("USERID")); }
			set { SetField("USERID", value); }
		}

		/// <summary>
		/// Sends login as a boolean parameter and returns right after execute, so results reach the
		/// caller only through handler, and a null handler adds no subscriber.
		/// </summary>
		public static void Execute(bool login, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("login", login);

			r.RetrieveCount = retrieveCount;
			// Extra entries are added after login, in dictionary enumeration order, and a null
			// dictionary adds none.
			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;

			r.onResult += handler;
			r.execute();
		}


		public static T GetSingleSynchronous<T>(bool login, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("login", login);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			// Two records at most are requested, and ParseSingleResult reduces the outcome to one
			// T.
			r.MaxRecord = 2;
			r.RetrieveCount = retrieveCount;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;

			return ParseSingleResult<T>(r.executeSync());
		} //GetSingleSynchronous 

		public static QueryList<T> GetListSynchrounous<T>(bool login, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("login", login);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			// A null maxRec falls back to NumRecordFetch, while maxRec 10 sends 10.
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return ParseResultList<T>(r.executeSync());
		} //GetListSynchrounous 

		/// <summary>
		/// Matches the overload above parameter for parameter, apart from passing ct to executeSync
		/// so the wait can be cancelled.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(bool login, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("login", login);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return ParseResultList<T>(r.executeSync(ct));
		} //GetListSynchrounous 

		public static void GetListAsychrounous<T>(bool login, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			// A null collection is rejected before the request is created, since the callback
			// below has nowhere else to put rows.
			if (result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			} //if 

			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("login", login);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.RetrieveCount = retrieveCount;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.onResult += qRes => 
			{
				// Init decides whether parsing happens at all. When it returns false, no rows are
				// added and LoadingComplete is never reached.
				if (result.Init(qRes)) //Only parse List if really succeeded!!! 
				{
					// For 5 rows, listeners get one NotifyCollectionChanged after the loop instead
					// of five separate updates, because notifications stay off while rows are
					// added.
					result.CollectionChangedActive = false;

					while (qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					} //loop

					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();

					// Called last with qRes.RowCount, once the collection holds all parsed rows.
					result.LoadingComplete(qRes.RowCount);

				} //if 
			};

			// execute is called only after the callback is attached to onResult.
			r.execute();
		} //GetListAsychrounous 


		/// <summary>
		/// Configured like GetListSynchrounous but with no handler and no execution, so running the
		/// returned request is up to the caller.
		/// </summary>
		public static QueryRequest GetQueryRequest(bool login, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("login", login);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return r;
		} //GetQueryRequest 

	} //QrUserNotifications

} //MOT.Sql.QrUserNotifications.sql
