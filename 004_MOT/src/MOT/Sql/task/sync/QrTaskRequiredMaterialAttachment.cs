namespace MOT.Sql.task.sync {
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Collections.ObjectModel;
	using ch.evvirel.mlogistics.core;
	using MOT.Query;
	using MOT.Sql.Attachment;
	using EvviRel.AppBase;
	/**
	* <summary>
	* This is the query code for a Select on table core_att
	* </summary>
	*/
	public  class QrTaskRequiredMaterialAttachment : BaseClass, IAttachment {
		/// <summary>
		/// Engine id of the attachment query; every request below sends it as QueryID.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrTaskRequiredMaterialAttachment";
		/// <summary>
		/// Declared but not read; each method writes the literal 0 into SqlVersion itself, so both
		/// places must be kept in step.
		/// </summary>
		private const int QuerySqlVersion = 0;
				
		/// <summary>
		/// Attachment fields are typed views over row columns; the names passed to GetField and
		/// SetField must match the select's columns.
		/// </summary>
		public virtual int AttachmentType { 
			get {
				return Deserializer.Int(GetField("AttachmentType"));
			}
			set {
				SetField("AttachmentType", value);
			}
		}
		public virtual string AttachmentTypeName { 
			get {
				return Deserializer.String(GetField("AttachmentTypeName"));
			}
			set {
				SetField("AttachmentTypeName", value);
			}
		}
		/**
		* <value>
		* Valid client query stream cid in case this file has been uploaded with a query streamed upload
		* </value>
		*/
		public virtual int ClientQueryStreamCid { 
			// Read through Deserializer.Int, so a missing value comes back as an int and not as
			// null.
			get {
				return Deserializer.Int(GetField("ClientQueryStreamCid"));
			}
			set {
				SetField("ClientQueryStreamCid", value);
			}
		}
		public virtual string Comments { 
			get {
				return Deserializer.String(GetField("Comments"));
			}
			set {
				SetField("Comments", value);
			}
		}
		/**
		* <value>
		* The user who owns this item
		* </value>
		*/
		public virtual string CreateUser { 
			get {
				return Deserializer.String(GetField("CreateUser"));
			}
			set {
				SetField("CreateUser", value);
			}
		}
		public virtual string FileExtension { 
			get {
				return Deserializer.String(GetField("FileExtension"));
			}
			set {
				SetField("FileExtension", value);
			}
		}
		/// <summary>
		/// Read with Deserializer.Long, unlike the int Id of QrTaskRequiredMaterial; the two ids
		/// are not interchangeable.
		/// </summary>
		public virtual long Id { 
			get {
				return Deserializer.Long(GetField("Id"));
			}
			set {
				SetField("Id", value);
			}
		}
		/**
		* <value>
		* Id of the master record
		* </value>
		*/
		public virtual int master_id { 
			get {
				return Deserializer.Int(GetField("master_id"));
			}
			set {
				SetField("master_id", value);
			}
		}
		public virtual string Name { 
			get {
				return Deserializer.String(GetField("Name"));
			}
			set {
				SetField("Name", value);
			}
		}
		public virtual int OwnerCid { 
			get {
				return Deserializer.Int(GetField("OwnerCid"));
			}
			set {
				SetField("OwnerCid", value);
			}
		}
		/**
		* <value>
		* The item id in the owner table
		* </value>
		*/
		public virtual long OwnerId { 
			// Long, while OwnerCid and master_id are int; keep the types in step with the select's
			// columns.
			get {
				return Deserializer.Long(GetField("OwnerId"));
			}
			set {
				SetField("OwnerId", value);
			}
		}
		public virtual string PathURL { 
			get {
				return Deserializer.String(GetField("PathURL"));
			}
			set {
				SetField("PathURL", value);
			}
		}
		/// <summary>
		/// Read through Deserializer.Boolean, so a missing value comes back as a bool and not as
		/// null.
		/// </summary>
		public virtual bool Printable { 
			get {
				return Deserializer.Boolean(GetField("Printable"));
			}
			set {
				SetField("Printable", value);
			}
		}
		public virtual int Size { 
			get {
				return Deserializer.Int(GetField("Size"));
			}
			set {
				SetField("Size", value);
			}
		}
		/**
		* <value>
		* Streaming handle of the provided client query stream cinformation
		* </value>
		*/
		public virtual string CLIENTQUERYSTREAMHID { 
			get {
				return Deserializer.String(GetField("CLIENTQUERYSTREAMHID"));
			}
			set {
				SetField("CLIENTQUERYSTREAMHID", value);
			}
		}
		
		/**
		* <summary>
		* Execute query for core_att and provide result or execute error in handler.
		* </summary>
		* <param name="handler">Event handler which should fire with result or error on event delivery on main thread.</param>
		* <param name="whereClause">Clause to be added to where statement in sql Default: new List&lt;string&gt;()</param>
		* <param name="orderByClause">Additional order by in sql Default: new List&lt;string&gt;()</param>
		* <param name="additionalParameter">Dictionary of additional parameters (user:user) Default: new Dictionary&lt;string, object&gt;()</param>
		* <param name="retrieveCount">Will retrieve the count of records. (useful on web) Default: false</param>
		*/
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			// Fire-and-forget run without a MaxRecord setting, unlike the list methods that apply
			// NumRecordFetch.
			QueryRequest qrq = new QueryRequest();
			qrq.QueryID = Queryname;
			qrq.SqlVersion = 0;
			qrq.RetrieveCount = retrieveCount;
			// A null dictionary adds no parameters; otherwise every entry becomes a named
			// parameter.
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			
			// A null handler is still attached; the query runs but its result goes to no handler
			// from this call.
			qrq.onResult += handler;
			qrq.execute();
		}
		
		/**
		* <summary>
		* Performs select synchronously (MUST be called inside a task!), breaks if error is returned
		* </summary>
		* <returns>Returns parsed result as BaseClass sub-class with i.e. field access</returns>
		* <param name="whereClause">Clause to be added to where statement in sql Default: new List&lt;string&gt;()</param>
		* <param name="orderByClause">Additional order by in sql Default: new List&lt;string&gt;()</param>
		* <param name="additionalParameter">Dictionary of additional parameters (user:user) Default: new Dictionary&lt;string, object&gt;()</param>
		* <param name="retrieveCount">Will retrieve the count of records. (useful on web) Default: false</param>
		* <typeparam name="T">must be exact match of select statement provided (sub-class of BaseClass) </typeparam>
		*/
		public static T GetSingleSynchronous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qrq = new QueryRequest();
			qrq.QueryID = Queryname;
			qrq.SqlVersion = 0;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			// At most two rows so ParseSingleResult can detect a second match without fetching the
			// whole set.
			qrq.MaxRecord = 2;
			qrq.RetrieveCount = retrieveCount;
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			// Blocks the calling thread until the query finishes; run it inside a task.
			return BaseClass.ParseSingleResult<T>(qrq.executeSync());
		}
		
		/**
		* <summary>
		* Performs select synchronously for list request (MUST be called inside a task!), breaks if error is returned
		* </summary>
		* <returns>Returns a List (collection)</returns>
		* <param name="whereClause">Clause to be added to where statement in sql Default: new List&lt;string&gt;()</param>
		* <param name="orderByClause">Additional order by in sql Default: new List&lt;string&gt;()</param>
		* <param name="additionalParameter">Dictionary of additional parameters (user:user) Default: new Dictionary&lt;string, object&gt;()</param>
		* <param name="maxRec">Max number of records in result Default: new Nullable&lt;int&gt;()</param>
		* <param name="retrieveCount">Will retrieve the count of records. (useful on web) Default: false</param>
		* <typeparam name="T">List of results must be exact match of select statement provided (sub-class of BaseClass) </typeparam>
		*/
		public static QueryList<T> GetListSynchrounous<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qrq = new QueryRequest();
			qrq.QueryID = Queryname;
			qrq.SqlVersion = 0;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			// A null maxRec falls back to NumRecordFetch; an explicit value, such as 10, caps the
			// result at ten rows.
			qrq.MaxRecord = maxRec ?? NumRecordFetch;
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			qrq.RetrieveCount = retrieveCount;
			return BaseClass.ParseResultList<T>(qrq.executeSync());
		}
		
		/// <summary>
		/// Performs select synchronously for list request (MUST be called inside a task!), breaks if error is returned
		/// </summary>
		/// <param name="ct">The CancellationToken</param>
		/// <param name="whereClause">Clause to be added to where statement in sql Default: new List&lt;string&gt;()</param>
		/// <param name="orderByClause">Additional order by in sql Default: new List&lt;string&gt;()</param>
		/// <param name="additionalParameter">Dictionary of additional parameters (user:user) Default: new Dictionary&lt;string, object&gt;()</param>
		/// <param name="maxRec">Max number of records in result Default: new Nullable&lt;int&gt;()</param>
		/// <param name="retrieveCount">Will retrieve the count of records. (useful on web) Default: false</param>
		/// <typeparam name="T">List of results must be exact match of select statement provided (sub-class of BaseClass) </typeparam>
		public static QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
			QueryRequest qrq = new QueryRequest();
			qrq.QueryID = Queryname;
			qrq.SqlVersion = 0;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			qrq.MaxRecord = maxRec ?? NumRecordFetch;
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			qrq.RetrieveCount = retrieveCount;
			// The token reaches executeSync, which lets a caller cancel the wait.
			return BaseClass.ParseResultList<T>(qrq.executeSync(ct));
		}
		
		/**
		* <summary>
		* Performs select asynchronously for list, this supports observer pattern, any new item will directly be added to List
		* </summary>
		* <param name="result">List in which result should be stored</param>
		* <param name="whereClause">Clause to be added to where statement in sql Default: new List&lt;string&gt;()</param>
		* <param name="orderByClause">Additional order by in sql Default: new List&lt;string&gt;()</param>
		* <param name="additionalParameter">Dictionary of additional parameters (user:user) Default: new Dictionary&lt;string, object&gt;()</param>
		* <param name="maxRec">Max number of records in result Default: new Nullable&lt;int&gt;()</param>
		* <param name="retrieveCount">Will retrieve the count of records. (useful on web) Default: false</param>
		* <typeparam name="T">List of results must be exact match of select statement provided (sub-class of BaseClass) </typeparam>
		*/
		public static void GetListAsychrounous<T>(QueryObservableCollection<T> result, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T : BaseClass, new() {
				// Fails fast on a null list, before the request is built or run.
				if (result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
				QueryRequest qrq = new QueryRequest();
				qrq.QueryID = Queryname;
				qrq.SqlVersion = 0;
				if (additionalParameter != null) {
					foreach(KeyValuePair<string, object> kv in additionalParameter)
						qrq.AddParameter(kv.Key, kv.Value);
				}
				qrq.MaxRecord = maxRec ?? NumRecordFetch;
				qrq.RetrieveCount = retrieveCount;
				qrq.AdditionalClause = whereClause;
				qrq.AdditionalOrder = orderByClause;
				// The list is filled only in this callback, after execute() below has been called.
				qrq.onResult += (QueryResult qRes) => {
					// When Init rejects the result, no rows are added and no notifications are
					// raised.
					if (result.Init(qRes)) {
						// Per-row change events are paused so observers see a single refresh for
						// the whole batch.
						result.CollectionChangedActive = false;
						while(qRes.getNext())
                            result.Add(BaseClass.ParseResult<T>(qRes));
						// Events are turned back on first, or NotifyCollectionChanged would be
						// swallowed.
						result.CollectionChangedActive = true;
						result.NotifyCollectionChanged();
						// Passes the result's RowCount to the list after every row has been added.
						result.LoadingComplete(qRes.RowCount);
					}
				};
				qrq.execute();
		}
		
		/**
		* <summary>
		* Returns the query request of the query
		* </summary>
		* <returns>Returns the query request of the query</returns>
		* <param name="whereClause">Clause to be added to where statement in sql Default: new List&lt;string&gt;()</param>
		* <param name="orderByClause">Additional order by in sql Default: new List&lt;string&gt;()</param>
		* <param name="additionalParameter">Dictionary of additional parameters (user:user) Default: new Dictionary&lt;string, object&gt;()</param>
		* <param name="maxRec">Max number of records in result Default: new Nullable&lt;int&gt;()</param>
		* <param name="retrieveCount">Will retrieve the count of records. (useful on web) Default: false</param>
		*/
		public static QueryRequest GetQueryRequest(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			// Returns the configured request without running it, so the caller decides when and
			// how it is executed.
			QueryRequest qrq = new QueryRequest();
			qrq.QueryID = Queryname;
			qrq.SqlVersion = 0;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			qrq.MaxRecord = maxRec ?? NumRecordFetch;
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			qrq.RetrieveCount = retrieveCount;
			return qrq;
		}
	}
}
