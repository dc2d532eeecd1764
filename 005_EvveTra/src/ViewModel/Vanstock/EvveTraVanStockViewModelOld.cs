/*
 * Van stock screen that shows bin locations and prices.
 */
using MOT.ViewModel.Vanstock.Old;
namespace EvveTra.ViewModel.Vanstock
{
    public class EvveTraVanStockViewModelOld : MlVanstockViewModelOld
    {
        public EvveTraVanStockViewModelOld()
        {
            IsShowBinLoc = true;
            IsShowPrice = true;
        }
    }
}
