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
using System.Linq;
using System.Text.Json.Serialization;

using EvviRel.AppBase;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using System.ComponentModel;
using ch.evvirel.mlogistics.core;


namespace MOT.Sql.task.sync {
	/// <summary>
	/// Maps rows of the query named by Queryname onto a customer appliance object and runs that
	/// query, with the same set of static request builders as the customer query class. Scalar
	/// properties read and write a shared field map by key; strings and ints are converted with
	/// Deserializer, while dates are cast straight to DateTime?. Further field-map entries hold
	/// linked objects: child appliances, the appliance master, service contracts, history and
	/// attachments. ServiceContract exposes the first service contract. AttachmentTitle is derived
	/// from ApplianceNo and cached in the field map on first read. This class has no Initialize
	/// override, so nothing here creates the attachment collection.
	/// </summary>
	public class QrTaskCustomerAppliance : BaseClass, ICustomerAppliance, IMAttachmentOwner, IBean, INotifyPropertyChanged {
		#region members
		/// <summary>
		/// Query ID for every request below; it equals this class's fully qualified name.
		/// </summary>
		private const string Queryname = "MOT.Sql.task.sync.QrTaskCustomerAppliance";
		/// <summary>
		/// SQL version paired with the query ID in each request.
		/// </summary>
		private const int QuerySqlVersion = 0;

		#endregion

		#region attributes
		public virtual string AddInfo1 { 
			get {
				// Each string property reads through Deserializer.String under a key equal to its
				// own name; the getter and setter literals must match.
				return (Deserializer.String(GetField("AddInfo1")));
			}
			set {
				SetField("AddInfo1", value); 
			} 
		}
		public virtual string AddInfo10 { 
			get {
				return (Deserializer.String(GetField("AddInfo10")));
			}
			set {
				SetField("AddInfo10", value); 
			} 
		}
		public virtual string AddInfo2 { 
			get {
				return (Deserializer.String(GetField("AddInfo2")));
			}
			set {
				SetField("AddInfo2", value); 
			} 
		}
		public virtual string AddInfo3 { 
			get {
				return (Deserializer.String(GetField("AddInfo3")));
			}
			set {
				SetField("AddInfo3", value); 
			} 
		}
		public virtual string AddInfo4 { 
			get {
				return (Deserializer.String(GetField("AddInfo4")));
			}
			set {
				SetField("AddInfo4", value); 
			} 
		}
		public virtual string AddInfo5 { 
			get {
				return (Deserializer.String(GetField("AddInfo5")));
			}
			set {
				SetField("AddInfo5", value); 
			} 
		}
		public virtual string AddInfo6 { 
			get {
				return (Deserializer.String(GetField("AddInfo6")));
			}
			set {
				SetField("AddInfo6", value); 
			} 
		}
		public virtual string AddInfo7 { 
			get {
				return (Deserializer.String(GetField("AddInfo7")));
			}
			set {
				SetField("AddInfo7", value); 
			} 
		}
		public virtual string AddInfo8 { 
			get {
				return (Deserializer.String(GetField("AddInfo8")));
			}
			set {
				SetField("AddInfo8", value); 
			} 
		}
		public virtual string AddInfo9 { 
			get {
				return (Deserializer.String(GetField("AddInfo9")));
			}
			set {
				SetField("AddInfo9", value); 
			} 
		}
		public virtual string AmDescription { 
			get {
				return (Deserializer.String(GetField("AmDescription")));
			}
			set {
				SetField("AmDescription", value); 
			} 
		}
		public virtual string ApplianceNo { 
			get {
				return (Deserializer.String(GetField("ApplianceNo")));
			}
			set {
				SetField("ApplianceNo", value); 
			} 
		}
		public virtual int ClassId { 
			get {
				return (Deserializer.Int(GetField("ClassId")));
			}
			set {
				SetField("ClassId", value); 
			} 
		}
		public virtual string CustAppliancePath { 
			get {
				return (Deserializer.String(GetField("CustAppliancePath")));
			}
			set {
				SetField("CustAppliancePath", value); 
			} 
		}
		/// <summary>
		/// Read as an int through Deserializer.Int, while CustAppliancePath beside it is a string.
		/// </summary>
		public virtual int CustAppliancePathLevel { 
			get {
				return (Deserializer.Int(GetField("CustAppliancePathLevel")));
			}
			set {
				SetField("CustAppliancePathLevel", value); 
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
		public virtual string DeviceNo { 
			get {
				return (Deserializer.String(GetField("DeviceNo")));
			}
			set {
				SetField("DeviceNo", value); 
			} 
		}
		public virtual DateTime? EndServiceDate { 
			get {
				// A direct unboxing cast: a null field yields null, but a stored value that is not
				// a DateTime throws InvalidCastException instead of being converted.
				return ((DateTime?)GetField("EndServiceDate"));
			}
			set {
				SetField("EndServiceDate", value); 
			} 
		}
		public virtual string ExternalId2 { 
			get {
				return (Deserializer.String(GetField("ExternalId2")));
			}
			set {
				SetField("ExternalId2", value); 
			} 
		}
		public virtual string ExternalKey { 
			get {
				return (Deserializer.String(GetField("ExternalKey")));
			}
			set {
				SetField("ExternalKey", value); 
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
		public virtual string Info { 
			get {
				return (Deserializer.String(GetField("Info")));
			}
			set {
				SetField("Info", value); 
			} 
		}
		public virtual DateTime? InstallationDate { 
			get {
				return ((DateTime?)GetField("InstallationDate"));
			}
			set {
				SetField("InstallationDate", value); 
			} 
		}
		public virtual DateTime? LastServiceDate { 
			get {
				return ((DateTime?)GetField("LastServiceDate"));
			}
			set {
				SetField("LastServiceDate", value); 
			} 
		}
		public virtual string LocationDescription { 
			get {
				return (Deserializer.String(GetField("LocationDescription")));
			}
			set {
				SetField("LocationDescription", value); 
			} 
		}
		public virtual string MainGroup { 
			get {
				return (Deserializer.String(GetField("MainGroup")));
			}
			set {
				SetField("MainGroup", value); 
			} 
		}
		public virtual DateTime? ManufacturerWarrantyEndDate { 
			get {
				return ((DateTime?)GetField("ManufacturerWarrantyEndDate"));
			}
			set {
				SetField("ManufacturerWarrantyEndDate", value); 
			} 
		}
		public virtual DateTime? ManufacturerWarrantyStartDate { 
			get {
				return ((DateTime?)GetField("ManufacturerWarrantyStartDate"));
			}
			set {
				SetField("ManufacturerWarrantyStartDate", value); 
			} 
		}
		/// <summary>
		/// Lowercase key kept exactly as the property name, like master_id in the customer query
		/// class.
		/// </summary>
		public virtual int master_id { 
			get {
				return (Deserializer.Int(GetField("master_id")));
			}
			set {
				SetField("master_id", value); 
			} 
		}
		public virtual DateTime? NextServiceDate { 
			get {
				return ((DateTime?)GetField("NextServiceDate"));
			}
			set {
				SetField("NextServiceDate", value); 
			} 
		}
		public virtual int NumOfLastServices { 
			get {
				return (Deserializer.Int(GetField("NumOfLastServices")));
			}
			set {
				SetField("NumOfLastServices", value); 
			} 
		}
		public virtual string OwnerDevice { 
			get {
				return (Deserializer.String(GetField("OwnerDevice")));
			}
			set {
				SetField("OwnerDevice", value); 
			} 
		}
		public virtual int ParentId { 
			get {
				return (Deserializer.Int(GetField("ParentId")));
			}
			set {
				SetField("ParentId", value); 
			} 
		}
		public virtual string ProductFamily { 
			get {
				return (Deserializer.String(GetField("ProductFamily")));
			}
			set {
				SetField("ProductFamily", value); 
			} 
		}
		public virtual string SerialNo { 
			get {
				return (Deserializer.String(GetField("SerialNo")));
			}
			set {
				SetField("SerialNo", value); 
			} 
		}
		public virtual DateTime? StartServiceDate { 
			get {
				return ((DateTime?)GetField("StartServiceDate"));
			}
			set {
				SetField("StartServiceDate", value); 
			} 
		}
		/// <summary>
		/// Stored under the upper-case key PROPERTY_FIELD, as named.
		/// </summary>
		public virtual string PROPERTY_FIELD { 
			get {
				return (Deserializer.String(GetField("PROPERTY_FIELD")));
			}
			set {
				SetField("PROPERTY_FIELD", value); 
			} 
		}
		#endregion

		/**
		 * Query function that declares the handler as CompletionHandler. This function is declared static
		 */
		static public void Execute (QueryExecutionCompletedEventHandler handler = null, List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) {
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			// Set before the parameters, but no MaxRecord is given, so the request keeps its
			// initial limit.
			queryRequest.RetrieveCount = retrieveCount;
			// Null means no extra parameters; each pair otherwise becomes one AddParameter call.
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			// The handler is attached before execute() and is the only way the result reaches the
			// caller; a null handler subscribes nothing.
			queryRequest.onResult += handler;

			queryRequest.execute();
		}


		/**
		 * Query function that returns only one result keeping remaining resources locked.
		 */
		static public T GetSingleSynchronous<T>(List <string> whereClause = null, List <string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T: BaseClass, new() {
			QueryRequest queryRequest = new QueryRequest();
			queryRequest.QueryID = Queryname;
			queryRequest.SqlVersion = QuerySqlVersion;
			if ( additionalParameter != null )
				foreach ( KeyValuePair<string, object> pair in additionalParameter )
					queryRequest.AddParameter(pair.Key, pair.Value);
			// Asks for at most two rows although a single T is returned; how a second row is
			// treated is up to ParseSingleResult.
			queryRequest.MaxRecord = 2;
			queryRequest.RetrieveCount = retrieveCount;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;

			// Waits for the synchronous run and parses the result into one object.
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
			// Example: maxRec 20 limits the list to 20 rows; null uses the inherited
			// NumRecordFetch.
			queryRequest.MaxRecord = maxRec ?? NumRecordFetch;
			queryRequest.AdditionalClause = whereClause;
			queryRequest.AdditionalOrder = orderByClause;
			queryRequest.RetrieveCount = retrieveCount;

			return ParseResultList<T>(queryRequest.executeSync());
		}

		/// <summary>
		/// Identical to the overload above apart from passing the nullable cancellation token to
		/// executeSync.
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
			// Fails before any request exists when no target list is given.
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

			// The delegate captures the caller's list and fills it when the result arrives; if
			// Init returns false nothing is added and LoadingComplete is not called.
			queryRequest.onResult += delegate(QueryResult qRes) {
				// Initialisation of QueryResult fails if current thread has been cancelled
				if ( result.Init(qRes) ) {
					// Change notification is off while rows are appended and is raised once
					// afterwards, followed by LoadingComplete with the row count.
					result.CollectionChangedActive = false;
					while ( qRes.getNext() )
						result.Add(ParseResult<T>(qRes));
					result.CollectionChangedActive = true;
					result.NotifyCollectionChanged();
					result.LoadingComplete(qRes.RowCount);
				}
			};

			queryRequest.execute();
		}

		/// <summary>
		/// Returns the configured request without executing it or attaching a handler; the caller
		/// owns both steps.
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


		/// <summary>
		/// Stored under its own key as a list of the appliance interface; the getter casts whatever
		/// the map holds, and a null entry stays null.
		/// </summary>
		public List <ICustomerAppliance> ChildAppliances {
			get {
				return ( (List <ICustomerAppliance>)GetField("ChildAppliances"));
			}
			set {
				SetField("ChildAppliances", value);
			}
		}

		/// <summary>
		/// Linked master record, held in the field map like the scalar fields.
		/// </summary>
		public MApplianceMaster ApplianceMaster {
			get {
				return ( (MApplianceMaster)GetField("ApplianceMaster"));
			}
			set {
				SetField("ApplianceMaster", value);
			}
		}

		/// <summary>
		/// Source list for ServiceContract below.
		/// </summary>
		public List <ICustomerApplianceContract> ServiceContracts {
			get {
				return ( (List <ICustomerApplianceContract>)GetField("ServiceContracts"));
			}
			set {
				SetField("ServiceContracts", value);
			}
		}

		/// <summary>
		/// History entries held in the field map under ApplianceHistory.
		/// </summary>
		public List <ICustomerApplianceHistory> ApplianceHistory {
			get {
				return ( (List <ICustomerApplianceHistory>)GetField("ApplianceHistory"));
			}
			set {
				SetField("ApplianceHistory", value);
			}
		}
		#region IMAttachment Owner Implementation
		/// <summary>
		/// Nothing in this class assigns it, so it holds whatever the field map contains, possibly
		/// null.
		/// </summary>
		public ObservableRangeCollection<MAttachment> Attachments {
			get {
				return ( (ObservableRangeCollection<MAttachment>)GetField("Attachments"));
			}
			set {
				SetField("Attachments", value);
			}
		}
		#endregion

		/// <summary>
		/// Read as an int through Deserializer.Int; it is not part of the query's attribute region.
		/// </summary>
		public int PercentageDistribution {
			get {
				return (Deserializer.Int(GetField("PercentageDistribution")));
			}
			set {
				SetField("PercentageDistribution", value);
			}
		}

		[Transient]
		public string AttachmentTitle {
			get {
				// ApplianceNo "A-7" gives "Customer Appliance A-7" under the default text; a null
				// ApplianceNo concatenates as empty, leaving "Customer Appliance ".
				string attachmentTitle = MApplication.Translate("CustomerApplianceAttachments", "Customer Appliance") + " " + ApplianceNo;
				// Caches only the first title; a later change to ApplianceNo alters the returned
				// text but not the stored value.
				if ( !FieldMap.ContainsKey("AttachmentTitle") )
					FieldMap.Add("AttachmentTitle", attachmentTitle);
				return(attachmentTitle);
			}
		}

		public ICustomerApplianceContract ServiceContract {
			get {
				// Null when the list itself is null and also when it is empty; otherwise the first
				// contract in list order.
				return (ServiceContracts == null ? null : ServiceContracts.FirstOrDefault() );
			}
		}
		#region Java / JSON Serialization and Deserialization
		/**
		 *  Returns corresponding class name in Java
		 *  Corresponding classes in Java need not declare the same class name, but need to be specified if declared differently
		 *  If the paramter className is null, then the class is not serialized by Jackson as by configuration
		 *  If the paramter className is empty, then the corresponding Java class will be deserialized without a class name and BaseClass extension will return the current class name
		 */
		public string  getJavaEntityClassName () {
			// Returns null, the first of the cases described above.
			return(null);
		}
		#endregion
	}// End of QrTaskCustomerAppliance
} // End of namespace MOT.Sql.task.sync
