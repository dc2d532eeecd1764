/*
 * Represents a material used on a task, stored as a row of "tbusedmaterial" with an
 * auto-incremental id. Instances come from a stock item, from the MUsedMaterial or
 * MTaskUsedMaterial transfer types, or from another UsedMaterial, and ToMUsedMaterial converts
 * back. MaterialMaster is resolved lazily through the application-wide MaterialMasterManager and
 * cached. A single optional callback fires when Quantity actually changes. Stock type, info and
 * position are kept as blobs.
 */
using System.Text;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.warehousing;

namespace MOT.Storage.OM
{
  [IgnoreAsBean]
  [TableName(TableName)]
  [AutoIncrementalId(true)]
  public class UsedMaterial : BindableBase
  {
    public const string TableName = "tbusedmaterial";

    private int _id;
    private int _quantity;
    private string _serialNumber;
    private int _taskId;
    private int _materialMasterId;
    private int? _storageLocationId;
    private IStockType _stockType;
    private MUsedMaterialInfo _usedMaterialInfo;
    private string _remark;
    private string _container;
    private string _batchNumber;
    private string _locationName;
    private IMaterialPosition _position;
    private MaterialMaster _materialMaster;
    /// <summary>
    /// Only one callback is held; SetOnQuantityChange replaces it, and the copy constructor passes
    /// it on to the copy.
    /// </summary>
    private OnChange _onQuantityChange;
    private string _binLocationKey;
    private int? _binLocationId;
    private bool _replenishment;
    private bool _readOnly;
    private int? _splitValue;
    private int? _ownership;
    private string _Cat1;
    private string _Cat2;
    private string _Cat3;
    private string _Cat4;


    public delegate void OnChange(UsedMaterial usedMaterial);

    /// <summary>
    /// Passing null turns the notification off.
    /// </summary>
    public void SetOnQuantityChange(OnChange onQuantityChange)
    {
      _onQuantityChange = onQuantityChange;
    }

    /// <summary>
    /// Only this constructor guarantees non-null UsedMaterialInfo and StockType; the others take
    /// whatever their source provides or leave them null.
    /// </summary>
    public UsedMaterial()
    {
      UsedMaterialInfo = new MUsedMaterialInfo();
      StockType = new MStockType();
    }

    /// <summary>
    /// Builds a line for a single stock item, so Quantity is fixed at 1; stock.MaterialMaster must
    /// be non-null, and its master record is looked up eagerly rather than on first access.
    /// </summary>
    public UsedMaterial(IStock stock, int storagelocationId, int taskId)
    {
      MaterialMasterId = stock.MaterialMaster.Id;
      MaterialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(stock.MaterialMaster.Id);
      SerialNumber = stock.SerialNumber;
      Quantity = 1;
      StockType = MStockType.CopyFrom(stock.StockType); // used, defective or returned

      StorageLocationId = storagelocationId;
      TaskId = taskId;
    }
    /// <summary>
    /// Task and material ids go straight into their fields; Id stays 0, Position is cleared, and
    /// StockType refers to the same object as mum.StockType.
    /// </summary>
    public UsedMaterial(MUsedMaterial mum)
    {
      _taskId = mum.TaskId;
      _materialMasterId = mum.MaterialMasterId;
      Quantity = mum.Quantity;
      SerialNumber = mum.SerialNumber;
      StorageLocationId = mum.StorageLocationId;
      StockType = mum.StockType;
      UsedMaterialInfo = new MUsedMaterialInfo(mum);
      Remark = mum.Remark;
      Position = null;
      BinLocationKey = mum.BinLocationKey;
      BinLocationId = mum.BinLocationId;
      Replenishment = mum.Replenishment;
      ReadOnly = mum.ReadOnly;
      Container = mum.Container;
      BatchNumber = mum.BatchNumber;
      SplitValue = mum.SplitValue;
      Ownership = mum.Ownership;
      LocationName = mum.LocationName;
      Cat1 = mum.Cat1;
      Cat2 = mum.Cat2;
      Cat3 = mum.Cat3;
      Cat4 = mum.Cat4;
    }

    /// <summary>
    /// Builds a detached MaterialMaster holding only the key, description and unit of measure
    /// instead of looking it up. StorageLocationId, StockType, UsedMaterialInfo and Cat4 stay null,
    /// and Remark is set to an empty string.
    /// </summary>
    public UsedMaterial(MTaskUsedMaterial taskum)
    {
      _taskId = taskum.TaskId;
      _materialMasterId = taskum.MaterialMaster.Id;
      Quantity = taskum.Quantity;
      SerialNumber = taskum.SerialNumber;
      Remark = "";
      SplitValue = taskum.SplitValue;
      Ownership = taskum.Ownership;

      MaterialMaster = new MaterialMaster();
      MaterialMaster.MaterialKey = taskum.MaterialMaster.MaterialKey;
      SerialNumber = taskum.SerialNumber;
      MaterialMaster.Description = taskum.MaterialMaster.Description;
      MaterialMaster.Value = new MMaterialMaster();
      MaterialMaster.Value.UnitOfMeasure = taskum.MaterialMaster.UnitOfMeasure;
      Cat1 = taskum.Cat1;
      Cat2 = taskum.Cat2;
      Cat3 = taskum.Cat3;
    }

    /// <summary>
    /// Shallow copy: MaterialMaster, StockType, UsedMaterialInfo and Position are shared by
    /// reference. Reading um.MaterialMaster may trigger a lookup on the source. The callback is
    /// copied after Quantity is set, so the copy does not fire it during construction.
    /// </summary>
    public UsedMaterial(UsedMaterial um)
    {
      Id = um.Id;
      Quantity = um.Quantity;
      SerialNumber = um.SerialNumber;
      TaskId = um.TaskId;
      MaterialMasterId = um.MaterialMasterId;
      MaterialMaster = um.MaterialMaster;
      StorageLocationId = um.StorageLocationId;
      StockType = um.StockType;
      UsedMaterialInfo = um.UsedMaterialInfo;
      Remark = um.Remark;
      Position = um.Position;
      Container = um.Container;
      _onQuantityChange = um._onQuantityChange;
      BinLocationKey = um.BinLocationKey;
      BinLocationId = um.BinLocationId;
      Replenishment = um.Replenishment;
      ReadOnly = um.ReadOnly;

      BatchNumber = um.BatchNumber;
      SplitValue = um.SplitValue;
      Ownership = um.Ownership;
      LocationName = um.LocationName;
      Cat1 = um.Cat1;
      Cat2 = um.Cat2;
      Cat3 = um.Cat3;
      Cat4 = um.Cat4;
    }

    /// <summary>
    /// Reads backing fields directly, so no material-master lookup happens. Id, MaterialMaster and
    /// Position are not carried over, the stock type goes through MStockType.CopyFrom, and a null
    /// info yields a null UsedMaterialInfo.
    /// </summary>
    public MUsedMaterial ToMUsedMaterial()
    {
      return new MUsedMaterial
      {
        TaskId = _taskId,
        MaterialMasterId = _materialMasterId,
        Quantity = _quantity,
        StockType = MStockType.CopyFrom(_stockType),
        SerialNumber = _serialNumber,
        StorageLocationId = _storageLocationId,
        Remark = _remark,
        BinLocationKey = _binLocationKey,
        BinLocationId = _binLocationId,
        Replenishment = _replenishment,
        ReadOnly = _readOnly,
        UsedMaterialInfo = _usedMaterialInfo?.ToMUsedMaterialInfo(),
        Container = _container,
        BatchNumber = _batchNumber,
        SplitValue = _splitValue,
        Ownership = _ownership,
        LocationName = _locationName,
        Cat1 = _Cat1,
        Cat2 = _Cat2,
        Cat3 = _Cat3,
        Cat4 = _Cat4
      };
    }

    public int Id
    {
      get => _id;
      set => SetProperty(ref _id, value);
    }

    public int Quantity
    {
      get => _quantity;
      set
      {
        // The comparison must happen before SetProperty, which makes the field equal to value.
        // Going from 3 to 3 fires nothing, while going from 3 to 5 fires the callback after
        // Quantity already reads 5.
        var b = _quantity != value;
        SetProperty(ref _quantity, value);
        if (_onQuantityChange != null && b)
          _onQuantityChange(this);
      }
    }

    public string SerialNumber
    {
      get => _serialNumber;
      set => SetProperty(ref _serialNumber, value);
    }

    public int TaskId
    {
      get => _taskId;
      set => SetProperty(ref _taskId, value);
    }

    public int? StorageLocationId
    {
      get => _storageLocationId;
      set => SetProperty(ref _storageLocationId, value);
    }

    public string Cat1
    {
      get => _Cat1;
      set => SetProperty(ref _Cat1, value);
    }

    public string Cat2
    {
      get => _Cat2;
      set => SetProperty(ref _Cat2, value);
    }

    public string Cat3
    {
      get { return _Cat3; }
      set { SetProperty(ref _Cat3, value); }
    }

    public string Cat4
    {
      get { return _Cat4; }
      set { SetProperty(ref _Cat4, value); }
    }

    [BlobSerialized]
    public IStockType StockType
    {
      get => _stockType;
      set => SetProperty(ref _stockType, value);
    }

    /// <summary>
    /// Ties this column to Id in matmastdb.tbmaterialmaster and names MaterialMaster as the
    /// property for the related row.
    /// </summary>
    [ForeignKey("matmastdb.tbmaterialmaster", "Id", "MaterialMaster", false)]
    public int MaterialMasterId
    {
      get => _materialMasterId;
      set => SetProperty(ref _materialMasterId, value);
    }

    [Transient]
    public MaterialMaster MaterialMaster
    {
      get
      {
        // A lookup runs only when nothing is cached or the cached record has a negative Id, and
        // only if MaterialMasterId is positive. A null lookup result is retried on the next
        // access. With MaterialMasterId 0 the cached value, possibly null, is returned as is.
        if (_materialMaster == null || _materialMaster.Id < 0)
          if (MaterialMasterId > 0)
            _materialMaster =
              MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(MaterialMasterId);

        return _materialMaster;
      }
      // Assigning a master does not update MaterialMasterId, so the two can disagree.
      set => SetProperty(ref _materialMaster, value);
    }

    [BlobSerialized]
    public MUsedMaterialInfo UsedMaterialInfo
    {
      get => _usedMaterialInfo;
      set => SetProperty(ref _usedMaterialInfo, value);
    }

    public string Remark
    {
      get => _remark;
      set => SetProperty(ref _remark, value);
    }

    [BlobSerialized]
    public IMaterialPosition Position
    {
      get => _position;
      set => SetProperty(ref _position, value);
    }
    
    public string BinLocationKey
    {
      get => _binLocationKey;
      set => SetProperty(ref _binLocationKey, value);
    }
    public int? BinLocationId
    {
      get => _binLocationId;
      set => SetProperty(ref _binLocationId, value);
    }

    public bool Replenishment
    {
      get => _replenishment;
      set => SetProperty(ref _replenishment, value);
    }

    public bool ReadOnly
    {
      get => _readOnly;
      set => SetProperty(ref _readOnly, value);
    }

    /// <summary>
    ///   Represents parent node name if node is serialized
    /// </summary>
    public string Container
    {
      get => _container;
      set => SetProperty(ref _container, value);
    }

    public string BatchNumber
    {
      get => _batchNumber;
      set => SetProperty(ref _batchNumber, value);
    }

    public string LocationName
    {
      get => _locationName;
      set => SetProperty(ref _locationName, value);
    }

    public int? SplitValue
    {
      get => _splitValue;
      set => SetProperty(ref _splitValue, value);
    }

    public int? Ownership
    {
      get => _ownership;
      set => SetProperty(ref _ownership, value);
    }

    [Transient]
    public string MaterialKey
    {
      get
      {
        // Reading MaterialMaster here may trigger the lookup; without a master the result is an
        // empty string, never null.
        if (MaterialMaster == null)
          return "";
        return MaterialMaster.MaterialKey;
      }
    }

    [Transient]
    public string Description
    {
      get
      {
        // Same rule as MaterialKey: an empty string when no master can be found.
        if (MaterialMaster == null)
          return "";
        return MaterialMaster.Description;
      }
    }

    /// <summary>
    /// Not cached: every read calls the logistics manager again.
    /// </summary>
    [Transient]
    public bool IsValid => MLApplication.MLInstance.LogisticsManager.ValidateUsedMaterial(this);

    /// <summary>
    /// Short identifying summary, for example "TaskId=7 MatMastId=12 SerialNr=AB1 Qty=2"; a null
    /// serial number appends nothing.
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append("TaskId=").Append(TaskId);
      sb.Append(" MatMastId=").Append(MaterialMasterId);
      sb.Append(" SerialNr=").Append(SerialNumber);
      sb.Append(" Qty=").Append(Quantity);

      return sb.ToString();
    }
  }
}
