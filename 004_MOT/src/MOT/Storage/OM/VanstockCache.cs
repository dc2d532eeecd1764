/*
 * A cached snapshot of a van's storage location, tagged with a hash value that the caller
 * supplies.
 */
namespace MOT.Storage.OM;

using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

[IgnoreAsBean]
[TableName(TableName)]
[AutoIncrementalId(false)]
public class VanstockCache : StorageLocation
{
    public const string TableName = "tbvscache";

    public string LicensePlateNr { get; set; }

    public string PvbNumber { get; set; }

    public int AttachedResourceId { get; set; }

    public string AttachedResourceName { get; set; }

    public int LogisticsProvider { get; set; }

    public long Hash { get; set; }

    public VanstockCache()
    {
    }

    /// <summary>
    /// After Assign runs, the plate, PVB number and resource name are copied; AttachedResourceId
    /// and LogisticsProvider stay at their defaults.
    /// </summary>
    public VanstockCache(MOT.Sql.warehousing.IVanstockCache vs, long hash)
    {
        Assign(vs);
        LicensePlateNr = vs.LicensePlateNr;
        PvbNumber = vs.PvbNumber;
        AttachedResourceName = vs.AttachedResourceName;
        Hash = hash;
    }
}
