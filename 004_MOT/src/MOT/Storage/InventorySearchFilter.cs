/*
 * Carries inventory search criteria: filter text, a search type and an optional bin location id.
 */
namespace MOT.Storage
{
    public class InventorySearchFilter
    {
		public string Filter { get; set; }
		public InventorySearchFilterType InventorySearchFilterType { get; set; }

		public int? BinlocationId { get; set; }

		public InventorySearchFilter()
        {

        }
    }
}
