/*
 * Maps rows of the query named in Queryname onto typed properties stored in the base class's field
 * store, and offers several ways to run that query. Each static method builds a fresh QueryRequest
 * carrying the query ID, the SQL version, optional named parameters, extra where and order-by
 * clauses and usually a row cap. The request is then either executed asynchronously with a
 * callback, run synchronously with the rows parsed into T, or handed back unexecuted. Properties
 * read and write through GetField and SetField, so their string keys must match the column names
 * the query returns.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MOT.Sql.task.sync
{
    public class QrTaskPastVisit : MOT.Sql.BaseClass
    {
	    /// <summary>
	    /// Sent as QueryID by every request built in this class, always paired with QuerySqlVersion
	    /// as SqlVersion.
	    /// </summary>
	    private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskPastVisit";
	    private const int QuerySqlVersion = 0;
	    
	    /// <summary>
	    /// Start and End unbox the stored value straight to DateTime? instead of going through
	    /// MOT.Query.Deserializer, so the field must hold a DateTime or null; any other boxed type
	    /// throws InvalidCastException on read.
	    /// </summary>
	    public virtual DateTime? End
	    {
		    get
		    {
			    return (DateTime?) GetField("End");
		    }
		    set
		    {
			    SetField("End", value);
		    }
	    } 
	    /// <summary>
	    /// Integer columns are read through Deserializer.Int into a plain int. The setter stores
	    /// the value under the same key the getter reads, so changing the key on one side only
	    /// breaks the round trip.
	    /// </summary>
	    public virtual int master_id
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Int(GetField("master_id"));
		    }
		    set
		    {
			    SetField("master_id", value);
		    }
	    } 
	    public virtual int PreparationTime
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Int(GetField("PreparationTime"));
		    }
		    set
		    {
			    SetField("PreparationTime", value);
		    }
	    } 
	    public virtual string ResourceName
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("ResourceName"));
		    }
		    set
		    {
			    SetField("ResourceName", value);
		    }
	    } 
	    public virtual DateTime? Start
	    {
		    get
		    {
			    return (DateTime?) GetField("Start");
		    }
		    set
		    {
			    SetField("Start", value);
		    }
	    } 
	    public virtual int TravelTime
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Int(GetField("TravelTime"));
		    }
		    set
		    {
			    SetField("TravelTime", value);
		    }
	    } 
	    public virtual int WorkTime
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Int(GetField("WorkTime"));
		    }
		    set
		    {
			    SetField("WorkTime", value);
		    }
	    } 
		/// <summary>
		/// Runs the query asynchronously and passes the raw QueryResult to handler. It sets no
		/// MaxRecord, so QueryRequest's own default applies, unlike the list methods, which fall
		/// back to NumRecordFetch.
		/// </summary>
		public static void Execute( MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null,  List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)                      		                                       
		{
		
			MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			qr.RetrieveCount = retrieveCount;
			if(additionalParameter !=null)
			{
				foreach(KeyValuePair<string, object> entry in additionalParameter)
				{
					qr.AddParameter(entry.Key, entry.Value);
				}
			}
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			// Subscribing a null delegate adds nothing, so with the default argument the query
			// still runs but no code receives its result.
			qr.onResult += handler;
			qr.execute();
	    }

        /// <summary>
        /// Runs the query on the calling thread and turns the outcome into one T through
        /// ParseSingleResult.
        /// </summary>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
        {
		
			MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			if(additionalParameter !=null)
			{
				foreach(KeyValuePair<string, object> entry in additionalParameter)
				{
					qr.AddParameter(entry.Key, entry.Value);
				}
			}
			// Caps the fetch at two rows, so ParseSingleResult never sees more than two even when
			// the where clause matches many.
			qr.MaxRecord = 2;
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(qr.executeSync());
        } 
        
        /// <summary>
        /// Synchronous list fetch that parses the rows into a QueryList&lt;T&gt;. With maxRec null
        /// the cap is the base class's NumRecordFetch; with maxRec 50 at most 50 rows are fetched.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null,  List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
		{
			MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			if(additionalParameter !=null)
			{
				foreach(KeyValuePair<string, object> entry in additionalParameter)
				{
					qr.AddParameter(entry.Key, entry.Value);
				}
			}
			qr.MaxRecord = maxRec ?? NumRecordFetch;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return ParseResultList<T>(qr.executeSync());
		}

        /// <summary>
        /// Same as the overload above, except that ct is passed on to executeSync; a null ct is
        /// passed through unchanged.
        /// </summary>
        public static ch.evvirel.mlogistics.core.QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null,  List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()
		{
			MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			if(additionalParameter !=null)
			{
				foreach(KeyValuePair<string, object> entry in additionalParameter)
				{
					qr.AddParameter(entry.Key, entry.Value);
				}
			}
			qr.MaxRecord = maxRec ?? NumRecordFetch;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return ParseResultList<T>(qr.executeSync(ct));
		}

		/// <summary>
		/// Returns as soon as the query has been started. result is filled later, inside the
		/// onResult callback, and not before this method returns.
		/// </summary>
		public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result,  List<string> whereClause = null,  List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,  bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()                      		                                       
		{
			// The check comes before any request is built, so a null list sends no query at all.
			if(result == null)
			{
				throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
			}
		
			MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			if(additionalParameter !=null)
			{
				foreach(KeyValuePair<string, object> entry in additionalParameter)
				{
					qr.AddParameter(entry.Key, entry.Value);
				}
			}
			qr.MaxRecord = maxRec ?? NumRecordFetch;
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.onResult += delegate (MOT.Query.QueryResult qRes)
			{
				// When Init returns false the whole result is ignored and nothing is added to the
				// list.
				if(result.Init(qRes)) // Fresh Query.
				{
					// Change notifications are switched off while rows are added and switched back
					// on before a single NotifyCollectionChanged call, so listeners are told once
					// for the whole batch instead of once per row.
					result.CollectionChangedActive = false;
					while(qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qr.execute();
		}
		
		 /// <summary>
		 /// Builds the same request as the list methods but neither subscribes a handler nor
		 /// executes it; the caller must attach onResult and call execute, or call executeSync.
		 /// </summary>
		 public static MOT.Query.QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
			MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			if(additionalParameter !=null)
			{
				foreach(KeyValuePair<string, object> entry in additionalParameter)
				{
					qr.AddParameter(entry.Key, entry.Value);
				}
			}
			qr.MaxRecord = maxRec ?? NumRecordFetch;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			qr.RetrieveCount = retrieveCount;
			return qr;
        } 
    }
}
