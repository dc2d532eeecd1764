/*
 * Models report configuration and results. MReportTemplate holds a template's flags, status codes,
 * ordering and titles, and links it to up to four forms: the main form and three signature forms.
 * Those forms are not held in fields; each form property reads and writes FormStorage.Instance,
 * keyed by the matching MFormIns property, so setting a form also sets its key. MSignature carries
 * a captured signature as raw bytes, PNG bytes, coordinate arrays and a form. MTaskReport is an
 * MReport tied to the Task entity type, and the last class lists report status codes.
 */
using Newtonsoft.Json;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Managers;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Form;
using System;

namespace MOT.Communication.Datatypes.Report
{
	public class MReportTemplate: BindableBase, IBean 
	{		
		private bool _forceToBeEditable;
		private bool _AllowPartialFill;
		private bool _AllowCommonReport;
		private bool _AllowPendingOnMot;
		private List<MContactInformation> _ContactReports;
		private int _DestinationStatus;
		private int _EntityTemplReportTemplId;
		private int? _FormTemplateId;
		private List<MReport> _FulfilledReports;
		private long _Id;
		private bool _Mandatory;
		private MOT.Communication.Datatypes.Metareport.Configuration.MMetaReportConfiguration _MetareportConfiguration;
		private bool _MultiCopies;
		private bool _Multilingual;
		private bool _Printable;
		private string _ReportName;
		private string _ReportTitle;
		private int _ReportType;
		private int _ShowSequence;
		private bool _Signature;
		private int? _Signature2FormTemplateId;
		private int? _Signature3FormTemplateId;
		private int? _SignatureFormTemplateId;
		private bool _SignatureMandatory;
		private bool _SignatureSE;
		private bool _SignatureSEMandatory;
		private int _SourceStatus;
        /// <summary>
        /// The dictionary is created at declaration, so the two accessors below never meet a null
        /// dictionary; stored values may be any object, including null.
        /// </summary>
        private Dictionary<String, Object> _additionalInfo = new Dictionary<String, Object>();

        /// <summary>
        /// Removing before Add turns Add into an overwrite: setting key "a" to 1 and then to 2
        /// leaves a single entry, and a later get returns 2. A null key makes the dictionary throw.
        /// </summary>
        public void SetAdditionalInfo(String key, Object value){
            if(_additionalInfo.ContainsKey(key))_additionalInfo.Remove(key);
            _additionalInfo.Add(key, value);
        }

        /// <summary>
        /// Returns null both when the key is missing and when null was stored under it, so callers
        /// cannot tell these two cases apart.
        /// </summary>
        public Object GetAdditionalInfo(String key){
            return _additionalInfo.TryGetValue(key, out Object value) ? value : null;
        }

	    /// <summary>
	    /// The Transient attribute applies to this property; its setter writes the field directly,
	    /// without SetProperty.
	    /// </summary>
	    [Transient]

		public bool ForceToBeEditable
		{
			get
			{
				return _forceToBeEditable;
			}
			set
			{
				_forceToBeEditable = value;
			}
			
		}

		/// <summary>
		/// Only FulfilledReports starts as an empty list; ContactReports and the other reference
		/// fields start null.
		/// </summary>
		public MReportTemplate() 
		{
			_FulfilledReports = new List<MReport>();
		}

        /// <summary>
        /// Nothing is cached: each get looks the form up in FormStorage by FormInstance. A null set
        /// deletes the stored form for the current FormInstance and leaves FormInstance as it was.
        /// Otherwise FormInstance is taken from the value first and the storage entry is updated
        /// after, so the next get finds the form by the new key. It is also excluded from JSON.
        /// </summary>
        [Transient]
        [JsonIgnore]
		public MForm FormReportTemplate
		{
			get
			{
				return FormStorage.Instance.Find(FormInstance);
			}
			set
			{
				if(value == null)
				{
					FormStorage.Instance.Delete(FormInstance);
					return;
				}

				FormInstance = value.FormInstance;
				FormStorage.Instance.Update(value);
			}
			
		}
		/// <summary>
		/// Follows the same pattern, keyed by SignatureFormInstance, but its setter also passes an
		/// empty action and true to MApplication.Instance.PostponeExecuteBack before the storage
		/// update. Unlike FormReportTemplate, it carries no Transient or JsonIgnore attribute.
		/// </summary>
		public MForm SignatureFormReportTemplate
		{
			get
			{
				return FormStorage.Instance.Find(SignatureFormInstance);
			}
			set
			{
				if(value == null)
				{
					FormStorage.Instance.Delete(SignatureFormInstance);
					return;
				}
				SignatureFormInstance = value.FormInstance;
				MApplication.Instance.PostponeExecuteBack(() => {}, true);
				FormStorage.Instance.Update(value);
			}
		}
		/// <summary>
		/// Uses the same find, delete-on-null and update pattern, keyed by Signature2FormInstance.
		/// </summary>
		public MForm Signature2FormReportTemplate
		{
			get
			{
				return FormStorage.Instance.Find(Signature2FormInstance);
			}
			set
			{
				if(value == null)
				{
					FormStorage.Instance.Delete(Signature2FormInstance);
					return;
				}
				Signature2FormInstance = value.FormInstance;
				FormStorage.Instance.Update(value);
			}
			
		}
		/// <summary>
		/// Uses the same pattern, keyed by Signature3FormInstance.
		/// </summary>
		public MForm Signature3FormReportTemplate
		{
			get
			{
				return FormStorage.Instance.Find(Signature3FormInstance);
			}
			set
			{
				if(value == null)
				{
					FormStorage.Instance.Delete(Signature3FormInstance);
					return;
				}
				Signature3FormInstance = value.FormInstance;
				FormStorage.Instance.Update(value);
			}
		}
        
        /// <summary>
        /// These four keys link the template to FormStorage entries; they are plain auto-properties
        /// and bypass SetProperty.
        /// </summary>
        public MFormIns FormInstance { get; set; }

        public MFormIns SignatureFormInstance { get; set; }

        public MFormIns Signature2FormInstance { get; set; }

        public MFormIns Signature3FormInstance { get; set; }

            // The id of the report template
        public int ReportTemplateId {get; set;}

        public bool AllowPartialFill
        {
            get { return _AllowPartialFill; }
            set { SetProperty(ref _AllowPartialFill, value); }
        }

        /// <summary>
        /// These eight flags are plain auto-properties; nothing in this class reads or sets them.
        /// </summary>
        public bool FormMotInstance { get; set; }
        public bool SignatureIsFormMotInstance { get; set; }
        public bool Signature2IsFormMotInstance { get; set; }
        public bool Signature3IsFormMotInstance { get; set; }

        public bool FormMotTemplate { get; set; }
        public bool SignatureIsFormMotTemplate { get; set; }
        public bool Signature2IsFormMotTemplate { get; set; }
        public bool Signature3IsFormMotTemplate { get; set; }

		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.report.MReportTemplate";
		}



		public bool AllowCommonReport
		{
		   get { return _AllowCommonReport; }
		   set { SetProperty(ref _AllowCommonReport, value); }
		}


		public bool AllowPendingOnMot
		{
		   get { return _AllowPendingOnMot; }
		   set { SetProperty(ref _AllowPendingOnMot, value); }
		}


		public List<MContactInformation> ContactReports
		{
		   get { return _ContactReports; }
		   set { SetProperty(ref _ContactReports, value); }
		}


		public int DestinationStatus
		{
		   get { return _DestinationStatus; }
		   set { SetProperty(ref _DestinationStatus, value); }
		}


		public int EntityTemplReportTemplId
		{
		   get { return _EntityTemplReportTemplId; }
		   set { SetProperty(ref _EntityTemplReportTemplId, value); }
		}


		/// <summary>
		/// FormTemplateId and the three signature template ids are nullable ints, separate from the
		/// MFormIns keys used for storage lookups.
		/// </summary>
		public int? FormTemplateId
		{
		   get { return _FormTemplateId; }
		   set { SetProperty(ref _FormTemplateId, value); }
		}


		/// <summary>
		/// Starts as the empty list from the constructor, but the setter accepts any value,
		/// including null.
		/// </summary>
		public List<MReport> FulfilledReports
		{
		   get { return _FulfilledReports; }
		   set { SetProperty(ref _FulfilledReports, value); }
		}


		/// <summary>
		/// Id is a long, separate from the int ReportTemplateId above.
		/// </summary>
		public long Id
		{
		   get { return _Id; }
		   set { SetProperty(ref _Id, value); }
		}


		public bool Mandatory
		{
		   get { return _Mandatory; }
		   set { SetProperty(ref _Mandatory, value); }
		}


		public MOT.Communication.Datatypes.Metareport.Configuration.MMetaReportConfiguration MetareportConfiguration
		{
		   get { return _MetareportConfiguration; }
		   set { SetProperty(ref _MetareportConfiguration, value); }
		}


		public bool MultiCopies
		{
		   get { return _MultiCopies; }
		   set { SetProperty(ref _MultiCopies, value); }
		}


		public bool Multilingual
		{
		   get { return _Multilingual; }
		   set { SetProperty(ref _Multilingual, value); }
		}


		public bool Printable
		{
		   get { return _Printable; }
		   set { SetProperty(ref _Printable, value); }
		}


		public string ReportName
		{
		   get { return _ReportName; }
		   set { SetProperty(ref _ReportName, value); }
		}


		public string ReportTitle
		{
		   get { return _ReportTitle; }
		   set { SetProperty(ref _ReportTitle, value); }
		}


		public int ReportType
		{
		   get { return _ReportType; }
		   set { SetProperty(ref _ReportType, value); }
		}


		public int ShowSequence
		{
		   get { return _ShowSequence; }
		   set { SetProperty(ref _ShowSequence, value); }
		}


		public bool Signature
		{
		   get { return _Signature; }
		   set { SetProperty(ref _Signature, value); }
		}


		public int? Signature2FormTemplateId
		{
		   get { return _Signature2FormTemplateId; }
		   set { SetProperty(ref _Signature2FormTemplateId, value); }
		}


		public int? Signature3FormTemplateId
		{
		   get { return _Signature3FormTemplateId; }
		   set { SetProperty(ref _Signature3FormTemplateId, value); }
		}


		public int? SignatureFormTemplateId
		{
		   get { return _SignatureFormTemplateId; }
		   set { SetProperty(ref _SignatureFormTemplateId, value); }
		}


		public bool SignatureMandatory
		{
		   get { return _SignatureMandatory; }
		   set { SetProperty(ref _SignatureMandatory, value); }
		}


		public bool SignatureSE
		{
		   get { return _SignatureSE; }
		   set { SetProperty(ref _SignatureSE, value); }
		}


		public bool SignatureSEMandatory
		{
		   get { return _SignatureSEMandatory; }
		   set { SetProperty(ref _SignatureSEMandatory, value); }
		}


		public int SourceStatus
		{
		   get { return _SourceStatus; }
		   set { SetProperty(ref _SourceStatus, value); }
		}

		
	}

    public class MSignature: BindableBase, IBean 
    {		
		
        // if signature type -> default
        public const int DEFAULT_XYSIGNATURE = 0;
        
        // If signature -> custom
        public const int CUSTOM_SIGNATURE = 1;

		private byte[] _RawData;
		private int? _SignatorySubjectType;
		private byte[] _SignatureAsPng;
		private MForm _SignatureForm;
		private MOT.Communication.Datatypes.Form.Store.MStoreFormDataRequest _StoreFormDataRequest;
		/// <summary>
		/// The constants above name two Type values, 0 and 1; the Type setter itself accepts any
		/// int.
		/// </summary>
		private int _Type;
		/// <summary>
		/// X and Y are stored as two separate arrays, and each setter replaces its array as a
		/// whole.
		/// </summary>
		private int[] _X;
		private int[] _Y;
		
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.report.MSignature";
		}



		public byte[] RawData
		{
		   get { return _RawData; }
		   set { SetProperty(ref _RawData, value); }
		}


		public int? SignatorySubjectType
		{
		   get { return _SignatorySubjectType; }
		   set { SetProperty(ref _SignatorySubjectType, value); }
		}


		public byte[] SignatureAsPng
		{
		   get { return _SignatureAsPng; }
		   set { SetProperty(ref _SignatureAsPng, value); }
		}


		public MForm SignatureForm
		{
		   get { return _SignatureForm; }
		   set { SetProperty(ref _SignatureForm, value); }
		}


		public MOT.Communication.Datatypes.Form.Store.MStoreFormDataRequest StoreFormDataRequest
		{
		   get { return _StoreFormDataRequest; }
		   set { SetProperty(ref _StoreFormDataRequest, value); }
		}


		public int Type
		{
		   get { return _Type; }
		   set { SetProperty(ref _Type, value); }
		}


		public int[] X
		{
		   get { return _X; }
		   set { SetProperty(ref _X, value); }
		}


		public int[] Y
		{
		   get { return _Y; }
		   set { SetProperty(ref _Y, value); }
		}
    }

	public class MTaskReport : MReport
	{
		private string _ReportVersion;
		
		/// <summary>
		/// This constructor passes TBReportStorageEntry.EntityType.Task to the MReport constructor;
		/// the parameterless one below sets EntityType itself to that same value cast to int.
		/// </summary>
		public MTaskReport(
			MReportTemplate template,
			int taskId,
			int taskAllocId) : base(template, taskId, taskAllocId, TBReportStorageEntry.EntityType.Task)
		{
		}

		public MTaskReport()
		{
			EntityType = (int)TBReportStorageEntry.EntityType.Task;
		}

		public override string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.report.MTaskReport";
		}

		public string ReportVersion
		{
		   get { return _ReportVersion; }
		   set { SetProperty(ref _ReportVersion, value); }
		}
	}

    /// <summary>
    /// OK is 0, and the other three states are negative codes from -1 to -3.
    /// </summary>
    public class MTaskReportReportStatusConstants: BindableBase, IBean 
    {		
		public const int OK = 0;
		public const int TO_BE_APPROVED = -1;
		public const int DISAPPROVED = -2;
        public const int TO_BE_APPROVED_BY_PARTNER = -3;

        public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.report.MTaskReportReportStatusConstants";
		}
    }
}
