/*
 * Exposes each row of the position query named in Queryname as a set of typed properties over the
 * base class's field store, and runs that query in several ways. The properties are thin wrappers:
 * getters pass GetField's raw value through a MOT.Query.Deserializer helper chosen by the column's
 * type, and setters hand the value to SetField under the same key. The static methods share one
 * setup sequence: create a QueryRequest, set QueryID and SqlVersion from the constants, add each
 * entry of additionalParameter, and attach the extra where and order-by clauses. After that setup
 * they differ only in how the request is run: callback-driven, synchronous with parsing into T,
 * filling an observable collection, or returned unexecuted to the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MOT.Sql.task.sync
{
    public class QrTaskPosition : MOT.Sql.BaseClass
    {
	    /// <summary>
	    /// Every request this class builds carries this ID as QueryID and QuerySqlVersion as
	    /// SqlVersion. These two constants are the only place the query is named, so a change here
	    /// reaches all six static methods.
	    /// </summary>
	    private const string Queryname = "FENTEVEX.Sql.task.sync.QrTaskPosition";
	    private const int QuerySqlVersion = 3;
	    
	    /// <summary>
	    /// Text columns go through Deserializer.String. The key passed to GetField and SetField is
	    /// the column name and must match it exactly, including case.
	    /// </summary>
	    public virtual string AccountingInfo
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("AccountingInfo"));
		    }
		    set
		    {
			    SetField("AccountingInfo", value);
		    }
	    } 
	    public virtual string AdditionalInfo
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("AdditionalInfo"));
		    }
		    set
		    {
			    SetField("AdditionalInfo", value);
		    }
	    } 
	    /// <summary>
	    /// Flag columns are read with Deserializer.Boolean into a plain bool, so the property has
	    /// no way to report a missing value as null.
	    /// </summary>
	    public virtual bool AutoMarkable
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Boolean(GetField("AutoMarkable"));
		    }
		    set
		    {
			    SetField("AutoMarkable", value);
		    }
	    } 
	    public virtual string Description
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("Description"));
		    }
		    set
		    {
			    SetField("Description", value);
		    }
	    } 
	    /// <summary>
	    /// Duration is read with NullableInt and so may come back null, unlike Id, PosNr and State,
	    /// which are read through Deserializer.Int into a plain int.
	    /// </summary>
	    public virtual int? Duration
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("Duration"));
		    }
		    set
		    {
			    SetField("Duration", value);
		    }
	    } 
	    /// <summary>
	    /// The setter stores the int under "Id", the same key the getter reads, so a value set here
	    /// is what the next read returns.
	    /// </summary>
	    public virtual int Id
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Int(GetField("Id"));
		    }
		    set
		    {
			    SetField("Id", value);
		    }
	    } 
	    public virtual string Location
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("Location"));
		    }
		    set
		    {
			    SetField("Location", value);
		    }
	    } 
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
	    /// <summary>
	    /// The PosexEcution properties form a group of string columns plus one nullable-int Id.
	    /// Each is read and written on its own, and this class does nothing to keep them consistent
	    /// with one another.
	    /// </summary>
	    public virtual string PosexEcutionCity
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("PosexEcutionCity"));
		    }
		    set
		    {
			    SetField("PosexEcutionCity", value);
		    }
	    } 
	    /// <summary>
	    /// This Id is nullable, unlike Id and master_id, so callers must handle null before using
	    /// it as a number.
	    /// </summary>
	    public virtual int? PosexEcutionId
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("PosexEcutionId"));
		    }
		    set
		    {
			    SetField("PosexEcutionId", value);
		    }
	    } 
	    public virtual string PosexEcutionLocName
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("PosexEcutionLocName"));
		    }
		    set
		    {
			    SetField("PosexEcutionLocName", value);
		    }
	    } 
	    public virtual string PosexEcutionLocNr
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("PosexEcutionLocNr"));
		    }
		    set
		    {
			    SetField("PosexEcutionLocNr", value);
		    }
	    } 
	    public virtual string PosexEcutionLocNr2
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("PosexEcutionLocNr2"));
		    }
		    set
		    {
			    SetField("PosexEcutionLocNr2", value);
		    }
	    } 
	    public virtual string PosexEcutionStreet
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("PosexEcutionStreet"));
		    }
		    set
		    {
			    SetField("PosexEcutionStreet", value);
		    }
	    } 
	    public virtual string PosexEcutionZipCode
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("PosexEcutionZipCode"));
		    }
		    set
		    {
			    SetField("PosexEcutionZipCode", value);
		    }
	    } 
	    public virtual int PosNr
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Int(GetField("PosNr"));
		    }
		    set
		    {
			    SetField("PosNr", value);
		    }
	    } 
	    /// <summary>
	    /// ReadOnly is only a stored flag here; none of the setters in this class consult it before
	    /// writing.
	    /// </summary>
	    public virtual bool ReadOnly
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Boolean(GetField("ReadOnly"));
		    }
		    set
		    {
			    SetField("ReadOnly", value);
		    }
	    } 
	    public virtual int State
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Int(GetField("State"));
		    }
		    set
		    {
			    SetField("State", value);
		    }
	    } 
	    public virtual string Text
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("Text"));
		    }
		    set
		    {
			    SetField("Text", value);
		    }
	    } 
	    public virtual string TypeExternalKey
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("TypeExternalKey"));
		    }
		    set
		    {
			    SetField("TypeExternalKey", value);
		    }
	    } 
	    public virtual string TypeName
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("TypeName"));
		    }
		    set
		    {
			    SetField("TypeName", value);
		    }
	    } 
	    public virtual bool UndoPosition
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Boolean(GetField("UndoPosition"));
		    }
		    set
		    {
			    SetField("UndoPosition", value);
		    }
	    } 
	    /// <summary>
	    /// Upper-case keys such as ADDONPOSITION are passed to GetField with exactly this spelling,
	    /// so they must match the column name as the query returns it.
	    /// </summary>
	    public virtual bool ADDONPOSITION
	    {
		    get
		    {
			    return MOT.Query.Deserializer.Boolean(GetField("ADDONPOSITION"));
		    }
		    set
		    {
			    SetField("ADDONPOSITION", value);
		    }
	    } 
	    public virtual int? DEFAULTQUANTITY
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("DEFAULTQUANTITY"));
		    }
		    set
		    {
			    SetField("DEFAULTQUANTITY", value);
		    }
	    } 
	    /// <summary>
	    /// The FORMINS columns are three nullable ints and one string, each read independently; a
	    /// null in one says nothing about the others.
	    /// </summary>
	    public virtual int? FORMINS_CONFIG_ID
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("FORMINS_CONFIG_ID"));
		    }
		    set
		    {
			    SetField("FORMINS_CONFIG_ID", value);
		    }
	    } 
	    public virtual int? FORMINS_FORM_ID
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("FORMINS_FORM_ID"));
		    }
		    set
		    {
			    SetField("FORMINS_FORM_ID", value);
		    }
	    } 
	    public virtual int? FORMINS_OWNER_ID
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("FORMINS_OWNER_ID"));
		    }
		    set
		    {
			    SetField("FORMINS_OWNER_ID", value);
		    }
	    } 
	    public virtual string FORMINS_TYPE
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("FORMINS_TYPE"));
		    }
		    set
		    {
			    SetField("FORMINS_TYPE", value);
		    }
	    } 
	    /// <summary>
	    /// Coordinates are read with NullableDouble into double?, so callers must check for null
	    /// before using them in distance or map calculations.
	    /// </summary>
	    public virtual double? LATITUDE
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableDouble(GetField("LATITUDE"));
		    }
		    set
		    {
			    SetField("LATITUDE", value);
		    }
	    } 
	    public virtual double? LONGITUDE
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableDouble(GetField("LONGITUDE"));
		    }
		    set
		    {
			    SetField("LONGITUDE", value);
		    }
	    } 
	    public virtual int? QUANTITY
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("QUANTITY"));
		    }
		    set
		    {
			    SetField("QUANTITY", value);
		    }
	    } 
	    /// <summary>
	    /// Reported duration and quantity are separate fields beside Duration and QUANTITY; the
	    /// class stores both pairs and does no arithmetic between them.
	    /// </summary>
	    public virtual int? REPORTEDDURATION
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("REPORTEDDURATION"));
		    }
		    set
		    {
			    SetField("REPORTEDDURATION", value);
		    }
	    } 
	    public virtual int? REPORTEDQUANTITY
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("REPORTEDQUANTITY"));
		    }
		    set
		    {
			    SetField("REPORTEDQUANTITY", value);
		    }
	    } 
	    public virtual int? REQUIREDSERVICE_ID
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("REQUIREDSERVICE_ID"));
		    }
		    set
		    {
			    SetField("REQUIREDSERVICE_ID", value);
		    }
	    } 
	    public virtual string SERVICEDESCRIPTION
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("SERVICEDESCRIPTION"));
		    }
		    set
		    {
			    SetField("SERVICEDESCRIPTION", value);
		    }
	    } 
	    public virtual string SERVICEEXTERNALID
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("SERVICEEXTERNALID"));
		    }
		    set
		    {
			    SetField("SERVICEEXTERNALID", value);
		    }
	    } 
	    public virtual int? SERVICEMASTER_ID
	    {
		    get
		    {
			    return MOT.Query.Deserializer.NullableInt(GetField("SERVICEMASTER_ID"));
		    }
		    set
		    {
			    SetField("SERVICEMASTER_ID", value);
		    }
	    } 
	    public virtual string SERVICEUOM
	    {
		    get
		    {
			    return MOT.Query.Deserializer.String(GetField("SERVICEUOM"));
		    }
		    set
		    {
			    SetField("SERVICEUOM", value);
		    }
	    } 
		/// <summary>
		/// Starts the query asynchronously and forwards the raw QueryResult to handler. No
		/// MaxRecord is set here, so QueryRequest's own default applies instead of NumRecordFetch.
		/// </summary>
		public static void Execute( MOT.Query.QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null,  List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)                      		                                       
		{
		
			MOT.Query.QueryRequest qr = new MOT.Query.QueryRequest();
			qr.QueryID = Queryname;
			qr.SqlVersion = QuerySqlVersion;
			// The order of these assignments does not matter, because the request is only sent by
			// execute at the end.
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
			// A null handler adds no subscriber, so the query is sent but its result is not
			// delivered to any code.
			qr.onResult += handler;
			qr.execute();
	    }

        /// <summary>
        /// Runs synchronously and reduces the outcome to a single T through ParseSingleResult; T
        /// must derive from MOT.Sql.BaseClass and have a parameterless constructor.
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
			// At most two rows are requested, however many rows the where clause matches, before
			// ParseSingleResult sees them.
			qr.MaxRecord = 2;
			qr.RetrieveCount = retrieveCount;
			qr.AdditionalClause = whereClause;
			qr.AdditionalOrder = orderByClause;
			return ParseSingleResult<T>(qr.executeSync());
        } 
        
        /// <summary>
        /// Blocks until executeSync returns, then parses every row into the returned
        /// QueryList&lt;T&gt;. A null maxRec becomes NumRecordFetch; maxRec 10 limits the fetch to
        /// ten rows.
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
        /// Identical to the overload above, except that ct is handed to executeSync so the caller
        /// can pass a cancellation token.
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
		/// Fills result from a callback once the rows arrive; the method itself returns right after
		/// execute is called.
		/// </summary>
		public static void GetListAsychrounous<T>(ch.evvirel.mlogistics.core.QueryObservableCollection<T> result,  List<string> whereClause = null,  List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null,  bool retrieveCount = false) where T : MOT.Sql.BaseClass, new()                      		                                       
		{
			// The null check runs before the request exists, so a missing list raises a translated
			// error and sends no query.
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
				// If Init returns false, the delegate exits without touching the collection, and
				// the rows of this result are discarded.
				if(result.Init(qRes)) // Fresh Query.
				{
					// Notifications are off while rows are added one by one through ParseResult,
					// then turned back on and raised once, so listeners are told about the whole
					// batch at once.
					result.CollectionChangedActive = false;
					while(qRes.getNext())
					{
						result.Add(ParseResult<T>(qRes));
					}
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// LoadingComplete receives qRes.RowCount after the collection has been filled
					// and notified.
					result.LoadingComplete(qRes.RowCount);
				}
			};
			qr.execute();
		}
		
		 /// <summary>
		 /// Returns a fully configured request without subscribing or executing it. The caller must
		 /// attach onResult and call execute, or call executeSync, for the query to run.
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
