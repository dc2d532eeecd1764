/*
 * Runs one named server-side query and turns its rows into objects whose three integer columns are
 * read and written by name through the inherited GetField and SetField. Every static method builds
 * a fresh QueryRequest with the same query ID, SQL version 0, optional named parameters, extra
 * where and order-by clauses and a count flag. The methods differ only in how the request is used:
 * run with a callback, run synchronously and parsed into one record or a list, or returned
 * unexecuted. No state is shared between calls.
 */
using MOT.Query;
using System.Threading;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.task.sync
{
    public class QrPastTimeInfo : BaseClass
    {
        /// <summary>
        /// Query ID sent with every request built here; it equals the namespace plus the class
        /// name.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.QrPastTimeInfo";

        private const int QuerySqlVersion = 0;

        public virtual int master_id
        {
            // Each read converts the stored field with Deserializer.Int; the property keeps no
            // value of its own.
            get { return MOT.Query.Deserializer.Int (GetField ("master_id")); }
            set { SetField ("master_id", value); }

        }

        public virtual int PastTravelTime
        {
            get { return MOT.Query.Deserializer.Int (GetField ("PastTravelTime")); }
            set { SetField ("PastTravelTime", value); }

        }

        public virtual int PastWorkTime
        {
            get { return MOT.Query.Deserializer.Int (GetField ("PastWorkTime")); }
            set { SetField ("PastWorkTime", value); }

        }

		/// <summary>
		/// Starts the query without waiting, and results reach only handler. A null handler is
		/// still added to onResult, which in C# adds nothing, so the query runs with no listener.
		/// Unlike the other methods, this one sets no MaxRecord.
		/// </summary>
		public static void Execute (MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
	    {
	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
	        q.SqlVersion = 0;
	        q.RetrieveCount = retrieveCount;

	        // A null dictionary adds no parameters; otherwise each entry becomes a named
	        // parameter, in the dictionary's enumeration order.
	        if (additionalParameter != null)
	        {
	            foreach (var entry in additionalParameter)
	            {
	                q.AddParameter (entry.Key, entry.Value);
	            }
	        }


			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;

	        q.onResult += handler;
	        q.execute ();
	    }
	
	    public static T GetSingleSynchronous<T> (List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new ()
	    {
	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
	        q.SqlVersion = 0;

	        if (additionalParameter != null)
	        {
	            foreach (var entry in additionalParameter)
	            {
	                q.AddParameter (entry.Key, entry.Value);
	            }
	        }
			// Caps the fetch at two rows, so ParseSingleResult never receives more than two
			// records, however many rows the clauses match.
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;

			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;

	        var qres = q.executeSync ();

	        return ParseSingleResult<T> (qres);

	    }
    
	    public static QueryList<T> GetListSynchrounous<T> (List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new ()
	    {
	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
	        q.SqlVersion = 0;

	        if (additionalParameter != null)
	        {
	            foreach (var entry in additionalParameter)
	            {
	                q.AddParameter (entry.Key, entry.Value);
	            }
	        }
	        // A null maxRec falls back to the inherited NumRecordFetch. A maxRec of 50 asks for at
	        // most 50 rows, and 0 is passed on as 0 rather than replaced.
	        q.MaxRecord = maxRec ?? NumRecordFetch;
	        q.AdditionalClause = whereClause;
	        q.AdditionalOrder = orderByClause;
	        q.RetrieveCount = retrieveCount;

		    var qres = q.executeSync ();

		    return ParseResultList<T> (qres);
	    }

		public static QueryList<T> GetListSynchrounous<T> (CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new ()
	    {
	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
			q.SqlVersion = 0;

	        if (additionalParameter != null)
	        {
	            foreach (var entry in additionalParameter)
	            {
	                q.AddParameter (entry.Key, entry.Value);
	            }
	        }
	        q.MaxRecord = maxRec ?? NumRecordFetch;
	        q.AdditionalClause =whereClause;
	        q.AdditionalOrder = orderByClause;
			q.RetrieveCount = retrieveCount;

			// The token, which may itself be null, is the only difference from the overload above
			// and is handed straight to executeSync.
			var qres = q.executeSync (ct);

			return ParseResultList<T> (qres);

	    }

	    public static void GetListAsychrounous<T> (QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new ()
	    {

			// Checked before any request exists, so a null collection throws a translated message
			// and no query is sent.
			if (result == null) { throw new Exception (EvviRel.AppBase.MApplication.Translate("DefineResultList","Please define list to store result to."));}

	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
	        q.SqlVersion = 0;

	        if (additionalParameter != null)
	        {
	            foreach (var entry in additionalParameter)
	            {
	                q.AddParameter (entry.Key, entry.Value);
	            }
	        }
	        q.MaxRecord = maxRec ?? NumRecordFetch;
	        q.RetrieveCount = retrieveCount;
	        q.AdditionalClause = whereClause;
	        q.AdditionalOrder = orderByClause;

	        q.onResult += (qRes) => {
				  // Rows are added only when Init accepts the result; on false the collection is
				  // left as it is and LoadingComplete is not called.
				  if (result.Init (qRes))
				    {
				        result.CollectionChangedActive = false;
				        while (qRes.getNext ())
				        {
				            result.Add (ParseResult<T> (qRes));
				        }
				        // Notifications are turned back on before the single explicit
				        // NotifyCollectionChanged, so listeners get one notice for the whole batch
				        // instead of one per added row.
				        result.CollectionChangedActive = true;
				        result.NotifyCollectionChanged ();
				        result.LoadingComplete (qRes.RowCount);
				    }
				  };
	        q.execute ();
	    }

	    public static QueryRequest GetQueryRequest (List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false )
	    {
	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
	        q.SqlVersion = 0;

	        if (additionalParameter != null)
	        {
	            foreach (var entry in additionalParameter)
	            {
	                q.AddParameter (entry.Key, entry.Value);
	            }
	        }
	        q.MaxRecord = maxRec ?? NumRecordFetch;
	        q.AdditionalClause = whereClause;
	        q.AdditionalOrder = orderByClause;
	        q.RetrieveCount = retrieveCount;

	        // Returned unexecuted and with no onResult subscriber, so the caller must attach a
	        // handler or call execute or executeSync.
	        return q;
	    }





	}

}
