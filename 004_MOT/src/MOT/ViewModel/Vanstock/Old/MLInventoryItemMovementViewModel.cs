/*
 * Moves a quantity of one inventory record from its current bin to another bin of the same
 * vanstock. The constructor stores the record and loads the vanstock's bin list. The Ok command
 * checks the material, the target bin and the available quantity in OnOkPre, sends a MoveMaterial
 * request in OnOkBack, and updates InventoryStorage in OnOkPost before going back. Service errors
 * are reported later by AbortInventoryMovementAsyncHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;

namespace MOT.ViewModel.Vanstock.Old
{
    public class MLInventoryItemMovementViewModel : XViewModel
    {
        private Inventory _inventoryToAdjust;
        private IBinLocation _selectedBinLocation;
        /// <summary>
        /// This is the amount taken out of the record's bin and put into the selected bin, not a
        /// signed correction.
        /// </summary>
        private int _difference;

        protected MMenuCommand OkCmd;

        protected MMenuCommand CancelCmd;

        public Inventory InventoryToAdjust
        {
            get { return _inventoryToAdjust; }
            private set => SetProperty(ref _inventoryToAdjust, value);
        }

        public int Difference
        {
            get => _difference;
            set => SetProperty(ref _difference, value);
        }

        public MLInventoryItemMovementViewModel(Inventory inventory)
        {
            InventoryToAdjust = inventory;
            // The target bin starts unselected, and OnOkPre refuses to continue until one is
            // chosen.
            Difference = 0;

            OkCmd = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"));
            OkCmd.Set(null, OnOkPre, OnOkBack, OnOkPost);

            CancelCmd =
                new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"));
            CancelCmd.Set(null, OnCancelPre);

            BinLocationsList = VanstockStorage.Instance.Vanstock.BinLocations;
        }

        private EventResult OnOkPre(MEvent ev)
        {
            if (_inventoryToAdjust == null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_MissingMaterialTitle",
                        "Missing Material"),
                    MApplication.Translate("NewInventoryItem_MissingMaterialMsg",
                        "A material must be selected"), MessageType.Info);
                return null;
            }

            // Without a target bin, OnOkBack and OnOkPost would have no destination id.
            if (_selectedBinLocation == null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("InventoryCountingView_MissingBinLocationSelection", "No Binlocation is selected"),
                    MessageType.Info);
                return null;
            }

            // The source bin must hold the quantity moved out of it.
            if (InventoryToAdjust.Quantity - Difference < 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), 
                    MApplication.Translate("NewInventoryItem_QuantityNotSetMsg", "Invalid value for quantity"), 
                    MessageType.Info);
                return null;
            }

            // For example, quantity 5 with Difference 5 leaves 0 and passes, while a Difference of
            // 6 gives -1 and is rejected above.
            return EventResult.OK(null);
        }

        /// <summary>
        /// The arguments are the material, an empty serial number, the amount, then the source and
        /// target pairs of vanstock id and bin id. The vanstock is the same on both sides. This
        /// returns OK without waiting for the reply.
        /// </summary>
        private EventResult OnOkBack(MEvent ev, EventResult param)
        {
            MLApplication.MLInstance.MonoService.MoveMaterial(new AbortInventoryMovementAsyncHandler(), _inventoryToAdjust.MaterialMasterId,
                "", Difference,
                VanstockManager.Instance.Vanstock.Id, _inventoryToAdjust.BinLocationId,
                VanstockManager.Instance.Vanstock.Id, _selectedBinLocation.Id);

            return EventResult.OK(null);
        }

        private void OnOkPost(MEvent ev, EventResult param)
        {
            // This subtracts from the source bin first, then adds the same amount to the selected
            // bin, keeping the batch number. For example, moving 2 from a bin holding 5 leaves 3
            // there and adds 2 to the target.
            InventoryStorage.Instance.UpdateQuantity(
                _inventoryToAdjust.MaterialMasterId,
                -Difference,
                "",
                _inventoryToAdjust.BinLocationId,
                false,
                null,
                _inventoryToAdjust.BatchNumber);

            InventoryStorage.Instance.UpdateQuantity(
                _inventoryToAdjust.MaterialMasterId,
                Difference,
                "",
                SelectedBinLocationId,
                false,
                null,
                _inventoryToAdjust.BatchNumber);

            XApplication.Instance.BackToPreviousScreen();
        }

        /// <summary>
        /// This returns Canceled after navigating back, so nothing is sent.
        /// </summary>
        private EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        #region BIN LOCATION MANAGEMENT

        public List<IBinLocation> BinLocationsList { get; set; }
        public IBinLocation SelectedBinLocation
        {
            get => _selectedBinLocation;
            set => SetProperty(ref _selectedBinLocation, value);
        }

        /// <summary>
        /// This looks the id up in BinLocationsList; an unknown id clears the selection.
        /// </summary>
        public int? SelectedBinLocationId
        {
            get => _selectedBinLocation?.Id;
            set => SelectedBinLocation = BinLocationsList.FirstOrDefault(bl => bl.Id == value);
        }
        #endregion

        /// <summary>
        /// Only Cancel and Ok are added to the menu, in that order.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(CancelCmd);
            xcs.AddMenuElement(OkCmd);
        }

        /// <summary>
        /// A successful reply is ignored. An error shows its message and forces an immediate
        /// synchronization without logging.
        /// </summary>
        public class AsyncResponceHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object result,
                Exception exception)
            {
                if (exception == null)
                    return;

                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error",
                        "Error"), exception.Message, MessageType.Info);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            }
        }
    }
}
