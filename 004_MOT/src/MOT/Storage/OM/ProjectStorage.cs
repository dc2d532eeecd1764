/*
 * Storage-side records for task allocations, purchase orders and their lines, recall orders and
 * their lines, returned materials, scheduler partitions and service masters, several of which
 * mirror M-prefixed transfer objects. Conversion runs field by field in both directions: static
 * From/FromM methods or constructors build a storage record from its transfer object, and To
 * methods build the transfer object back. Purchase order lines get their parent id from the header
 * during conversion, so header and lines stay linked through the poid column. Most classes derive
 * from BindableBase and route setters through SetProperty so bound views can react. Some values
 * are computed on each read: recall line totals, lazy material lookups via MaterialMasterManager,
 * validation via LogisticsManager, and price parsing.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;

using MOT.Communication.Datatypes.Project;
using EvviRel.AppBase.Utils;
using System.Linq;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Log;
using System.Globalization;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using MOT.Communication.Datatypes.Warehousing.Recallorder;
using MOT.ViewModel.ProjectTaskList;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Scheduling;
using MOT;
using static MOT.MLApplication;

namespace MOT.Storage.OM
{
    /// <summary>
    /// Bindable allocation row keyed by the transfer object's Id. From supplies its persisted
    /// values; HtmlColor, Task and TaskInfos are Transient and must be filled by whoever displays
    /// the allocation.
    /// </summary>
    [IgnoreAsBeanAttribute]
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class ProjectTaskAlloc : BindableBase
    {
        public const string TableName = "tbprojecttaskallocstorage";

        /// <summary>
        /// Copies Id, both durations, Status and TaskId from the transfer object, with
        /// ConsumedDurationMin landing in ConsumedDurationInt. Hash and the Transient members are
        /// left as they were, so reusing an instance keeps their old values. Every field except Id
        /// goes through a SetProperty setter.
        /// </summary>
        public void From(MProjectTaskAlloc mpta)
        {
            this.Id = mpta.Id;
            ConsumedDurationInt = mpta.ConsumedDurationMin;
            PlannedDurationMin = mpta.PlannedDurationMin;
            Status = mpta.Status;
            TaskId = mpta.TaskId;
        }

        public int Id { get; set; }
        /// <summary>
        /// From never assigns this, so the caller that stores the row has to set it.
        /// </summary>
        public long Hash { get; set; }

        private int _ConsumedDurationInt;
        public int ConsumedDurationInt
        {
            get { return this._ConsumedDurationInt; }
            set { this.SetProperty(ref this._ConsumedDurationInt, value); }
        }

        private int _PlannedDurationMin;
        public int PlannedDurationMin
        {
            get { return this._PlannedDurationMin; }
            set { this.SetProperty(ref this._PlannedDurationMin, value); }
        }

        private int _Status;
        public int Status
        {
            get { return this._Status; }
            set { this.SetProperty(ref this._Status, value); }
        }

        private int _TaskId;
        public int TaskId
        {
            get { return this._TaskId; }
            set { this.SetProperty(ref this._TaskId, value); }
        }

        private string _HtmlColor;
        [Transient]
        public string HtmlColor
        {
            get { return this._HtmlColor; }
            set { this.SetProperty(ref this._HtmlColor, value); }
        }

        private MTask _Task;
        [Transient]
        public MTask Task
        {
            get { return this._Task; }
            set { this.SetProperty(ref this._Task, value); }
        }

        [Transient]
        public ProjectTaskInfo TaskInfos { get; set; }
    }

    /// <summary>
    /// Purchase order header. Its lines are held in a separate list of PurchaseOrderLine records
    /// and are not part of the header's own fields.
    /// </summary>
    [AutoIncrementalId(false)]
    [TableName(TableName)]
    public class PurchaseOrder
    {
        public const string TableName = "tbpurchaseorder";

        // Construtores:

        public static PurchaseOrder FromMPurchaseOrder(MPurchaseOrder mpo)
        {
            // Each line is converted with mpo.Id as its parent key. For example, a header with Id
            // 42 and three lines gives three PurchaseOrderLine records whose PurchaseOrderId is
            // 42. mpo.PurchaseOrderLines must not be null, because Select throws on a null source.
            return new PurchaseOrder
            {
                Id = mpo.Id,
                Type = mpo.Type,
                DateOfIssue = mpo.DateOfIssue,
                ExpectedFulfilTime = mpo.ExpectedFulfilTime,
                PurchaseOrderLines = mpo.PurchaseOrderLines.Select((mpol) =>
                {
                    return PurchaseOrderLine.FromMPurchaseOrderLine(mpo.Id, mpol);
                }).ToList(),
                State = mpo.State,
                WareHouseId = mpo.WareHouseId,
                SubType = mpo.SubType,
                PoRemark = mpo.PoRemark,
                TaskId = mpo.TaskId,
                TaskExtId1 = mpo.TaskExtId1,
                TaskExtId2 = mpo.TaskExtId2,
                TaskType = mpo.TaskType,
                CustomerName = mpo.CustomerName,
                ZipCode = mpo.ZipCode,
                City = mpo.City
            };
        }

        // Metodos:

        public MPurchaseOrder ToMPurchaseOrder()
        {
            // Builds the transfer order from this header and its current PurchaseOrderLines, which
            // must not be null. The lines are wrapped in a new ObservableRangeCollection. Each
            // line's PurchaseOrderId is not written into the transfer line; the parent link is
            // carried only by nesting the lines under the order.
            return new MPurchaseOrder
            {
                Id = this.Id,
                Type = this.Type,
                DateOfIssue = this.DateOfIssue,
                ExpectedFulfilTime = this.ExpectedFulfilTime,
                PurchaseOrderLines = new ObservableRangeCollection<MPurchaseOrderLine>(this.PurchaseOrderLines.Select((pol) => { return pol.ToMPurchaseOrderLine(); })),
                State = this.State,
                WareHouseId = this.WareHouseId,
                SubType = this.SubType,
                PoRemark = this.PoRemark,
                TaskId = this.TaskId,
                TaskExtId1 = this.TaskExtId1,
                TaskExtId2 = this.TaskExtId2,
                TaskType = this.TaskType,
                CustomerName = this.CustomerName,
                ZipCode = this.ZipCode,
                City = this.City
            };
        }

        // Variaveis:

        public int Id { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// Geracao da ordem
        /// </summary>
        public DateTime? DateOfIssue { get; set; }
        
        /// <summary>
        /// Data prevista preenchimento da ordem de encomenda
        /// </summary>
        public DateTime? ExpectedFulfilTime { get; set; }

        /// <summary>
        /// Marked Transient. The lines are kept as PurchaseOrderLine records whose PurchaseOrderId,
        /// stored in column poid, equals this Id.
        /// </summary>
        [Transient]
        public List<PurchaseOrderLine> PurchaseOrderLines { get; set; }

        public int State { get; set; }

        /// <summary>
        /// Id da armazem de origem
        /// </summary>
        public int WareHouseId { get; set; }

        /// <summary>
        /// Pode ser o nº daintervenção ou o stor
        /// </summary>
        public string SubType { get; set; }

        /// <summary>
        /// Observacoes
        /// </summary>
        public string PoRemark { get; set; }

        /// <summary>
        /// Tarefa associada a esta POrder
        /// </summary>
        public int TaskId { get; set; }

        /// <summary>
        /// Intervenção
        /// </summary>
        public string TaskExtId1 { get; set; }

        /// <summary>
        /// Stor
        /// </summary>
        public string TaskExtId2 { get; set; }

        /// <summary>
        /// Intervenção
        /// </summary>
        public string TaskType { get; set; }

        /// <summary>
        /// Nome do cliente da intervenção
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Codigo postal da intervenção
        /// </summary>
        public string ZipCode { get; set; }

        /// <summary>
        /// Local de Intervenção
        /// </summary>
        public string City { get; set; }
    }

    /// <summary>
    /// Single purchase order line. It is tied to its header through PurchaseOrderId and to a
    /// material through MaterialMasterId.
    /// </summary>
    [AutoIncrementalId(false)]
    [TableName(TableName)]
    public class PurchaseOrderLine
    {
        public const string TableName = "tbpurchaseorderline";

        // Construtores:

        public static PurchaseOrderLine FromMPurchaseOrderLine(int poid, MPurchaseOrderLine mpol)
        {
            // The parent id comes in as a separate argument, because the transfer line only
            // reaches this method nested inside its order. The transfer line's material is wrapped
            // in a new MaterialMaster.
            return new PurchaseOrderLine
            {
                Id = mpol.Id,
                PurchaseOrderId = poid,
                LineNr = mpol.LineNr,
                SplitValue = mpol.SplitValue,
                SerialNr = mpol.SerialNr,
                MaterialMasterId = mpol.MaterialMasterId,
                MaterialMaster = new MaterialMaster(mpol.MMaterialMaster),
                TagNr = mpol.TagNr,
                BatchNr = mpol.BatchNr,
                Quantity = mpol.Quantity
            };
        }

        // Metodos:

        public MPurchaseOrderLine ToMPurchaseOrderLine()
        {
            // Reverse of FromMPurchaseOrderLine. PurchaseOrderId is dropped, and MaterialMaster
            // must be non-null, since its Value is read without a check.
            return new MPurchaseOrderLine
            {
                Id = this.Id,
                LineNr = this.LineNr,
                SplitValue = this.SplitValue,
                SerialNr = this.SerialNr,
                MaterialMasterId = this.MaterialMasterId,
                // The stored material may be any IMaterialMaster (a query row kept by another sync).
                MMaterialMaster = this.MaterialMaster.Value as MMaterialMaster ?? (this.MaterialMaster.Value is { } material ? new MMaterialMaster(material) : null),
                TagNr = this.TagNr,
                BatchNr = this.BatchNr,
                Quantity = this.Quantity,
            };
        }

        public int Id { get; set; }
        /// <summary>
        /// Stored under column name poid rather than the property name.
        /// </summary>
        [Column("poid")]
        public int PurchaseOrderId { get; set; }
        public int LineNr { get; set; }
        public int? SplitValue { get; set; }
        public string SerialNr { get; set; }
        /// <summary>
        /// Foreign key to the Id column of matmastdb.tbmaterialmaster, naming the MaterialMaster
        /// property as its target.
        /// </summary>
        [ForeignKey("matmastdb.tbmaterialmaster", "Id", "MaterialMaster", false)]
        public int MaterialMasterId { get; set; }
        public string TagNr { get; set; }
        public string BatchNr { get; set; }
        public int Quantity { get; set; }

        [Transient]
        public MaterialMaster MaterialMaster { get; set; }
    }

    /// <summary>
    /// Recall order header. Only Active raises change notifications; Id, Address and
    /// ExpectedFulfillDateTime are plain properties, so bound views do not see changes to them.
    /// </summary>
    [AutoIncrementalId(false)]
    [TableName(TableName)]
    public class RecallOrder : BindableBase
    {
        public const string TableName = "tbrecallorder";

        public int Id { get; set; }
        public string Address { get; set; }
        public DateTime ExpectedFulfillDateTime { get; set; }

        /// <summary>
        /// Transient list of the order's lines; each RecallOrderLine points back to it through
        /// RecallOrderId.
        /// </summary>
        [Transient]
        public ObservableRangeCollection<RecallOrderLine> Lines { get; set; }

        private bool _Active;
        public bool Active
        {
            get { return _Active; }
            set { this.SetProperty(ref this._Active, value); }
        }
    }

    /// <summary>
    /// One recall line: the quantity to return, what has been returned, and the material and its
    /// identifiers.
    /// </summary>
    [AutoIncrementalId(false)]
    [TableName(TableName)]
    public class RecallOrderLine : BindableBase
    {
        public const string TableName = "tbrecallorderline";

        public int Id { get; set; }
        public int RecallOrderId { get; set; }
        public int LineNr { get; set; }
        public int Quantity { get; set; }
        public int? ReturnedQuantity { get; set; }
        /// <summary>
        /// With no Positions it falls back to the stored ReturnedQuantity. Otherwise it sums the
        /// position quantities, treating a missing quantity as 0. For example, positions 2, null
        /// and 3 give 5, and an empty Positions collection gives 0 even if ReturnedQuantity is set.
        /// </summary>
        [Transient]
        public int? TotalReturnedQuantity
        {
            get
            {
                if (Positions == null)
                    return ReturnedQuantity;

                return Positions.Sum(x => 
                {
                    if (x.Quantity.HasValue)
                        return x.Quantity.Value;
                    return 0;
                });
            }
        }
        public string SerialNr { get; set; }
        public string BatchNr { get; set; }
        public string Barcode { get; set; }
        /// <summary>
        /// Per-position results that feed TotalReturnedQuantity, marked BlobSerialized.
        /// </summary>
        [BlobSerialized]
        public ObservableRangeCollection<MRecallOrderLineElementResult> Positions { get; set; }

        private int _materialMasterId;
        [ForeignKey("matmastdb.tbmaterialmaster", "Id", "MaterialMaster", false)]
        public int MaterialMasterId
        {
            get { return this._materialMasterId; }
            set { this.SetProperty(ref this._materialMasterId, value); }
        }

        private MaterialMaster _materialMaster;
        /// <summary>
        /// Resolves the material lazily on read. When nothing is cached, or the cached material has
        /// a negative Id, it looks the material up by MaterialMasterId, but only when that id is
        /// positive. For example, MaterialMasterId 0 leaves the field as it was, possibly null.
        /// </summary>
        [Transient]
        public MaterialMaster MaterialMaster
        {
            get 
            {
                if (_materialMaster == null || _materialMaster.Id < 0)
                {
                    if (this.MaterialMasterId > 0)
                    {
                        // Written to the field directly, so the lookup raises no change
                        // notification for MaterialMaster.
                        this._materialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(this.MaterialMasterId);
                    }
                }

                return this._materialMaster; 
            }

            set { this.SetProperty(ref this._materialMaster, value); }
        }

        private bool _Valid;
        [Transient]
        public bool Valid
        {
            get { return this._Valid; }
            set { this.SetProperty(ref this._Valid, value); }
        }

        /// <summary>
        /// Reads through the MaterialMaster getter, which can trigger the lookup. It needs both the
        /// material and its Value to be present, because neither is checked for null.
        /// </summary>
        [Transient]
        public bool ComplexEditNeeded
        {
            get { return this.MaterialMaster.Value.SerialNumberManaged; }
        }
    }

    /// <summary>
    /// Bindable returned-material entry that can convert to and from MReturnedMaterial and
    /// validates itself through the logistics manager.
    /// </summary>
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class ReturnedMaterial : BindableBase
    {
        public const string TableName = "tbreturnedmaterial";

        public const int VrNr = 13;

        private string _BarCode;
        private int? _EquipmentState;
        private string _errorDescription;
        private int _id;
        private bool _IsValid;
        private int _materialMasterId;
        private int _quantity;
        private bool _readOnly;
        private int? _ReasonCode;
        private string _serialNumber;
        private int? _taskId;
        private string _cat1;
        private string _batchNumber;
        private int? _splitValue;

        public ReturnedMaterial()
        {
        }

        /// <summary>
        /// Builds the entry from a transfer object. TaskId and MaterialMasterId are written to
        /// their fields directly, so they raise no notification, while the remaining values go
        /// through the setters.
        /// </summary>
        public ReturnedMaterial(MReturnedMaterial mrm)
        {
            this._taskId = mrm.TaskId;
            this._materialMasterId = mrm.MaterialMasterId;
            this.Quantity = mrm.Quantity;
            this.SerialNumber = mrm.SerialNr;
            this.ErrorDescription = mrm.ErrorDescription;
            this.BarCode = mrm.BarCode;
            this.EquipmentState = mrm.EquipmentState;
            this.ReasonCode = mrm.ReasonCode;
            this.ReadOnly = mrm.Readonly;
            this.Cat1 = mrm.Cat1;
            // The transfer object holds the split as text. For example, "7" becomes 7, while null
            // or any non-integer text becomes null.
            this.SplitValue = int.TryParse(mrm.SplitValue, out var split) ? split : null;
            this.BatchNumber = mrm.BatchNumber;
        }

        /// <summary>
        /// Copies another entry mostly field by field, so the new object raises few change
        /// notifications. IsValid is not copied and starts false, and MaterialMaster is assigned
        /// from the source rather than looked up again.
        /// </summary>
        public ReturnedMaterial(ReturnedMaterial m)
        {
            this._errorDescription = m._errorDescription;
            this._id = m._id;
            this._EquipmentState = m.EquipmentState;
            this._materialMasterId = m._materialMasterId;
            this._quantity = m._quantity;
            this._ReasonCode = m.ReasonCode;
            this._serialNumber = m._serialNumber;
            this._taskId = m._taskId;
            this._BarCode = m.BarCode;
            this.MaterialMaster = m.MaterialMaster;
            this.ReadOnly = m.ReadOnly;
            this._cat1 = m._cat1;
            this._splitValue = m._splitValue;
            this._batchNumber = m._batchNumber;
        }

        /// <summary>
        /// Flag set from outside, kept separate from IsValidMat, which is recomputed.
        /// </summary>
        [Transient]
        public virtual bool IsValid
        {
            get { return this._IsValid; }
            set { this.SetProperty(ref this._IsValid, value); }
        }

        public int Id
        {
            get { return this._id; }
            set { this.SetProperty(ref this._id, value); }
        }

        public string BarCode
        {
            get { return this._BarCode; }
            set { this.SetProperty(ref this._BarCode, value); }
        }

        public int? EquipmentState
        {
            get { return this._EquipmentState; }
            set { this.SetProperty(ref this._EquipmentState, value); }
        }

        public int Quantity
        {
            get { return this._quantity; }
            set { this.SetProperty(ref this._quantity, value); }
        }

        public int? ReasonCode
        {
            get { return this._ReasonCode; }
            set { this.SetProperty(ref this._ReasonCode, value); }
        }

        public string SerialNumber
        {
            get { return this._serialNumber; }
            set { this.SetProperty(ref this._serialNumber, value); }
        }

        public bool ReadOnly
        {
            get { return this._readOnly; }
            set { this.SetProperty(ref this._readOnly, value); }
        }

        public int? TaskId
        {
            get { return this._taskId; }
            set { this.SetProperty(ref this._taskId, value); }
        }

        public string ErrorDescription
        {
            get { return this._errorDescription; }
            set { this.SetProperty(ref this._errorDescription, value); }
        }

        public string Cat1
        {
            get { return this._cat1; }
            set { this.SetProperty(ref this._cat1, value); }
        }

        public int? SplitValue
        {
            get { return this._splitValue; }
            set { this.SetProperty(ref this._splitValue, value); }
        }

        public string BatchNumber
        {
            get { return this._batchNumber; }
            set { this.SetProperty(ref this._batchNumber, value); }
        }

        [ForeignKey("matmastdb.tbmaterialmaster", "Id", "MaterialMaster", false)]
        public int MaterialMasterId
        {
            get { return this._materialMasterId; }
            set { this.SetProperty(ref this._materialMasterId, value); }
        }

        [Transient]
        public MaterialMaster MaterialMaster { get; set; }

        [Transient]
        public string MaterialKey
        {
            // Returns an empty string rather than null when no material is attached; Description
            // below follows the same rule.
            get { return (this.MaterialMaster == null) ? "" : this.MaterialMaster.MaterialKey; }
        }

        [Transient]
        public string Description
        {
            get { return (this.MaterialMaster == null) ? "" : this.MaterialMaster.Description; }
        }

        /// <summary>
        /// Copies the persisted fields back to a transfer object, turning the split into text. For
        /// example, 7 becomes "7" and null stays null. Id, MaterialMaster and IsValid are not
        /// carried across.
        /// </summary>
        public MReturnedMaterial ToMReturnedMaterial()
        {
            MReturnedMaterial mrm = new MReturnedMaterial
            {
                TaskId = this._taskId,
                MaterialMasterId = this._materialMasterId,
                EquipmentState = this._EquipmentState,
                ReasonCode = this._ReasonCode,
                BarCode = this._BarCode,
                Quantity = this._quantity,
                SerialNr = this._serialNumber,
                ErrorDescription = this._errorDescription,
                Readonly = this._readOnly,
                Cat1 = this._cat1,
                SplitValue = this._splitValue?.ToString(),
                BatchNumber = this._batchNumber
            };

            return mrm;
        }

        /// <summary>
        /// Asks the logistics manager on every read, so the result reflects the entry's current
        /// values and is never cached.
        /// </summary>
        [Transient]
        public bool IsValidMat => MLApplication.MLInstance.LogisticsManager.ValidateReturnedMaterial(this);

        /// <summary>
        /// Logs the material's management flags and then returns IsValidMat.
        /// </summary>
        public bool ValidateRetMatFun()
        {
            // MaterialMaster and its Value must be non-null here. The serial number, split and
            // batch are appended to the log only when the material is managed by that attribute.
            Logger.info($"{this}.ValidateReturnedMaterial:" +
                $"\n\tMaterialKey: {this.MaterialKey} / MaterialMasterId: {this.MaterialMasterId} " +
                $"\n\tSerialNr managed: {this.MaterialMaster.SerialNumberManaged}" +
                $"{(this.MaterialMaster.SerialNumberManaged ? this.SerialNumber ?? "" : "")}" +
                $"\n\tSplit managed: {this.MaterialMaster.Value.SplitValueManaged}" +
                $"{(this.MaterialMaster.Value.SplitValueManaged?$"{this.SplitValue}": "")}" +
                $"\n\tBatch managed: {this.MaterialMaster.Value.BatchNrManaged}" +
                $"{(this.MaterialMaster.Value.BatchNrManaged ? this.BatchNumber ?? "" : "")}");

            return this.IsValidMat;
        }
    }

    /// <summary>
    /// Wraps a scheduler partition transfer object as a BlobSerialized value whose row Id follows
    /// the object's own Id.
    /// </summary>
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class SchedulerPartition
    {
        public const string TableName = "tbschedulerpartition";

        public int Id { get; set; }
        public long Hash { get; set; }

        private MSchedulerPartition _Value;
        [BlobSerialized]
        public MSchedulerPartition Value
        {
            get { return this._Value; }
            // Assigning a partition copies its Id into this row, for example a partition with Id 5
            // gives a row Id of 5. Assigning null clears Value but leaves the previous Id in
            // place.
            set
            {
                this._Value = value;
                if (value != null)
                {
                    this.Id = this.Value.Id;
                }
            }
        }
    }

    /// <summary>
    /// Bindable service catalogue entry implementing IServiceMaster, with prices kept as text and
    /// favourite and selection state held only for the user interface.
    /// </summary>
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class ServiceMaster : BindableBase, IServiceMaster
    {
        public const string TableName = "tbservicemaster";
        public const int Version = 13;

        private int _id;

        [Column("id")]
        public int Id
        {
            get { return this._id; }
            set { this.SetProperty(ref this._id, value); }
        }

        private string _description;

        [Indexed(Name = "ServiceMaster_Description")]
        public string Description
        {
            get { return this._description; }
            set { this.SetProperty(ref this._description, value); }
        }

        private string _key;

        [Indexed(Name = "ServiceMaster_Key")]
        public string Key
        {
            get { return this._key; }
            set { this.SetProperty(ref this._key, value); }
        }

        private string _unitPrice;
        public string UnitPrice
        {
            get { return this._unitPrice; }
            set { this.SetProperty(ref this._unitPrice, value); }
        }

        [Transient]
        public double UnitPriceValue
        {
            get
            {
                // Fixing the separator to a dot makes parsing independent of the device culture
                // once commas are replaced.
                var ci = new NumberFormatInfo { NumberDecimalSeparator = "." };
                var value = Convert.ToDouble(UnitPrice?.Replace(',', '.'), ci);

                return value;
            }
        }

        private string _priceCurrency;

        public string PriceCurrency
        {
            get { return this._priceCurrency; }
            set { this.SetProperty(ref this._priceCurrency, value); }
        }

        private string _unitPrice2;
        public string UnitPrice2
        {
            get { return this._unitPrice2; }
            set { this.SetProperty(ref this._unitPrice2, value); }
        }

        private string _unitOfMeasure;
        public string UnitOfMeasure
        {
            get { return this._unitOfMeasure; }
            set { this.SetProperty(ref this._unitOfMeasure, value); }
        }

        private double _duration;
        public double Duration
        {
            get { return this._duration; }
            set { this.SetProperty(ref this._duration, value); }
        }

        private int? _quantityN;

        public int? QuantityN
        {
            get { return this._quantityN; }
            set { this.SetProperty(ref this._quantityN, value); }
        }

        private bool _active;
        public bool Active
        {
            get { return this._active; }
            set { this.SetProperty(ref this._active, value); }
        }

        private string _customerMaingroup;
        public string CustomerMaingroup
        {
            get { return this._customerMaingroup; }
            set { this.SetProperty(ref this._customerMaingroup, value); }
        }

        private string _customerGroup;
        public string CustomerGroup
        {
            get { return this._customerGroup; }
            set { this.SetProperty(ref this._customerGroup, value); }
        }

        private string _customerSubgroup;
        public string CustomerSubgroup
        {
            get { return this._customerSubgroup; }
            set { this.SetProperty(ref this._customerSubgroup, value); }
        }

        private string _type;
        public string Type
        {
            get { return this._type; }
            set { this.SetProperty(ref this._type, value); }
        }

        private string _serviceGroup;
        public string ServiceGroup
        {
            get { return this._serviceGroup; }
            set { this.SetProperty(ref this._serviceGroup, value); }
        }

        /// <summary>
        /// Setting Favourite also sets Selection to the same value, so marking a favourite selects
        /// it and unmarking deselects it.
        /// </summary>
        private bool _Favourite;
        [Transient]
        public bool Favourite
        {
            get { return this._Favourite; }
            set 
            {
                this.SetProperty(ref this._Favourite, value);
                //If favorite was selected, select item
                this.Selection = value;
            }
        }

        private bool _Selection;
        [Transient]
        public bool Selection
        {
            get { return this._Selection; }
            set { this.SetProperty(ref this._Selection, value); }
        }

        /// <summary>
        /// True for a favourite the user has since deselected. For example, Favourite set to true
        /// selects the entry; clearing Selection afterwards makes Removed true.
        /// </summary>
        [Transient]
        public bool Removed { get { return !this._Selection && this.Favourite; } }

        /// <summary>
        /// True for an entry selected without being a favourite; together with Removed it lets a
        /// caller see how the selection differs from the favourites.
        /// </summary>
        [Transient]
        public bool Added { get { return this._Selection && !this.Favourite; } }

        private int _boId;
        public int BoId { get { return this._boId; } set { this.SetProperty(ref this._boId, value); } }

        private bool _chargeable;
        public bool Chargeable { get { return this._chargeable; } set { this.SetProperty(ref this._chargeable, value); } }

        private string _addInfo1;
        /// <summary>
        /// Each AddInfoN property reads and writes its own _addInfoN field, whatever order the
        /// fields are declared in.
        /// </summary>
        public string AddInfo2 { get { return this._addInfo2; } set { this.SetProperty(ref this._addInfo2, value); } }

        private string _addInfo2;
        public string AddInfo1 { get { return this._addInfo1; } set { this.SetProperty(ref this._addInfo1, value); } }

        private string _addInfo3;
        public string AddInfo3 { get { return this._addInfo3; } set { this.SetProperty(ref this._addInfo3, value); } }

        private string _addInfo4;
        public string AddInfo4 { get { return this._addInfo4; } set { this.SetProperty(ref this._addInfo4, value); } }

        private string _addInfo5;
        public string AddInfo5 { get { return this._addInfo5; } set { this.SetProperty(ref this._addInfo5, value); } }

        private string _addInfo6;
        public string AddInfo6 { get { return this._addInfo6; } set { this.SetProperty(ref this._addInfo6, value); } }

        private string _addInfo7;
        public string AddInfo7 { get { return this._addInfo7; } set { this.SetProperty(ref this._addInfo7, value); } }

        private string _addInfo8;
        public string AddInfo8 { get { return this._addInfo8; } set { this.SetProperty(ref this._addInfo8, value); } }

        private string _addInfo9;
        public string AddInfo9 { get { return this._addInfo9; } set { this.SetProperty(ref this._addInfo9, value); } }

        public int? TaskTypeId { get; set; }

        public ServiceMaster()
        {
        }
        /// <summary>
        /// Copies every IServiceMaster member, including PriceCurrency and TaskTypeId, through the
        /// setters. A null source throws ArgumentNullException.
        /// </summary>
        public ServiceMaster(IServiceMaster sm)
        {
            if (sm == null)
                throw new ArgumentNullException("sm", "Failed to create a db entity");

            this.Id = sm.Id;
            Description = sm.Description;
            Key = sm.Key;
            UnitPrice = sm.UnitPrice;
            PriceCurrency = sm.PriceCurrency;
            UnitPrice2 = sm.UnitPrice2;
            UnitOfMeasure = sm.UnitOfMeasure;
            Duration = sm.Duration;
            Active = sm.Active;
            CustomerMaingroup = sm.CustomerMaingroup;
            CustomerGroup = sm.CustomerGroup;
            CustomerSubgroup = sm.CustomerSubgroup;
            Type = sm.Type;
            ServiceGroup = sm.ServiceGroup;
            BoId = sm.BoId;
            Chargeable = sm.Chargeable;
            AddInfo1 = sm.AddInfo1;
            AddInfo2 = sm.AddInfo2;
            AddInfo3 = sm.AddInfo3;
            AddInfo4 = sm.AddInfo4;
            AddInfo5 = sm.AddInfo5;
            AddInfo6 = sm.AddInfo6;
            AddInfo7 = sm.AddInfo7;
            AddInfo8 = sm.AddInfo8;
            AddInfo9 = sm.AddInfo9;
            TaskTypeId = sm.TaskTypeId;
        }

        /// <summary>
        /// Delegates to Assign after the same null check, so the two copy paths stay in one place.
        /// </summary>
        public ServiceMaster(ServiceMaster sm)
        {
            if (sm == null)
                throw new ArgumentNullException("sm", "Failed to create a db entity");

            this.Assign(sm);
        }

        /// <summary>
        /// Overwrites this instance from another ServiceMaster through the setters, so each value
        /// goes through SetProperty. Favourite, Selection and QuantityN keep the values they
        /// already had.
        /// </summary>
        public void Assign(ServiceMaster sm)
        {
            if (sm == null)
                throw new ArgumentNullException("sm", "Failed to create a db entity");

            this.Id = sm.Id;
            Description = sm.Description;
            Key = sm.Key;
            UnitPrice = sm.UnitPrice;
            UnitPrice2 = sm.UnitPrice2;
            UnitOfMeasure = sm.UnitOfMeasure;
            Duration = sm.Duration;
            Active = sm.Active;
            CustomerMaingroup = sm.CustomerMaingroup;
            CustomerGroup = sm.CustomerGroup;
            CustomerSubgroup = sm.CustomerSubgroup;
            Type = sm.Type;
            ServiceGroup = sm.ServiceGroup;
            BoId = sm.BoId;
            Chargeable = sm.Chargeable;
            TaskTypeId = sm.TaskTypeId;
            AddInfo1 = sm.AddInfo1;
            AddInfo2 = sm.AddInfo2;
            AddInfo3 = sm.AddInfo3;
            AddInfo4 = sm.AddInfo4;
            AddInfo5 = sm.AddInfo5;
            AddInfo6 = sm.AddInfo6;
            AddInfo7 = sm.AddInfo7;
            AddInfo8 = sm.AddInfo8;
            AddInfo9 = sm.AddInfo9;
            PriceCurrency = sm.PriceCurrency;
        }
    }
}
