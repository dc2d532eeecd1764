/*
 * Drives an inventory-counting screen in which scanned or picked material keys are added to a
 * shared count store, and the count is then started, aborted or finished against a remote service.
 * Barcode text enters through the Barcode property; once its suffix matches, the barcode service
 * handles it and answers through CountingNotification, which feeds ProcessMaterialKey and then
 * refreshes the filtered, sorted Inventories list. Menu command visibility and enablement are
 * recomputed from the active inventory task, the vanstock's task id and pending deliveries
 * whenever a vanstock event arrives. The InventoryCountStorage, VanstockStorage and
 * VanstockManager singletons hold the shared state, so start, abort and finish each write to them
 * and persist the vanstock.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.Sql;
using MOT.Sql.sync;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.InventoryCounting
{
    public class InventoryCountingViewModel : XViewModel
    {
        /// <summary>
        /// CSS-style colour strings assigned to ScannedBarcodeMessageColor: black after a
        /// successful add, green for info messages and red for errors.
        /// </summary>
        private const string HtmlBlack = "rgba(0,0,0,1)";
        private const string HtmlRed = "rgba(255,0,0,1)";
        private const string HtmlGreen = "rgba(0,255,0,1)";
        /// <summary>
        /// Material key of the last barcode processed in bin-location mode; ComparisonInventoryItem
        /// moves the matching item to the top of the list.
        /// </summary>
        private string _lastReadBarcode = "";

        #region Properties

        /// <summary>
        /// Setting the filter rebuilds Inventories at once, keeping only items whose bin location
        /// name contains the text (ordinal, case-sensitive); an empty filter shows every item.
        /// </summary>
        public virtual string Filter
        {
            get => _filter;
            set
            {
                SetProperty(ref _filter, value);
                UpdateFilteredInventories();
            }
        }

        private bool _binLocationEnabled;

        public bool BinLocationEnabled
        {
            get => _binLocationEnabled;
            set
            {
                SetProperty(ref _binLocationEnabled, value);
                // When the mode is switched on with an empty BinLocationsList,
                // UpdateBinLocationMode shows an error and selects nothing.
                UpdateBinLocationMode(value);
            }
        }

        private IBinLocation _selectedBinLocation;

        public IBinLocation SelectedBinLocation
        {
            get => _selectedBinLocation;
            set
            {
                SetProperty(ref _selectedBinLocation, value);
                // Selecting a bin location filters the list to that location's name, and clearing
                // the selection (null) resets the filter to show everything.
                Filter = _selectedBinLocation?.Name ?? "";
            }
        }

        public int? SelectedBinLocationId
        {
            get => _selectedBinLocation?.Id;
            // An id that matches no entry, or null, selects nothing, which also clears the filter
            // through the SelectedBinLocation setter.
            set => SelectedBinLocation = BinLocationsList.FirstOrDefault(bl => bl.Id == value);
        }

        public List<IBinLocation> BinLocationsList { get; set; }

        private bool _inventoryCountingStarted;

        public bool InventoryCountingStarted
        {
            get => _inventoryCountingStarted;
            set
            {
                SetProperty(ref _inventoryCountingStarted, value);
            }
        }

        private bool _inconsistentVanstockStatus;

        public bool InconsistentVanstockStatus
        {
            get => _inconsistentVanstockStatus;
            set
            {
                SetProperty(ref _inconsistentVanstockStatus, value);
            }
        }

        public BarcodeService BarcodeService { get; private set; }

        private string _Barcode = "";

        public string Barcode
        {
            get
            {
                return _Barcode;
            }

            // Each assignment is logged byte by byte, but only a value ending with the service's
            // scan suffix is processed, so partial keyboard-wedge input can build up here until
            // the suffix arrives.
            set
            {
                SetProperty(ref _Barcode, value);
                func(value);
                if (BarcodeService.SuffixMatch(value))
                {
                    ProcessBarcode(value);
                }
            }
        }

        /// <summary>
        /// Resets the field directly through SetProperty rather than through the Barcode setter, so
        /// the reset neither gets logged nor counts as a scan; it is posted to the UI thread so it
        /// runs after the current scan handling.
        /// </summary>
        private void ClearBarcode()
        {
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                SetProperty(ref _Barcode, "");
            });
        }

        private string _ScannedBarcodeMessage = "";

        public string ScannedBarcodeMessage
        {
            get
            {
                return _ScannedBarcodeMessage;
            }

            set
            {
                SetProperty(ref _ScannedBarcodeMessage, value);
            }
        }

        /// <summary>
        /// The two sound triggers are flipped instead of set to true, so every scan raises a
        /// property change even when the previous scan had the same outcome.
        /// </summary>
        private bool _ScanOkSoundTrigger = false;

        public bool ScanOkSoundTrigger
        {
            get => _ScanOkSoundTrigger;
            set
            {
                SetProperty(ref _ScanOkSoundTrigger, value);
            }
        }

        private bool _ScanErrorSoundTrigger = false;

        public bool ScanErrorSoundTrigger
        {
            get => _ScanErrorSoundTrigger;
            set
            {
                SetProperty(ref _ScanErrorSoundTrigger, value);
            }
        }

        private string _ScannedBarcodeMessageColor = HtmlBlack;

        public string ScannedBarcodeMessageColor
        {
            get
            {
                return _ScannedBarcodeMessageColor;
            }

            set
            {
                SetProperty(ref _ScannedBarcodeMessageColor, value);
            }
        }

        public RelayCommand ScanCommand { get; private set; }

        private string _filter = "";

        private ObservableRangeCollection<InventoryCountItem> _inventories = new ObservableRangeCollection<InventoryCountItem>();

        #endregion Properties

        #region Commands

        /// <summary>
        /// Menu commands are built with their translated captions only; their prompts and callbacks
        /// are attached in the constructor through Set.
        /// </summary>
        public MMenuCommand ConfirmCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Finish", "Finish"), null);
        public MMenuCommand AbortCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Abort", "Abort"), null);
        public MMenuCommand StartInventoryTaskCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_Start", "Start"), null);
        public MMenuCommand AddNewMaterialCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_AddMaterial", "Add"), null);

        #endregion Commands

        public ObservableRangeCollection<InventoryCountItem> Inventories
        {
            get => _inventories;
            set
            {
                SetProperty(ref _inventories, value);
            }
        }

        /// <summary>
        /// Without a barcode service the scan is ignored silently.
        /// </summary>
        public void ProcessBarcode(string barcode)
        {
            if (BarcodeService == null)
                return;
            BarcodeService.ProcessBarcode(barcode);
        }

        /// <summary>
        /// Wires the barcode service, loads the current counts from storage, attaches the menu
        /// command callbacks, subscribes to storage and vanstock events, then evaluates the
        /// vanstock state once. When the store holds no counts, it fires an event that loads the
        /// expected counts for an active task. With no binLocations argument, the locations come
        /// from the current vanstock, ordered by name.
        /// </summary>
        public InventoryCountingViewModel(IEnumerable<IBinLocation> binLocations = null)
        {
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            BarcodeService.CountingNotification += OnCountingNotification;
            ScanCommand = new RelayCommand(OnScan);
            // The camera scan command is shown only when the platform has a camera and the user
            // holds the barcode scanning grant.
            ScanCommand.IsVisible = MApplication.Instance.Platform.IsCameraAvailable() && MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING();

            InventoryCountStorage.Instance.Initialize();
            _inventories.Set(Sort(InventoryCountStorage.Instance.Inventories));
            InventoryCountStorage.Instance.StoreChanged += OnStrorageChanged;

            ConfirmCommand.Set(MApplication.Translate("InventoryCountingView_ConfirmMessage", "Are you sure you want consolidate inventory count?"), OnConfirmPre, OnConfirmBack, OnConfirmPost);

            AbortCommand.Set(MApplication.Translate("InventoryCountingView_AbortMessage", "Are you sure you want abort this inventory count?"), null, OnAbortBack, OnAbortPost);

            StartInventoryTaskCommand.Set(MApplication.Translate("InventoryCountingView_StartMessage", "Are you sure you want start and inventory count?"), null, OnStartBack, OnStartPost);

            AddNewMaterialCommand.Set("", OnAddNewMaterialPre);

            // For use in the method OnVanstockEvent the next line of code has to be called after any command creation.
            VanstockManager.Instance.StorageEventNotification += OnVanstockEvent;

            // In mobile versions we have to get the Bin location from the Vanstock model
            BinLocationsList = (binLocations ?? VanstockStorage.Instance.Vanstock.BinLocations).OrderBy(bl => bl.Name).ToList();
            // Called directly with null arguments so the start/confirm/abort command states are
            // correct before any real vanstock event arrives.
            OnVanstockEvent(null, null);

            if (_inventories.Count == 0)
            {
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, LoadExpectedInventoryCountBack, null), null);
            }
        }

        /// <summary>
        /// Any change in the count store can add or remove missing quantities, so the Finish
        /// command's enabled state is recomputed.
        /// </summary>
        protected virtual void OnStrorageChanged(object sender, EventArgs e)
        {
            RefreshConfirmMenuVisibilities();
        }

        /// <summary>
        /// Hook for subclasses to reorder the list; the base version returns the sequence
        /// unchanged, and UpdateFilteredInventories applies it after its own sort.
        /// </summary>
        protected virtual IEnumerable<InventoryCountItem> Sort(IEnumerable<InventoryCountItem> list)
        {
            return list;
        }

        // Called to retrieve the expected inventory count
        private EventResult LoadExpectedInventoryCountBack(MEvent ev, EventResult param)
        {
            // Does nothing without an active task. Otherwise it fetches the expected counts for
            // that task, stores them, re-reads the store and replaces the visible list; the
            // vanstock is written back to the database along the way.
            IInventoryTask it = InventoryCountStorage.Instance.ActiveInventoryTask;
            if (it != null)
            {
                MStartInventoryCountResult startInventoryCountResult = MonoService.Instance.GetExpectedInventoryCounts(it.TaskId);
                VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB, VanstockStorage.Instance.Vanstock);

                // Store the expected inventory count
                InventoryCountStorage.Instance.SetExpectedInventoryCount(startInventoryCountResult.ExpectedInventoryCount);

                // Update the screen side
                InventoryCountStorage.Instance.Initialize();
                _inventories.Set(Sort(InventoryCountStorage.Instance.Inventories));
            }

            return null;
        }

        private void UpdateBinLocationMode(bool value)
        {
            // Returns before any default selection is made, so bin-location mode with no locations
            // leaves SelectedBinLocation null and ProcessMaterialKey will refuse scans.
            if (value && BinLocationsList.Count == 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("InventoryCountingViewModel_ErroOnBinLocationUsage", "Binlocation modeenabled but no BinLocation available. Sure to continue?"), MessageType.Error);
                return;
            }
            _binLocationEnabled = value;

            if (BinLocationEnabled && SelectedBinLocation == null)
            {
                // Turning the mode on selects the first location (by name) when none is chosen,
                // which also sets the filter to that name.
                SelectedBinLocation = BinLocationsList.FirstOrDefault();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The three handlers are removed because the barcode service and the singleton stores
            // would otherwise keep this view model reachable and keep calling into it after
            // disposal.
            base.Dispose(disposing);
            BarcodeService.CountingNotification -= OnCountingNotification;
            VanstockManager.Instance.StorageEventNotification -= OnVanstockEvent;
            InventoryCountStorage.Instance.StoreChanged -= OnStrorageChanged;
        }

        /// <summary>
        /// Recomputes whether counting is running and whether the vanstock disagrees with the task.
        /// Example: no active task but the vanstock still has an InventoryTaskId gives an
        /// inconsistent state; an executing task whose id differs from the vanstock's also does.
        /// With an active task that is not executing, InconsistentVanstockStatus keeps its previous
        /// value.
        /// </summary>
        private void OnVanstockEvent(object sender, EventArgs e)
        {
            var activeInventoryTask = InventoryCountStorage.Instance.ActiveInventoryTask;
            InventoryCountingStarted = false;
            if (activeInventoryTask == null)
            {
                InconsistentVanstockStatus = VanstockManager.Instance.Vanstock.InventoryTaskId != null;
            }
            else
            {
                InventoryCountingStarted = activeInventoryTask.Status == QrInventoryTask.STATUS_EXECUTING;
                if (InventoryCountingStarted)
                    InconsistentVanstockStatus = VanstockManager.Instance.Vanstock.InventoryTaskId != activeInventoryTask.TaskId;
            }
            // Any pending delivery blocks starting a new count.
            bool blocked = MLApplication.MLInstance.DeliveryManager.Deliveries != null && MLApplication.MLInstance.DeliveryManager.Deliveries.Count > 0;
            StartInventoryTaskCommand.IsEnabled = StartInventoryTaskCountEnabled(InventoryCountingStarted, InconsistentVanstockStatus, blocked);
            UpdateScreen();
        }

        /// <summary>
        /// The ternary binds looser than ||, so this reads (!started || canCreate) ? (!inconsistent
        /// &amp;&amp; !blocked) : false. Example: not started, consistent, no deliveries gives
        /// true; started and the user cannot create tasks gives false regardless of the other two
        /// flags.
        /// </summary>
        protected virtual bool StartInventoryTaskCountEnabled(bool InventoryCountingStarted, bool InconsistentVanstockStatus, bool blocked)
        {
            return !InventoryCountingStarted || MLApplication.MLInstance.LogisticsManager.UserCanCreateInventoryTask
	           ? !InconsistentVanstockStatus && !(blocked) : false;
        }

        /// <summary>
        /// Start is visible only with a vanstock, and then either for an existing task that is not
        /// yet executing or, with no task, for users allowed to create one (&amp;&amp; binds
        /// tighter than ||). Finish, Abort and Add are shown only while counting runs.
        /// </summary>
        protected virtual void UpdateScreen()
        {
            var activeInventoryTask = InventoryCountStorage.Instance.ActiveInventoryTask;
            StartInventoryTaskCommand.Visible = VanstockManager.Instance.Vanstock != null;
            StartInventoryTaskCommand.Visible &= activeInventoryTask != null && !InventoryCountingStarted || activeInventoryTask == null && MLApplication.MLInstance.LogisticsManager.UserCanCreateInventoryTask;
            ConfirmCommand.Visible = InventoryCountingStarted;
            AbortCommand.Visible = InventoryCountingStarted;
            AddNewMaterialCommand.Visible = InventoryCountingStarted;
            RefreshConfirmMenuVisibilities();
        }

        public void RefreshConfirmMenuVisibilities()
        {
            ConfirmCommand.IsEnabled = InventoryCountingStarted && IsConfirmInventoryEnabled();
        }

        /// <summary>
        /// Finish needs at least one visible item and a quantity on every visible item; Inventories
        /// holds the filtered list, so the current filter changes what is checked here.
        /// </summary>
        protected virtual bool IsConfirmInventoryEnabled()
        {
            return Inventories != null
                   && Inventories.Count > 0
                   && !Inventories.Any(i => i.Quantity == null);
        }

        /// <summary>
        /// Opens a material master search limited to managed materials of the vanstock's business
        /// object, with the stock filter hidden; the chosen materials come back through
        /// OnMaterialMasterSelected.
        /// </summary>
        private EventResult OnAddNewMaterialPre(MEvent ev)
        {
            var invTask = InventoryCountStorage.Instance.ActiveInventoryTask;
            FieldSearchMaterialMaster fsmm = new FieldSearchMaterialMaster { Managed = true, BoId = VanstockManager.Instance.VanstockBoId };
            MaterialMasterSearchViewModel mmsvm = new MaterialMasterSearchViewModel(fsmm, false);
            mmsvm.ShowStockFilter = false;
            mmsvm.OnMaterialMasterSelected += OnMaterialMasterSelected;
            XScreen xcs = MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(mmsvm);
            // The navigation stack is first reset to this screen so the search is pushed directly
            // above it.
            XApplication.Instance.BackToFirstScreenModel(this);
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
            return null;
        }

        /// <summary>
        /// Returns to this screen and adds each chosen material by its key, skipping the external
        /// material id check and passing the material's own BoId.
        /// </summary>
        private void OnMaterialMasterSelected(List<IMaterialMaster> list)
        {
            XApplication.Instance.BackToFirstScreenModel(this);
            foreach (var mm in list)
            {
                ProcessMaterialKey(mm.MaterialKey, false, mm.BoId);
            }
        }

        protected virtual EventResult OnConfirmPre(MEvent ev)
        {
            return EventResult.OK(null);
        }

        /// <summary>
        /// Finishing is done in this callback; a Canceled result from FinishCounting (negative
        /// quantity) keeps OnConfirmPost from leaving the screen.
        /// </summary>
        protected virtual EventResult OnConfirmBack(MEvent ev, EventResult eventResult)
        {
            return FinishCounting();
        }

        protected virtual void OnConfirmPost(MEvent ev, EventResult param)
        {
            MLApplication.MLInstance.NavigateToInitialScreenAfterLogin();
        }

        protected virtual void OnAbortPost(MEvent ev, EventResult eventResult)
        {
            InventoryCountingStarted = false;
            UpdateScreen();
        }

        /// <summary>
        /// Stops with Canceled when the server abort fails, leaving the local count data in place;
        /// on success the local task is aborted in the store and a synchronization is forced at
        /// once.
        /// </summary>
        protected virtual EventResult OnAbortBack(MEvent ev, object r)
        {
            if (!AbortInventoryTask())
                return EventResult.Canceled();
            InventoryCountStorage.Instance.AbortInventoryTask();
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            return EventResult.OK(null);
        }

        /// <summary>
        /// After a successful start the list is rebuilt from the store and the menu is switched to
        /// counting mode.
        /// </summary>
        protected virtual void OnStartPost(MEvent ev, object r)
        {
            InventoryCountingStarted = true;
            UpdateFilteredInventories();
            UpdateScreen();
        }

        /// <summary>
        /// No task or a partial task starts a non-blind count that loads expected quantities; any
        /// other task type starts a blind count, whose failure cancels the start.
        /// </summary>
        protected virtual EventResult OnStartBack(MEvent ev, object r)
        {
            IInventoryTask invTask = InventoryCountStorage.Instance.ActiveInventoryTask;
            if (invTask == null || invTask.Type == QrInventoryTask.TYPE_PARTIAL)
                StartNonBlindInventoryCount(invTask);
            else
            {
                if (!StartBlindInventoryCount(invTask))
                    return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        public void OnScan(object param)
        {
            // Passes the service's prefix and suffix to the camera scanner, so the returned text
            // goes through the Barcode setter like hardware-scanned input.
            MApplication.Instance.Platform.ScanBarcode((scan) =>
            {
                Barcode = scan;
            },
            BarcodeService.ScanPrefix,
            BarcodeService.ScanSuffix);
        }

        // To use only in unit tests
        public void SetBarcode(string value)
        {
            Barcode = value;
        }

        /// <summary>
        /// Logs the received text as its bytes joined by dots, which makes invisible prefix and
        /// suffix characters show up in the log.
        /// </summary>
        private void func(string msg)
        {
            if (msg != null)
            {

                var kk = string.Join(".", msg.GetBytes());
                Logger.info("> " + kk);
            }
        }


        /// <summary>
        /// Scan events add the material; Info and Error events only display and log the message, in
        /// green or red.
        /// </summary>
        private void OnCountingNotification(object source, BarcodeEvent e)
        {
            switch (e.EventType)
            {
                case BarcodeEventType.Scan:
                    ProcessMaterialKey(e.Message);
                    break;
                case BarcodeEventType.Info:
                    ScannedBarcodeMessage = e.Message;
                    Logger.info(e.Message);
                    ScannedBarcodeMessageColor = InventoryCountingViewModel.HtmlGreen;
                    break;
                case BarcodeEventType.Error:
                    ScannedBarcodeMessage = e.Message;
                    ScannedBarcodeMessageColor = InventoryCountingViewModel.HtmlRed;
                    Logger.error(e.Message);
                    break;
            }
        }

        /// <summary>
        /// Adds the material to the count store, optionally tied to the selected bin location, and
        /// reports the result through the message, colour and sound triggers. A failed add
        /// (InventoryCountException) shows the exception text in red and keeps the list otherwise
        /// unchanged.
        /// </summary>
        protected virtual void ProcessMaterialKey(string barcode, bool checkExtMatId = true, int boid = -1)
        {
            if (!BinLocationEnabled)
            {
                try
                {
                    InventoryCountStorage.Instance.Add(barcode, checkExtMatId, boid: boid);

                    ScannedBarcodeMessage = "";
                    ScannedBarcodeMessageColor = InventoryCountingViewModel.HtmlBlack;
                    ScanOkSoundTrigger = !ScanOkSoundTrigger;
                }
                catch (InventoryCountException ex)
                {
                    ScannedBarcodeMessage = ex.Message;
                    ScannedBarcodeMessageColor = InventoryCountingViewModel.HtmlRed;

                    Logger.error(ex.Message);
                    ScanErrorSoundTrigger = !ScanErrorSoundTrigger;
                }

                ClearBarcode();
            }
            else
            {
                // In bin-location mode a scan without a selected location shows an error and
                // returns before the barcode is cleared or the list refreshed.
                if (!SelectedBinLocationId.HasValue)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("InventoryCountingView_MissingBinLocationSelection", "No Binlocation is selected"), MessageType.Error);
                    return;
                }
                try
                {
                    InventoryCountStorage.Instance.Add(barcode, checkExtMatId, binLocation: SelectedBinLocation, boid: boid);

                    ScannedBarcodeMessage = "";
                    ScannedBarcodeMessageColor = InventoryCountingViewModel.HtmlBlack;
                    ScanOkSoundTrigger = !ScanOkSoundTrigger;
                }
                catch (InventoryCountException ex)
                {
                    ScannedBarcodeMessage = ex.Message;
                    ScannedBarcodeMessageColor = InventoryCountingViewModel.HtmlRed;

                    Logger.error(ex.Message);
                    ScanErrorSoundTrigger = !ScanErrorSoundTrigger;
                }
                // Remembered even when the add failed, so the item with this key is sorted to the
                // top on the next refresh.
                _lastReadBarcode = barcode;
                ClearBarcode();
            }

            UpdateFilteredInventories();
        }

        /// <summary>
        /// Filters the store's items by bin location name, sorts them with ComparisonInventoryItem,
        /// then applies the Sort hook; only the final swap of the visible list is posted to the UI
        /// thread.
        /// </summary>
        public virtual void UpdateFilteredInventories()
        {
            var entries = InventoryCountStorage.Instance.Inventories;
            var filteredEntries = Filter.IsNullOrEmpty() ? entries : entries.Where(inv => inv.BinlocationName != null && inv.BinlocationName.Contains(Filter));
            var filteredEntried = filteredEntries.ToList();
            filteredEntried.Sort(ComparisonInventoryItem);
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                Inventories.Set(Sort(filteredEntried));
            });
        }

        /// <summary>
        /// Puts the item whose key equals the last read barcode first, and orders the rest by key
        /// ordinally. Example: last read "B" and keys "C", "B", "A" give B, A, C.
        /// </summary>
        private int ComparisonInventoryItem(InventoryCountItem elem1, InventoryCountItem elem2)
        {
            bool first1 = elem1.MaterialMaster.MaterialKey == _lastReadBarcode;
            bool first2 = elem2.MaterialMaster.MaterialKey == _lastReadBarcode;
            if (first1 != first2)
                return first1 ? -1 : 1;
            return String.CompareOrdinal(elem1.MaterialMaster.MaterialKey, elem2.MaterialMaster.MaterialKey);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(ConfirmCommand);
            xcs.AddMenuElement(AbortCommand);
            xcs.AddMenuElement(AddNewMaterialCommand);
            xcs.AddMenuElement(StartInventoryTaskCommand);
        }

        /// <summary>
        /// Sends every counted item in the store (not just the filtered ones) to the service; a
        /// missing quantity is sent as 0, and any negative quantity cancels with an error before
        /// anything is sent.
        /// </summary>
        public static EventResult FinishCounting()
        {
            List<MInventoryCount> inventoryCounts = InventoryCountStorage.Instance.Inventories.Select(ic => new MInventoryCount
            {
                MaterialMasterId = ic.MaterialMasterId,
                Quantity = ic.Quantity.GetValueOrDefault(),
                SerialNumber = ic.SerialNumber,
                BatchNumber = ic.BatchNumber,
                BinlocationId = ic.BinLocationId
            }).ToList();
            if (inventoryCounts.Any(x => x.Quantity < 0))
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("InventoryCountingView_IllegalQuantity", "Illegal Quantity"), MessageType.Error);
                return EventResult.Canceled();
            }
            // With the new logistics flag the store call gets an extra true argument and the
            // active task and vanstock task id are kept; otherwise both are cleared locally after
            // consolidation. Either path ends with a forced synchronization.
            if (MLApplication.MLInstance.MOTModel.NewLogistics)
            {
                MonoService.Instance.StoreInventoryCount(InventoryCountStorage.Instance.ActiveInventoryTask.TaskId, inventoryCounts, true);
                InventoryStorage.Instance.ConsolidateInventoryCount();
            }
            else
            {
                MonoService.Instance.StoreInventoryCount(InventoryCountStorage.Instance.ActiveInventoryTask.TaskId, inventoryCounts);
                InventoryStorage.Instance.ConsolidateInventoryCount();
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                VanstockStorage.Instance.Vanstock.InventoryTaskId = null;
            }
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            return EventResult.OK(null);
        }

        // Can be also called to retrieve the expected inventory count
        public void StartNonBlindInventoryCount(IInventoryTask invTask)
        {
            MStartInventoryCountResult startInventoryCountResult = MonoService.Instance.StartInventoryCount(invTask?.TaskId);
            VanstockStorage.Instance.Vanstock.InventoryTaskId = startInventoryCountResult.InventoryTaskId;
            UpdateInvTaskStatus(invTask, QrInventoryTask.STATUS_EXECUTING);
            VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB, VanstockStorage.Instance.Vanstock);
            InventoryCountStorage.Instance.SetExpectedInventoryCount(startInventoryCountResult.ExpectedInventoryCount);

            // Update the screen side
            InventoryCountStorage.Instance.Initialize();
            _inventories.Set(Sort(InventoryCountStorage.Instance.Inventories));
        }

        /// <summary>
        /// Marks the task with the given status and makes it the active task; a null task is
        /// ignored.
        /// </summary>
        private static void UpdateInvTaskStatus(IInventoryTask invTask, int status)
        {
            if (invTask != null)
            {
                invTask.Status = status;
                InventoryCountStorage.Instance.ActiveInventoryTask = invTask;
            }
        }

        /// <summary>
        /// Starts a count without expected quantities and returns whether the start worked. On any
        /// exception it shows the message, sets the vanstock's task id to 0, clears the active task
        /// and returns false, which makes OnStartBack cancel.
        /// </summary>
        public virtual bool StartBlindInventoryCount(IInventoryTask mInventoryTask)
        {
            try
            {
                MStartInventoryCountResult startInventoryCountResult = MonoService.Instance.StartInventoryCount(mInventoryTask?.TaskId);
                HandleStartInventoryCountResult(startInventoryCountResult);
                UpdateInvTaskStatus(mInventoryTask, QrInventoryTask.STATUS_EXECUTING);
                VanstockStorage.Instance.Vanstock.InventoryTaskId = startInventoryCountResult.InventoryTaskId;
                VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB, VanstockStorage.Instance.Vanstock);
                return true;
            }
            catch (Exception e)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                VanstockStorage.Instance.Vanstock.InventoryTaskId = 0;
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                Logger.error(e);
                return false;
            }
        }

        /// <summary>
        /// The base version stores no expected counts, which is what makes the count blind;
        /// subclasses can use the service result instead.
        /// </summary>
        protected virtual void HandleStartInventoryCountResult(MStartInventoryCountResult startInventoryCountResult)
        {
            InventoryCountStorage.Instance.SetExpectedInventoryCount(null);
        }

        /// <summary>
        /// The vanstock's task id is cleared and persisted before the server call, so the vanstock
        /// is detached even when the server abort fails. On failure (including a null active task,
        /// whose TaskId access throws inside the try) the error is shown, a synchronization is
        /// forced and the active task is kept.
        /// </summary>
        public static bool AbortInventoryTask()
        {
            VanstockStorage.Instance.Vanstock.InventoryTaskId = null;
            VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB, VanstockStorage.Instance.Vanstock);
            IInventoryTask invTask = InventoryCountStorage.Instance.ActiveInventoryTask;

            try
            {
                MonoService.Instance.AbortInventoryCount(invTask.TaskId);
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
            }
            catch (Exception e)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                Logger.error(e);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cleared by StopTest; the background loop checks it after each one-second delay and exits
        /// when it is false.
        /// </summary>
        private bool testOnAir;
        /// <summary>
        /// Simulates scanning on a background task: four passes over up to 100 randomly ordered
        /// material masters, one per second, each time picking a random bin location from the
        /// vanstock and setting Barcode with the scan suffix appended so the setter processes it.
        /// The assignments are posted to the UI thread.
        /// </summary>
        public void StartTest()
        {
            var mldb = MLApplication.MLInstance.DB;
            var query = "select * from tbmaterialmaster order by random() limit 100";
            var bls = VanstockStorage.Instance.Vanstock.BinLocations.ToArray();
            Random rand = new Random((int)DateTime.Now.Ticks);

            System.Threading.Tasks.Task.Run(() =>
            {
                testOnAir = true;
                for (int i = 0; i < 4; i++)
                {
                    foreach (var stb in mldb.ExecuteQuery<MaterialMaster>(query, 100))
                    {
                        System.Threading.Tasks.Task.Delay(1000).Wait();
                        if (!testOnAir)
                            return;
                        MLApplication.MLInstance.PostponeExecuteInUI(() =>
                        {
                            SelectedBinLocationId = bls[rand.Next(bls.Length)].Id;
                            Barcode = stb.MaterialKey + BarcodeService.ScanSuffix;
                        });
                    }
                }
            });
        }

        public void StopTest()
        {
            testOnAir = false;
        }

        /// <summary>
        /// Scans with no prefix or suffix and puts the raw result into Filter on the UI thread, so
        /// a scanned bin location name narrows the list without counting anything.
        /// </summary>
        public virtual void OnScanWithCamera(Object pathOfProperty)
        {
            MLApplication.MLInstance.Platform.ScanBarcode((value) =>
            {
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    Filter = value;
                });
            }, "", "");
        }
    }
}
