/*
 * Reads the rows of the query registered under Queryname, filtered by one integer ownerResurceId,
 * into objects whose six properties are named fields of BaseClass. Each static helper builds its
 * own QueryRequest with the same QueryID, SqlVersion and ownerResurceId, then adds any
 * additionalParameter entries, optional where and order-by clauses and the RetrieveCount flag. The
 * helpers differ only in how the request runs. Execute and GetListAsychrounous call execute and
 * deliver through onResult, the synchronous helpers call executeSync and parse the result, and
 * GetQueryRequest returns the request without running it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MOT.Query;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
#nullable disable

namespace MOT.Sql.QrSwitchVanstockOwned.sql
{
	public class QrSwitchVanstockOwned : BaseClass
	{
		/// <summary>
		/// Sent as QueryID by all five helpers below, so a change here retargets each of them at
		/// once.
		/// </summary>
		private const string Queryname = "FENTEVEX.Sql.QrSwitchVanstockOwned.sql.QrSwitchVanstockOwned";
		private const int QuerySqlVersion = 3;
		
		/// <summary>
		/// Each property reads through GetField plus a Deserializer converter and writes through
		/// SetField under the same string key, so renaming a key in the getter means renaming it in
		/// the setter too.
		/// </summary>
		public virtual int BoId
		{
			get { return Deserializer.Int(GetField("BoId")); }
			set { SetField("BoId", value); }
		}

		public virtual string BOName
		{
			get { return Deserializer.String(GetField("BOName")); }
			set { SetField("BOName", value); }
		}

		public virtual string ExternalId
		{
			get { return Deserializer.String(GetField("ExternalId")); }
			set { SetField("ExternalId", value); }
		}

		public virtual int Id
		{
			get { return Deserializer.Int(GetField("Id")); }
			set { SetField("Id", value); }
		}

		public virtual string LicPlateNr
		{
			get { return Deserializer.String(GetField("LicPlateNr")); }
			set { SetField("LicPlateNr", value); }
		}

		public virtual string LogisticsProvider
		{
			get { return Deserializer.String(GetField("LogisticsProvider")); }
			set { SetField("LogisticsProvider", value); }
		}

		/// <summary>
		/// Returns right after execute, and rows reach the caller only through handler. MaxRecord
		/// is left at whatever QueryRequest starts with. A null handler adds nothing to onResult,
		/// because combining a delegate with null leaves it unchanged.
		/// </summary>
		public static void Execute(int ownerResurceId, QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("ownerResurceId", ownerResurceId);

			r.RetrieveCount = retrieveCount;
			// Entries are added after ownerResurceId, in dictionary enumeration order, and a null
			// dictionary adds none.
			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;

			r.onResult += handler;
			r.execute();
		}


		public static T GetSingleSynchronous<T>(int ownerResurceId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("ownerResurceId", ownerResurceId);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			// Requests at most two records instead of one, and ParseSingleResult turns what comes
			// back into a single T.
			r.MaxRecord = 2;
			r.RetrieveCount = retrieveCount;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;

			return ParseSingleResult<T>(r.executeSync());
		} //GetSingleSynchronous 

		public static QueryList<T> GetListSynchrounous<T>(int ownerResurceId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("ownerResurceId", ownerResurceId);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			// Only null is replaced: a null maxRec takes the inherited NumRecordFetch, maxRec 50
			// sends 50, and maxRec 0 stays 0.
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return ParseResultList<T>(r.executeSync());
		} //GetListSynchrounous 

		/// <summary>
		/// Same request as the overload above except that ct is passed to executeSync, so the
		/// caller can cancel the blocking wait.
		/// </summary>
		public static QueryList<T> GetListSynchrounous<T>(int ownerResurceId, CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("ownerResurceId", ownerResurceId);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return ParseResultList<T>(r.executeSync(ct));
		} //GetListSynchrounous 

		public static void GetListAsychrounous<T>(int ownerResurceId, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
		{
			// Checked before any request is built or run, so a null collection throws without the
			// query being started.
			if (result == null)
			{
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));
			} //if 

			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("ownerResurceId", ownerResurceId);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.RetrieveCount = retrieveCount;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			// Rows are added only when result.Init accepts qRes. If it returns false, the loop,
			// the notification and LoadingComplete are all skipped.
			r.onResult += qRes => 
			{
				if (result.Init(qRes)) //Only parse List if really succeeded!!! 
				{
					// Notifications are paused while rows are added one at a time, then turned
					// back on and raised once. For 3 rows, listeners see one
					// NotifyCollectionChanged instead of three.
					result.CollectionChangedActive = false;

					while (qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					} //loop

					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();

					result.LoadingComplete(qRes.RowCount);

				} //if 
			};

			r.execute();
		} //GetListAsychrounous 


		/// <summary>
		/// Configured exactly like the list helpers, but no handler is attached and nothing is run,
		/// so the caller must subscribe to onResult and call execute or executeSync.
		/// </summary>
		public static QueryRequest GetQueryRequest(int ownerResurceId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
		{
			var r = new QueryRequest();

			r.QueryID = Queryname;
			r.SqlVersion = QuerySqlVersion;
			r.AddParameter("ownerResurceId", ownerResurceId);

			if (additionalParameter != null) foreach (var entry in additionalParameter) r.AddParameter(entry.Key, entry.Value); //for inject lists
			r.MaxRecord = maxRec ?? NumRecordFetch;
			r.AdditionalClause = whereClause;
			r.AdditionalOrder = orderByClause;
			r.RetrieveCount = retrieveCount;

			return r;
		} //GetQueryRequest 

	} //QrSwitchVanstockOwned

} //MOT.Sql.QrSwitchVanstockOwned.sql
