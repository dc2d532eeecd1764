/*
 * Handler signature that receives a source object and a BarcodeEvent.
 */
namespace MOT.ViewModel.InventoryCounting
{
    public delegate void InventoryCountingNotification(object source, BarcodeEvent e);
}
