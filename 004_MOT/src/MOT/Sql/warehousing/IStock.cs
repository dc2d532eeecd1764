/*
 * Stock entry for a material at a storage location, with total quantity, nullable free quantity,
 * position, stock type, serial number, comment and fixed place layout.
 */
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Sql.warehousing
{
    public interface IStock
    {
        string Comment { get; set; }
        string FixedPlaceLayout { get; set; }
        int? FreeQuantity { get; set; }
        int Id { get; set; }
        /// <summary>
        /// The material is set both as an id and as an object; this interface does not keep the two
        /// in step.
        /// </summary>
        int MaterialMasterId { get; set; }
        IMaterialMaster MaterialMaster { get; set; }
        IMaterialPosition Position { get; set; }
        int Quantity { get; set; }
        string SerialNumber { get; set; }
        IStockType StockType { get; set; }
        int StorageLocationId { get; set; }
    }
}
