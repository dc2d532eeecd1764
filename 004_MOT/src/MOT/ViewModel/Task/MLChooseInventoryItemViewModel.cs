using ch.evvirel.mlogistics.core.Controller.Control;
using ch.evvirel.mlogistics.core.Service;
using ch.evvirel.mlogistics.core.X;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.Native.TableService.Query;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.HTML.Field;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using ch.evvirel.mlogistics.evvirel;
using ch.evvirel.logos.x;
using EvviRel.AppBase.UIXView.KOBinding;
using MOT.Storage.OM;
using EvviRel.AppBase.X;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// Lets the user pick one inventory entry; the choice goes to the handler passed in.
    /// </summary>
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
            // Only the id is passed on; the handler looks up the inventory itself.
            _handler(id);
        }

        
        private InventorySelectedHandler _handler;

	    /// <summary>
	    /// Adds no menu commands, so selection happens only through SelectInventory.
	    /// </summary>
	    public override void AssignMenuCommands(XScreen xcs)
	    {
	    }
    }
}
