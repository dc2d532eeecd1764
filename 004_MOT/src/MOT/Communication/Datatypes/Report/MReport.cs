using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;
using MOT.Communication.Datatypes.Lov;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.Communication.Datatypes.Report
{
    /// <summary>
    /// A work report for a task or entity: its entries, attachments, up to three signatures, skip
    /// reasons and status.
    /// </summary>
    public class MReport : BindableBase, IBean
    {
        /// <summary>
        /// Numeric status codes; they are not in ascending order of progress (READYFORCSVACCOUNTING
        /// 25 sits between DELIVERED 20 and ERROR 35), so do not compare them with &lt; or &gt;.
        /// </summary>
        public const int NEW = 0;

        public const int PENDING = 8;

        public const int COMMITTED = 10;

        public const int DELIVERED = 20;

        public const int DELIVEREDTOCSVACCOUNTING = 30;

        public const int READYFORCSVACCOUNTING = 25;

        public const int INVALID = 99;

        public const int ERROR = 35;

        /// <summary>
        /// Separate from the int codes above; Pending is -1 and Fullfilled 1, so these values do
        /// not line up with the constants.
        /// </summary>
        public enum ReportStatus
        {
            New = 0,
            Fullfilled = 1,
            Pending = -1,
            Sent = 10,
            Changed = 20,
            /// <summary>
            /// Reset to be filled again; counts as a new report.
            /// </summary>
            NotFullfiled = New,
            Deleted = 30,
        }

        private List<MAttachment> _Attachments;

        private string _CreatedUser;

        private DateTime? _CreationTimeStamp;

        private string _DocLang;

        private bool _DocumentAvailable;

        private int _EntityID;

        private int _EntityTemplReportTemplId;

        private List<MReportEntry> _Entries;

        private MFormIns _FormIns;

        private MForm _FormReport;

        private string _Hid;

        private int _Id;

        private string _Name;

        private bool _Partial;

        private bool _Pending;

        private int _Report_Status;

        private bool _SavedOnServer;

        private int _ServerStatus;

        private MSignature _Signature;

        private MSignature _Signature2;

        private MSignature _Signature3;

        private string _Signer;

        private string _Signer2;

        private string _Signer3;

        private string _SkipComments;

        private string _SkipComments2;

        private string _SkipReasonCode;

        private string _SkipReasonCode2;

        private string _SkipReasonValue;

        private string _SkipReasonValue2;

        private MStoreFormDataRequest _StoreFormDataRequest;

        private int _TaskAllocId;

        private int _Type;

        private int _status;

        /// <summary>
        /// Transient, so the chosen signature type is not persisted with the report.
        /// </summary>
        [Transient]
        public MLOVEntry SignatureType { get; set; }

        public int Status
        {
            get
            {
                return this._status;
            }

            set
            {
                SetProperty(ref _status, value);
            }
        }

        /// <summary>
        /// Builds an empty report from a template. Entries and Attachments start as empty lists,
        /// which SetEntryValue depends on.
        /// </summary>
        public MReport(MReportTemplate template, int entityId, int? taskAllocId, MOT.Managers.TBReportStorageEntry.EntityType entityType)
        {
            this.EntityID = entityId;
            // A missing task allocation is stored as -1, because TaskAllocId is a plain int.
            this.TaskAllocId = taskAllocId ?? -1;
            // The enum value is stored as an int in EntityType.
            this.EntityType = (int)entityType;
            this.Type = template.ReportType;
            this.Name = template.ReportName;
            this.EntityTemplReportTemplId = template.EntityTemplReportTemplId;
            this.Entries = new List<MReportEntry>();
            this.Attachments = new List<MAttachment>();
        }

        /// <summary>
        /// Parameterless constructor for deserialization; Entries and Attachments stay null here
        /// until they are set.
        /// </summary>
        public MReport()
        {
        }

        public int EntityType { get; set; }

        public int Sequence { get; set; }

        /// <summary>
        /// Excluded from JSON, so it never reaches the server.
        /// </summary>
        [JsonIgnore]
        public DateTime? CreateDt { get; set; }

        /// <summary>
        /// SignatureSkip and SignatureSkip2 are transient flags; the skip reasons and comments
        /// below are what gets stored.
        /// </summary>
        [Transient]
        public bool SignatureSkip { get; set; }

        [Transient]
        public bool SignatureSkip2 { get; set; }

        public DateTime SignatureConfirmationTime { get; set; }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.report.MReport";
        }

        public List<MAttachment> Attachments { get { return _Attachments; } set { SetProperty(ref _Attachments, value); } }

        public string CreatedUser { get { return _CreatedUser; } set { SetProperty(ref _CreatedUser, value); } }

        public DateTime? CreationTimeStamp { get { return _CreationTimeStamp; } set { SetProperty(ref _CreationTimeStamp, value); } }

        public string DocLang { get { return _DocLang; } set { SetProperty(ref _DocLang, value); } }

        public bool DocumentAvailable { get { return _DocumentAvailable; } set { SetProperty(ref _DocumentAvailable, value); } }

        public int EntityID { get { return _EntityID; } set { SetProperty(ref _EntityID, value); } }

        public int EntityTemplReportTemplId { get { return _EntityTemplReportTemplId; } set { SetProperty(ref _EntityTemplReportTemplId, value); } }

        public List<MReportEntry> Entries { get { return _Entries; } set { SetProperty(ref _Entries, value); } }

        public MFormIns FormIns { get { return _FormIns; } set { SetProperty(ref _FormIns, value); } }

        public MForm FormReport { get { return _FormReport; } set { SetProperty(ref _FormReport, value); } }

        public string Hid { get { return _Hid; } set { SetProperty(ref _Hid, value); } }

        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }

        public string Name { get { return _Name; } set { SetProperty(ref _Name, value); } }

        public bool Partial { get { return _Partial; } set { SetProperty(ref _Partial, value); } }

        public bool Pending { get { return _Pending; } set { SetProperty(ref _Pending, value); } }

        public int Report_Status { get { return _Report_Status; } set { SetProperty(ref _Report_Status, value); } }

        public bool SavedOnServer { get { return _SavedOnServer; } set { SetProperty(ref _SavedOnServer, value); } }

        public int ServerStatus { get { return _ServerStatus; } set { SetProperty(ref _ServerStatus, value); } }

        public MSignature Signature { get { return _Signature; } set { SetProperty(ref _Signature, value); } }

        public MSignature Signature2 { get { return _Signature2; } set { SetProperty(ref _Signature2, value); } }

        public MSignature Signature3 { get { return _Signature3; } set { SetProperty(ref _Signature3, value); } }

        public string Signer { get { return _Signer; } set { SetProperty(ref _Signer, value); } }

        public string Signer2 { get { return _Signer2; } set { SetProperty(ref _Signer2, value); } }

        public string Signer3 { get { return _Signer3; } set { SetProperty(ref _Signer3, value); } }

        public string SkipComments { get { return _SkipComments; } set { SetProperty(ref _SkipComments, value); } }

        public string SkipComments2 { get { return _SkipComments2; } set { SetProperty(ref _SkipComments2, value); } }

        public string SkipReasonCode { get { return _SkipReasonCode; } set { SetProperty(ref _SkipReasonCode, value); } }

        public string SkipReasonCode2 { get { return _SkipReasonCode2; } set { SetProperty(ref _SkipReasonCode2, value); } }

        public string SkipReasonValue { get { return _SkipReasonValue; } set { SetProperty(ref _SkipReasonValue, value); } }

        public string SkipReasonValue2 { get { return _SkipReasonValue2; } set { SetProperty(ref _SkipReasonValue2, value); } }

        public MStoreFormDataRequest StoreFormDataRequest { get { return _StoreFormDataRequest; } set { SetProperty(ref _StoreFormDataRequest, value); } }

        public int TaskAllocId { get { return _TaskAllocId; } set { SetProperty(ref _TaskAllocId, value); } }

        public int Type { get { return _Type; } set { SetProperty(ref _Type, value); } }

        /// <summary>
        /// Returns the first entry matching all four keys, or null. The sequence values are
        /// compared as nullable ints, so null matches only null, never 0. Throws if Entries is
        /// null.
        /// </summary>
        public MReportEntry GetEntryValue(string category, string fieldName, int? sequence = null, int? subSequence = null)
        {
            return Entries.FirstOrDefault(re => StringUtils.ValuesAreEqual(re.Category, category) &&
                                                StringUtils.ValuesAreEqual(re.Fieldname, fieldName) &&
                                                re.Sequence == sequence &&
                                                re.Subsequence == subSequence);
        }

        /// <summary>
        /// Upsert: if an entry with the same category, field, sequence and subsequence exists, only
        /// its value is replaced; otherwise a new entry is appended. This keeps the four-key
        /// combination unique, provided all writes go through here.
        /// </summary>
        public MReportEntry SetEntryValue(string category, string fieldName, int? sequence, int? subSequence, string value)
        {
            var reportEntry = GetEntryValue(category, fieldName, sequence, subSequence);

            if (reportEntry == null)
            {
                reportEntry = new MReportEntry
                {
                    Category = category,
                    Fieldname = fieldName,
                    Sequence = sequence,
                    Subsequence = subSequence
                };

                Entries.Add(reportEntry);
            }

            reportEntry.Fieldvalue = value;

            return reportEntry;
        }
    }
}
