/*
 * Declares data classes for appliance history lookups, material availability checks, a stock
 * search result in other vans, a report check and return-material listing or document retrieval.
 * All derive from BindableBase and implement IBean, store each property in a private field through
 * SetProperty with the property name as a literal, and return a Java class name in a package
 * ending in warehousing whose last segment matches the C# class name. Several types nest:
 * MApplianceHistoryInfoRes holds MSingleAppHistoryInfoRes items, which hold MApplianceSparepart
 * items; the availability list types hold MAvailabilityMatReq or MAvailabilityMatRes; and
 * MWCReturnMaterialResponse holds MWCRerutnMaterialEntry items. There are no constructors or
 * initializers, so every list starts null and value fields start at 0 or false. The only constants
 * are the two Action codes on MWCReturnMaterialRequest.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Model;
using System.Collections.Generic;
using System.ComponentModel;
using EvviRel.AppBase.Xml;
using System;
using EvveTra;
using EvveTra.Communication.Datatypes.Warehousing;



namespace EvveTra.Communication.Datatypes.Warehousing
{
    
    /// <summary>
    /// Identifies one appliance by Appliance12NC, BrandCode, SerialNr and an optional PurchaseDate;
    /// nothing here requires any of them to be set, so all four can be null.
    /// </summary>
    public class MApplianceHistoryInfoReq : BindableBase, IBean
    {
        
        private string _Appliance12NC;
        
        private string _BrandCode;
        
        /// <summary>
        /// Nullable, so an unknown purchase date stays null instead of a default DateTime.
        /// </summary>
        private System.Nullable<DateTime> _PurchaseDate;
        
        private string _SerialNr;
        
        /// <summary>
        /// A literal string that repeats this class's name; a rename of the class must update it by
        /// hand, as in every class of this file.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MApplianceHistoryInfoReq";
        }
        
        public string Appliance12NC
        {
            get
            {
                return this._Appliance12NC;
            }
            set
            {
                // The property name passed to SetProperty is a literal, so renaming the property
                // means updating this string; every setter in this file works the same way.
                this.SetProperty(ref this._Appliance12NC, value, "Appliance12NC");
            }
        }
        
        public string BrandCode
        {
            get
            {
                return this._BrandCode;
            }
            set
            {
                this.SetProperty(ref this._BrandCode, value, "BrandCode");
            }
        }
        
        public System.Nullable<DateTime> PurchaseDate
        {
            get
            {
                return this._PurchaseDate;
            }
            set
            {
                this.SetProperty(ref this._PurchaseDate, value, "PurchaseDate");
            }
        }
        
        public string SerialNr
        {
            get
            {
                return this._SerialNr;
            }
            set
            {
                this.SetProperty(ref this._SerialNr, value, "SerialNr");
            }
        }
    }
    
    /// <summary>
    /// Wraps the visit records found for one appliance.
    /// </summary>
    public class MApplianceHistoryInfoRes : BindableBase, IBean
    {
        
        /// <summary>
        /// Null until assigned, which readers must tell apart from an empty list of visits; items
        /// added to an existing list do not pass through the setter.
        /// </summary>
        private List<MSingleAppHistoryInfoRes> _Visits;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MApplianceHistoryInfoRes";
        }
        
        public List<MSingleAppHistoryInfoRes> Visits
        {
            get
            {
                return this._Visits;
            }
            set
            {
                this.SetProperty(ref this._Visits, value, "Visits");
            }
        }
    }
    
    /// <summary>
    /// A code and description pair that appears as an item of MSingleAppHistoryInfoRes.Spareparts.
    /// </summary>
    public class MApplianceSparepart : BindableBase, IBean
    {
        
        private string _Code;
        
        private string _Description;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MApplianceSparepart";
        }
        
        public string Code
        {
            get
            {
                return this._Code;
            }
            set
            {
                this.SetProperty(ref this._Code, value, "Code");
            }
        }
        
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this.SetProperty(ref this._Description, value, "Description");
            }
        }
    }
    
    /// <summary>
    /// Carries the materials to check as MAvailabilityMatReq entries. The response uses the same
    /// property name ListOfMaterials, but with MAvailabilityMatRes entries.
    /// </summary>
    public class MAvailabilityMatListRequest : BindableBase, IBean
    {
        
        /// <summary>
        /// Null until assigned; a request built without assigning it carries no list at all rather
        /// than an empty one.
        /// </summary>
        private List<MAvailabilityMatReq> _ListOfMaterials;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MAvailabilityMatListRequest";
        }
        
        public List<MAvailabilityMatReq> ListOfMaterials
        {
            get
            {
                return this._ListOfMaterials;
            }
            set
            {
                this.SetProperty(ref this._ListOfMaterials, value, "ListOfMaterials");
            }
        }
    }
    
    /// <summary>
    /// Holds one MAvailabilityMatRes per checked material; nothing here links a result to its
    /// request entry except the shared MaterialId and Material12NC values.
    /// </summary>
    public class MAvailabilityMatListResponse : BindableBase, IBean
    {
        
        private List<MAvailabilityMatRes> _ListOfMaterials;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MAvailabilityMatListResponse";
        }
        
        public List<MAvailabilityMatRes> ListOfMaterials
        {
            get
            {
                return this._ListOfMaterials;
            }
            set
            {
                this.SetProperty(ref this._ListOfMaterials, value, "ListOfMaterials");
            }
        }
    }
    
    /// <summary>
    /// Names one material twice, as the Material12NC string and the int MaterialId, plus a
    /// quantity; this class checks neither that the two identifiers agree nor that the quantity is
    /// positive.
    /// </summary>
    public class MAvailabilityMatReq : BindableBase, IBean
    {
        
        private string _Material12NC;
        
        private int _MaterialId;
        
        /// <summary>
        /// An int quantity that is 0 when unset.
        /// </summary>
        private int _Qta;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MAvailabilityMatReq";
        }
        
        public string Material12NC
        {
            get
            {
                return this._Material12NC;
            }
            set
            {
                this.SetProperty(ref this._Material12NC, value, "Material12NC");
            }
        }
        
        public int MaterialId
        {
            get
            {
                return this._MaterialId;
            }
            set
            {
                this.SetProperty(ref this._MaterialId, value, "MaterialId");
            }
        }
        
        public int Qta
        {
            get
            {
                return this._Qta;
            }
            set
            {
                this.SetProperty(ref this._Qta, value, "Qta");
            }
        }
    }
    
    /// <summary>
    /// The result for one material: its identifiers, an optional check outcome and an optional net
    /// price.
    /// </summary>
    public class MAvailabilityMatRes : BindableBase, IBean
    {
        
        /// <summary>
        /// Has three states: null, true or false. A null Check means no value was set, which
        /// differs from false; with C# lifted comparison, Check == true is false for null, and
        /// Check != true is true for both false and null.
        /// </summary>
        private System.Nullable<bool> _Check;
        
        private string _Material12NC;
        
        private int _MaterialId;
        
        /// <summary>
        /// Nullable, so a missing price stays null instead of 0m. C# lifted arithmetic carries the
        /// null through, so PriceNet * 2 is null when PriceNet is null, and summing with + gives
        /// null if any operand is null.
        /// </summary>
        private System.Nullable<decimal> _PriceNet;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MAvailabilityMatRes";
        }
        
        public System.Nullable<bool> Check
        {
            get
            {
                return this._Check;
            }
            set
            {
                this.SetProperty(ref this._Check, value, "Check");
            }
        }
        
        public string Material12NC
        {
            get
            {
                return this._Material12NC;
            }
            set
            {
                this.SetProperty(ref this._Material12NC, value, "Material12NC");
            }
        }
        
        public int MaterialId
        {
            get
            {
                return this._MaterialId;
            }
            set
            {
                this.SetProperty(ref this._MaterialId, value, "MaterialId");
            }
        }
        
        public System.Nullable<decimal> PriceNet
        {
            get
            {
                return this._PriceNet;
            }
            set
            {
                this.SetProperty(ref this._PriceNet, value, "PriceNet");
            }
        }
    }
    
    /// <summary>
    /// One search hit: a bin location, a PvbNumber, a region and a ServiceEngineer string, together
    /// with an int quantity that is 0 when unset.
    /// </summary>
    public class MInventoryOtherVansSearchResult : BindableBase, IBean
    {
        
        private string _BinLocation;
        
        private string _PvbNumber;
        
        private int _Quantity;
        
        private string _Region;
        
        private string _ServiceEngineer;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MInventoryOtherVansSearchResult";
        }
        
        public string BinLocation
        {
            get
            {
                return this._BinLocation;
            }
            set
            {
                this.SetProperty(ref this._BinLocation, value, "BinLocation");
            }
        }
        
        public string PvbNumber
        {
            get
            {
                return this._PvbNumber;
            }
            set
            {
                this.SetProperty(ref this._PvbNumber, value, "PvbNumber");
            }
        }
        
        public int Quantity
        {
            get
            {
                return this._Quantity;
            }
            set
            {
                this.SetProperty(ref this._Quantity, value, "Quantity");
            }
        }
        
        public string Region
        {
            get
            {
                return this._Region;
            }
            set
            {
                this.SetProperty(ref this._Region, value, "Region");
            }
        }
        
        public string ServiceEngineer
        {
            get
            {
                return this._ServiceEngineer;
            }
            set
            {
                this.SetProperty(ref this._ServiceEngineer, value, "ServiceEngineer");
            }
        }
    }
    
    /// <summary>
    /// Asks for a check on one task, selected by an int TaskId, with a ResumeType string that this
    /// class accepts without validation.
    /// </summary>
    public class MResumeReportCheckReq : BindableBase, IBean
    {
        
        private string _ResumeType;
        
        private int _TaskId;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MResumeReportCheckReq";
        }
        
        public string ResumeType
        {
            get
            {
                return this._ResumeType;
            }
            set
            {
                this.SetProperty(ref this._ResumeType, value, "ResumeType");
            }
        }
        
        public int TaskId
        {
            get
            {
                return this._TaskId;
            }
            set
            {
                this.SetProperty(ref this._TaskId, value, "TaskId");
            }
        }
    }
    
    /// <summary>
    /// Pairs a Validation flag with message texts; this class does not link the two, so Validation
    /// can be true while messages are present.
    /// </summary>
    public class MResumeReportCheckRes : BindableBase, IBean
    {
        
        /// <summary>
        /// Null until assigned, so an unset response carries no list rather than an empty one;
        /// check for null before enumerating.
        /// </summary>
        private List<string> _MessagesText;
        
        /// <summary>
        /// False by default, so a response whose flag was never assigned reads as failed
        /// validation.
        /// </summary>
        private bool _Validation;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MResumeReportCheckRes";
        }
        
        public List<string> MessagesText
        {
            get
            {
                return this._MessagesText;
            }
            set
            {
                this.SetProperty(ref this._MessagesText, value, "MessagesText");
            }
        }
        
        public bool Validation
        {
            get
            {
                return this._Validation;
            }
            set
            {
                this.SetProperty(ref this._Validation, value, "Validation");
            }
        }
    }
    
    /// <summary>
    /// One visit record in MApplianceHistoryInfoRes.Visits: three optional dates, type and language
    /// strings, three code and text pairs, the SoNr and SocNr numbers, a work report text and a
    /// list of MApplianceSparepart.
    /// </summary>
    public class MSingleAppHistoryInfoRes : BindableBase, IBean
    {
        
        private string _AccIndicator;
        
        /// <summary>
        /// AppointmentDate, CallDate and PostingDate are each nullable and set separately; this
        /// class enforces no order between them, and any of them can be null while the others have
        /// values.
        /// </summary>
        private System.Nullable<DateTime> _AppointmentDate;
        
        private System.Nullable<DateTime> _CallDate;
        
        private string _Language;
        
        private System.Nullable<DateTime> _PostingDate;
        
        private string _ProcessType;
        
        private string _ServiceType;
        
        /// <summary>
        /// Each Sirias code has a separate Txt field stored on its own, so setting a code does not
        /// change its text; SiriasDefect and SiriasRepair follow the same pattern.
        /// </summary>
        private string _SiriasComponent;
        
        private string _SiriasComponentTxt;
        
        private string _SiriasDefect;
        
        private string _SiriasDefectTxt;
        
        private string _SiriasRepair;
        
        private string _SiriasRepairTxt;
        
        private string _SoNr;
        
        private string _SocNr;
        
        /// <summary>
        /// Null until assigned; a visit with no parts may come with either null or an empty list,
        /// so readers need to handle both.
        /// </summary>
        private List<MApplianceSparepart> _Spareparts;
        
        private string _WorkReport;

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MSingleAppHistoryInfoRes";
        }
        
        public string AccIndicator
        {
            get
            {
                return this._AccIndicator;
            }
            set
            {
                this.SetProperty(ref this._AccIndicator, value, "AccIndicator");
            }
        }
        
        public System.Nullable<DateTime> AppointmentDate
        {
            get
            {
                return this._AppointmentDate;
            }
            set
            {
                this.SetProperty(ref this._AppointmentDate, value, "AppointmentDate");
            }
        }
        
        public System.Nullable<DateTime> CallDate
        {
            get
            {
                return this._CallDate;
            }
            set
            {
                this.SetProperty(ref this._CallDate, value, "CallDate");
            }
        }
        
        public string Language
        {
            get
            {
                return this._Language;
            }
            set
            {
                this.SetProperty(ref this._Language, value, "Language");
            }
        }
        
        public System.Nullable<DateTime> PostingDate
        {
            get
            {
                return this._PostingDate;
            }
            set
            {
                this.SetProperty(ref this._PostingDate, value, "PostingDate");
            }
        }
        
        public string ProcessType
        {
            get
            {
                return this._ProcessType;
            }
            set
            {
                this.SetProperty(ref this._ProcessType, value, "ProcessType");
            }
        }
        
        public string ServiceType
        {
            get
            {
                return this._ServiceType;
            }
            set
            {
                this.SetProperty(ref this._ServiceType, value, "ServiceType");
            }
        }
        
        public string SiriasComponent
        {
            get
            {
                return this._SiriasComponent;
            }
            set
            {
                this.SetProperty(ref this._SiriasComponent, value, "SiriasComponent");
            }
        }
        
        public string SiriasComponentTxt
        {
            get
            {
                return this._SiriasComponentTxt;
            }
            set
            {
                this.SetProperty(ref this._SiriasComponentTxt, value, "SiriasComponentTxt");
            }
        }
        
        public string SiriasDefect
        {
            get
            {
                return this._SiriasDefect;
            }
            set
            {
                this.SetProperty(ref this._SiriasDefect, value, "SiriasDefect");
            }
        }
        
        public string SiriasDefectTxt
        {
            get
            {
                return this._SiriasDefectTxt;
            }
            set
            {
                this.SetProperty(ref this._SiriasDefectTxt, value, "SiriasDefectTxt");
            }
        }
        
        public string SiriasRepair
        {
            get
            {
                return this._SiriasRepair;
            }
            set
            {
                this.SetProperty(ref this._SiriasRepair, value, "SiriasRepair");
            }
        }
        
        public string SiriasRepairTxt
        {
            get
            {
                return this._SiriasRepairTxt;
            }
            set
            {
                this.SetProperty(ref this._SiriasRepairTxt, value, "SiriasRepairTxt");
            }
        }
        
        public string SoNr
        {
            get
            {
                return this._SoNr;
            }
            set
            {
                this.SetProperty(ref this._SoNr, value, "SoNr");
            }
        }
        
        public string SocNr
        {
            get
            {
                return this._SocNr;
            }
            set
            {
                this.SetProperty(ref this._SocNr, value, "SocNr");
            }
        }
        
        public List<MApplianceSparepart> Spareparts
        {
            get
            {
                return this._Spareparts;
            }
            set
            {
                this.SetProperty(ref this._Spareparts, value, "Spareparts");
            }
        }
        
        public string WorkReport
        {
            get
            {
                return this._WorkReport;
            }
            set
            {
                this.SetProperty(ref this._WorkReport, value, "WorkReport");
            }
        }
    }
    
    /// <summary>
    /// One row of MWCReturnMaterialResponse.ResultList, holding a return entry id, a material id,
    /// the part number and description, a printed flag and a close date.
    /// </summary>
    public class MWCRerutnMaterialEntry : BindableBase, IBean
    {
        
        private string _ExternalID2;

        private int _MatId;
        
        /// <summary>
        /// False unless it is set explicitly.
        /// </summary>
        private bool _Printed;
        
        /// <summary>
        /// An int that is 0 when unset, the same as MatId.
        /// </summary>
        private int _ReturnEntryId;
        
        private string _SparePartDesc;
        
        private string _SparePartNumber;
        
        /// <summary>
        /// Held as a string, not as a DateTime like the dates elsewhere in this file, so no parsing
        /// or culture handling happens here; sorting these values without parsing orders them by
        /// characters, not by date.
        /// </summary>
        private string _TaskCloseDate;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MWCRerutnMaterialEntry";
        }
        
        public string ExternalID2
        {
            get
            {
                return this._ExternalID2;
            }
            set
            {
                this.SetProperty(ref this._ExternalID2, value, "ExternalID2");
            }
        }
       
        public int MatId
        {
            get
            {
                return this._MatId;
            }
            set
            {
                this.SetProperty(ref this._MatId, value, "MatId");
            }
        }
        
        public bool Printed
        {
            get
            {
                return this._Printed;
            }
            set
            {
                this.SetProperty(ref this._Printed, value, "Printed");
            }
        }
        
        public int ReturnEntryId
        {
            get
            {
                return this._ReturnEntryId;
            }
            set
            {
                this.SetProperty(ref this._ReturnEntryId, value, "ReturnEntryId");
            }
        }
        
        public string SparePartDesc
        {
            get
            {
                return this._SparePartDesc;
            }
            set
            {
                this.SetProperty(ref this._SparePartDesc, value, "SparePartDesc");
            }
        }
        
        public string SparePartNumber
        {
            get
            {
                return this._SparePartNumber;
            }
            set
            {
                this.SetProperty(ref this._SparePartNumber, value, "SparePartNumber");
            }
        }
        
        public string TaskCloseDate
        {
            get
            {
                return this._TaskCloseDate;
            }
            set
            {
                this.SetProperty(ref this._TaskCloseDate, value, "TaskCloseDate");
            }
        }
    }
    
    /// <summary>
    /// Picks an operation through Action and narrows it by task, material, returning id and an
    /// optional start date.
    /// </summary>
    public class MWCReturnMaterialRequest : BindableBase, IBean
    {
        
        /// <summary>
        /// An int with no validation; it is 0 when unset, which matches neither GET_LIST nor
        /// GET_PDF.
        /// </summary>
        private int _Action;

        /// <summary>
        /// Public consts are copied into the assemblies that use them at compile time, so changing
        /// 10 or 20 here requires rebuilding those callers. As constants they hold no per-object
        /// state and are not properties of an instance.
        /// </summary>
        public const int GET_LIST = 10;
        
        public const int GET_PDF = 20;
        
        /// <summary>
        /// Nullable, so requests without a start date carry null rather than a default date.
        /// </summary>
        private System.Nullable<DateTime> _InitialDate;
        
        private int _MaterialId;
        
        /// <summary>
        /// An int that is 0 when unset, like TaskId and MaterialId below, so an unset value cannot
        /// be told apart from an explicit 0.
        /// </summary>
        private int _ReturningId;
        
        private int _TaskId;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MWCReturnMaterialRequest";
        }
        
        public int Action
        {
            get
            {
                return this._Action;
            }
            set
            {
                this.SetProperty(ref this._Action, value, "Action");
            }
        }
        
        public System.Nullable<DateTime> InitialDate
        {
            get
            {
                return this._InitialDate;
            }
            set
            {
                this.SetProperty(ref this._InitialDate, value, "InitialDate");
            }
        }
        
        public int MaterialId
        {
            get
            {
                return this._MaterialId;
            }
            set
            {
                this.SetProperty(ref this._MaterialId, value, "MaterialId");
            }
        }
        
        public int ReturningId
        {
            get
            {
                return this._ReturningId;
            }
            set
            {
                this.SetProperty(ref this._ReturningId, value, "ReturningId");
            }
        }
        
        public int TaskId
        {
            get
            {
                return this._TaskId;
            }
            set
            {
                this.SetProperty(ref this._TaskId, value, "TaskId");
            }
        }
    }
    
    /// <summary>
    /// Carries both a Document with its FileType and a ResultList of entries, plus its own Action;
    /// nothing here ties either member to the Action value or clears one when the other is set.
    /// </summary>
    public class MWCReturnMaterialResponse : BindableBase, IBean
    {
        
        private int _Action;
        
        /// <summary>
        /// The array is stored by reference; changing bytes inside it later does not pass through
        /// the setter.
        /// </summary>
        private byte[] _Document;
        
        private string _FileType;
        
        /// <summary>
        /// Null until assigned, so a response that carries only a document may leave it null; check
        /// before enumerating.
        /// </summary>
        private List<MWCRerutnMaterialEntry> _ResultList;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.warehousing.MWCReturnMaterialResponse";
        }
        
        public int Action
        {
            get
            {
                return this._Action;
            }
            set
            {
                this.SetProperty(ref this._Action, value, "Action");
            }
        }
        
        public byte[] Document
        {
            get
            {
                return this._Document;
            }
            set
            {
                this.SetProperty(ref this._Document, value, "Document");
            }
        }
        
        public string FileType
        {
            get
            {
                return this._FileType;
            }
            set
            {
                this.SetProperty(ref this._FileType, value, "FileType");
            }
        }
        
        public List<MWCRerutnMaterialEntry> ResultList
        {
            get
            {
                return this._ResultList;
            }
            set
            {
                this.SetProperty(ref this._ResultList, value, "ResultList");
            }
        }
    }
}
