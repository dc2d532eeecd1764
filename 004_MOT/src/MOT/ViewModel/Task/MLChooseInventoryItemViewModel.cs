/*
 * Lets the user pick one inventory item from a given list. The choice is passed back to the caller
 * through the InventorySelectedHandler it supplied, so this view model has no logic of its own and
 * adds no menu commands.
 */
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.UIXView.KOBinding;
using MOT.Storage.OM;
using EvviRel.AppBase.X;

namespace MOT.ViewModel.Task
{
    public class MLChooseInventoryItemViewModel : XViewModel
    {
        public IEnumerable< Inventory > Inventories { get; private set; }

        public MLChooseInventoryItemViewModel(IEnumerable< Inventory > inventories, InventorySelectedHandler handler)
        {
            Inventories = inventories;
			_handler = handler;
        }

        public void SelectInventory(int id)
        {
            // Passes only the id to the caller's handler; the list is not checked for a matching
            // item.
            _handler(id);
        }

        
        private InventorySelectedHandler _handler;

	    public override void AssignMenuCommands(XScreen xcs)
	    {
	    }
    }
}
