/*
 * Abstract base for rows of "tbstoragelocation" that keeps each IStorageLocation value in a
 * private backing field. A subclass either starts empty through the parameterless constructor or
 * copies a source location through the protected constructor, which delegates to Assign. Assign
 * stays callable, so a subclass can overwrite all fields from another location later. Only the Id,
 * kouId and ExternalId setters go through SetProperty. The other setters write their field
 * directly and bypass it.
 */
using MOT.Sql.warehousing;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using Newtonsoft.Json;
using MOT.Sql.warehousing;

namespace MOT.Storage.OM
{
  [IgnoreAsBean]
  [TableName(TableName)]
  [AutoIncrementalId(false)]
  public abstract class StorageLocation : BindableBase, IStorageLocation
  {
    public const string TableName = "tbstoragelocation";

    private string _address;
    private string _description;
    private string _name1;
    private string _name2;
    private string _name3;
    private bool _active;
    private int _deliveryTimeAvailable;
    private int _boId;
    private int _boLogisticsProvider;
    private int _id;
    private string _externalId;
    private string _BOEXTERNALID;
    private bool _managed;
    private string _type;
    private int _SlDirection;
    private int _StockRestriction;
    private string _addInfo1;

    /// <summary>
    /// The source is dereferenced without a null check, so passing null fails inside Assign.
    /// </summary>
    protected StorageLocation(IStorageLocation mStorageLocation)
    {
      Assign(mStorageLocation);
    }

    /// <summary>
    /// Writes every backing field directly, bypassing SetProperty, so no property setter logic runs
    /// even for Id and ExternalId.
    /// </summary>
    protected void Assign(IStorageLocation mStorageLocation)
    {
      _id = mStorageLocation.Id;
      _address = mStorageLocation.Address;
      _externalId = mStorageLocation.ExternalId;
      _description = mStorageLocation.Description;
      _name1 = mStorageLocation.Name1;
      _name2 = mStorageLocation.Name2;
      _name3 = mStorageLocation.Name3;
      _active = mStorageLocation.Active;
      _deliveryTimeAvailable = mStorageLocation.DeliveryTimeAvailable;
      _boId = mStorageLocation.BoId;
      _boLogisticsProvider = mStorageLocation.BoLogisticsProvider;
      _managed = mStorageLocation.Managed;
      _type = mStorageLocation.Type;
      _SlDirection = mStorageLocation.SlDirection;
      _StockRestriction = mStorageLocation.StockRestriction;
      _addInfo1 = mStorageLocation.AddInfo1;
      _BOEXTERNALID = mStorageLocation.BOEXTERNALID;
    }

    protected StorageLocation()
    {
    }

    #region Interface IStorageLocation

    [Column("id")]
    public int Id
    {
      get => _id;
      set => SetProperty(ref _id, value);
    }

    /// <summary>
    /// kouId reads and writes the same _id field as Id, so setting either one changes both; the
    /// explicit nameof(kouId) passes that name to SetProperty instead of the caller's default.
    /// </summary>
    [Transient]
    public int kouId
    {
      get { return _id; }
      set { SetProperty(ref _id, value, nameof(kouId)); }
    }

    public string ExternalId
    {
      get => _externalId;
      set => SetProperty(ref _externalId, value);
    }

    /// <summary>
    /// From here on, setters assign their field directly with no SetProperty call.
    /// </summary>
    public int BoId
    {
      get => _boId;
      set => _boId = value;
    }

    public int BoLogisticsProvider
    {
      get => _boLogisticsProvider;
      set => _boLogisticsProvider = value;
    }

    public int DeliveryTimeAvailable
    {
      get => _deliveryTimeAvailable;
      set => _deliveryTimeAvailable = value;
    }

    public string Address
    {
      get => _address;
      set => _address = value;
    }

    public string Description
    {
      get => _description;
      set => _description = value;
    }

    public string Name1
    {
      get => _name1;
      set => _name1 = value;
    }

    public string Name2
    {
      get => _name2;
      set => _name2 = value;
    }

    public string Name3
    {
      get => _name3;
      set => _name3 = value;
    }

    public bool Active
    {
      get => _active;
      set => _active = value;
    }

    public bool Managed
    {
      get => _managed;
      set => _managed = value;
    }

    public string Type
    {
      get => _type;
      set => _type = value;
    }

    public int SlDirection
    {
      get { return _SlDirection; }
      set { _SlDirection = value; }
    }

    public int StockRestriction
    {
      get { return _StockRestriction; }
      set { _StockRestriction = value; }
    }

    public string AddInfo1
    {
      get { return _addInfo1; }
      set { _addInfo1 = value; }
    }

    /// <summary>
    /// BOEXTERNALID is filled from the source by Assign like the other members.
    /// </summary>
    public string BOEXTERNALID
    {
      get { return _BOEXTERNALID; }
      set { _BOEXTERNALID = value; }
    }
    #endregion
  }
}
