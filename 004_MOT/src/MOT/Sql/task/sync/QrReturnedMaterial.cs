/*
 * Runs one named server-side query and exposes each row's columns as properties that read and
 * write the inherited field store by column name. Getters convert stored values with
 * Deserializer.String, Int or NullableInt, so the three int? properties can return null while the
 * plain int ones cannot. The static methods each build a fresh QueryRequest with the same query ID
 * and version 0. Each then runs it with a callback, runs it blocking and parses one row or a list,
 * or returns it unexecuted.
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
    /// Row type for this query. The static methods may parse rows into any T that derives from
    /// BaseClass and has a parameterless constructor.
    /// </summary>
    public class QrReturnedMaterial : BaseClass
    {
        private const string Queryname = "MOT.Sql.task.sync.QrReturnedMaterial";

        private const int QuerySqlVersion = 0;

        public virtual string Cat1
        {
            // Reads pass the stored value through Deserializer.String, and the setter hands the
            // given string to SetField under the key Cat1.
            get { return MOT.Query.Deserializer.String (GetField ("Cat1"));}
            set { SetField ("Cat1", value); }

        }

        public virtual string Cat2
        {
            get { return MOT.Query.Deserializer.String (GetField ("Cat2"));}
            set { SetField ("Cat2", value); }

        }

        public virtual string Cat4
        {
            get { return MOT.Query.Deserializer.String (GetField ("Cat4"));}
            set { SetField ("Cat4", value); }

        }

        public virtual int? EquipmentState
        {
            // Read through NullableInt, so this property can return null; assigning null passes
            // null to SetField.
            get { return MOT.Query.Deserializer.NullableInt (GetField ("EquipmentState")); }
            set { SetField ("EquipmentState", value); }

        }

        public virtual string ErrorDescription
        {
            get { return MOT.Query.Deserializer.String (GetField ("ErrorDescription"));}
            set { SetField ("ErrorDescription", value); }

        }

        public virtual int Id
        {
            // Uses Deserializer.Int, so unlike the int? columns this property cannot return null.
            get { return MOT.Query.Deserializer.Int (GetField ("Id")); }
            set { SetField ("Id", value); }

        }

        public virtual int master_id
        {
            get { return MOT.Query.Deserializer.Int (GetField ("master_id")); }
            set { SetField ("master_id", value); }

        }

        public virtual int MaterialId
        {
            get { return MOT.Query.Deserializer.Int (GetField ("MaterialId")); }
            set { SetField ("MaterialId", value); }

        }

        public virtual int Quantity
        {
            get { return MOT.Query.Deserializer.Int (GetField ("Quantity")); }
            set { SetField ("Quantity", value); }

        }

        public virtual int? ReasonCode
        {
            get { return MOT.Query.Deserializer.NullableInt (GetField ("ReasonCode")); }
            set { SetField ("ReasonCode", value); }

        }

        public virtual string SerialNr
        {
            get { return MOT.Query.Deserializer.String (GetField ("SerialNr"));}
            set { SetField ("SerialNr", value); }

        }

        public virtual int? SplitValue
        {
            get { return MOT.Query.Deserializer.NullableInt (GetField ("SplitValue")); }
            set { SetField ("SplitValue", value); }

        }

		/// <summary>
		/// The result goes only to handler, which may be null, and no MaxRecord is applied here.
		/// </summary>
		public static void Execute (MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
	    {
	        var q = new QueryRequest ();
	        q.QueryID = Queryname;
	        q.SqlVersion = 0;
	        q.RetrieveCount = retrieveCount;

	        // With a dictionary, each key-value pair is added through AddParameter under its key
	        // before the clauses are set.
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
			// Two is the fixed row cap for the single-record lookup. The where and order-by
			// clauses decide which rows fill those two slots before ParseSingleResult sees them.
			q.MaxRecord = 2;
			q.RetrieveCount = retrieveCount;

			q.AdditionalClause = whereClause;
			q.AdditionalOrder = orderByClause;

	        // Blocks the calling thread until the request returns.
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
	        // The ?? operator keeps any explicit maxRec, including 0, and only null falls back to
	        // NumRecordFetch. A maxRec of 5 fetches at most 5 rows.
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

			// Same request as the overload above, except that ct, which may be null, is passed to
			// executeSync.
			var qres = q.executeSync (ct);

			return ParseResultList<T> (qres);

	    }

	    public static void GetListAsychrounous<T> (QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new ()
	    {

			// A null result is rejected up front with a translated message, before any request is
			// built or sent.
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

	        // The lambda captures result and fills that collection whenever onResult fires for
	        // this request.
	        q.onResult += (qRes) => {
				  // Init decides whether this result is taken at all. On false, no rows are added
				  // and neither the notification nor LoadingComplete happens.
				  if (result.Init (qRes))
				    {
				        // Each Add runs with the flag off. The flag is re-enabled before
				        // NotifyCollectionChanged, so one call announces every row the getNext
				        // loop added.
				        result.CollectionChangedActive = false;
				        while (qRes.getNext ())
				        {
				            result.Add (ParseResult<T> (qRes));
				        }
				        result.CollectionChangedActive = true;
				        result.NotifyCollectionChanged ();
				        // Reports completion with the RowCount held by the result.
				        result.LoadingComplete (qRes.RowCount);
				    }
				  };
	        q.execute ();
	    }

	    /// <summary>
	    /// Builds the same request as the list methods and returns it without subscribing or
	    /// executing, so running it is left to the caller.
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
