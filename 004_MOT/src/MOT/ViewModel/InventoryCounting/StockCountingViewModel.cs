/*
 * Runs the stock counting screen for one inventory task, with the counted items kept in the shared
 * InventoryCountStorage singleton. Items reach the storage through scanner text typed into Filter,
 * camera scans, barcode service notifications, or materials chosen on a separate search screen.
 * Each change to the storage collection reloads the bound list and recomputes which menu commands
 * are visible. Start, send, confirm and abort run as events: a back step makes the service call,
 * and a post step receives the back step's EventResult and updates menus or navigates. Finishing
 * opens a correction screen when differences remain, otherwise it returns to the initial screen;
 * aborting cancels the task on the server in a background task.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;

using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Sql.sync;
using MOT.Sql.warehousing;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using MMenuCommand = EvviRel.AppBase.Gui.MMenuCommand;

namespace MOT.ViewModel.InventoryCounting
{
    public class StockCountingViewModel : BaseStockCountingViewModel
    {
        #region Constants
        /// <summary>
        /// Assigned as this screen's Stackmark; the search and correction navigations first call
        /// BackToPreviousMarker with it, so they start from this view.
        /// </summary>
        public const string STACKMARK = "/logistics/new/InventoryCountingView.html";
        /// <summary>
        /// CSS rgba strings for ScannedBarcodeMessageColor: black after a successful add, green for
        /// info messages from the barcode service, red when adding a material fails.
        /// </summary>
        protected const string HtmlBlack = "rgba(0,0,0,1)";
        protected const string HtmlRed = "rgba(255,0,0,1)";
        protected const string HtmlGreen = "rgba(0,255,0,1)";
        #endregion

        #region Properties

        /// <summary>
        /// Becomes true when the task's status is no longer STATUS_NEW at construction, or when
        /// OnStartBack succeeds; UpdateMenuVisibility reads it to pick the commands.
        /// </summary>
        private bool _InventoryCountingStarted;
        public bool InventoryCountingStarted
        {
            get { return _InventoryCountingStarted; }
            set
            {
                SetProperty(ref _InventoryCountingStarted, value);
            }
        }

        public BarcodeService BarcodeService { get; private set; }

        protected string _filter = "";
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                SetProperty(ref _filter, value);
                // Scanner input arrives as typed text. When SuffixMatch accepts the value and it
                // is longer than one character, the value is treated as a scan instead of a search
                // term.
                if ((BarcodeService.SuffixMatch(value)) && (value.Length > 1))
                {
                    // The cleaned barcode goes straight to the field, so it raises no second
                    // change notification and does not re-enter this setter; the raw value was
                    // already notified by SetProperty above.
                    _filter = BarcodeService.FilterBarcode(Filter);
                    MApplication.Instance.Platform.ExecuteEvent(
                                          new MEventHandler(null, OnProcessBarcodeBack,
                                                    OnProcessBarcodePost), _filter);
                }
            }
        }

        private EventResult OnProcessBarcodeBack(MEvent ev, EventResult param)
        {
            // Additional carries the string passed as the second argument to ExecuteEvent, either
            // the filtered barcode from Filter or the raw camera scan from OnScan.
            var scan = ev.Additional as string;
            BarcodeService.ProcessBarcode(scan);
            return EventResult.OK(null);
        }
        private void OnProcessBarcodePost(MEvent ev, EventResult param)
        {
            // Resetting Filter to "" runs the setter again, and the length check keeps the empty
            // value from being treated as a scan.
            Filter = "";
            SortInventories();
            UpdateMenuVisibility();
        }
        #endregion

        private string _ScannedBarcodeMessage = "";
        public string ScannedBarcodeMessage
        {
            get { return _ScannedBarcodeMessage; }
            set
            {
                SetProperty(ref _ScannedBarcodeMessage, value);
            }
        }
        private string _ScannedBarcodeMessageColor = HtmlBlack;
        public string ScannedBarcodeMessageColor
        {
            get { return _ScannedBarcodeMessageColor; }
            set
            {
                SetProperty(ref _ScannedBarcodeMessageColor, value);
            }
        }
        #region Commands
        public RelayCommand ScanCommand { get; private set; }

        public RelayCommand SearchMaterialCommand { get; private set; }

        /// <summary>
        /// Unlike the Filter path, this neither clears Filter nor re-sorts; it returns without
        /// effect while no barcode service exists.
        /// </summary>
        public void ProcessBarcode(string barcode)
        {
            if (BarcodeService == null) return;
            BarcodeService.ProcessBarcode(barcode);
            UpdateMenuVisibility();
        }

        /// <summary>
        /// Command to select menu action to confirm the inventory count
        /// </summary>
        public MMenuCommand ConfirmCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Finish", "Finish"), null);

        /// <summary>
        /// Command to select menu action to abort the inventory count
        /// </summary>
        public MMenuCommand AbortCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Abort", "Abort"), null);

        /// <summary>
        /// Command to select menu action to start the inventory task
        /// </summary>
        public MMenuCommand StartInventoryTaskCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Start", "Start"), null);

        /// <summary>
        /// Command to select menu action to send the entered inventory count
        /// </summary>
        public MMenuCommand SendCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Send", "Send"), null);
        #endregion

        #region constructors
        public StockCountingViewModel(IInventoryTask task)
            : base(task)
        {
            Stackmark = STACKMARK;
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            // Barcode service notifications are the route by which scanned material keys reach the
            // storage; Dispose removes this handler.
            BarcodeService.CountingNotification += OnCountingNotification;

            ScanCommand = new RelayCommand(OnScan);
            // The camera scan command is shown only when the platform has a camera and the user
            // holds the barcode scanning grant.
            ScanCommand.IsVisible = (MApplication.Instance.Platform.IsCameraAvailable() &&
                    MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING(false));

            SearchMaterialCommand = new RelayCommand(OnSearchMaterial);

            // The storage is initialized and given this task before the list is bound, so the
            // first SetInventories already reads this task's items.
            InventoryCountStorage.Instance.Initialize();
            InventoryCountStorage.Instance.ActiveInventoryTask = task;

            // set filtered bindable collection
            SetInventories(InventoryCountStorage.Instance.Inventories);
            // Unsubscribed in Dispose, so the storage does not keep this instance alive.
            MOT.Storage.InventoryCountStorage.Instance.Inventories.CollectionChanged += Inventories_CollectionChanged;

            // default sorting by updated time desc
            SelectedOrdering = OrderingUpdateDt;

            // command item for confirm inventory count
            ConfirmCommand.Set(MApplication.Translate("InventoryCountingView_ConfirmMessage", "Are you sure you want consolidate inventory count?"),
                null
                , FinishCountingBack,  FinishCountingPost);

            // Abort only opens a yes/no dialog in its pre step; the actual abort runs through the
            // handlers that ShowAbortConfirmation passes to that dialog.
            AbortCommand.OnEvent
                      .OnEventPre = (MEvent ev) =>
                      {
                          ShowAbortConfirmation();
                          return EventResult.OK(null);
                      };

            var task2 = InventoryCountStorage.Instance.ActiveInventoryTask;
            // Reads the task that was just assigned, so this reflects the passed task: null or
            // STATUS_NEW gives false, any other status gives true.
            InventoryCountingStarted = task2 != null && (task2.Status != MInventoryTask.STATUS_NEW);

            // command for start inventory count
            StartInventoryTaskCommand.Set(MApplication.Translate("InventoryCountingView_StartMessage", "Are you sure you want start and inventory count?"),
                null
                , OnStartBack, OnStartPost);

            // command for consolidate inventory count
            SendCommand.Set(
                null
                , OnSendBack, OnSendPost);

            // The screen starts with an empty item that holds an empty MaterialMaster, not a null
            // selection.
            SelectedItem = new InventoryCountItem() { MaterialMaster = new MaterialMaster() };
        }

        /// <summary>
        /// Reload inventories if any items are added or removed.
        /// </summary>
        void Inventories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The list is reloaded immediately, while the menu update is queued through
            // PostponeExecuteInUI.
            SetInventories(InventoryCountStorage.Instance.Inventories);
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                UpdateMenuVisibility();
            });
        }

        /// <summary>
        /// method to show abort confirmation.
        /// </summary>
        protected void ShowAbortConfirmation()
        {
            var mevent = new MEventHandler(AbortInventoryTaskPre, AbortInventoryTaskBack, AbortInventoryTaskPost);
            // Choosing the negative answer cancels the event, so no abort step runs.
            var evnegative = new MEventHandler()
            {
                OnEventPre = (MEvent ev) => { return EventResult.Canceled(); }
            };

            MLApplication.MLInstance.ShowYesNoCancelMessage(
                MApplication.Translate("InventoryCountingView_AbortTitle", "Inventur abbrechen"),
                MApplication.Translate("InventoryCountingView_AbortMessage", "Are you sure you want abort this inventory count?"),
                mevent, evnegative);
        }
        #endregion

        #region destructors
        protected override void Dispose(bool disposing)
        {
            // Both subscriptions are removed before base disposal, so neither the barcode service
            // nor the storage calls back into this instance.
            BarcodeService.CountingNotification -= OnCountingNotification;
            MOT.Storage.InventoryCountStorage.Instance.Inventories.CollectionChanged -= Inventories_CollectionChanged;
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Combinations: not started and empty shows Start and Abort; not started with items shows
        /// only Start; started and empty shows Confirm and Abort; started with items shows only
        /// Send. The property change is raised every time, even when the value is unchanged.
        /// </summary>
        protected virtual void UpdateMenuVisibility()
        {
            var InventoryTaskStarted = InventoryCountingStarted;

            StartInventoryTaskCommand.Visible = !InventoryTaskStarted;
            ConfirmCommand.Visible = InventoryTaskStarted && !_rawInventories.Any();
            AbortCommand.Visible = !_rawInventories.Any();
            SendCommand.Visible = (InventoryTaskStarted && _rawInventories.Any());
            OnPropertyChanged(nameof(InventoryCountingStarted));
        }

        /// <summary>
        /// method call after confirm inventory count start.
        /// </summary>
        protected virtual EventResult OnStartBack(MEvent ev, EventResult result)
        {
            // On failure this clears the active task and queues navigation away, and the start
            // stops here.
            StartBlindInventoryCount(InventoryTask.TaskId);
            if (InventoryCountStorage.Instance.ActiveInventoryTask == null) return EventResult.Canceled();
            // The van stock is linked to this task only when its Id equals the task's SlId; other
            // storage locations leave it alone.
            if (VanstockManager.Instance.Vanstock != null && VanstockManager.Instance.Vanstock.Id == InventoryTask.SlId)
            {
                VanstockManager.Instance.Vanstock.InventoryTaskId = InventoryTask.TaskId;
            }
            InventoryTask.Status = MInventoryTask.STATUS_EXECUTING;
            InventoryCountStorage.Instance.ActiveInventoryTask = InventoryTask;

            // Local counts are cleared once the task is marked executing, so counting begins from
            // an empty list.
            InventoryCountStorage.Instance.Clear();
            InventoryCountingStarted = true;

            MLApplication.MLInstance.PostponeExecuteBack(() =>
            {
                // The small stuff sync is queued with PostponeExecuteBack, so the start result
                // returns without waiting for it.
                SmallStuffStorage.Instance.Sync(true, null);
            }, true);

            return result;
        }

        /// <summary>
        /// method call after confirm inventory count start finished.
        /// </summary>
        protected virtual void OnStartPost(MEvent ev, EventResult result)
        {
            UpdateMenuVisibility();
        }

        public void OnScan(object param)
        {
            MApplication.Instance.Platform.ScanBarcode(
                   (scan) =>
                   {
                       // The scan callback is moved into the UI. The raw scan is processed through
                       // the same back and post event as typed scans, and then Filter receives the
                       // filtered scan through its setter.
                       MApplication.Instance.PostponeExecuteInUI(() =>
                       {
                           MApplication.Instance.Platform.ExecuteEvent(
                                     new MEventHandler(null, OnProcessBarcodeBack,
                                               OnProcessBarcodePost), scan);
                           Filter = BarcodeService.FilterBarcode(scan);
                       });
                   },
                   BarcodeService.ScanPrefix, BarcodeService.ScanSuffix);
        }

        protected virtual FieldSearchMaterialMaster GetMaterialFilter()
        {
            // For a van storage location, stock-only is explicitly false. Otherwise it is null,
            // which leaves that criterion unset.
            var stockOnly = InventoryTask.SlVan ? false : (bool?)null;

            return new FieldSearchMaterialMaster
            {
                Managed = true,
                Stockonly = stockOnly,
                Purchasable = null,
                Consumable = null,
                Type = null,
                MainGroup = null,
                Group = null,
                Filter = Filter
            };
        }

        /// <summary>
        /// method call after search material command
        /// </summary>
        public void OnSearchMaterial(object param)
        {
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateMaterialMasterSearchViewModel(
                 GetMaterialFilter()) as MaterialMasterSearchViewModel;
            vm.OnMaterialMasterSelected += OnMaterialMasterSelected;

            // The material list is refreshed before the search screen opens only when Filter does
            // not contain the scan suffix.
            if ((Filter.IndexOf(BarcodeService.ScanSuffix) < 0))
            {
                vm.RefreshMaterials(true);
            }

            var materialSearchView = MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(vm);
            // The stack is unwound to this screen first, so the search screen always sits directly
            // above the counting view.
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            XApplication.Instance.NavigateTo(materialSearchView, NavigationType.Back);

        }

        private void OnMaterialMasterSelected(List<IMaterialMaster> list)
        {
            XApplication.Instance.BackToPreviousMarker(STACKMARK);

            // Each selected material is added in turn. The selection follows the first stored item
            // with that material's Id, so after the loop the item of the last matching material is
            // selected.
            foreach (var mm in list)
            {
                // Add material master to inventory storage
                ProcessMaterial(mm);

                // select added inevntory item
                if (InventoryCountStorage.Instance.EditAndAdd == null &&
                    _rawInventories.Any())
                {
                    var inventoryItem = _rawInventories.FirstOrDefault(x => x.MaterialMasterId == mm.Id);
                    if (inventoryItem != null)
                    {
                        SetSelectedInventoryItem(inventoryItem.Id);
                    }
                }
            }
            UpdateMenuVisibility();
        }

        protected virtual bool preSendBack()
        {
            // Hook for subclasses; returning false makes OnSendBack cancel before anything is
            // sent.
            return true;
        }

        /// <summary>
        /// method call after consolidate inventory count confirmed.
        /// </summary>
        public EventResult OnSendBack(MEvent ev, EventResult result)
        {
            if (!preSendBack()) return EventResult.Canceled();

            // One MInventoryCount is built per stored item. For example, two items with quantities
            // 3 and null are sent as 3 and 0.
            var ltinventorycounts = new List<MInventoryCount>();
            foreach (var inv in InventoryCountStorage.Instance.Inventories)
            {
                var inventorycount = new MInventoryCount()
                {
                    MaterialMasterId = inv.MaterialMasterId,
                    Quantity = inv.Quantity ?? 0,
                    SerialNumber = inv.SerialNumber,
                    BatchNumber = inv.BatchNumber,
                    Stocktype = MStockType.CopyFrom(inv.StockType)

                };
                inventorycount.Stocktype.Used = inv.SplitValue == 20;
                ltinventorycounts.Add(inventorycount);
            }

            MonoService.Instance.StoreInventoryCount(InventoryTask.TaskId, ltinventorycounts, false);

            // The storage is cleared only after StoreInventoryCount returns; if that call throws,
            // the local counts remain.
            InventoryCountStorage.Instance.Clear();
            CalculateInventories();

            return EventResult.OK(null);
        }

        protected virtual void OnSendPost(MEvent ev, EventResult result)
        {
            UpdateMenuVisibility();
        }

        #region barcode event
        private void OnCountingNotification(object source, BarcodeEvent e)
        {
            // Scan messages carry a material key to add. Info messages are shown in green and
            // logged. On Error the current Filter text is retried as the key. Any other event type
            // is ignored.
            switch (e.EventType)
            {
                case BarcodeEventType.Scan:
                    ProcessMaterialKey(e.Message);
                    break;
                case BarcodeEventType.Info:
                    ScannedBarcodeMessage = e.Message;
                    Logger.info(e.Message);
                    ScannedBarcodeMessageColor = HtmlGreen;
                    break;
                case BarcodeEventType.Error:
                    ProcessMaterialKey(Filter);
                    break;
            }
        }
        #endregion
        #region scanned barcode event

        /// <summary>
        /// method to process material master.
        /// </summary>
        protected virtual void ProcessMaterial(IMaterialMaster mm)
        {
            // Only InventoryCountException is turned into a red message and a not-found sound; any
            // other exception propagates to the caller.
            try
            {
                // add material to inventory storage
                InventoryCountStorage.Instance.Add(mm);

                ScannedBarcodeMessage = "";
                ScannedBarcodeMessageColor = HtmlBlack;
                BarcodeService?.FeedBack?.PlayFound();
            }
            catch (InventoryCountException e)
            {
                ScannedBarcodeMessage = e.Message;
                ScannedBarcodeMessageColor = HtmlRed;
                Logger.error(e.Message);

                BarcodeService?.FeedBack?.PlayNotFound();
            }
        }

        /// <summary>
        /// method to process material master.
        /// </summary>
        protected virtual void ProcessMaterialKey(string barcode, bool checkExtMatId = true)
        {
            // Same handling as ProcessMaterial, but the material is looked up by key.
            // checkExtMatId is passed through to the storage and defaults to true.
            try
            {
                // add material to inventory storage using barcode
                InventoryCountStorage.Instance.Add(barcode, checkExtMatId);

                ScannedBarcodeMessage = "";
                ScannedBarcodeMessageColor = HtmlBlack;
                BarcodeService?.FeedBack?.PlayFound();
            }
            catch (InventoryCountException e)
            {
                ScannedBarcodeMessage = e.Message;
                ScannedBarcodeMessageColor = HtmlRed;
                Logger.error(e.Message);

                BarcodeService?.FeedBack?.PlayNotFound();
            }
        }

        #endregion

        #region app menu
        public override void AssignMenuCommands(XScreen xcs)
        {
            // Visibility is computed before the commands are added, so the menu opens in the state
            // that matches the task and item count.
            UpdateMenuVisibility();
            xcs.AddMenuElement(SendCommand);
            xcs.AddMenuElement(ConfirmCommand);
            xcs.AddMenuElement(AbortCommand);
            xcs.AddMenuElement(StartInventoryTaskCommand);
        }
        #endregion

        /// <summary>
        /// method call after confirm inventory count.
        /// </summary>
        public EventResult FinishCountingBack(MEvent ev, EventResult result)
        {
            // calc corrections
            var ltDifferences = MonoService.Instance.FinishInventoryCount(InventoryTask.TaskId);
            // The back step's result is an object array of the show flag and the view model;
            // FinishCountingPost unpacks it. With no differences the view model stays null and the
            // flag false.
            ConfirmInventoryCorrectionViewModel confirmViewModel = null;
            bool showConfirmDialog = false;
            // Show confirmation dialog only if there are still differences
            if ((ltDifferences != null) &&
                ltDifferences.Any())
            {
                // create the confirm view model
                confirmViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateConfirmInventoryCorrectionViewModel(
                    ltDifferences);
                showConfirmDialog = true;
            }
            else
            {
                // With nothing left to correct, the task is completed here: a sync is forced, the
                // van stock link is cleared and the active task is dropped, so the post step only
                // navigates.
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                if (VanstockManager.Instance.Vanstock != null)
                {
                    VanstockManager.Instance.Vanstock.InventoryTaskId = null; // complete inventory task
                }
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
            }
            return EventResult.OK(new object[] { showConfirmDialog, confirmViewModel });
        }
        protected virtual void FinishCountingPost(MEvent ev, EventResult result)
        {
            var resultValues = result.ResultValue as object[];
            // The correction screen opens only for a two-element array whose first element is
            // true; any other result, including a missing array, goes to the initial screen.
            if (resultValues != null && resultValues.Count() == 2 && (bool)resultValues[0])
            {
                var confirmViewModel = resultValues[1] as ConfirmInventoryCorrectionViewModel;
                var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/ConfirmInventoryCorrection.html",
                    confirmViewModel);
                // The stack is unwound to this view before the correction screen is set, and
                // NavigationType.Set is used for that navigation.
                XApplication.Instance.BackToPreviousMarker(STACKMARK);
                XApplication.Instance.NavigateTo(screen, NavigationType.Set);
            }
            else
            {
                MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
            }
        }

        #region synchrounous and asynchronous calls
        /// <summary>
        /// StartBlindInventoryCount send
        /// </summary>
        public void StartBlindInventoryCount(int? taskId = null)
        {
            // The server call is synchronous. On failure the user sees the error, the active task
            // is cleared and navigation is queued, which OnStartBack then detects. On success the
            // storage receives an empty expected-count list.
            try
            {
                MonoService.Instance.StartInventoryCount(taskId);
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                Logger.error(ex);
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
                });
                return;
            }
            InventoryCountStorage.Instance.SetExpectedInventoryCount(new List<MInventoryCount>());
        }
        #endregion
        #region confirm finish inventory task

        protected virtual EventResult AbortInventoryTaskPre(MEvent ev)
        {
            // Hook for subclasses that lets the abort continue by default.
            return EventResult.OK(null);
        }

        protected EventResult AbortInventoryTaskBack(MEvent ev, EventResult result)
        {
            // The abort runs in a thread-pool task and the back step returns OK at once, so the
            // post step's navigation does not wait for the server call. The active task is read
            // when the task runs.
            System.Threading.Tasks.Task.Run(() =>
            {
                var task = InventoryCountStorage.Instance.ActiveInventoryTask;
                if (task != null)
                {
                    try
                    {
                        MonoService.Instance.AbortInventoryCount(task.TaskId);
                    }
                    catch (Exception ex)
                    {
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                        Logger.error(ex);
                        // On failure the local storage, task list and van stock link are left as
                        // they were, and only a sync is forced.
                        MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                        return;
                    }
                    // After the server accepts the abort, the local counts are aborted, the task
                    // is removed from the current calendar's list, the van stock link is cleared
                    // and a sync is forced.
                    InventoryCountStorage.Instance.AbortInventoryTask();
                    InventoryCountStorage.Instance.ActiveInventoryTask = null;
                    if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.InventoryTasks != null)
                    {
                        MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar.InventoryTasks.RemoveAll(x => x.TaskId == task.TaskId);
                    }
                    if (VanstockManager.Instance.Vanstock != null)
                    {
                        VanstockManager.Instance.Vanstock.InventoryTaskId = null; // complete inventory task
                    }
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                }
            });
            return EventResult.OK(null);
        }
        protected void AbortInventoryTaskPost(MEvent ev, EventResult result)
        {
            MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
        }
        #endregion
    }
}
