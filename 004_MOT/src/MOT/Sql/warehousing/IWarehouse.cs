/*
 * Warehouse storage location with a street address, consumption, purchasing and shared flags, a
 * sequence number and an integer Central code.
 */
namespace MOT.Sql.warehousing
{
    public interface IWarehouse : IStorageLocation
    {
        bool ConsumptionEnabled { get; set;}
        bool PurchasingEnabled { get; set;}
        int Sequence { get; set;}
        string City { get; set;}
        int Central { get; set;}
        bool Shared { get; set;}
        string ZipCode { get; set;}
        string Street { get; set;}
        string HouseNumber { get; set;}
    }
}
