/*
 * Adds vehicle data to a storage location: attached resource, last detected km, licence plate,
 * PvbNumber and vehicle category.
 */
namespace MOT.Sql.warehousing
{
    public interface IVanstockCache : IStorageLocation
    {
        int? AttachedResourceId { get; set; }
        string AttachedResourceName { get; set; }
        int LastDetectedKm { get; set; }
        string LicensePlateNr { get; set; }
        string PvbNumber { get; set; }
        int VehicleCategory { get; set; }
    }
}
