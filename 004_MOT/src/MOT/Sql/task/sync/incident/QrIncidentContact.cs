using System;
using System.Collections.Generic;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;

namespace MOT.Sql.task.sync.incident
{   
    /// <summary>
    ///  <para>SQL:  </para>
    ///  <para>SELECT QA.ID AS QUEUEID, MR.ID AS MASTER_ID, MR.TYPE, MR.NAME, MR.NAME2, MR.NAME3, MR.STREET, MR.HOUSENR, MR.ZIPCODE, MR.CITY, MR.LOCATION, MR.ORGANIZATION, MR.FIRSTNAME, MR.LASTNAME, MR.COMPANY, MR.INTERNALHOUSENUMBER, MR.FLOOR, MR.BUILDING, MR.COUNTRYCODE, MR.LANGUAGE, MR.EMAIL, MR.CONTACT, MR.PHONE, MR.PHONE2, MR.PHONE3, MR.PHONE4, MR.NATIONALIDNR, MR.TITLE, MR.REFERENCE, MR.JOBTITLE, MR.ADDITIONALLINE, MR.MEDIATYPE, MR.FULLNAME, MR.FULLADDRESS FROM MASTER_REFERENCE MR LEFT JOIN QUEUE_MASTER_REFERENCE QA ON (MR.ID = QA.MASTER_ID) WHERE (QA.TASKID = @TASKID)</para>
    /// </summary>
	public class QrIncidentContact : BaseClass
	{	
        /// <summary>
        /// Query id sent to the server. It equals this class's full type name, but it is this
        /// string, not the class name, that selects the server query, so moving or renaming the
        /// class leaves the query unchanged.
        /// </summary>
        private const string Queryname = "MOT.Sql.task.sync.incident.QrIncidentContact";
        /// <summary>
        /// Sent with every request built here, next to the query id.
        /// </summary>
        private const int QuerySqlVersion = 0;
        
        /// <summary>
        /// <para>DB-Datatype: varchar(150)</para>
        /// </summary>
        public virtual string AdditionalLine
        {
            // Each property reads and writes the row field under the same string key. That key,
            // not the property name, must match the column the query returns, such as the alias
            // MASTER_ID or FULLADDRESS.
            get { return Deserializer.String(this.GetField("AdditionalLine")); }
            set
            {
                  this.SetField("AdditionalLine", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(75)</para>
        /// </summary>
        public virtual string Building
        {
            get { return Deserializer.String(this.GetField("Building")); }
            set
            {
                  this.SetField("Building", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(128)</para>
        /// </summary>
        public virtual string City
        {
            get { return Deserializer.String(this.GetField("City")); }
            set
            {
                  this.SetField("City", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(150)</para>
        /// </summary>
        public virtual string Company
        {
            get { return Deserializer.String(this.GetField("Company")); }
            set
            {
                  this.SetField("Company", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(150)</para>
        /// </summary>
        public virtual string Contact
        {
            get { return Deserializer.String(this.GetField("Contact")); }
            set
            {
                  this.SetField("Contact", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(16)</para>
        /// </summary>
        public virtual string CountryCode
        {
            get { return Deserializer.String(this.GetField("CountryCode")); }
            set
            {
                  this.SetField("CountryCode", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(150)</para>
        /// </summary>
        public virtual string Email
        {
            get { return Deserializer.String(this.GetField("Email")); }
            set
            {
                  this.SetField("Email", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(64)</para>
        /// </summary>
        public virtual string FirstName
        {
            get { return Deserializer.String(this.GetField("FirstName")); }
            set
            {
                  this.SetField("FirstName", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(16)</para>
        /// </summary>
        public virtual string Floor
        {
            get { return Deserializer.String(this.GetField("Floor")); }
            set
            {
                  this.SetField("Floor", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: char(8)</para>
        /// </summary>
        public virtual string HouseNr
        {
            get { return Deserializer.String(this.GetField("HouseNr")); }
            set
            {
                  this.SetField("HouseNr", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(105)</para>
        /// </summary>
        public virtual string InternalHouseNumber
        {
            get { return Deserializer.String(this.GetField("InternalHouseNumber")); }
            set
            {
                  this.SetField("InternalHouseNumber", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(64)</para>
        /// </summary>
        public virtual string JobTitle
        {
            get { return Deserializer.String(this.GetField("JobTitle")); }
            set
            {
                  this.SetField("JobTitle", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(64)</para>
        /// </summary>
        public virtual string Language
        {
            get { return Deserializer.String(this.GetField("Language")); }
            set
            {
                  this.SetField("Language", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(64)</para>
        /// </summary>
        public virtual string LastName
        {
            get { return Deserializer.String(this.GetField("LastName")); }
            set
            {
                  this.SetField("LastName", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(2048)</para>
        /// </summary>
        public virtual string Location
        {
            get { return Deserializer.String(this.GetField("Location")); }
            set
            {
                  this.SetField("Location", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(64)</para>
        /// </summary>
        public virtual string MediaType
        {
            get { return Deserializer.String(this.GetField("MediaType")); }
            set
            {
                  this.SetField("MediaType", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(100)</para>
        /// </summary>
        public virtual string Name
        {
            get { return Deserializer.String(this.GetField("Name")); }
            set
            {
                  this.SetField("Name", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(100)</para>
        /// </summary>
        public virtual string Name2
        {
            get { return Deserializer.String(this.GetField("Name2")); }
            set
            {
                  this.SetField("Name2", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(22)</para>
        /// </summary>
        public virtual string Name3
        {
            get { return Deserializer.String(this.GetField("Name3")); }
            set
            {
                  this.SetField("Name3", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(32)</para>
        /// </summary>
        public virtual string NationalIdNr
        {
            get { return Deserializer.String(this.GetField("NationalIdNr")); }
            set
            {
                  this.SetField("NationalIdNr", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(100)</para>
        /// </summary>
        public virtual string Organization
        {
            get { return Deserializer.String(this.GetField("Organization")); }
            set
            {
                  this.SetField("Organization", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(25)</para>
        /// </summary>
        public virtual string Phone
        {
            get { return Deserializer.String(this.GetField("Phone")); }
            set
            {
                  this.SetField("Phone", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(25)</para>
        /// </summary>
        public virtual string Phone2
        {
            get { return Deserializer.String(this.GetField("Phone2")); }
            set
            {
                  this.SetField("Phone2", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(25)</para>
        /// </summary>
        public virtual string Phone3
        {
            get { return Deserializer.String(this.GetField("Phone3")); }
            set
            {
                  this.SetField("Phone3", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(25)</para>
        /// </summary>
        public virtual string Phone4
        {
            get { return Deserializer.String(this.GetField("Phone4")); }
            set
            {
                  this.SetField("Phone4", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(150)</para>
        /// </summary>
        public virtual string Reference
        {
            get { return Deserializer.String(this.GetField("Reference")); }
            set
            {
                  this.SetField("Reference", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(1024)</para>
        /// </summary>
        public virtual string Street
        {
            get { return Deserializer.String(this.GetField("Street")); }
            set
            {
                  this.SetField("Street", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(64)</para>
        /// </summary>
        public virtual string Title
        {
            get { return Deserializer.String(this.GetField("Title")); }
            set
            {
                  this.SetField("Title", value);

            }
        }

        /// <summary>
        /// <para>DB-Datatype: int</para>
        /// </summary>
        public virtual int Type
        {
            // Read through Deserializer.Int rather than Deserializer.String because the column is
            // an int.
            get { return Deserializer.Int(this.GetField("Type")); }
            set
            {
                  this.SetField("Type", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(25)</para>
        /// </summary>
        public virtual string ZipCode
        {
            get { return Deserializer.String(this.GetField("ZipCode")); }
            set
            {
                  this.SetField("ZipCode", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(500)</para>
        /// </summary>
        public virtual string FULLADDRESS
        {
            // Key kept in capitals to match the FULLADDRESS alias in the select list exactly.
            get { return Deserializer.String(this.GetField("FULLADDRESS")); }
            set
            {
                  this.SetField("FULLADDRESS", value);

            }
        }
        
        /// <summary>
        /// <para>DB-Datatype: varchar(364)</para>
        /// </summary>
        public virtual string FULLNAME
        {
            get { return Deserializer.String(this.GetField("FULLNAME")); }
            set
            {
                  this.SetField("FULLNAME", value);

            }
        }

        /// <summary>
        /// <para>DB-Datatype: int</para>
        /// </summary>
        public virtual int ID
        {
            get { return Deserializer.Int(this.GetField("ID")); }
            set
            {
                  this.SetField("ID", value);

            }
        }

        /// <summary>
        /// <para>DB-Datatype: int</para>
        /// </summary>
        public virtual int MASTER_ID
        {
            // Filled from MR.ID, which the select renames to MASTER_ID. QA.ID comes back as
            // QUEUEID, which has no property here.
            get { return Deserializer.Int(this.GetField("MASTER_ID")); }
            set
            {
                  this.SetField("MASTER_ID", value);

            }
        }

        /// <summary>
        /// <para>DB-Datatype: int</para>
        /// </summary>
        public virtual int TASKID
        {
            // The SQL above limits rows by @TASKID, so each call is expected to supply that
            // parameter through additionalParameter.
            get { return Deserializer.Int(this.GetField("TASKID")); }
            set
            {
                  this.SetField("TASKID", value);

            }
        }
        
        
        /// <summary>
        /// Execute and parse query result asynchronously
        /// </summary>
        /// <param name="handler">A reference to the method to be called when the query has been executed.</param>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
        {
            // Sends the request and returns at once, and the handler runs when the result arrives.
            // MaxRecord is never set here, so the row limit is whatever QueryRequest starts with,
            // not NumRecordFetch as in the list methods. A null handler is allowed, since adding
            // null to an event leaves it unchanged.
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            qr.RetrieveCount = retrieveCount;
            
            if (additionalParameter != null)
            {
                // Every entry becomes a named parameter for the ?paramx? wildcards in the extra
                // where and order clauses. The dictionary already keeps the keys unique.
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }

            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.onResult += handler;
            qr.execute();
        }
        
        /// <summary>
        /// Execute, parse single result synchronously (wait for the result)
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?param1?, ?param2? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }

            // At most two rows are fetched, not one, so the result can still show that a second
            // row matched. Without this cap a single lookup would pull a full NumRecordFetch page.
            qr.MaxRecord = 2;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            // Blocks the calling thread until the server answers.
            return ParseSingleResult<T>(qr.executeSync());
        }

        /// <summary>
        /// Execute, parse query result synchrounously (wait for the result)
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="maxRec">Define the max record fetched</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;
            
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }
            
            // A null maxRec falls back to NumRecordFetch. Zero or any other value is passed
            // through unchanged.
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            return ParseResultList<T>(qr.executeSync());
        }
        
        /// <summary>
        /// Execute, parse query result synchrounously (wait for the result) with a CancellationToken
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="maxRec">Define the max record fetched</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static QueryList<T> GetListSynchrounous<T>(System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }

            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;
            qr.RetrieveCount = retrieveCount;
            // The token, which may be null, is handed to executeSync as is.
            return ParseResultList<T>(qr.executeSync(ct));
        }

        
        /// <summary>
        /// Execute query and put the result into the given collection. This methods initilize the collection. Usefull with databinding.
        /// </summary>
        /// <param name="result">Qslcollection where the query result will be stored</param>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <returns>Nothing, the result is put into the given collection</returns>
        public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            // Checked before any request is built, so nothing is sent when there is no collection
            // to fill.
            if (result == null)
                throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
                {
                    qr.AddParameter(entry.Key, entry.Value);
                }
            }
            
            qr.MaxRecord = maxRec ?? NumRecordFetch;
            qr.RetrieveCount = retrieveCount;
            qr.AdditionalClause = whereClause;
            qr.AdditionalOrder = orderByClause;

            qr.onResult += (QueryResult qRes) =>
            {
                // When Init returns false, the collection is left as it is and LoadingComplete is
                // not called.
                if (result.Init(qRes))
                {
                    // Notification is off while rows are added and back on before the single
                    // NotifyCollectionChanged. Bound views therefore get one change for the whole
                    // batch instead of one per row.
                    result.CollectionChangedActive = false;
                    while (qRes.getNext() == true)
                    {
                        result.Add(ParseResult<T>(qRes));
                    }
                    result.CollectionChangedActive = true;
                    result.NotifyCollectionChanged();
                    // Called after the notification, with RowCount as the query result reports it.
                    result.LoadingComplete(qRes.RowCount);
                }
            };
            qr.execute();
        }
        
        /// <summary>
        /// Configure the QueryRequest and return it. This will allow user to dynamically modify the query
        /// </summary>
        /// <param name="whereClause">Put additional where condition. Have the ?from?, ?to? and ?paramx? wildcards for date or string replacement</param>
        /// <param name="orderByClause">Sort the result query. Have the ?paramx? wildcards for replacement.</param>
        /// <param name="additionalParameter">Define additional parameter for the wildcards, where and order by</param>
        /// <param name="retrieveCount">Return number of row according to the query</param>
        public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
        {
            // Builds the same request as the list methods but neither runs it nor attaches a
            // handler. The caller must execute it after any changes.
            QueryRequest qr = new QueryRequest();
            qr.QueryID = Queryname;
            qr.SqlVersion = QuerySqlVersion;

            if (additionalParameter != null)
            {
                foreach (KeyValuePair<String, Object> entry in additionalParameter)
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
