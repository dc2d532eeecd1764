/*
 * Common base for storage locations. IWarehouse and IVanstockCache extend it directly, and
 * IVanstock extends it through IVanstockCache. It carries identity, three name lines, address,
 * type, the active and managed flags, owner fields, delivery time, and direction and restriction
 * codes.
 */
namespace MOT.Sql.warehousing
{
    public interface IStorageLocation
    {
        bool Active { get; set;}
        string Address { get; set;}
        int BoId { get; set;}
        string BOEXTERNALID { get; set;}
        int BoLogisticsProvider { get; set;}
        int DeliveryTimeAvailable { get; set;}
        string Description { get; set;}
        string ExternalId { get; set;}
        int Id { get; set;}
        bool Managed { get; set;}
        string Name1 { get; set;}
        string Name2 { get; set;}
        string Name3 { get; set;}
        string Type { get; set; }
        // Only valid for warehouses
        int SlDirection { get; set;}
        // 0: No; 1: Customer; 2: SE; 3: Both; 4: Resource-specific
        int StockRestriction { get;set; }
        string AddInfo1 { get; set;}
    }
}
