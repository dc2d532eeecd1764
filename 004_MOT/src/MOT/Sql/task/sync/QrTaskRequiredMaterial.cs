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
	* This is the query code for a Select on table wfr_qr
	* </summary>
	*/
	public  class QrTaskRequiredMaterial : BaseClass {
		/// <summary>
		/// Identifies this query to the query engine; every request built below sends it as
		/// QueryID, so renaming it points all of them at a different query.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrTaskRequiredMaterial";
		/// <summary>
		/// Declared but not read here; each method writes the literal 2 into SqlVersion itself, so
		/// a change to the SQL version has to be made in every method as well as here.
		/// </summary>
		private const int QuerySqlVersion = 2;
				
		/**
		* <value>
		* Category1
		* </value>
		*/
		public virtual string Cat1 { 
			get {
				// Each property is a typed view over a named field of the row, so the string
				// passed to GetField and SetField must match the column name the select returns.
				return Deserializer.String(GetField("Cat1"));
			}
			set {
				SetField("Cat1", value);
			}
		}
		/**
		* <value>
		* Category2
		* </value>
		*/
		public virtual string Cat2 { 
			get {
				return Deserializer.String(GetField("Cat2"));
			}
			set {
				SetField("Cat2", value);
			}
		}
		/**
		* <value>
		* Category3
		* </value>
		*/
		public virtual string Cat3 { 
			get {
				return Deserializer.String(GetField("Cat3"));
			}
			set {
				SetField("Cat3", value);
			}
		}
		/**
		* <value>
		* Category4
		* </value>
		*/
		public virtual string Cat4 { 
			get {
				return Deserializer.String(GetField("Cat4"));
			}
			set {
				SetField("Cat4", value);
			}
		}
		/**
		* <value>
		* Category6
		* </value>
		*/
		public virtual string Cat6 { 
			get {
				return Deserializer.String(GetField("Cat6"));
			}
			set {
				SetField("Cat6", value);
			}
		}
		/**
		* <value>
		* Category8
		* </value>
		*/
		public virtual string Cat8 { 
			get {
				return Deserializer.String(GetField("Cat8"));
			}
			set {
				SetField("Cat8", value);
			}
		}
		/**
		* <value>
		* Comments from the current task&apos;s owner wfcat_qr_creator 
		* </value>
		*/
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
		* Container field
		* </value>
		*/
		public virtual string Container { 
			get {
				return Deserializer.String(GetField("Container"));
			}
			set {
				SetField("Container", value);
			}
		}
		/**
		* <value>
		* Delivery Mode specific for current task
		* </value>
		*/
		public virtual int DeliveryMode { 
			get {
				// Read through Deserializer.Int, so unlike Ownership or PickupLocId this value
				// cannot report null.
				return Deserializer.Int(GetField("DeliveryMode"));
			}
			set {
				SetField("DeliveryMode", value);
			}
		}
		/**
		* <value>
		* The description of the material
		* </value>
		*/
		public virtual string Description { 
			get {
				return Deserializer.String(GetField("Description"));
			}
			set {
				SetField("Description", value);
			}
		}
		/**
		* <value>
		* WFC_QR_Tasks_Id
		* </value>
		*/
		public virtual int Id { 
			get {
				return Deserializer.Int(GetField("Id"));
			}
			set {
				SetField("Id", value);
			}
		}
		/**
		* <value>
		* Material Master Id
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
		/// <summary>
		/// Material id of the row, kept apart from master_id, which holds the material master id.
		/// </summary>
		public virtual int MaterialId { 
			get {
				return Deserializer.Int(GetField("MaterialId"));
			}
			set {
				SetField("MaterialId", value);
			}
		}
		/// <summary>
		/// Nullable, read with NullableInt, so callers must handle a missing value rather than
		/// treat it as zero.
		/// </summary>
		public virtual int? Ownership { 
			get {
				return Deserializer.NullableInt(GetField("Ownership"));
			}
			set {
				SetField("Ownership", value);
			}
		}
		/**
		* <value>
		* The pickup location where the task should take place
		* </value>
		*/
		public virtual int? PickupLocId { 
			// Null when no pickup location is set; PickupLocName is read on its own and is not
			// derived from this id.
			get {
				return Deserializer.NullableInt(GetField("PickupLocId"));
			}
			set {
				SetField("PickupLocId", value);
			}
		}
		public virtual string PickupLocName { 
			get {
				return Deserializer.String(GetField("PickupLocName"));
			}
			set {
				SetField("PickupLocName", value);
			}
		}
		/**
		* <value>
		* How many from the material should be picked/set
		* </value>
		*/
		public virtual int Quantity { 
			get {
				return Deserializer.Int(GetField("Quantity"));
			}
			set {
				SetField("Quantity", value);
			}
		}
		/**
		* <value>
		* The serial number of the material
		* </value>
		*/
		public virtual string SerialNumber { 
			get {
				return Deserializer.String(GetField("SerialNumber"));
			}
			set {
				SetField("SerialNumber", value);
			}
		}
		/**
		* <value>
		* Additional tag
		* </value>
		*/
		public virtual string Tag { 
			get {
				return Deserializer.String(GetField("Tag"));
			}
			set {
				SetField("Tag", value);
			}
		}
		/// <summary>
		/// Nullable like Ownership; read with NullableInt and not coerced to zero.
		/// </summary>
		public virtual int? UserStatus { 
			get {
				return Deserializer.NullableInt(GetField("UserStatus"));
			}
			set {
				SetField("UserStatus", value);
			}
		}
		
		/**
		* <summary>
		* Execute query for wfr_qr and provide result or execute error in handler.
		* </summary>
		* <param name="handler">Event handler which should fire with result or error on event delivery on main thread.</param>
		* <param name="whereClause">Clause to be added to where statement in sql Default: new List&lt;string&gt;()</param>
		* <param name="orderByClause">Additional order by in sql Default: new List&lt;string&gt;()</param>
		* <param name="additionalParameter">Dictionary of additional parameters (user:user) Default: new Dictionary&lt;string, object&gt;()</param>
		* <param name="retrieveCount">Will retrieve the count of records. (useful on web) Default: false</param>
		*/
		public static void Execute(QueryExecutionCompletedEventHandler handler = null, List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			// Fire-and-forget run: MaxRecord is left at whatever QueryRequest holds by default,
			// unlike the list methods that apply NumRecordFetch.
			QueryRequest qrq = new QueryRequest();
			qrq.QueryID = Queryname;
			qrq.SqlVersion = 2;
			qrq.RetrieveCount = retrieveCount;
			// A null dictionary adds no parameters. Keys are passed to AddParameter in the
			// dictionary's enumeration order.
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			// Null clause lists are passed through unchanged; the defaults quoted in the docs are
			// not created here.
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			
			// A null handler is still attached, so the query runs and its result goes to no
			// handler from this call.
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
			qrq.SqlVersion = 2;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			// Fetches at most two rows so ParseSingleResult can tell one match from several
			// without loading the whole set.
			qrq.MaxRecord = 2;
			qrq.RetrieveCount = retrieveCount;
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			// Blocks until the query returns; the docs above require this to run inside a task.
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
			qrq.SqlVersion = 2;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			// With no maxRec the shared NumRecordFetch limit applies, e.g. maxRec null gives
			// NumRecordFetch rows at most, maxRec 5 gives five.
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
			qrq.SqlVersion = 2;
			if (additionalParameter != null) {
				foreach(KeyValuePair<string, object> kv in additionalParameter)
					qrq.AddParameter(kv.Key, kv.Value);
			}
			qrq.MaxRecord = maxRec ?? NumRecordFetch;
			qrq.AdditionalClause = whereClause;
			qrq.AdditionalOrder = orderByClause;
			qrq.RetrieveCount = retrieveCount;
			// Same as the overload above except that the token is handed to executeSync, so the
			// call can be cancelled while it waits.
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
				// Checked before any request is built, so a null list fails at once instead of
				// later inside the result handler.
				if (result == null) throw new Exception(EvviRel.AppBase.MApplication.Translate("DefineResultList", "Please define list to store result to."));
				QueryRequest qrq = new QueryRequest();
				qrq.QueryID = Queryname;
				qrq.SqlVersion = 2;
				if (additionalParameter != null) {
					foreach(KeyValuePair<string, object> kv in additionalParameter)
						qrq.AddParameter(kv.Key, kv.Value);
				}
				qrq.MaxRecord = maxRec ?? NumRecordFetch;
				qrq.RetrieveCount = retrieveCount;
				qrq.AdditionalClause = whereClause;
				qrq.AdditionalOrder = orderByClause;
				// The callback fills the caller's list once results arrive; nothing is added
				// before execute() is called below.
				qrq.onResult += (QueryResult qRes) => {
					// Rows are added only when Init accepts the result; otherwise the list is left
					// as it is.
					if (result.Init(qRes)) {
						// Change events are switched off while rows are added, so observers get
						// one notification for the whole batch instead of one per row.
						result.CollectionChangedActive = false;
						while(qRes.getNext())
                            result.Add(BaseClass.ParseResult<T>(qRes));
						// Events are switched back on before the notification, otherwise
						// NotifyCollectionChanged would be suppressed as well.
						result.CollectionChangedActive = true;
						result.NotifyCollectionChanged();
						// Reports the row count taken from the result to the list once all rows
						// are in.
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
			// Builds the same request as GetListSynchrounous without running it, so the caller can
			// change it or run it later.
			QueryRequest qrq = new QueryRequest();
			qrq.QueryID = Queryname;
			qrq.SqlVersion = 2;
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
