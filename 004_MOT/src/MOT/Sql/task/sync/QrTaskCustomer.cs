/**
 * Auto created by QrXmlToCode, do not modify!
 */

using System;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase.Utils;
using MOT.Query;
using System.Text.Json.Serialization;

using EvviRel.AppBase;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using System.ComponentModel;
using ch.evvirel.mlogistics.core;


namespace MOT.Sql.task.sync {
	/// <summary>
	/// Maps rows of the query named by Queryname onto a customer object, with attachments, and runs
	/// that query. The data properties read and write a shared field map through GetField and
	/// SetField under their own names, converting values with Deserializer. The static methods each
	/// build a QueryRequest with the same query ID, SQL version, optional parameters, extra clauses
	/// and order. They then either run it asynchronously through onResult, run it synchronously and
	/// parse one object or a list, fill an observable collection in a callback, or return it
	/// unexecuted. Initialize creates an empty attachment collection and stores the computed
	/// attachment title in the field map.
	/// </summary>
	public class QrTaskCustomer : BaseClass, ICustomer, IMAttachmentOwner, IBean, INotifyPropertyChanged {
		#region members
		/// <summary>
		/// Query ID sent with every request built below; its text equals this class's fully
		/// qualified name.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrTaskCustomer";
		/// <summary>
		/// SQL version sent alongside the query ID in every request.
		/// </summary>
		private const int QuerySqlVersion = 0;

		#endregion

		#region attributes
		public virtual string City { 
			get {
				// The string key, not the property name, selects the field, so getter and setter
				// must use the same literal.
				return (Deserializer.String(GetField("City")));
			}
			set {
				SetField("City", value); 
			} 
		}
		public virtual int ClassId { 
			get {
				// Integer fields go through Deserializer.Int rather than a direct cast, unlike
				// nothing else in this class.
				return (Deserializer.Int(GetField("ClassId")));
			}
			set {
				SetField("ClassId", value); 
			} 
		}
		public virtual string CustName { 
			get {
				return (Deserializer.String(GetField("CustName")));
			}
			set {
				SetField("CustName", value); 
			} 
		}
		public virtual string CustNo { 
			get {
				return (Deserializer.String(GetField("CustNo")));
			}
			set {
				SetField("CustNo", value); 
			} 
		}
		public virtual string Description { 
			get {
				return (Deserializer.String(GetField("Description")));
			}
			set {
				SetField("Description", value); 
			} 
		}
		public virtual string Email { 
			get {
				return (Deserializer.String(GetField("Email")));
			}
			set {
				SetField("Email", value); 
			} 
		}
		public virtual string Fax { 
			get {
				return (Deserializer.String(GetField("Fax")));
			}
			set {
				SetField("Fax", value); 
			} 
		}
		public virtual int Id { 
			get {
				return (Deserializer.Int(GetField("Id")));
			}
			set {
				SetField("Id", value); 
			} 
		}
		public virtual string Language { 
			get {
				return (Deserializer.String(GetField("Language")));
			}
			set {
				SetField("Language", value); 
			} 
		}
		/// <summary>
		/// The key keeps the lowercase spelling of the property, so renaming either side alone
		/// splits getter and setter from the stored field.
		/// </summary>
		public virtual int master_id { 
			get {
				return (Deserializer.Int(GetField("master_id")));
			}
			set {
				SetField("master_id", value); 
			} 
		}
		public virtual string Name { 
			get {
				return (Deserializer.String(GetField("Name")));
			}
			set {
				SetField("Name", value); 
			} 
		}
		public virtual string Name2 { 
			get {
				return (Deserializer.String(GetField("Name2")));
			}
			set {
				SetField("Name2", value); 
			} 
		}
		/// <summary>
		/// Unlike Name and Name2, this field is read as an int.
		/// </summary>
		public virtual int Name3 { 
			get {
				return (Deserializer.Int(GetField("Name3")));
			}
			set {
				SetField("Name3", value); 
			} 
		}
		public virtual string Phone { 
			get {
				return (Deserializer.String(GetField("Phone")));
			}
			set {
				SetField("Phone", value); 
			} 
		}
		public virtual string Phone2 { 
			get {
				return (Deserializer.String(GetField("Phone2")));
			}
			set {
				SetField("Phone2", value); 
			} 
		}
		public virtual string Phone4 { 
			get {
				return (Deserializer.String(GetField("Phone4")));
			}
			set {
				SetField("Phone4", value); 
			} 
		}
		public virtual string Street { 
			get {
				return (Deserializer.String(GetField("Street")));
			}
			set {
				SetField("Street", value); 
			} 
		}
		public virtual string ZipCode { 
			get {
				return (Deserializer.String(GetField("ZipCode")));
			}
			set {
				SetField("ZipCode", value); 
			} 
		}
		#endregion

		/**
		 * Query function that declares the handler as CompletionHandler. This function is declared static
		 */
		static public void Execute (QueryExecutionCompletedEventHandler handler = null, List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			// Sets no MaxRecord, unlike the list methods, so the request keeps whatever limit it
			// starts with.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			queryRequest.RetrieveCount = retrieveCount;
			// A null dictionary adds nothing; otherwise each pair becomes one parameter, in the
			// dictionary's enumeration order.
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			// Null clause or order lists are passed through unchanged.
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// The result reaches the caller only through this event; a null handler adds no
			// subscriber, so nothing observes the result.
			queryRequest.onResult += handler;

			queryRequest.execute();
		}


		/**
		 * Query function that returns only one result keeping remaining resources locked.
		 */
		static public T GetSingleSynchronous<T>(List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T: BaseClass, new() {
			// Caps the fetch at two rows even though only one object is returned;
			// ParseSingleResult decides what a second row means.
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			queryRequest.MaxRecord = 2;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;

			// Blocks until executeSync returns, then turns the result into a single T.
			return ParseSingleResult<T>(queryRequest.executeSync());
		}

		/**
		 * Query function that returns a QueryList. The calling function should call Dispose after finishing using the List
		 */
		static public QueryList<T> GetListSynchrounous<T>(List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			// A given maxRec wins, for example 50 fetches at most 50 rows, while null falls back
			// to the inherited NumRecordFetch.
			queryRequest.MaxRecord = maxRec ?? NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;

			return ParseResultList<T>(queryRequest.executeSync());
		}

		/// <summary>
		/// Same as the overload above except that the nullable token is handed to executeSync.
		/// </summary>
		static public QueryList<T> GetListSynchrounous<T>(CancellationToken? ct, List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			queryRequest.MaxRecord = maxRec ?? NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;

			return ParseResultList<T>(queryRequest.executeSync(ct));
		}

		/**
		 * Query function that fills the passed observable QueryList. The calling function should finally call Dispose after finishing using the List
		 */
		static public void GetListAsychrounous<T>(QueryObservableCollection<T> result, List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) where T: BaseClass, new () {
			// The target list is checked before any request is built, so a null list fails at once
			// with a translated message.
			if ( result == null )
				throw new Exception(MApplication.Translate("DefineResultList", "Please define list to store result to."));

			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			queryRequest.MaxRecord = maxRec ?? NumRecordFetch;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;

			queryRequest.onResult += delegate(QueryResult qRes) {
				// Initialisation of QueryResult fails if current thread has been cancelled
				if ( result.Init(qRes) ) {
					// Rows are added with CollectionChangedActive off, then it is switched back on
					// and one NotifyCollectionChanged is raised for the whole batch.
					result.CollectionChangedActive = false;
					// getNext advances the result row by row; each row is parsed into a new T and
					// appended.
					while ( qRes.getNext() )
						result.Add(ParseResult<T>(qRes));
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					// Reports the result's RowCount to the list after all rows have been added.
					result.LoadingComplete(qRes.RowCount);
				}
			};

			queryRequest.execute();
		}

		/// <summary>
		/// Builds the same request as the list methods but neither attaches a handler nor executes
		/// it, so the caller must do both.
		/// </summary>
		static public QueryRequest GetQueryRequest(List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, int? maxRec = null, bool retrieveCount = false) {
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			queryRequest.MaxRecord = maxRec ?? NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;

			return queryRequest;
		}


		#region IMAttachment Owner Implementation
		/// <summary>
		/// Stored in the field map like the data properties; Initialize puts an empty collection
		/// here.
		/// </summary>
		public virtual ObservableRangeCollection<MAttachment> Attachments {
			get {
				return ( (ObservableRangeCollection<MAttachment>)GetField("Attachments"));
			}
			set {
				SetField("Attachments", value);
			}
		}

		[Transient]
		public string AttachmentTitle {
			get {
				// With CustNo "1001" and Description null this gives "Customer 1001" under the
				// default text; with Description "Main", "Customer 1001, Main". Only null is
				// checked, so an empty description still adds ", ".
				string attachmentTitle = MApplication.Translate("CustomerAttachments", "Customer") + " " + CustNo + (Description == null ? "" : ", " + Description);
				// Only the first computed title is stored; later reads recompute it but leave the
				// stored value as it was.
				if ( !FieldMap.ContainsKey("AttachmentTitle") )
					FieldMap.Add("AttachmentTitle", attachmentTitle);
				return(attachmentTitle);
			}
		}
		#endregion

		#region Java / JSON Serialization and Deserialization
		/**
		 *  Returns corresponding class name in Java
		 *  Corresponding classes in Java need not declare the same class name, but need to be specified if declared differently
		 *  If the paramter className is null, then the class is not serialized by Jackson as by configuration
		 *  If the paramter className is empty, then the corresponding Java class will be deserialized without a class name and BaseClass extension will return the current class name
		 */
		public string  getJavaEntityClassName () {
			return(null);
		}
		#endregion

		#region private methods
		protected override void Initialize (Dictionary <string,object> fieldMap) {
			// Runs the base setup first, then sets the attachment list and title in the map.
			base.Initialize(fieldMap);

			Attachments = new ObservableRangeCollection<MAttachment>();
			// The check guards Dictionary.Add, which throws on a duplicate key; the title is
			// computed from CustNo and Description as they stand at this point.
			if ( !fieldMap.ContainsKey("AttachmentTitle") )
				fieldMap.Add("AttachmentTitle", AttachmentTitle);
		}

		#endregion

	}// End of QrTaskCustomer
} // End of namespace MOT.Sql.task.sync
