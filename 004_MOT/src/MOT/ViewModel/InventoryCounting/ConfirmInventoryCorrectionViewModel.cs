/*
 * Shows the differences between counted and expected stock for the active inventory task and lets
 * the user save them, finish the task, go back to counting, or abort. The constructor turns each
 * MInventoryCountDifference into an InventoryCountItem, adding its material master and any fixed
 * place layout. Save sends the counted quantities and clears the local count storage. Finish sends
 * them, finishes the task on the service, clears every local reference to the task, forces a
 * synchronization and returns to the resource status screen. Back builds a new counting view model
 * for the same task and navigates to the counting view.
 */
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.ResourceStatus;
using MOT.ViewModel.Report;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.InventoryCounting
{
    public class ConfirmInventoryCorrectionViewModel : BaseStockCountingViewModel
    {
        /// <summary>
        /// Identifies the web view page that renders this view model.
        /// </summary>
        public const string STACKMARK = "/logistics/new/ConfirmInventoryCorrection.html";

        public MMenuCommand SaveCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Save", "Save"), null);
        public MMenuCommand ConfirmCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Finish", "Finish"), null);
        public MMenuCommand BackCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Back", "Back"), null);

        public ConfirmInventoryCorrectionViewModel(List<MInventoryCountDifference> stockDifferences)
            : base(InventoryCountStorage.Instance.ActiveInventoryTask)
        {
            List<InventoryCountItem> items = new List<InventoryCountItem>(stockDifferences.Count);
            // Looks up the material masters for all differences in one batched call instead of
            // once per difference.
            var materialMasters = MLApplication.MLInstance.MaterialMasterManager.FindAsDictionary(stockDifferences.Select((x) => x.MaterialMasterId).ToArray());

            foreach (var sd in stockDifferences)
            {
                string fixedPlaceLayout = null;
                // If the material has no entry in the layout dictionary, TryGetValue leaves
                // fixedPlaceLayout null, and the item is shown without a layout.
                InventoryTask.FixedPlaceLayoutDictionary.TryGetValue(sd.MaterialMasterId, out fixedPlaceLayout);

                MaterialMaster mm = null;
                materialMasters.TryGetValue(sd.MaterialMasterId, out mm);
                // A missing master is only logged. The item still gets an empty MaterialMaster, so
                // it is still listed and still sent by SendCorrections.
                if (mm == null)
                {
                    EvviRel.AppBase.Log.Logger.error("Material master not found: #" + sd.MaterialMasterId);
                }

                items.Add(new InventoryCountItem()
                {
                    MaterialMasterId = sd.MaterialMasterId,
                    MaterialMaster = mm ?? new MaterialMaster(),
                    SerialNumber = sd.SerialNumber,
                    ExpectedQuantity = sd.QuantityExpected,
                    Quantity = sd.QuantityCounted,
                    StockType = MStockType.CopyFrom(sd.Stocktype),
                    FixedPlaceLayout = fixedPlaceLayout
                });
            }

            SetInventories(items);

            // Each Set call passes a confirmation message and then handlers in the same pre, back
            // and post order that the MMenuCommand constructor takes. Save has no post step, so it
            // stays on this screen after saving.
            SaveCommand.Set(MApplication.Translate("ConfirmInventoryCorrection_ConfirmSaveMessage", "Are you sure you want to save inventory count?"), null, OnSaveBack, null);
            ConfirmCommand.Set(MApplication.Translate("ConfirmInventoryCorrection_ConfirmMessage", "Are you sure you want to override stock quantities?"), null, OnConfirmBack, OnConfirmPost);
            BackCommand.Set(MApplication.Translate("InventoryCountingView_BackMessage", "Are you sure you want to continue counting?"), null, OnBackBack, OnBackPost);

            // Remove last update column
            this.OrderingsList.RemoveAll((x) => String.Equals(x.Key, OrderingUpdateDt));

            // Sorts by quantity if the base class offers that ordering. Otherwise it falls back to
            // the material key.
            if (this.OrderingsList.FirstOrDefault((x) => String.Equals(x.Key, OrderingQuantity)) != null)
                this.SelectedOrdering = OrderingQuantity;
            else
                this.SelectedOrdering = OrderingMaterialKey;
        }

        /// <summary>
        /// Exposes _rawInventories, so callers such as SendCorrections work on that collection
        /// rather than any filtered view.
        /// </summary>
        public override ObservableRangeCollection<InventoryCountItem> Inventories { get { return _rawInventories; } }

        protected virtual EventResult OnSaveBack(MEvent ev, EventResult result)
        {
            SendCorrections();

            return EventResult.OK(null);
        }

        protected virtual EventResult OnConfirmBack(MEvent ev, EventResult result)
        {
            // Corrections are stored before the task is finished, so the service already has the
            // final counts when FinishInventoryCount runs.
            SendCorrections();

            FinishCounting();

            return EventResult.OK(null);
        }

        protected void OnConfirmPost(MEvent ev, EventResult result)
        {
            CloseView();
        }

        protected virtual void CloseView()
        {
            ResourceStatusViewModel first = MLApplication.MLInstance.MLViewModelFactory.CreateResourceStatusViewModel();
            XScreen second = MLApplication.MLInstance.XViewFatory.CreateResourceStatusView(first);
            EvviRel.AppBase.X.XApplication.Instance.NavigateTo(second, NavigationType.Back);
        }

        protected EventResult OnBackBack(MEvent ev, EventResult result)
        {
            // The new counting view model becomes the result value, which OnBackPost reads back to
            // build the screen.
            return EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateStockCountingViewModel(this.InventoryTask));
        }

        protected virtual void OnBackPost(MEvent ev, EventResult result)
        {
            StockCountingViewModel vm = result.ResultValue as StockCountingViewModel;
            var screen = MLApplication.MLInstance.XViewFatory.CreateInventoryCountingView(vm);
            EvviRel.AppBase.X.XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        public void SendCorrections()
        {
            // A null Quantity is sent as 0 through GetValueOrDefault. For example, an item never
            // counted becomes a count of 0.
            var inventories = Inventories.Select((ic) => new MInventoryCount()
            {
                MaterialMasterId = ic.MaterialMasterId,
                Quantity = ic.Quantity.GetValueOrDefault(),
                SerialNumber = ic.SerialNumber,
                BatchNumber = ic.BatchNumber,
                Stocktype = MStockType.CopyFrom(ic.StockType)
            }).ToList();

            MonoService.Instance.StoreInventoryCount(InventoryTask.TaskId, inventories, true);

            // Local count storage is cleared only after StoreInventoryCount returns, so an
            // exception from the service keeps the local counts.
            InventoryCountStorage.Instance.Clear();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(SaveCommand);
            xcs.AddMenuElement(ConfirmCommand);
            xcs.AddMenuElement(BackCommand);
        }

        public void FinishCounting()
        {
            MonoService.Instance.FinishInventoryCount(InventoryTask.TaskId, true);

            // Unlinks the task from the van stock, if there is one.
            if (VanstockManager.Instance.Vanstock != null)
                VanstockManager.Instance.Vanstock.InventoryTaskId = null;
            InventoryCountStorage.Instance.ActiveInventoryTask = null;

            // Forces an immediate synchronization so local data reflects the finished task.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
        }


        public void AbortInventoryTask()
        {
            // If the service abort fails, the error is shown and logged, a sync is forced, and the
            // method returns early. Local storage, the calendar and the van stock link are then
            // left unchanged.
            try
            {
                MonoService.Instance.AbortInventoryCount(InventoryTask.TaskId);
            }
            catch(Exception e)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                EvviRel.AppBase.Log.Logger.error(e);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                return;
            }

            InventoryCountStorage.Instance.AbortInventoryTask();
            InventoryCountStorage.Instance.ActiveInventoryTask = null;

            // Removes every entry with this TaskId from the current resource calendar's task list.
            MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.InventoryTasks.RemoveAll((x) => x.TaskId == InventoryTask.TaskId);

            if (VanstockManager.Instance.Vanstock != null)
                VanstockManager.Instance.Vanstock.InventoryTaskId = null;

            MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
        }
    }
}
