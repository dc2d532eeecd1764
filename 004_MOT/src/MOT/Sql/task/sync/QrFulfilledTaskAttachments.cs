using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using MOT.Query;
using System;
using System.Collections.Generic;

namespace MOT.Sql.task.sync
{
/// <summary>
/// Data class that represents a FulFilled Task om the Mobile Device.
/// </summary>
public class QrFulfilledTaskAttachments : BaseClass
{
        #pragma warning disable 0618
        #pragma warning disable 0162
        #region Query info
        
        // ### QUERYINFO ### - do not touch!!

        
        #endregion Query info

        #region Member queries
        
        // ### MEMBERQUERIES ### - do not touch!!

        #pragma warning restore 0162
        #pragma warning restore 0618
        
        #endregion Member queries
        #region Members of database table

                #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'ClientQueryStreamCid' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int ClientQueryStreamCid
        {
            // The declared column type is int? but the property is int, so the value passes
            // through Deserializer.Int rather than a plain cast; keep the conversion if the column
            // stays nullable.
            get
            {
                // The field name string must match the column name exactly, since GetField and
                // SetField key the row data by it.
                return Deserializer.Int(GetField("ClientQueryStreamCid"));
            }
            set
            {
                // SetField is the single write path, so the change notification described above
                // comes from here and not from this setter.
                SetField("ClientQueryStreamCid", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Comments' of type 'varchar'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual string Comments
        {
            get
            {
                // Text columns go through Deserializer.String rather than a cast, so every string
                // property reads its field the same way.
                return Deserializer.String(GetField("Comments"));
            }
            set
            {
                SetField("Comments", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'CreateDate' of type 'datetime'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual DateTime? CreateDate
        {
            get
            {
                // This is a direct cast, so the stored field must already be a DateTime or null,
                // or the cast throws an InvalidCastException.
                return (DateTime?)GetField("CreateDate");
            }
            set
            {
                SetField("CreateDate", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'CreatedBy' of type 'varchar'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual string CreatedBy
        {
            get
            {
                return Deserializer.String(GetField("CreatedBy"));
            }
            set
            {
                SetField("CreatedBy", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Id' of type 'int'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int Id
        {
            get
            {
                // Id is read through the same int conversion as the nullable columns, even though
                // its column is declared as int.
                return Deserializer.Int(GetField("Id"));
            }
            set
            {
                SetField("Id", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'master_id' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int master_id
        {
            get
            {
                // The column name is lower case with an underscore, unlike the other columns, and
                // the key string must keep that spelling to find the field.
                return Deserializer.Int(GetField("master_id"));
            }
            set
            {
                SetField("master_id", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Name' of type 'varchar'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return Deserializer.String(GetField("Name"));
            }
            set
            {
                SetField("Name", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'OwnerCid' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int OwnerCid
        {
            get
            {
                return Deserializer.Int(GetField("OwnerCid"));
            }
            set
            {
                SetField("OwnerCid", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'OwnerId' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int OwnerId
        {
            get
            {
                return Deserializer.Int(GetField("OwnerId"));
            }
            set
            {
                SetField("OwnerId", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'PathURL' of type 'varchar'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual string PathURL
        {
            get
            {
                return Deserializer.String(GetField("PathURL"));
            }
            set
            {
                SetField("PathURL", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Printable' of type 'bit'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual bool Printable
        {
            get
            {
                // A bit column is read through Deserializer.Boolean, so the bool property goes
                // through the same conversion path as the other columns.
                return Deserializer.Boolean(GetField("Printable"));
            }
            set
            {
                SetField("Printable", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Reference' of type 'varchar'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual string Reference
        {
            get
            {
                return Deserializer.String(GetField("Reference"));
            }
            set
            {
                SetField("Reference", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Size' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int Size
        {
            get
            {
                return Deserializer.Int(GetField("Size"));
            }
            set
            {
                SetField("Size", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'TaskAllocId' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int TaskAllocId
        {
            get
            {
                return Deserializer.Int(GetField("TaskAllocId"));
            }
            set
            {
                SetField("TaskAllocId", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'Type' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int Type
        {
            get
            {
                return Deserializer.Int(GetField("Type"));
            }
            set
            {
                SetField("Type", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'TypeName' of type 'varchar'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual string TypeName
        {
            get
            {
                return Deserializer.String(GetField("TypeName"));
            }
            set
            {
                SetField("TypeName", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'VersionNr' of type 'int?'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual int VersionNr
        {
            get
            {
                return Deserializer.Int(GetField("VersionNr"));
            }
            set
            {
                SetField("VersionNr", value);
            }
        }
                #pragma warning restore 0618
        
        #pragma warning disable 0618
        
        /// <summary>
        /// This attribute is mapped to the database column 'HID' of type 'varchar'.
        /// If a modification occurs to the value a PropertyChanged notification will be raised.
        /// </summary>
        public virtual string HID
        {
            get
            {
                // HID is the last mapped column; a new column needs its own property keyed by its
                // exact column name.
                return Deserializer.String(GetField("HID"));
            }
            set
            {
                SetField("HID", value);
            }
        }
                #pragma warning restore 0618
        #endregion Members of database table

        #region Query handling
/// <summary>
/// Queryname used within the MOT system. Take care when updating.
/// </summary>
private const string Queryname = "MOT.Sql.task.sync.QrFulfilledTaskAttachments";
/// <summary>
/// Query version of this object. The number identifies the differnet version of the query that is used to stored query
/// data with the serialized data object.
/// </summary>
private const int QuerySqlVersion = 1;
/// <summary>
/// Executes the query FulfilledTaskAttachments asychronously.
/// </summary>
/// <remarks>
/// TaskWorkId (Optional) The unique identifier of the TaskWork entry.
/// </remarks>
/// <param name="handler">A QueryExecutionCompletedEventHandler to register.</param>/// <param name="taskWorkId">An optional parameter used within the query.
/// The unique identifier of the TaskWork entry.
/// Explicitly specified id will be applied. Use in where clause 'TaskWorkId = @TaskWorkId'.
/// </param>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>
/// <param name="retrieveCount">A boolean to indicate to retrieve the count also.</param>
public static void Execute(int? taskWorkId,  QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
{
            // Every entry point builds its request in the same order: query id, SQL version, the
            // named query parameter, then the caller's extra parameters.
            QueryRequest request = new QueryRequest();
            // Queryname and QuerySqlVersion together identify the stored query, so both are set
            // before any parameter is added.
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            // The parameter name must match the name the stored query expects; a null taskWorkId
            // is still added as a parameter.
            request.AddParameter("taskWorkId", taskWorkId);
            request.RetrieveCount = retrieveCount;
            // Extra parameters are added after taskWorkId, so an entry named taskWorkId overwrites
            // the explicit argument, as the doc comment warns.
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // When the handler is null, nothing is added to onResult, so the query runs and its
            // result is not delivered anywhere.
            request.onResult += handler;                
            // The asynchronous Execute leaves MaxRecord at the request's default; only the other
            // entry points set it.
            request.execute();
}/// <summary>
/// Executes the query FulfilledTaskAttachments synchronously expecting a single result as return. Multiple results
/// will lead to exceptions.
/// </summary>
/// <remarks>
/// TaskWorkId (Optional) The unique identifier of the TaskWork entry.
/// </remarks>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>
/// <param name="taskWorkId">An optional parameter used within the query.
/// The unique identifier of the TaskWork entry.
/// Explicitly specified id will be applied. Use in where clause 'TaskWorkId = @TaskWorkId'.
/// </param>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>Instance of the specified type or null if the result is empty.</returns>
public static T GetSingleSynchronous<T>(int? taskWorkId, List<string> whereClause = null, List<string> orderByClause = null,  Dictionary<string, object> additionalParameter = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskWorkId", taskWorkId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            // A limit of two rows is the smallest that can still show more than one match, which
            // ParseSingleResult needs in order to reject multiple results while reading at most
            // two.
            request.MaxRecord = 2;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            // ParseSingleResult returns null for an empty result, as the doc comment states.
            return ParseSingleResult<T>(request.executeSync());
}/// <summary>
/// Executes the query FulfilledTaskAttachments synchronously.
/// </summary>
/// <remarks>
/// TaskWorkId (Optional) The unique identifier of the TaskWork entry.
/// </remarks>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>
/// <param name="taskWorkId">An optional parameter used within the query.
/// The unique identifier of the TaskWork entry.
/// Explicitly specified id will be applied. Use in where clause 'TaskWorkId = @TaskWorkId'.
/// </param>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>QueryList containing the retrieved infos for the specified BaseClass type from the sql query.</returns>
public static QueryList<T> GetListSynchrounous<T>(int? taskWorkId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskWorkId", taskWorkId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            // A null maxRec falls back to NumRecordFetch; an explicit value, including zero, is
            // passed on unchanged.
            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            return ParseResultList<T>(request.executeSync());
}/// <summary>
/// Executes the query FulfilledTaskAttachments synchronously.
/// </summary>
/// <remarks>
/// TaskWorkId (Optional) The unique identifier of the TaskWork entry.
/// </remarks>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam>
/// <param name="taskWorkId">An optional parameter used within the query.
/// The unique identifier of the TaskWork entry.
/// Explicitly specified id will be applied. Use in where clause 'TaskWorkId = @TaskWorkId'.
/// </param>/// <param name="ct">Optional CancellationToken. It cancels the query but not the download of it.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>QueryList containing the retrieved infos for the specified BaseClass type from the sql query.</returns>
public static QueryList<T> GetListSynchrounous<T>(int? taskWorkId, System.Threading.CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskWorkId", taskWorkId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // This overload differs only in passing the nullable token to executeSync, which
            // cancels the query but not the download.
            return ParseResultList<T>(request.executeSync(ct));
}/// <summary>
/// Executes the query FulfilledTaskAttachments asynchronously and fills the result into the passed QueryObservableCollection.
/// </summary>
/// <remarks>
/// TaskWorkId (Optional) The unique identifier of the TaskWork entry.
/// </remarks>
/// <typeparam name="T">Type of the class that must implement the BaseClass interface and is used to store the data in.</typeparam><param name="taskWorkId">An optional parameter used within the query.
/// The unique identifier of the TaskWork entry.
/// Explicitly specified id will be applied. Use in where clause 'TaskWorkId = @TaskWorkId'.
/// </param>
/// <param name="result">Instance of QueryObservableCollection. The instance is not cleared automatically.</param>/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
public static void GetListAsychrounous<T>(int? taskWorkId, QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
    where T : BaseClass, new()
{
            // The null check runs before any request is built, so a missing collection fails at
            // once instead of inside the callback.
            if (result == null)
            {
                throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
            }

            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskWorkId", taskWorkId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.RetrieveCount = retrieveCount;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.onResult +=
                delegate(QueryResult qRes)
                {
                    // Rows are added only when Init accepts the result; a rejected result leaves
                    // the collection untouched and LoadingComplete is not called.
                    if (result.Init(qRes))
                    {
                        // Change notification is turned off while rows are added, so listeners do
                        // not receive one event per row.
                        result.CollectionChangedActive = false;
                        while (qRes.getNext())
                        {
                            // Rows are appended to whatever the collection already holds, since it
                            // is never cleared here.
                            result.Add(ParseResult<T>(qRes));
                        }

                        // Notification is turned back on first, and then a single
                        // NotifyCollectionChanged announces the whole batch.
                        result.CollectionChangedActive = true;
                        result.NotifyCollectionChanged();
                        // LoadingComplete gets qRes.RowCount, which is filled in as the total row
                        // count when retrieveCount was requested.
                        result.LoadingComplete(qRes.RowCount);
                    }
                };
            
            // execute runs after the onResult delegate is attached, so the callback is already in
            // place when the result arrives.
            request.execute();
}/// <summary>
/// Returns the predefined QueryRequest that can be added to a QueryStream.
/// </summary>
/// <remarks>
/// TaskWorkId (Optional) The unique identifier of the TaskWork entry.
/// </remarks>
/// <param name="taskWorkId">An optional parameter used within the query.
/// The unique identifier of the TaskWork entry.
/// Explicitly specified id will be applied. Use in where clause 'TaskWorkId = @TaskWorkId'.
/// </param>
/// <param name="whereClause">Added where clause must be in the format 'field = value'. If multiple entries are specified all
/// will be added to the where clause with a 'OR' connection.</param>/// <param name="orderByClause">Added order by clause must be in the format 'field asc' or 'field desc'.</param>/// <param name="additionalParameter">Additional parameters that will be populated into the
/// sql query. They will overwrite parameters with the same name. Use them with caution.</param>/// <param name="maxRec">Max record retrieved by the request.</param>
/// <param name="retrieveCount">Specifies if also a second query is done to provide the correct RowCount of the result.</param>
/// <returns>The predefined QueryRequest.</returns>
public static QueryRequest GetQueryRequest(int? taskWorkId, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false)
{
            // The request is built exactly like the list queries but is not executed, so the
            // caller can add it to a QueryStream and must execute that stream.
            QueryRequest request = new QueryRequest();
            request.QueryID = Queryname;
            request.SqlVersion = QuerySqlVersion;
            request.AddParameter("taskWorkId", taskWorkId);
            if (additionalParameter != null)
            {
                foreach (KeyValuePair<string, object> param in additionalParameter)
                {
                    request.AddParameter(param.Key, param.Value);
                }
            }

            request.MaxRecord = maxRec != null ? maxRec.Value : NumRecordFetch;
            request.AdditionalClause = whereClause;
            request.AdditionalOrder = orderByClause;
            request.RetrieveCount = retrieveCount;
            // No result handler is attached; the QueryStream that runs the request has to process
            // its result.
            return request;
}
        #endregion Query handling
}
}
