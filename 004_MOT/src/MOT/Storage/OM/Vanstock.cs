/*
 * A storage record for a van stock location, built from an IVanstock and able to turn itself back
 * into one. Assign copies the source's fields and sorts its replenishment list in place by
 * material description. Equals compares a fixed set of those fields. The source's category is
 * stored twice, as VehicleType and VehicleCategory, and bin locations are not kept here but are
 * fetched by Id on each read.
 */
namespace MOT.Storage.OM;

using global::MOT.Communication.Datatypes.Warehousing;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

[IgnoreAsBean]
[TableName(TableName)]
[AutoIncrementalId(false)]
public class Vanstock
    : StorageLocation
    , MOT.Sql.warehousing.IVanstock
    , MOT.Sql.warehousing.IVanstockCache
{
    private double? _latitude { get; set; }
    private double? _longitude { get; set; }

    public int LayoutVersion { get; set; }

    public int VehicleCategory { get; set; }

    /// <summary>
    /// Location ID of the storage location in case of return.
    /// </summary>
    public int? ReturnStorageLocationId { get; set; }

    public const string TableName = "tbvanstock";

    private string _alternativeAddress;
    private int _lastDetectedKm;
    private string _licensePlateNr;
    private string _pvbNumber;
    private int _vehicleType;

    private int? _attachedResourceId;
    private string _attachedResourceName;

    private int? _inventoryTaskId;
    private List<IReplenishmentEntry> _replenishmentList;

    public Vanstock()
    {
    }

    /// <summary>
    /// Passes the source to the base constructor first, then Assign sets the van-specific fields.
    /// </summary>
    public Vanstock(MOT.Sql.warehousing.IVanstock vanstock)
        : base(vanstock)
    {
        Assign(vanstock);
    }

    public void Assign(MOT.Sql.warehousing.IVanstock vanstock)
    {
        AlternativeAddress = vanstock.AlternativeAddress;
        LicensePlateNr = vanstock.LicensePlateNr;
        PvbNumber = vanstock.PvbNumber;
        // VehicleType takes the source's VehicleCategory, so both properties end up with the same
        // value.
        VehicleType = vanstock.VehicleCategory;
        LastDetectedKm = vanstock.LastDetectedKm;
        AttachedResourceName = vanstock.AttachedResourceName;
        AttachedResourceId = vanstock.AttachedResourceId;
        InventoryTaskId = vanstock.InventoryTaskId;

        // The sort changes the caller's list in place, and the same list instance is then held by
        // both objects; a null list stays null.
        if (vanstock.ReplenishmentList != null)
        {
            vanstock.ReplenishmentList.Sort((x, y) => x.MMaterialMaster.Description.CompareTo(y.MMaterialMaster.Description));
        }
        ReplenishmentList = vanstock.ReplenishmentList;
        this.Id = vanstock.Id;
        this.BoLogisticsProvider = vanstock.BoLogisticsProvider;
        // A van with no known position keeps null coordinates.
        Latitude = vanstock.Latitude;
        Longitude = vanstock.Longitude;
        ReturnStorageLocationId = vanstock.ReturnStorageLocationId;
        LayoutVersion = vanstock.LayoutVersion;
        VehicleCategory = vanstock.VehicleCategory;
        BoId = vanstock.BoId;
        BoName = vanstock.BoName;
        AddInfo1 = vanstock.AddInfo1;
    }

    /// <inheritdoc/>
    public override bool Equals(object ovanstock)
    {
        // Any IVanstock, including another Vanstock, takes this branch; any other implementation
        // is first copied into a new Vanstock through Assign, which also sorts its replenishment
        // list.
        MOT.Sql.warehousing.IVanstock vs = ovanstock as MOT.Sql.warehousing.IVanstock;

        if (vs != null)
            return this.Equals(vs as Vanstock ?? new Vanstock(vs));

        Vanstock mvs = ovanstock as Vanstock;

        return mvs != null && this.Equals(mvs);
    }

    /// <summary>
    /// Uses Id as the hash code.
    /// </summary>
    public override int GetHashCode()
    {
        return Id;
    }

    /// <summary>
    /// Compares the addresses, plate, PVB number, vehicle type, mileage, attached resource,
    /// inventory task and AddInfo1 by value. ReplenishmentList is compared by reference, since List
    /// does not override Equals, so equal contents in two separate lists make the vans unequal.
    /// Coordinates, Id and the other base fields are not compared.
    /// </summary>
    public bool Equals(Vanstock vanstock)
    {
        if (!string.Equals(AlternativeAddress, vanstock.AlternativeAddress))
            return false;

        if (!string.Equals(LicensePlateNr, vanstock.LicensePlateNr))
            return false;

        if (!string.Equals(PvbNumber, vanstock.PvbNumber))
            return false;

        if (!object.Equals(VehicleType, vanstock.VehicleType))
            return false;

        if (!object.Equals(LastDetectedKm, vanstock.LastDetectedKm))
            return false;

        if (!string.Equals(AttachedResourceName, vanstock.AttachedResourceName))
            return false;

        if (!object.Equals(AttachedResourceId, vanstock.AttachedResourceId))
            return false;

        if (!object.Equals(InventoryTaskId, vanstock.InventoryTaskId))
            return false;

        if (!object.Equals(ReplenishmentList, vanstock.ReplenishmentList))
            return false;

        if (!object.Equals(AddInfo1, vanstock.AddInfo1))
            return false;

        return true;
    }

    public int? InventoryTaskId
    {
        get => this._inventoryTaskId;
        set => this.SetProperty(ref this._inventoryTaskId, value);
    }

    public string AlternativeAddress
    {
        get => this._alternativeAddress;
        set => this.SetProperty(ref this._alternativeAddress, value);
    }

    public int LastDetectedKm
    {
        get => this._lastDetectedKm;
        set => this.SetProperty(ref this._lastDetectedKm, value);
    }

    public string LicensePlateNr
    {
        get => this._licensePlateNr;
        set => this.SetProperty(ref this._licensePlateNr, value);
    }

    public string PvbNumber
    {
        get => this._pvbNumber;
        set => this.SetProperty(ref this._pvbNumber, value);
    }

    public int VehicleType
    {
        get => this._vehicleType;
        set => this.SetProperty(ref this._vehicleType, value);
    }

    /// <summary>
    /// Assigned directly rather than through SetProperty, as are AttachedResourceName, Latitude,
    /// Longitude and ReplenishmentList.
    /// </summary>
    public int? AttachedResourceId
    {
        get => this._attachedResourceId;

        set
        {
            this._attachedResourceId = value;
        }
    }

    public string AttachedResourceName
    {
        get => this._attachedResourceName;

        set
        {
            this._attachedResourceName = value;
        }
    }

    public double? Latitude
    {
        get => this._latitude;
        set => this._latitude = value;
    }

    public double? Longitude
    {
        get => this._longitude;
        set => this._longitude = value;
    }

    [BlobSerialized]
    public List<IReplenishmentEntry> ReplenishmentList
    {
        get => this._replenishmentList;
        set => this._replenishmentList = value;
    }

    [Transient]
    public List<MOT.Sql.warehousing.IBinLocation> BinLocations
    {
        // Each read calls BinLocationManager.GetByStorageLocationId with this Id again, and any
        // value assigned is discarded.
        get => MOT.Managers.BinLocationManager.GetByStorageLocationId(this.Id);

        set
        {
            // No Setter for not Loosing articles info
        }
    }

    /// <summary>
    /// A plain stored value with no change notification; nothing in this class computes it.
    /// </summary>
    private long _hash;

    public long Hash
    {
        get
        {
            return this._hash;
        }

        set
        {
            this._hash = value;
        }
    }

    public string BoName { get; set; }

    /// <inheritdoc/>
    public MOT.Sql.warehousing.IVanstock ToIVanstock()
    {
        // Copies the fields into a new QrVanStock. Reading BinLocations here runs the manager
        // lookup. InventoryTaskId, AddInfo1, VehicleType and Hash are not carried over.
        return new MOT.Sql.warehousing.QrVanStock()
        {
            Id = Id,
            Active = Active,
            Address = Address,
            AlternativeAddress = AlternativeAddress,
            BoId = BoId,
            BoLogisticsProvider = BoLogisticsProvider,
            DeliveryTimeAvailable = DeliveryTimeAvailable,
            Description = Description,
            AttachedResourceId = AttachedResourceId,
            AttachedResourceName = AttachedResourceName,
            Name1 = Name1,
            ReplenishmentList = ReplenishmentList,
            SlDirection = SlDirection,
            StockRestriction = StockRestriction,
            ReturnStorageLocationId = ReturnStorageLocationId,
            BinLocations = BinLocations,
            VehicleCategory = VehicleCategory,
            LastDetectedKm = LastDetectedKm,
            Latitude = Latitude,
            LayoutVersion = LayoutVersion,
            Longitude = Longitude,
            PvbNumber = PvbNumber,
            ExternalId = ExternalId,
            LicensePlateNr = LicensePlateNr,
            BoName = BoName,
        };
    }
}
