/*
 * Declares data classes, most named as request and response pairs, for appliance info changes,
 * document downloads, material preorders, task list documents and a second-visit note, plus one
 * service bulletin record. Every class derives from BindableBase and implements IBean, and each
 * property stores into a private backing field by calling SetProperty with its own name as a
 * string literal. Each class returns, from getJavaEntityClassName, a constant Java class name in a
 * package ending in task whose last segment repeats the C# class name. No constructors are
 * declared, so every field starts at its type default: null for strings, lists, arrays and
 * nullables, 0 for numbers, false for bools. Only MApplianceServiceBulletin adds logic, the
 * computed TechCodig string.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Model;
using System.Collections.Generic;
using EvviRel.AppBase.Xml;
using System;
using EvveTra;
using EvveTra.Communication.Datatypes.Task;



namespace EvveTra.Communication.Datatypes.Task
{
    /// <summary>
    /// Holds one service bulletin's codes, quantity, description, date and number, and derives
    /// TechCodig from three of the codes.
    /// </summary>
    public class MApplianceServiceBulletin : BindableBase, IBean
    {

        private string _ComponentCode;

        private string _DefectCode;

        private string _DefectCondition;

        private string _ProblemDescription;

        /// <summary>
        /// Kept as a string, unlike the int Quantity of MPreorderingMaterialElement, so this class
        /// does no numeric parsing or range check on it.
        /// </summary>
        private string _Quantity;

        private string _RepairCode;

        /// <summary>
        /// Nullable, so a bulletin without a date stays null instead of holding DateTime.MinValue,
        /// and readers must check HasValue before using Value.
        /// </summary>
        private System.Nullable<DateTime> _ServiceBulletinDate;

        private string _ServiceBulletinNr;

        /// <summary>
        /// The returned name is a literal; renaming this class leaves the string unchanged, so the
        /// two have to be kept in step by hand. The same holds for every class in this file.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MApplianceServiceBulletin";
        }

        public string ComponentCode
        {
            get
            {
                return this._ComponentCode;
            }
            set
            {
                // SetProperty receives the field by reference plus the property name as a literal;
                // nothing derives that literal, so renaming a property means updating its string
                // too. Every setter in this file follows this pattern.
                this.SetProperty(ref this._ComponentCode, value, "ComponentCode");
            }
        }

        public string DefectCode
        {
            get
            {
                return this._DefectCode;
            }
            set
            {
                this.SetProperty(ref this._DefectCode, value, "DefectCode");
            }
        }

        public string DefectCondition
        {
            get
            {
                return this._DefectCondition;
            }
            set
            {
                this.SetProperty(ref this._DefectCondition, value, "DefectCondition");
            }
        }

        public string ProblemDescription
        {
            get
            {
                return this._ProblemDescription;
            }
            set
            {
                this.SetProperty(ref this._ProblemDescription, value, "ProblemDescription");
            }
        }

        public string Quantity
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

        public string RepairCode
        {
            get
            {
                return this._RepairCode;
            }
            set
            {
                this.SetProperty(ref this._RepairCode, value, "RepairCode");
            }
        }

        public System.Nullable<DateTime> ServiceBulletinDate
        {
            get
            {
                return this._ServiceBulletinDate;
            }
            set
            {
                this.SetProperty(ref this._ServiceBulletinDate, value, "ServiceBulletinDate");
            }
        }

        public string ServiceBulletinNr
        {
            get
            {
                return this._ServiceBulletinNr;
            }
            set
            {
                this.SetProperty(ref this._ServiceBulletinNr, value, "ServiceBulletinNr");
            }
        }
        
        /// <summary>
        /// Joins ComponentCode, DefectCondition and RepairCode with hyphens, replacing only a null
        /// part with a single space; DefectCode is not part of it. For example "A1", null, "R9"
        /// gives "A1- -R9", and all three null gives " - - ". An empty string is kept as is, so ""
        /// for ComponentCode gives "-X-Y" for the others as X and Y. The getter recomputes on every
        /// read, and the three setters pass only their own names to SetProperty, not TechCodig.
        /// </summary>
        public string TechCodig => "" + (ComponentCode ?? " ") + "-" + (DefectCondition ?? " ") + "-" + (RepairCode ?? " ");
    }
    
    /// <summary>
    /// Pairs a task id with the appliance identity values to be applied to it: industrial code,
    /// model number, serial number and an optional purchase date.
    /// </summary>
    public class MChangeApplianceInfoRequest : BindableBase, IBean
    {
        
        private string _IndustrialCode;
        
        private string _ModelNr;
        
        private System.Nullable<DateTime> _PurchaseDate;
        
        private string _SerialNr;
        
        /// <summary>
        /// A plain int, so an unset TaskId reads as 0. Note that other classes here type TaskId
        /// differently: long in MPreorderingMaterials and int? in MUpdateNoTeSecondVisitRequest,
        /// which matters when copying values between them.
        /// </summary>
        private int _TaskId;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MChangeApplianceInfoRequest";
        }
        
        public string IndustrialCode
        {
            get
            {
                return this._IndustrialCode;
            }
            set
            {
                this.SetProperty(ref this._IndustrialCode, value, "IndustrialCode");
            }
        }
        
        public string ModelNr
        {
            get
            {
                return this._ModelNr;
            }
            set
            {
                this.SetProperty(ref this._ModelNr, value, "ModelNr");
            }
        }
        
        /// <summary>
        /// Nullable, so a missing purchase date is sent as null rather than a default date.
        /// </summary>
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
    /// Carries the appliance data returned for a change request: a known-master flag, brand code,
    /// model, model number and sub-article.
    /// </summary>
    public class MChangeApplianceInfoResponse : BindableBase, IBean
    {
        
        /// <summary>
        /// Starts as false because no constructor sets it, so a response where the flag was never
        /// assigned cannot be told apart from an explicit false.
        /// </summary>
        private bool _ApplianceMasterknown;
        
        private string _Brandcode;
        
        private string _Model;
        
        private string _ModelNumber;
        
        private string _SubArticle;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MChangeApplianceInfoResponse";
        }
        
        public bool ApplianceMasterknown
        {
            get
            {
                return this._ApplianceMasterknown;
            }
            set
            {
                this.SetProperty(ref this._ApplianceMasterknown, value, "ApplianceMasterknown");
            }
        }
        
        public string Brandcode
        {
            get
            {
                return this._Brandcode;
            }
            set
            {
                this.SetProperty(ref this._Brandcode, value, "Brandcode");
            }
        }
        
        public string Model
        {
            get
            {
                return this._Model;
            }
            set
            {
                this.SetProperty(ref this._Model, value, "Model");
            }
        }
        
        public string ModelNumber
        {
            get
            {
                return this._ModelNumber;
            }
            set
            {
                this.SetProperty(ref this._ModelNumber, value, "ModelNumber");
            }
        }
        
        public string SubArticle
        {
            get
            {
                return this._SubArticle;
            }
            set
            {
                this.SetProperty(ref this._SubArticle, value, "SubArticle");
            }
        }
    }
    
    /// <summary>
    /// Carries only VanstockID; as an int it is 0 when left unset.
    /// </summary>
    public class MGetSNAListDocumentRequest : BindableBase, IBean
    {
        
        private int _VanstockID;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MGetSNAListDocumentRequest";
        }
        
        public int VanstockID
        {
            get
            {
                return this._VanstockID;
            }
            set
            {
                this.SetProperty(ref this._VanstockID, value, "VanstockID");
            }
        }
    }
    
    /// <summary>
    /// Holds one file as raw bytes plus its naming data. Its members match MTaskListDocResponse
    /// exactly, but the two are separate types, so code written for one does not accept the other.
    /// </summary>
    public class MGetSNAListDocumentResponse : BindableBase, IBean
    {
        
        /// <summary>
        /// The array is stored by reference; writing bytes into an existing array does not go
        /// through the setter, only assigning a new array does.
        /// </summary>
        private byte[] _Body;
        
        private string _FileExtension;
        
        private string _Filename;
        
        private string _Name;
        
        /// <summary>
        /// Stored independently of Body; nothing here keeps it equal to Body.Length, so a 2048-byte
        /// Body whose Size was never set still reports 0.
        /// </summary>
        private int _Size;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MGetSNAListDocumentResponse";
        }
        
        public byte[] Body
        {
            get
            {
                return this._Body;
            }
            set
            {
                this.SetProperty(ref this._Body, value, "Body");
            }
        }
        
        public string FileExtension
        {
            get
            {
                return this._FileExtension;
            }
            set
            {
                this.SetProperty(ref this._FileExtension, value, "FileExtension");
            }
        }
        
        public string Filename
        {
            get
            {
                return this._Filename;
            }
            set
            {
                this.SetProperty(ref this._Filename, value, "Filename");
            }
        }
        
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this.SetProperty(ref this._Name, value, "Name");
            }
        }
        
        public int Size
        {
            get
            {
                return this._Size;
            }
            set
            {
                this.SetProperty(ref this._Size, value, "Size");
            }
        }
    }
    
    /// <summary>
    /// One preorder line: a long material id and an int quantity, both 0 until assigned, with no
    /// range check on either.
    /// </summary>
    public class MPreorderingMaterialElement : BindableBase, IBean
    {
        
        private long _MaterialId;
        
        private int _Quantity;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MPreorderingMaterialElement";
        }
        
        public long MaterialId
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
    }
    
    /// <summary>
    /// Groups preorder lines under a single task id.
    /// </summary>
    public class MPreorderingMaterials : BindableBase, IBean
    {
        
        /// <summary>
        /// Null until a list is assigned, since there is no initializer, so callers must check for
        /// null before enumerating. Adding or removing items on the existing list bypasses the
        /// setter; only assigning a new list goes through SetProperty.
        /// </summary>
        private List<MPreorderingMaterialElement> _Materials;
        
        private long _TaskId;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MPreorderingMaterials";
        }
        
        public List<MPreorderingMaterialElement> Materials
        {
            get
            {
                return this._Materials;
            }
            set
            {
                this.SetProperty(ref this._Materials, value, "Materials");
            }
        }
        
        public long TaskId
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
    /// Describes which task list document to build: a start date, a day count, a free-text filter
    /// and an optional resource restriction.
    /// </summary>
    public class MTaskListDocRequest : BindableBase, IBean
    {
        
        /// <summary>
        /// An int with no bounds check here; 0 when unset.
        /// </summary>
        private int _NumDays;
        
        private bool _OnlyForResource;
        
        /// <summary>
        /// Nullable, so "no resource" is expressed as null rather than 0; this class sets it
        /// independently of OnlyForResource and does not require the two to agree.
        /// </summary>
        private System.Nullable<int> _ResourceId;
        
        private string _SearchFilter;
        
        /// <summary>
        /// Nullable, so an unset start date is null.
        /// </summary>
        private System.Nullable<DateTime> _StartDate;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MTaskListDocRequest";
        }
        
        public int NumDays
        {
            get
            {
                return this._NumDays;
            }
            set
            {
                this.SetProperty(ref this._NumDays, value, "NumDays");
            }
        }
        
        public bool OnlyForResource
        {
            get
            {
                return this._OnlyForResource;
            }
            set
            {
                this.SetProperty(ref this._OnlyForResource, value, "OnlyForResource");
            }
        }
        
        public System.Nullable<int> ResourceId
        {
            get
            {
                return this._ResourceId;
            }
            set
            {
                this.SetProperty(ref this._ResourceId, value, "ResourceId");
            }
        }
        
        public string SearchFilter
        {
            get
            {
                return this._SearchFilter;
            }
            set
            {
                this.SetProperty(ref this._SearchFilter, value, "SearchFilter");
            }
        }
        
        public System.Nullable<DateTime> StartDate
        {
            get
            {
                return this._StartDate;
            }
            set
            {
                this.SetProperty(ref this._StartDate, value, "StartDate");
            }
        }
    }
    
    /// <summary>
    /// Same file-carrying layout as MGetSNAListDocumentResponse: bytes in Body, naming in
    /// FileExtension, Filename and Name, and a Size that is not derived from Body.
    /// </summary>
    public class MTaskListDocResponse : BindableBase, IBean
    {
        
        private byte[] _Body;
        
        private string _FileExtension;
        
        private string _Filename;
        
        private string _Name;
        
        private int _Size;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MTaskListDocResponse";
        }
        
        public byte[] Body
        {
            get
            {
                return this._Body;
            }
            set
            {
                this.SetProperty(ref this._Body, value, "Body");
            }
        }
        
        public string FileExtension
        {
            get
            {
                return this._FileExtension;
            }
            set
            {
                this.SetProperty(ref this._FileExtension, value, "FileExtension");
            }
        }
        
        public string Filename
        {
            get
            {
                return this._Filename;
            }
            set
            {
                this.SetProperty(ref this._Filename, value, "Filename");
            }
        }
        
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this.SetProperty(ref this._Name, value, "Name");
            }
        }
        
        public int Size
        {
            get
            {
                return this._Size;
            }
            set
            {
                this.SetProperty(ref this._Size, value, "Size");
            }
        }
    }
    
    /// <summary>
    /// Carries a note text and an optional task id for the second-visit update.
    /// </summary>
    public class MUpdateNoTeSecondVisitRequest : BindableBase, IBean
    {
        
        private string _NoteValue;
        
        /// <summary>
        /// Nullable, unlike the int TaskId of MChangeApplianceInfoRequest, so a request without a
        /// task keeps null instead of 0.
        /// </summary>
        private System.Nullable<int> _TaskId;
        
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MUpdateNoTeSecondVisitRequest";
        }
        
        public string NoteValue
        {
            get
            {
                return this._NoteValue;
            }
            set
            {
                this.SetProperty(ref this._NoteValue, value, "NoteValue");
            }
        }
        
        public System.Nullable<int> TaskId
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
    /// Declares no data members, so an instance carries nothing beyond its type and the Java class
    /// name it returns.
    /// </summary>
    public class MUpdateNoTeSecondVisitResponse : BindableBase, IBean
    {

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.whirlpool.monomot.comm.datatypes.task.MUpdateNoTeSecondVisitResponse";
        }
    }
}
