/*
 * A storage record for a warehouse location. It adds to StorageLocation flags for purchasing,
 * consumption and sharing, a sequence number, a Central value and a postal address. It is built
 * either empty or from an IWarehouse, and every property setter writes through SetProperty.
 */
namespace MOT.Storage.OM;

using MOT.Sql.warehousing;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

[IgnoreAsBean]
[TableName(TableName)]
[AutoIncrementalId(false)]
public class Warehouse : StorageLocation
{
    public const string TableName = "tbwarehouse";

    /// <summary>
    /// Backing fields for the SetProperty properties below; the IWarehouse constructor fills them
    /// directly.
    /// </summary>
    private bool _purchasingEnabled;
    private bool _consumptionEnabled;
    private bool _shared;
    private int _sequence;
    private string _city;
    private int _central;
    private string _houseNumber;
    private string _street;
    private string _zipCode;

    public Warehouse()
    {

    }

    /// <summary>
    /// Writes the backing fields directly rather than through the properties, so no SetProperty
    /// calls happen while copying; the base constructor receives the same source.
    /// </summary>
    public Warehouse(IWarehouse mWarehouse)
        : base(mWarehouse)
    {
        this._purchasingEnabled = mWarehouse.PurchasingEnabled;
        this._consumptionEnabled = mWarehouse.ConsumptionEnabled;
        this._sequence = mWarehouse.Sequence;
        this._city = mWarehouse.City;
        this._central = mWarehouse.Central;
        this._shared = mWarehouse.Shared;
        this._street = mWarehouse.Street;
        this._houseNumber = mWarehouse.HouseNumber;
        this._zipCode = mWarehouse.ZipCode;
    }

    public bool PurchasingEnabled
    {
        get => this._purchasingEnabled;
        set => this.SetProperty(ref this._purchasingEnabled, value);
    }

    public bool ConsumptionEnabled
    {
        get => this._consumptionEnabled;
        set => this.SetProperty(ref this._consumptionEnabled, value);
    }

    public bool Shared
    {
        get => this._shared;
        set => this.SetProperty(ref this._shared, value);
    }

    public int Sequence
    {
        get => this._sequence;
        set => this.SetProperty(ref this._sequence, value);
    }

    public string City
    {
        get => this._city;
        set => this.SetProperty(ref this._city, value);
    }

    public int Central
    {
        get => this._central;
        set => this.SetProperty(ref this._central, value);
    }

    public string Street
    {
        get => this._street;
        set => this.SetProperty(ref this._street, value);
    }

    public string HouseNumber
    {
        get => this._houseNumber;
        set => this.SetProperty(ref this._houseNumber, value);
    }

    public string ZipCode
    {
        get => this._zipCode;
        set => this.SetProperty(ref this._zipCode, value);
    }
}
