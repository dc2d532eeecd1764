/*
 * Inventory entry holding a quantity of one material, given both as MaterialMasterId and as an
 * IMaterialMaster. It also holds an optional bin location and serial, batch, tag and external
 * numbers.
 */
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Sql.warehousing
{
    public interface IInventory
    {
        string BatchNumber { get; set;}
        int? BinLocationId { get; set;}
        string ExternalId { get; set;}
        int Id { get; set;}
        IMaterialMaster MaterialMaster { get; set;}
        int MaterialMasterId { get; set;}
        int Quantity { get; set;}
        string SerialNumber { get; set;}
        int SplitValue { get; set;}
        string TagNumber { get; set;}
    }
}
