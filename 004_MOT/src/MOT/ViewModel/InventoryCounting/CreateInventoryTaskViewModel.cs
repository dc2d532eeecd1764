/*
 * Lets the user pick a storage location and choose a partial or full count, then creates an
 * inventory task on the service and opens the counting view for it. The create command runs in
 * three steps. The pre step rejects a full count for any location that is not a van stock. The
 * back step calls CreateInventoryTask with the selected id and flag. The post step wraps the
 * returned task in a StockCountingViewModel and navigates to the counting page.
 */
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage.OM;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using System.Linq;

namespace MOT.ViewModel.InventoryCounting
{
    public class CreateInventoryTaskViewModel : XViewModel
    {
        public const string STACKMARK = "/logistics/new/CreateInventoryTasks.html";

        ObservableRangeCollection<StorageLocation> _storageLocationsList;
        int _selectedStorageLocationId;
        bool _partialCount;
        bool _selectedSlIsVan;

        public MMenuCommand CreateTaskCommand { get; private set; }

        public ObservableRangeCollection<StorageLocation> StorageLocationsList { get { return _storageLocationsList; } set { SetProperty(ref _storageLocationsList, value); } }
        /// <summary>
        /// Setting the id also recomputes SelectedSlIsVan. This needs StorageLocationsList to be
        /// assigned first, which is why the constructor loads the list before selecting.
        /// </summary>
        public int SelectedStorageLocationId { get { return _selectedStorageLocationId; } set
            {
                SetProperty(ref _selectedStorageLocationId, value);

                // If no location has this id, FirstOrDefault gives null and the `is` test gives
                // false.
                SelectedSlIsVan = StorageLocationsList.FirstOrDefault((x) => x.Id == value) is MOT.Storage.OM.Vanstock;
            } }
        public bool PartialCount { get { return _partialCount; } set { SetProperty(ref _partialCount, value); } }
        public bool SelectedSlIsVan { get { return _selectedSlIsVan; } set { SetProperty(ref _selectedSlIsVan, value); } }

        public CreateInventoryTaskViewModel()
        {
            StorageLocationsList = MLApplication.MLInstance.LogisticsManager.GetStorageLocations(null, true);
            // With an empty list nothing is selected, so the id stays 0 and SelectedSlIsVan stays
            // false.
            if (StorageLocationsList.Any())
                SelectedStorageLocationId = StorageLocationsList[0].Id;

            CreateTaskCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryTasks_Create", "Create Task"), OnCreateTaskPre, OnCreateTaskBack, OnCreateTaskPost);
            // Partial counting is the default, so the initial selection passes the pre-check even
            // for a warehouse.
            PartialCount = true;
        }

        private EventResult OnCreateTaskPre(MEvent ev)
        {
            // For example, a warehouse with PartialCount false shows a warning and cancels the
            // command before any service call.
            if(!this.SelectedSlIsVan && !PartialCount)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error", "Error"), 
                    MApplication.Translate("WarehouseFullInventory", "For Warehouse only partial inventory allowed"), 
                    MessageType.Warn);
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        private EventResult OnCreateTaskBack(MEvent ev, EventResult param)
        {
            return EventResult.OK(MonoService.Instance.CreateInventoryTask(SelectedStorageLocationId, PartialCount));
        }

        private void OnCreateTaskPost(MEvent ev, EventResult param)
        {
            // The `as` cast yields null if the back step's result is not an MInventoryTask, and
            // that null is passed on to the factory.
            MInventoryTask task = param.ResultValue as MInventoryTask;

            StockCountingViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateStockCountingViewModel(task);

            var pickingScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(
                "/logistics/new/InventoryCountingView.html", vm, null,
                "/logistics/new/InventoryCountingView.html");
            EvviRel.AppBase.X.XApplication.Instance.NavigateTo(pickingScreen, NavigationType.Back);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(CreateTaskCommand);
        }
    }
}
