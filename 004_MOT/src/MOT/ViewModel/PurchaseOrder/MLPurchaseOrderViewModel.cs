/*
 * Backs the purchase order screen. It exposes a warehouse list and the split values, and saves the
 * order through PurchaseOrderManager whenever the warehouse or any order line changes. It builds
 * three menu commands: create line, finish and discard. Create opens a material search screen with
 * a quantity check and adds the chosen line. Finish validates the warehouse and split values, asks
 * for confirmation, then closes the order on the server. Discard confirms, then removes the order,
 * calling the server only for orders that are not new. Menu visibility is recomputed after every
 * line change, and Dispose detaches the line handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.PurchaseOrder;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.PurchaseOrder
{
    public class MLPurchaseOrderViewModel : XViewModel
    {
        protected readonly MMenuCommand _discardCmd;
        protected readonly MMenuCommand _finishCmd;
        protected readonly MMenuCommand _createNewLineCmd;
        /// <summary>
        /// Holds the Code string of an entry in Warehouses, which is the warehouse id as text.
        /// </summary>
        private string _selectedWarehouseId;
        public const string StackMark = "/logistics/purchaseOrders/PurchaseOrderView.html";
        public MPurchaseOrder PurchaseOrder { get; private set; }
        public List<MLOVEntry> Warehouses { get; private set; }
        public List<MLOVEntry> ValidSplitValues { get; }

        public string SelectedWarehouseId
        {
            get { return _selectedWarehouseId; }
            set
            {
                _selectedWarehouseId = value;
                // A null or empty value maps to -1, which OnFinishPre treats as no warehouse
                // chosen. A non-numeric string makes int.Parse throw before anything is saved.
                PurchaseOrder.WareHouseId = string.IsNullOrEmpty(_selectedWarehouseId) ? -1 : int.Parse(_selectedWarehouseId);
                PurchaseOrder.OnPropertyChanged("WarehouseName");

                // Saves on every assignment, including the one the constructor makes.
                PurchaseOrderManager.UpdatePurchaseOrder(PurchaseOrder, false);
            }
        }

        /// <summary>
        /// With handleWarehouse false, Warehouses stays null and the warehouse id is neither read
        /// nor saved here.
        /// </summary>
        public MLPurchaseOrderViewModel(MPurchaseOrder po, bool handleWarehouse = true)
        {
            PurchaseOrder = po;

            _discardCmd = new MMenuCommand(MApplication.GuiTranslate("PurchaseOrderView_Discard", "Discard"))
                { OnEvent = new MEventHandler(OnDiscardPre), Visible = true };
            _discardCmd.MenuIndex = 5030;

            _finishCmd = new MMenuCommand(MApplication.GuiTranslate("PurchaseOrderView_Finish", "Finish"))
                { OnEvent = new MEventHandler(OnFinishPre) };
            _finishCmd.MenuIndex = 5020;

            _createNewLineCmd = new MMenuCommand(MApplication.GuiTranslate("PurchaseOrderView_CreateLine", "Create"))
            {
                OnEvent = new MEventHandler(null, OnCreateNewLineBack, OnCreateNewLinePost)
            };
            _createNewLineCmd.MenuIndex = 5010;

            if (handleWarehouse)
            {
                Warehouses = FillWarehouseLov();
                // Going through the property round-trips the current id, for example -1 becomes
                // "-1" and then -1 again. This also triggers a save.
                SelectedWarehouseId = PurchaseOrder.WareHouseId.ToString();
                // The setter raises no change notification for SelectedWarehouseId itself, so it
                // is raised here.
                OnPropertyChanged("SelectedWarehouseId");
            }

            ValidSplitValues = MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "SPLIT_VALUE",
                new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));

            // Lines already on the order are hooked here. Lines created later are hooked in
            // OnCreateNewLinePost, and Dispose unhooks them.
            foreach (var pol in PurchaseOrder.PurchaseOrderLines)
            {
                pol.PropertyChanged += UpdatePurchaseOrder;
            }

            // This runs last because it sets Visible on commands built above and reads the line
            // list.
            UpdateMenuStatus();
        }

        protected virtual List<MLOVEntry> FillWarehouseLov()
        {
            // Code is the numeric id, so SelectedWarehouseId can parse it back. Entries are sorted
            // by their display text, which is the ExternalId.
            return WarehouseCacheStorage.GetWarehouses(null)
                .Select(w => new MLOVEntry()
                {
                    Code = w.Id.ToString(),
                    Text = w.ExternalId
                })
                .OrderBy(x => x.Text)
                .ToList();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Only lines still in the order at dispose time are detached.
            foreach (var pol in PurchaseOrder.PurchaseOrderLines)
            {
                pol.PropertyChanged -= UpdatePurchaseOrder;
            }
        }

        protected void UpdatePurchaseOrder(object s, PropertyChangedEventArgs e)
        {
            // Any property change on any line saves the whole order, which is why the same handler
            // serves every line.
            PurchaseOrderManager.UpdatePurchaseOrder(PurchaseOrder, true);
        }

        public virtual void UpdateMenuStatus()
        {
            _createNewLineCmd.Visible = IsCreateNewLineVisible();
            // Finish appears only for a new order with at least one line. A new order with no
            // lines keeps it hidden.
            _finishCmd.Visible = PurchaseOrder.IsNew && PurchaseOrder.PurchaseOrderLines.Any();
        }

        protected virtual bool IsCreateNewLineVisible()
        {
            return PurchaseOrder.IsNew;
        }

        /// <summary>
        /// Every line with this id is removed from memory and then from the manager. The menu is
        /// refreshed so Finish hides once the last line is gone.
        /// </summary>
        public virtual void RemoveLine(int id)
        {
            PurchaseOrder.PurchaseOrderLines.RemoveAll(pol => pol.Id == id);
            PurchaseOrderManager.RemovePurchaseOrderLine(id);
            UpdateMenuStatus();
        }

        protected virtual void ConfigureMaterialMasterSearchViewModel(IMaterialMasterSearchViewModel vm)
        { }

        /// <summary>
        /// The view model returned as the result value is what OnCreateNewLinePost casts back.
        /// </summary>
        protected virtual EventResult OnCreateNewLineBack(MEvent ev, EventResult param)
        {
            IMaterialMasterSearchViewModel vm = _createMaterialMasterSearchVM();
            ConfigureMaterialMasterSearchViewModel(vm);
            return EventResult.OK(vm);
        }

        protected virtual IMaterialMasterSearchViewModel _createMaterialMasterSearchVM()
        {
            IMaterialMasterSearchViewModel resultVm = MLApplication.MLInstance.MLViewModelFactory.CreateMaterialMasterSearchViewModel(null, false, true, quantityRequired: true);
            // The search screen validates the quantity entered against CheckQuantity before
            // reporting a selection.
            resultVm.CheckQuantity = CheckQuantity;
            return resultVm;
        }

        /// <summary>
        /// This static cache is shared by all instances, and -1 means the parameter has not been
        /// read yet.
        /// </summary>
        private static int _maxQuantity = -1;
        public static bool CheckQuantity(int quantity)
        {
            string validationMessageError = null;
            // Zero or negative quantities fail before the maximum is ever loaded.
            if (quantity <= 0)
            {
                Logger.error("Invalid Quantity: {0}", quantity);
                validationMessageError = MApplication.Translate("MLPurchaseOrderViewModel_InvalidQuantity", "The selected quantity is not valid");
            }
            else 
            {
                if (_maxQuantity < 0)
                {
                    int mq = 0;
                    // If the parameter is missing or not an integer, TryParse leaves 0. A cached 0
                    // means no upper limit and is never reread, because it is not below 0.
                    int.TryParse(ParametersStorage.Instance.Get("MATERIAL", "MAX_PURCHASE_QTY"), out mq);
                    _maxQuantity = mq;
                }

                // For example, with MAX_PURCHASE_QTY of 500, a quantity of 600 is rejected and 500
                // is accepted.
                if (_maxQuantity > 0 && quantity > _maxQuantity)
                {
                    validationMessageError = MApplication.Translate("MLPurchaseOrderViewModel_TooLargeQuantity", "The selected quantity is greater then the max value allow");
                    Logger.error("Quantity: {0} is greater then the max allow {1}", quantity, _maxQuantity);
                }
            }

            // On any error the message box is shown and false is returned. On success nothing is
            // shown.
            if (!validationMessageError.IsNullOrEmpty())
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), validationMessageError, MessageType.Error);
                return false;
            }
            return true;
        }

        protected virtual void OnCreateNewLinePost(MEvent ev, EventResult param)
        {
            IMaterialMasterSearchViewModel resultVm = (IMaterialMasterSearchViewModel)param.ResultValue;

            // The handler is attached before navigating. It creates the line for this order
            // through the manager, adds and hooks it, refreshes the menu, and returns from the
            // search screen.
            resultVm.OnMaterialMasterWithQuantitySelected += (IMaterialMaster mm, int qty) =>
            {
                MPurchaseOrderLine pol = PurchaseOrderManager.CreatePurchaseOrderLine(PurchaseOrder.Id, mm, qty);
                PurchaseOrder.PurchaseOrderLines.Add(pol);
                pol.PropertyChanged += UpdatePurchaseOrder;
                UpdateMenuStatus();
                XApplication.Instance.BackToPreviousScreen();
            };

            XScreen mms = CreateMaterialMasterSearch(resultVm);
            XApplication.Instance.NavigateTo(mms, NavigationType.Back);
        }

        protected virtual XScreen CreateMaterialMasterSearch(IMaterialMasterSearchViewModel vm)
        {
            return MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(vm);
        }

        private EventResult OnDiscardPre(MEvent ev)
        {
            string title = MApplication.Translate("PurchaseOrderView_Confirm", "Confirm");
            string message = MApplication.Translate("PurchaseOrderView_DiscardMessage", "Are you sure you want to discard this purchase order?");

            // The first delegate runs DoDiscard and reports OK or Canceled. The second returns to
            // the previous screen.
            var ev2 = new MEventHandler(
              (MEvent evnt, EventResult result) =>
              {
                  return DoDiscard() ? EventResult.OK(null) : EventResult.Canceled();
              },
              (MEvent evnt, EventResult result) =>
              {
                  XApplication.Instance.BackToPreviousScreen();
              });

            MLApplication.MLInstance.ShowConfirmMessage(title, message, ev2);
            // Returning Canceled stops the command itself, and the real work runs only through the
            // confirmation handler.
            return EventResult.Canceled();
        }

        // returns true:  the user can continue to operate
        // returns false: the discard process failed and the user cannot continue
        private bool DoDiscard()
        {
            // A new order has no server copy, so only its local copy is removed. If the server
            // discard throws, the message is shown and the local order is kept.
            if (!PurchaseOrder.IsNew)
            {
                try
                {
                    MLApplication.MLInstance.MonoService.DiscardPurchaseOrder(PurchaseOrder.Id);
                }
                catch (Exception e)
                {
                    string title = MApplication.Translate("PurchaseOrderView_Failed", "Failed");
                    string message = DiscardErrorMSgBuilder(e);

                    MLApplication.MLInstance.ShowMessage(title, message);
                    return false;
                }
            }

            // This is reached after a successful server discard, or directly for a new order.
            PurchaseOrderManager.RemovePurchaseOrder(PurchaseOrder.Id);

            return true;
        }

        protected virtual string DiscardErrorMSgBuilder(Exception e)
        {
            return MApplication.Translate("PurchaseOrderView_FailedDue", "Cannot discard the purchase order due to a server error:\n{0}", e.Message);
        }

        protected virtual EventResult OnFinishPre(MEvent ev)
        {
            // A warehouse is required only when online mode is forced. -1 is the value
            // SelectedWarehouseId stores for none.
            if (PurchaseOrderManager.IsOnlineForced() && PurchaseOrder.WareHouseId == -1)
            {
                string title = MApplication.Translate("PurchaseOrderView_MissingField", "Missing field");
                string message = MApplication.Translate("PurchaseOrderView_SelectWarehouse", "You cannot finish the purchase order until a warehouse is not specified");

                MLApplication.MLInstance.ShowMessage(title, message);
                return EventResult.Canceled();
            }

            // validate splitvalue
            var splitValueErrors = PurchaseOrder.PurchaseOrderLines
                .Where(pl => (!pl.MaterialMaster.Value.SplitValueManaged && pl.SplitValue.HasValue) || (pl.MaterialMaster.Value.SplitValueManaged && !pl.SplitValue.HasValue))
                .Select(l => $"MatId: {l.MaterialMasterId} - SplitV: {l.SplitValue} - SplitManaged: {l.MaterialMaster.Value.SplitValueManaged}");

            if (splitValueErrors.Any())
            {
                Logger.error($"{this}.OnFinishPre: {string.Join(" / ", splitValueErrors)}");

                string title = MApplication.Translate("Error", "Error");
                string message1 = MApplication.Translate("PurchaseOrderView_InvalidSpliValue", "Some split values added are not allowed for the materials");

                MLApplication.MLInstance.ShowMessage(title, message1);
                return EventResult.Canceled();
            }

            string title2 = MApplication.Translate("PurchaseOrderView_Confirm", "Confirm");
            string message2 = MApplication.Translate("PurchaseOrderView_FinishMessage", "Are you sure you want to finish this purchase order?");

            // After confirmation, DoFinish runs in the background step, then the post step leaves
            // the screen.
            MEventHandler ev2 = new MEventHandler()
            {
                OnEventBackground = (MEvent evnt, EventResult result) =>
                {
                    DoFinish();
                    return EventResult.OK(null);
                },
                OnEventPost = (MEvent evnt, EventResult result) =>
                {
                    XApplication.Instance.BackToPreviousScreen();
                }
            };

            MLApplication.MLInstance.ShowConfirmMessage(title2, message2, ev2);
            return EventResult.Canceled();
        }

        private void DoFinish()
        {
            // The order is closed on the server first, so if that call throws, the local copy is
            // kept and no sync is forced. Afterwards the purchase order manager's key is
            // synchronized at once.
            MLApplication.MLInstance.MonoService.ClosePurchaseOrder(PurchaseOrder);
            PurchaseOrderManager.RemovePurchaseOrder(PurchaseOrder.Id);

            MLApplication.MLInstance.MOTModel.SynchronizationManager
                .ForceNow(MLApplication.MLInstance.PurchaseOrderManager.GetKey());
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // All three commands are always added, and their visibility is set by
            // UpdateMenuStatus.
            xcs.AddMenuElement(_finishCmd);
            xcs.AddMenuElement(_discardCmd);
            xcs.AddMenuElement(_createNewLineCmd);
        }
    }
}
