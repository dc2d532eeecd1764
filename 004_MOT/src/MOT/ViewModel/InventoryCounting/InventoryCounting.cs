/*
 * Handles the inventory-counting screens and the server replies for counts. The three result
 * handlers run when an abort, start or count-submission call completes, and each one shows a
 * translated error message and logs it on failure. When a start succeeds, its task id goes into
 * the current vanstock and the expected counts are loaded into InventoryCountStorage.
 * InventoryTasksViewModel lists the tasks of the current resource calendar and opens either the
 * counting screen for a selected task or the screen that creates a task.
 * StockCountingEditViewModel holds one count item for editing and deletes it through
 * InventoryCountStorage by material master id.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage.OM;
using MOT.Sql.sync;
using MOT.ViewModel.Vanstock.New;
using MOT.Storage;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.Utils;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.InventoryCounting
{
    public class AbortInventoryCountAsyncHandler : IAsyncResultHandler<object>
    {
        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                Log.Logger.error(exception);
                // Unlike the other two handlers, this one also forces an immediate synchronization
                // after an error.
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            }
        }
    }

    public class StartInventoryCountResultHandler : IAsyncResultHandler<MStartInventoryCountResult>
    {
        public void AsyncResultHandler(MRpcMessage msg, MStartInventoryCountResult result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                // When the server returns an error, no task id is issued, so the task is cleared
                // rather than left marked as active.
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                Log.Logger.error(exception);
            }
            else
            {
                // Set inventory task id
                VanstockStorage.Instance.Vanstock.InventoryTaskId = result.InventoryTaskId;
                // The vanstock is passed back to SetCurrentVanstock with the application database
                // after its task id changes, so the new id is applied beyond the in-memory object.
                VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB, VanstockStorage.Instance.Vanstock);
                // Get expected items
                InventoryCountStorage.Instance.SetExpectedInventoryCount(result.ExpectedInventoryCount);
            }
        }
    }

    public class InventoryCountResponseHandler : IAsyncResultHandler<object>
    {
        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                Log.Logger.error(exception);
            }
        }
    }

    public class InventoryTasksViewModel : XViewModel
    {

        public const string STACKMARK = "/logistics/new/InventoryTasks.html";

        public MMenuCommand CreateTaskCommand { get; private set; }

        public InventoryTasksViewModel()
        {
            var inventoryTasks = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.InventoryTasks;

            // When the calendar has no task list, the collection is not created and InventoryTasks
            // stays null.
            if (inventoryTasks != null) {
                InventoryTasks = new ObservableRangeCollection<MInventoryTask>(inventoryTasks);
            }

            CreateTaskCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryTasks_Create", "Create Task"), OnCreateTaskPre);

            // Users without the create-inventory-tasks grant still get the command object, but it
            // stays hidden from the menu.
            CreateTaskCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanCAN_CREATE_INVENTORY_TASKS(false);
        }

        private ObservableRangeCollection<MInventoryTask> _inventoryTasks;

        public ObservableRangeCollection<MInventoryTask> InventoryTasks
        {
            get
            {
                return _inventoryTasks;
            }
            set
            {
                SetProperty(ref _inventoryTasks, value, "InventoryTasks");
            }
        }

        public void SelectInventoryTask(int taskId)
        {
            // If no task has the given id, FirstOrDefault yields null, and that null is passed on
            // to the factory.
            var inventoryTask = InventoryTasks.FirstOrDefault(x => x.TaskId == taskId);
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateStockCountingViewModel(inventoryTask);
            var v = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/InventoryCountingView.html", vm, null, "/logistics/new/InventoryCountingView.html");
            // The navigation stack is unwound to this list's marker before the counting view is
            // pushed, so the new screen sits directly above the task list instead of above earlier
            // pushes.
            XApplication.Instance.BackToPreviousMarker(InventoryTasksViewModel.STACKMARK);
            XApplication.Instance.NavigateTo(v, NavigationType.Back);
        }

        EventResult OnCreateTaskPre(MEvent ev)
        {
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateInventoryTaskViewModel();
            new WebViewHandler(vm);
            var v = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/CreateInventoryTask.html", vm);
            XApplication.Instance.NavigateTo(v, NavigationType.Back);
            // The handler returns Canceled after its own navigation has already been triggered.
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(this.CreateTaskCommand);
        }
    }

    public class StockCountingEditViewModel : XViewModel
    {

        public MMenuCommand DeleteCommand;
        public IInventoryTask InventoryTask { get; private set; }
        public string InventoryTaskDescription { get; private set; }

        public InventoryCountItem InventoryCountItem { get; protected set; }
        /// <summary>
        /// The constructor sets this field and InventoryCountItem to the same instance, so they
        /// differ only if a subclass later replaces InventoryCountItem.
        /// </summary>
        protected InventoryCountItem oldInventoryCountItem;
        protected int InitialQuantity;

        public const string STACKMARK = "/logistics/new/EditInventory.html";

        public StockCountingEditViewModel(IInventoryTask task, InventoryCountItem inventoryCountItem)
        {
            this.oldInventoryCountItem = inventoryCountItem;
            this.InventoryTask = task;
            this.InventoryTaskDescription = task.Description;
            this.InventoryCountItem = inventoryCountItem;
            // A null quantity counts as zero, so an item with Quantity null starts with
            // InitialQuantity 0.
            this.InitialQuantity = inventoryCountItem.Quantity ?? 0;
            this.DeleteCommand = new MMenuCommand(MApplication.GuiTranslate("StockCountingEditViewModel_Delete", "Delete"), DeleteInventoryCountItem);
        }

        protected virtual EventResult DeleteInventoryCountItem(MEvent ev)
        {
            // Deletion is keyed by MaterialMasterId alone, so it removes the stored count for that
            // material, not a particular item instance.
            InventoryCountStorage.Instance.DeleteInventory(InventoryCountItem.MaterialMasterId);
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.OK(null);
        }

        public void OpenAdditionalMaterialInfos(int id)
        {
            var material = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(id);
            var viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(material.Value);
            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", viewModel);
            // As in the task list, the stack returns to this edit screen's marker first, so the
            // info screen opens directly on top of the edit view.
            XApplication.Instance.BackToPreviousMarker(StockCountingEditViewModel.STACKMARK);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(DeleteCommand);
        }

        /// <summary>
        /// The argument is not used; the method only returns to the previous screen.
        /// </summary>
        public void GoBack(object ignore)
        {
            XApplication.Instance.BackToPreviousScreen();
        }

    }
}
