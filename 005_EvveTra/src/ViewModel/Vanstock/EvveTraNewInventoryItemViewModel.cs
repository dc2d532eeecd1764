/*
 * New inventory item screen with the scan command hidden.
 */
using MOT.ViewModel.Vanstock.Old;
namespace EvveTra.ViewModel.Vanstock
{
    public class EvveTraNewInventoryItemViewModel : MLNewInventoryItemViewModel
    {
        public EvveTraNewInventoryItemViewModel()
        {
            IsShowScanCommand = false;
        }
    }
}
