/*
 * Runs the query named by Queryname with two string parameters, dt and tz, and exposes each
 * returned row as a BaseClass object with one Offset string field. Each helper creates its own
 * QueryRequest with the same QueryID and SqlVersion and adds dt, then tz. It then adds any
 * additionalParameter entries, where and order-by clauses and the RetrieveCount flag. Execute and
 * GetListAsychrounous run the request with execute and report through onResult. The
 * GetSingleSynchronous and GetListSynchrounous overloads block on executeSync and parse the
 * result, while GetQueryRequest hands back the configured request unrun.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
#nullable disable

namespace MOT.Sql.QrTimeZoneOffset.sql
{
	public class QrTimeZoneOffset : BaseClass
	{
		private const string Queryname = "FENTEVEX.Sql.QrTimeZoneOffset.sql.QrTimeZoneOffset";
		/// <summary>
		/// Paired with Queryname as SqlVersion on each request; the helpers only read it.
		/// </summary>
		private const int QuerySqlVersion = 0;
		
		/// <summary>
		/// Returned as a string through Deserializer.String with no conversion to a number or time
		/// span, so callers parse it themselves.
		/// </summary>
		public virtual string Offset
		{
			get { return Deserializer.String(GetField("Offset")); }
			set { SetField("Offset", value); }
		}

		/// <summary>
		/// dt and tz are sent exactly as given, with no parsing or null check here. No MaxRecord is
		/// set, and results arrive only through handler.
		/// </summary>
		public static void Execute(string dt, string tz, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("dt", dt);
			r.AddParameter("tz", tz);

			r.RetrieveCount = retrieveCount;
			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;

			r.onResult += handler;
			r.execute();
		}


		/// <summary>
		/// Caps the request at two records, whereas the list overloads default to NumRecordFetch,
		/// then hands the result to ParseSingleResult.
		/// </summary>
		public static T GetSingleSynchronous<T>(string dt, string tz, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("dt", dt);
			r.AddParameter("tz", tz);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = 2;
			r.RetrieveCount = retrieveCount;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;

			return ParseSingleResult<T>(r.executeSync());
		} //GetSingleSynchronous 

		public static QueryList<T> GetListSynchrounous<T>(string dt, string tz, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("dt", dt);
			r.AddParameter("tz", tz);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			// A null maxRec takes NumRecordFetch, while a maxRec of 0 is sent as 0 because ??
			// replaces only null.
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return ParseResultList<T>(r.executeSync());
		} //GetListSynchrounous 

		/// <summary>
		/// Identical to the overload above apart from forwarding ct to executeSync, which lets the
		/// caller stop a blocking wait.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(string dt, string tz, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("dt", dt);
			r.AddParameter("tz", tz);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return ParseResultList<T>(r.executeSync(ct));
		} //GetListSynchrounous 

		public static void GetListAsychrounous<T>(string dt, string tz, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			// Throws a plain Exception with a message from MApplication.Translate before any
			// QueryRequest exists.
			if (result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			} //if 

			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("dt", dt);
			r.AddParameter("tz", tz);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.RetrieveCount = retrieveCount;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			// While getNext returns true, each row is parsed with ParseResult and appended. With
			// notifications paused, a 3-row result raises one NotifyCollectionChanged after the
			// loop instead of three.
			r.onResult += qRes => 
			{
				if (result.Init(qRes)) //Only parse List if really succeeded!!! 
				{
					result.CollectionChangedActive = false;

					while (qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					} //loop

					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();

					// Reached only on the success path, so a failed Init skips both the rows and
					// this call.
					result.LoadingComplete(qRes.RowCount);

				} //if 
			};

			r.execute();
		} //GetListAsychrounous 


		/// <summary>
		/// Returns the request fully configured but not executed and with no onResult subscriber,
		/// so the caller has to run it.
		/// </summary>
		public static QueryRequest GetQueryRequest(string dt, string tz, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("dt", dt);
			r.AddParameter("tz", tz);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return r;
		} //GetQueryRequest 

	} //QrTimeZoneOffset

} //MOT.Sql.QrTimeZoneOffset.sql
