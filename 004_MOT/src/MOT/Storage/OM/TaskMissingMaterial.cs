/*
 * Records a material that a task lacks, as a row of "tbtaskmissingmaterial" with an
 * auto-incremental id. It converts from and to the MTaskMissingMaterial transfer type, and it has
 * a copy constructor. Public setters go through SetProperty. The constructors write backing fields
 * directly. MaterialMasterId carries a foreign key to the material-master table, while
 * MaterialMaster itself is a transient reference that this class never fills on its own.
 */
using System;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;
using MOT.Sql.warehousing;
using MOT.Communication.Datatypes.Warehousing;

namespace MOT.Storage.OM
{
  [IgnoreAsBean]
  [TableName(TableName)]
  [AutoIncrementalId(true)]
  public class TaskMissingMaterial : BindableBase
  {
    public const string TableName = "tbtaskmissingmaterial";

    private int _id;
    private int _quantity;
    private int _taskId;
    private int _materialMasterId;
    private int _deliverySl;
    private string _remark;
    private string _altDescription;
    private string _addInfo1;
    private string _addInfo2;
    private string _addInfo3;
    private string _addInfo4;
    private string _addInfo5;
    /// <summary>
    /// Starts as a new instance so a default-constructed object has non-null info; the
    /// MTaskMissingMaterial constructor replaces it with m.Info, which may be null.
    /// </summary>
    private MTaskMaterialInfo _customInfo = new MTaskMaterialInfo();

    public const int Version = 13;
    public TaskMissingMaterial()
    {
    }

    /// <summary>
    /// Copies fields directly rather than through setters; MaterialMaster and the custom info are
    /// shared by reference with the source, not duplicated.
    /// </summary>
    public TaskMissingMaterial(TaskMissingMaterial m)
    {
      _addInfo1 = m._addInfo1;
      _addInfo2 = m._addInfo2;
      _addInfo3 = m._addInfo3;
      _addInfo4 = m._addInfo4;
      _addInfo5 = m._addInfo5;
      _altDescription = m._altDescription;
      _deliverySl = m._deliverySl;
      _id = m._id;
      MaterialMaster = m.MaterialMaster;
      _materialMasterId = m._materialMasterId;
      _quantity = m._quantity;
      _remark = m._remark;
      _taskId = m._taskId;
      _customInfo = m._customInfo;
    }

    /// <summary>
    /// Id is not copied and stays 0, and MaterialMaster stays null; a null argument fails on the
    /// first member access.
    /// </summary>
    public TaskMissingMaterial(MTaskMissingMaterial m)
    {
      _addInfo1 = m.AddInfo1;
      _addInfo2 = m.AddInfo2;
      _addInfo3 = m.AddInfo3;
      _addInfo4 = m.AddInfo4;
      _addInfo5 = m.AddInfo5;
      _altDescription = m.AltDescription;
      _deliverySl = m.DeliverySl;
      _materialMasterId = m.MaterialMasterId;
      _quantity = m.Quantity;
      _remark = m.Remark;
      _taskId = m.TaskId;
      _customInfo = m.Info;
    }

    /// <summary>
    /// Inverse of the MTaskMissingMaterial constructor: the same fields go back, while Id and
    /// MaterialMaster are left out, and Info shares the _customInfo reference.
    /// </summary>
    public MTaskMissingMaterial ToMTaskMissingMateriall()
    {
      return new MTaskMissingMaterial
      {
        TaskId = _taskId,
        MaterialMasterId = _materialMasterId,
        Quantity = _quantity,
        DeliverySl = _deliverySl,
        Remark = _remark,
        AltDescription = _altDescription,
        AddInfo1 = _addInfo1,
        AddInfo2 = _addInfo2,
        AddInfo3 = _addInfo3,
        AddInfo4 = _addInfo4,
        AddInfo5 = _addInfo5,
        Info = _customInfo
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
      set => SetProperty(ref _quantity, value);
    }

    public int TaskId
    {
      get => _taskId;
      set => SetProperty(ref _taskId, value);
    }

    public int DeliverySl
    {
      get => _deliverySl;
      set => SetProperty(ref _deliverySl, value);
    }

    public string Remark
    {
      get => _remark;
      set => SetProperty(ref _remark, value);
    }

    public string AltDescription
    {
      get => _altDescription;
      set => SetProperty(ref _altDescription, value);
    }

    public string AddInfo1
    {
      get => _addInfo1;
      set => SetProperty(ref _addInfo1, value);
    }

    public string AddInfo2
    {
      get => _addInfo2;
      set => SetProperty(ref _addInfo2, value);
    }

    public string AddInfo3
    {
      get => _addInfo3;
      set => SetProperty(ref _addInfo3, value);
    }

    public string AddInfo4
    {
      get => _addInfo4;
      set => SetProperty(ref _addInfo4, value);
    }

    public string AddInfo5
    {
      get => _addInfo5;
      set => SetProperty(ref _addInfo5, value);
    }

    [BlobSerialized]
    public MTaskMaterialInfo CustomInfo
    {
      get { return _customInfo; }
      set { SetProperty(ref _customInfo, value); }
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
    /// <summary>
    /// Plain auto-property with no lookup: it is null until someone assigns it.
    /// </summary>
    [Transient]
    public MaterialMaster MaterialMaster { get; set; }

  }
}
