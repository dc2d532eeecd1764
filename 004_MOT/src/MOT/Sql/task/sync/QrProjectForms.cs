/*
 * Runs one named server-side query whose rows carry three integer columns, FORMCONFIGID, MASTER_ID
 * and SEQUENCE, each kept by name in the inherited field store through GetField and SetField. Six
 * static entry points each assemble their own QueryRequest with the same query ID and SQL version
 * 0. Each copies in any extra parameters, where and order-by clauses and the count flag. It then
 * runs the request asynchronously, runs it blocking and parses the rows, or returns it for the
 * caller to run. Requests are never reused between calls.
 */
using MOT.Query;
using System.Threading;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using ch.evvirel.mlogistics.core;

namespace MOT.Sql.task.sync
{
    /// <summary>
    /// Instances are rows of this query. The generic methods create each parsed record as T, which
    /// must derive from BaseClass and have a parameterless constructor.
    /// </summary>
    public class QrProjectForms : BaseClass
    {
        private const string Queryname = "MOT.Sql.task.sync.QrProjectForms";

        private const int QuerySqlVersion = 0;

        public virtual int FORMCONFIGID
        {
            get { return MOT.Query.Deserializer.Int (GetField ("FORMCONFIGID")); }
            set { SetField ("FORMCONFIGID", value); }

        }

        public virtual int MASTER_ID
        {
            // Reads convert through Deserializer.Int, and writes store the int under the
            // upper-case key MASTER_ID.
            get { return MOT.Query.Deserializer.Int (GetField ("MASTER_ID")); }
            set { SetField ("MASTER_ID", value); }

        }

        public virtual int SEQUENCE
        {
            get { return MOT.Query.Deserializer.Int (GetField ("SEQUENCE")); }
            set { SetField ("SEQUENCE", value); }

        }

		public static void Execute (MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
	    {
	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
	        q.SqlVersion = 0;
	        // Execute copies the count flag but, unlike the list methods, leaves MaxRecord
	        // untouched on the new request.
	        q.RetrieveCount = retrieveCount;

	        if (additionalParameter != null)
	        {
	            foreach (var entry in additionalParameter)
	            {
	                q.AddParameter (entry.Key, entry.Value);
	            }
	        }


			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;

	        // Adding a null handler to the event is a no-op in C#, so Execute called with no
	        // arguments runs the query and nothing here receives its result.
	        q.onResult += handler;
	        q.execute ();
	    }
	
	    /// <summary>
	    /// Blocks until the query returns and gives back one record of type T parsed from it. No
	    /// maxRec is offered because the row cap is fixed at two.
	    /// </summary>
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
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;

			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;

	        // Waits on the calling thread until the request finishes.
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
	        // A null maxRec means the inherited NumRecordFetch limit. An explicit value such as 20
	        // overrides it, and so does 0, since only null triggers the fallback.
	        q.MaxRecord = maxRec ?? NumRecordFetch;
	        q.AdditionalClause = whereClause;
	        q.AdditionalOrder = orderByClause;
	        q.RetrieveCount = retrieveCount;

		    var qres = q.executeSync ();

		    return ParseResultList<T> (qres);
	    }

		/// <summary>
		/// Identical to the overload above, except that ct is handed to executeSync so the blocking
		/// wait can be tied to a token.
		/// </summary>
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

			var qres = q.executeSync (ct);

			return ParseResultList<T> (qres);

	    }

	    /// <summary>
	    /// Returns without a value. The callback below fills result later, so the caller must keep
	    /// and observe that collection.
	    /// </summary>
	    public static void GetListAsychrounous<T> (QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new ()
	    {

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
				  if (result.Init (qRes))
				    {
				        // The flag is turned off before the loop and on after it, then
				        // NotifyCollectionChanged is called once. This lets a result of, say, 100
				        // rows raise one change notice instead of a hundred.
				        result.CollectionChangedActive = false;
				        while (qRes.getNext ())
				        {
				            result.Add (ParseResult<T> (qRes));
				        }
				        result.CollectionChangedActive = true;
				        result.NotifyCollectionChanged ();
				        // Called last, after the notification, with the RowCount reported by the
				        // result.
				        result.LoadingComplete (qRes.RowCount);
				    }
				  };
	        q.execute ();
	    }

	    /// <summary>
	    /// Lets the caller change the request further or pick between execute and executeSync.
	    /// Nothing is subscribed or run here.
	    /// </summary>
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

	        return q;
	    }





	}

}
