/*
 * Inventory adjustment screen that clears RemoveCmd and puts only Cancel and Ok on the menu. Its
 * bin location list is sorted by name, and when the country preference is DE or AT, a bin named
 * Kommission comes first.
 */
using MOT;
using MOT.ViewModel.Vanstock.Old;
using System;
using MOT.Storage.OM;
using MOT.Sql.warehousing;

namespace EvveTra.ViewModel.Vanstock
{
    public class LordaTiaInventoryItemAdjustmentViewModel : MLInventoryItemAdjustmentViewModel
    {
        public LordaTiaInventoryItemAdjustmentViewModel(Inventory inventory) : base(inventory)
        {
            RemoveCmd = null;
            BinLocationsList.Sort(BinLocationComparer);
            // Sorting in place raises no notification by itself, so the change is raised here so
            // that views refresh.
            OnPropertyChanged(nameof(BinLocationsList));
        }

        private int BinLocationComparer(IBinLocation bl1, IBinLocation bl2)
        {
            // The Kommission rule applies only when the country preference is exactly "DE" or
            // "AT".
            if (MLApplication.MLInstance.Preferences.Country is "DE" or "AT")
            {
                if (bl1.Name.Equals("Kommission"))
                {
                    return -1;
                }
                else if (bl2.Name.Equals("Kommission"))
                {
                    return 1;
                }
                else
                {
                    // string.Compare without options compares with the current culture.
                    return string.Compare(bl1.Name, bl2.Name);
                }
            }
            else
            {
                return string.Compare(bl1.Name, bl2.Name);
            }
        }

        public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen xcs)
        {
            xcs.AddMenuElement(CancelCmd);
            xcs.AddMenuElement(OkCmd);
        }
    }
}
