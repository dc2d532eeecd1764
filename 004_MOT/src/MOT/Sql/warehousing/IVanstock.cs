/*
 * Van storage location that combines IStorageLocation with vehicle data from IVanstockCache. It
 * adds an alternative address, layout version, bin locations, replenishment list, owner name,
 * inventory task and return location.
 */
namespace MOT.Sql.warehousing
{
    using MOT.Communication.Datatypes.Warehousing;
    using MOT.Communication.Datatypes.Warehousing.Materials;
    using System.Collections.Generic;

    public interface IVanstock : IStorageLocation, IVanstockCache
    {
        int Id { get; set; }

        string AlternativeAddress { get; set; }

        int LayoutVersion { get; set; }

        int? InventoryTaskId { get; set; }

        List<IBinLocation> BinLocations { get; set; }
        List<IReplenishmentEntry> ReplenishmentList { get; set; }

        /// <summary>
        /// Latitude and Longitude are nullable, so a van can have no recorded position.
        /// </summary>
        double? Latitude { get; set; }
        double? Longitude { get; set; }

        string BoName { get; set; }

        int? ReturnStorageLocationId { get; set; }
    }
}
