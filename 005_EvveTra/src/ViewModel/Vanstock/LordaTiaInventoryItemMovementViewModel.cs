/*
 * Inventory movement screen that sorts its bin location list with its own comparer once at
 * construction and puts only Cancel and Ok on the menu.
 */
using MOT;
using MOT.ViewModel.Vanstock.Old;
using System;
using MOT.Storage.OM;
using MOT.Sql.warehousing;

namespace EvveTra.ViewModel.Vanstock
{
    public class LordaTiaInventoryItemMovementViewModel : MLInventoryItemMovementViewModel
    {
        public LordaTiaInventoryItemMovementViewModel(Inventory inventory) : base(inventory)
        {
            // The sort runs once, here; the property change is raised by hand because sorting in
            // place raises none.
            BinLocationsList.Sort(BinLocationComparer);
            OnPropertyChanged(nameof(BinLocationsList));
        }

        private int BinLocationComparer(IBinLocation bl1, IBinLocation bl2)
        {
            // Outside country DE and AT, the comparer returns 0 for every pair; inside them, a
            // first bin named Kommission sorts ahead and other pairs compare by name.
            if (MLApplication.MLInstance.Preferences.Country is "DE" or "AT")
            {
                if (bl1.Name.Equals("Kommission"))
                {
                    return -1;
                }
                else if (bl2.Name.Equals("Kommission"))
                {
                    return -2;
                }
                else
                {
                    return string.Compare(bl1.Name, bl2.Name);
                }
            }

            return 0;
        }

        public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen xcs)
        {
            xcs.AddMenuElement(CancelCmd);
            xcs.AddMenuElement(OkCmd);
        }
    }
}
