/*
 * Drives an availability-check screen that works in one of two modes, chosen by the selected
 * material qualification code. When the code equals the MaterialMaster constant, the user searches
 * material masters into AllMaterials; any other code searches stock into AvailableMaterials, and
 * picking a stock entry books it as used material on the task. Typed or scanned text goes into
 * Filter and through BarcodeService, whose CountingNotification comes back on the UI thread to
 * either an exact barcode lookup or an ordinary refresh. The Check command validates the warehouse
 * and material, sends an AvailabilityCheckRequest through MonoService and opens the result screen.
 * GetWareHouse has to run before a check, because it fills WarehousesList and adds the "All
 * Warehouses" entry with Id -100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Helpers;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Report;
using MOT.ViewModel.Vanstock.New;
using MaterialMaster = MOT.Storage.OM.MaterialMaster;

namespace MOT.ViewModel.AvailabilityCheck
{
    public class MLAvailabilityCheckViewModelDeprecated : XViewModel
    {
        /// <summary>
        /// Navigation marker for this screen. BackToPreviousMarker uses it to cut the stack back to
        /// here before a result, details or selection screen is pushed.
        /// </summary>
        public const string StackMark = "/logistics/AvailabilityCheckView.html";
        /// <summary>
        /// Qualification code that switches to material-master mode. In expressions the name refers
        /// to this string constant; in type positions it still resolves to the aliased storage
        /// type.
        /// </summary>
        protected const string MaterialMaster = "MaterialMaster";

        public BarcodeService BarcodeService { get; private set; }

        /// <summary>
        /// Always holds one of the OrderingsList entries. The constructor sets it to the first
        /// entry, so the SelectedOrdering getter has a value from the start.
        /// </summary>
        private Ordering _selectedOrdering;
        public List<Ordering> OrderingsList { get; private set; }

        public Action OnMaterialSearchFinish { get; set; }

        /// <summary>
        /// Exposes and accepts only the ordering Key, as bound by the view.
        /// </summary>
        public string SelectedOrdering
        {
            get => _selectedOrdering.Key;
            set
            {
                // A key that is not in OrderingsList is ignored, and no reload happens.
                var ordering = OrderingsList.FirstOrDefault(o => o.Key == value);
                if (ordering == null) return;
                SetProperty(ref _selectedOrdering, ordering);
                // A valid key reloads the list for the current mode with the new sort order.
                RefreshMaterials();
            }
        }

        private ObservableRangeCollection<MaterialMasterSummary> _allMaterials;

        /// <summary>
        /// Search results for material-master mode; the constructor creates the collection once,
        /// and the methods below change it in place.
        /// </summary>
        public ObservableRangeCollection<MaterialMasterSummary> AllMaterials
        {
            get => _allMaterials;
            private set => SetProperty(ref _allMaterials, value);
        }

        private MaterialMasterSummary _selectedMaterial;

        public MaterialMasterSummary SelectedMaterial
        {
            get => _selectedMaterial;
            set => SetProperty(ref _selectedMaterial, value);
        }

        /// <summary>
        /// Returns -1 when nothing is selected.
        /// </summary>
        public int SelectedMaterialId
        {
            get { return SelectedMaterial == null ? -1 : SelectedMaterial.Id; }
            set
            {
                // Ignored in stock mode. In material-master mode an id with no matching master
                // sets SelectedMaterial to null.
                if (MaterialMaster.Equals(SelectedMaterialQualificationCode))
                    SelectedMaterial = CreateMaterialMasterSummary(value);
            }
        }

        /// <summary>
        /// Returns null when no material master exists for the id; otherwise it wraps the master in
        /// a summary.
        /// </summary>
        protected virtual MaterialMasterSummary CreateMaterialMasterSummary(int selectedMaterialId)
        {
            var material = FindMaterialMasterByMaterialId(selectedMaterialId);
            if (material == null)
                return null;
            return new MaterialMasterSummary(material);
        }

        /// <summary>
        /// Starts empty so the trimming getter has text before any input arrives.
        /// </summary>
        private string _filter = "";

        /// <summary>
        /// The getter trims, but the backing field keeps the raw text, and _buildFSMM and
        /// UpdateAllMaterials read that raw field.
        /// </summary>
        public string Filter
        {
            get => _filter.Trim();
            set
            {
                SetProperty(ref _filter, value);
                // When BarcodeService.SuffixMatch accepts the new text, it is treated as a
                // finished scan and handed on at once.
                if (BarcodeService.SuffixMatch(value))
                {
                    ProcessBarcode();
                }
            }
        }

        /// <summary>
        /// Passes the trimmed Filter to the barcode service. The outcome comes back through
        /// BarcodeProcessed, which the constructor subscribed to CountingNotification. The
        /// parameter lets this method be bound as a view command and is not used.
        /// </summary>
        public void ProcessBarcode(object o = null)
        {
            BarcodeService.ProcessBarcode(Filter);
        }

        /// <summary>
        /// Filled by OnPost and init; the first entry is the "All Warehouses" pseudo entry.
        /// </summary>
        protected ObservableRangeCollection<WarehouseSummary> _warehousesList;

        public ObservableRangeCollection<WarehouseSummary> WarehousesList
        {
            get => _warehousesList;
            private set => SetProperty(ref _warehousesList, value);
        }

        private WarehouseSummary _selectedWarehouse;

        public WarehouseSummary SelectedWarehouse
        {
            get => _selectedWarehouse;
            set => SetProperty(ref _selectedWarehouse, value);
        }

        /// <summary>
        /// The getter returns -1 until an id has been set.
        /// </summary>
        public int SelectedWarehouseId
        {
            get { return _selectedWarehouseId ?? -1; }
            set
            {
                SetProperty(ref _selectedWarehouseId, value);
                // Writes the backing field directly, so no SelectedWarehouse change notification
                // is raised; an id not in the list leaves the selection null.
                _selectedWarehouse = _warehousesList.FirstOrDefault(wh => wh.Id == value);
                OnPropertyChanged(nameof(SelectedWarehouseId));
            }
        }

        /// <summary>
        /// Defaults to true and is sent as IncludeVanstocks in the check request.
        /// </summary>
        private bool _searchInVanstock = true;

        public bool SearchInVanstock
        {
            get => _searchInVanstock;
            set => SetProperty(ref _searchInVanstock, value);
        }

        /// <summary>
        /// When true, stock qualifications from the LOV are offered, a change of qualification
        /// reloads the list, and ordering first goes back one screen.
        /// </summary>
        private bool _showLocationSelection;

        public bool ShowLocationSelection
        {
            get => _showLocationSelection;
            set => SetProperty(ref _showLocationSelection, value);
        }

        /// <summary>
        /// Set to false by UpdateAllMaterials and to true by UpdateAvailableMaterials, so it
        /// follows the mode of the last reload.
        /// </summary>
        private bool _materialIsMStock;

        public bool MaterialIsMStock
        {
            get => _materialIsMStock;
            set => SetProperty(ref _materialIsMStock, value);
        }

        /// <summary>
        /// Each Code is either a stock qualification or the MaterialMaster constant; the
        /// constructor selects the first entry.
        /// </summary>
        private List<MLOVEntry> _materialQualificationsList;

        public List<MLOVEntry> MaterialQualificationsList
        {
            get => _materialQualificationsList;
            set => SetProperty(ref _materialQualificationsList, value);
        }

        /// <summary>
        /// Loaded from the AVAILABILITY_CHECK / SEARCH_CRITERIA LOV; the selected code is sent as
        /// CustomCriteria.
        /// </summary>
        private List<MLOVEntry> _searchCriteriasList;

        public List<MLOVEntry> SearchCriteriasList
        {
            get => _searchCriteriasList;
            set => SetProperty(ref _searchCriteriasList, value);
        }

        private string _selectedSearchCriteria;

        public string SelectedSearchCriteria
        {
            get => _selectedSearchCriteria;
            set => SetProperty(ref _selectedSearchCriteria, value);
        }

        /// <summary>
        /// Stock results for stock mode. SetSelectedMaterialId and OpenAdditionalMaterialInfos look
        /// entries up here by Id.
        /// </summary>
        private ObservableRangeCollection<IStock> _availableMaterials;

        public ObservableRangeCollection<IStock> AvailableMaterials
        {
            get => _availableMaterials;
            set => SetProperty(ref _availableMaterials, value);
        }

        /// <summary>
        /// Its Qualification follows the selected code while that code is not MaterialMaster.
        /// _getStocksFromBarcode turns it into the stock type used for barcode lookups.
        /// </summary>
        protected MaterialQualification _selectedMaterialQualification;

        /// <summary>
        /// Menu commands. The constructor wires their handlers, UpdateMenuVisibility sets their
        /// visibility and state, and AssignMenuCommands adds them to the screen.
        /// </summary>
        protected MMenuCommand miCheck = new MMenuCommand(MApplication.GuiTranslate("MLAvailabilityCheckViewModel_Check", "Check"));
        protected MMenuCommand miOrder = new MMenuCommand(MApplication.GuiTranslate("MLAvailabilityCheckViewModel_Order", "Order"));
        protected MMenuCommand miScanCommand = new MMenuCommand(MApplication.GuiTranslate("TaskContactsView_Scan", "Scan"));
        /// <summary>
        /// Nullable so an id that was never set can be told apart; the public getter maps that case
        /// to -1.
        /// </summary>
        private int? _selectedWarehouseId;
        private string _selectedMaterialQualificationCode;

        /// <summary>
        /// Gets or sets the selected material qualification code.
        /// </summary>
        /// <value>
        /// The selected material qualification code.
        /// </value>
        public string SelectedMaterialQualificationCode
        {
            get => _selectedMaterialQualificationCode; 
            set
            {
                // Once MaterialMaster is chosen, the earlier stock qualification is kept in
                // _selectedMaterialQualification without change.
                SetProperty(ref _selectedMaterialQualificationCode, value);
                if (!MaterialMaster.Equals(_selectedMaterialQualificationCode))
                    _selectedMaterialQualification.Qualification = _selectedMaterialQualificationCode;
                // Without location selection, changing the code does not reload; the next filter,
                // ordering or barcode event does.
                if (ShowLocationSelection)
                    RefreshMaterials();
            }
        }

        private string _errorMsg;

        public string ErrorMsg
        {
            get => _errorMsg;
            set => SetProperty(ref _errorMsg, value);
        }

        /// <summary>
        /// Can be null. In that case the order command is left off the menu and the check request
        /// carries no task id.
        /// </summary>
        protected MTask _task;

        public MTask Task => _task;

        public MLAvailabilityCheckViewModelDeprecated(MTask task, bool showLocationSelection = false)
        {
            _task = task;

            // The barcode service lives as long as this view model; its notifications reach
            // BarcodeProcessed.
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            BarcodeService.CountingNotification += BarcodeProcessed;
            // Must be set before GetMaterialQualificationsList runs below, because that list
            // depends on it.
            ShowLocationSelection = showLocationSelection;

            // Each ordering carries a generic and an Oracle-specific ORDER BY expression; the
            // Oracle form for material key comes from the overridable GetOrderbbyMatkeyStr.
            OrderingsList = new List<Ordering>
                            {
                                new Ordering
                                {
                                    Key = "MaterialKey",
                                    OrderExp = "MaterialKey * 1, MaterialKey",
                                    OracleOrderExp = GetOrderbbyMatkeyStr(),
                                    Description = $"{MApplication.Translate("ListViewModel_Ordering", "Order by")} {MApplication.Translate("MaterialMaster.MaterialKey", "MaterialKey")}"
                                },
                                new Ordering
                                {
                                    Key = "Description",
                                    OrderExp = "Description",
                                    OracleOrderExp = "\"Description\"",
                                    Description = $"{MApplication.Translate("ListViewModel_Ordering", "Order by")} {MApplication.Translate("MaterialMaster.Description", "Description")}"
                                }
                            };
            // The view starts sorted by material key.
            _selectedOrdering = OrderingsList[0];

            AllMaterials = new ObservableRangeCollection<MaterialMasterSummary>();
            AvailableMaterials = new ObservableRangeCollection<IStock>();
            // Has to exist before the next assignment, because the
            // SelectedMaterialQualificationCode setter writes its Qualification.
            _selectedMaterialQualification = new MaterialQualification(null);
            MaterialQualificationsList = GetMaterialQualificationsList();
            // Without location selection the list holds only the MaterialMaster entry, so the
            // screen starts in material-master mode. With location selection and a non-empty LOV
            // it starts in stock mode, and the setter already runs the first reload.
            SelectedMaterialQualificationCode = MaterialQualificationsList[0].Code;
            MaterialIsMStock = !MaterialMaster.Equals(SelectedMaterialQualificationCode);
            WarehousesList = new ObservableRangeCollection<WarehouseSummary>();
            SearchInVanstock = true;

            SearchCriteriasList = MLApplication.MLInstance.LOVManager.GetLov("AVAILABILITY_CHECK", "SEARCH_CRITERIA");
            // With an empty LOV, SelectedSearchCriteria stays null and CustomCriteria is sent as
            // null.
            if (SearchCriteriasList.Any())
                SelectedSearchCriteria = SearchCriteriasList[0].Code;

            // Check runs validate, service call and navigation, and its handler is Persistent.
            // Order runs all three phases. Scan has only a pre phase, which always cancels.
            miCheck.OnEvent = new MEventHandler(OnCheckPre, OnCheckBackground, OnCheckPost) { Persistent = true };
            miOrder.OnEvent = new MEventHandler(OnOrderPre, OnOrderBackground, OnOrderPost);
            miScanCommand.OnEvent = new MEventHandler(OnScanPre);
        }

        /// <summary>
        /// Oracle ordering by material key. Where to_int_or_null gives null, NVL turns it into 0;
        /// rows with equal values are then ordered by the raw key text.
        /// </summary>
        protected virtual string GetOrderbbyMatkeyStr()
        {
            return "NVL(to_int_or_null(\"MaterialKey\"),0),\"MaterialKey\"";
        }

	    /// <summary>
	    /// Nothing happens in the pre phase, and the background phase only returns OK. The
	    /// warehouse list is filled in OnPost.
	    /// </summary>
	    public virtual void GetWareHouse()
	    {
		    // Ermitteln der Warehouse
		    MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnBack, OnPost));
	    }

	    protected virtual EventResult OnBack(MEvent ev, EventResult param)
	    {
		    return EventResult.OK(null);
	    }

	    protected virtual void OnPost(MEvent ev, EventResult param)
	    {
		    // Appends storage locations as warehouse summaries; init then puts the pseudo entry in
		    // front of them.
		    WarehousesList.AddRange(MLApplication.MLInstance.LogisticsManager.GetStorageLocationsAsWarehouseSummary(null, false, null, 100, 0, null));
            init();
	    }

	    /// <summary>
	    /// Puts the "All Warehouses" entry (Id -100) at index 0 and selects it only when nothing is
	    /// selected yet. It then refreshes the menu state.
	    /// </summary>
	    protected virtual void init()
	    {
	        // add pseudo-warehouse "All Warehouses"
	        var all = new WarehouseSummary
	        {
	            Id = -100,
	            Name1 = MApplication.Translate("AvailabilityCheckView_AllWarehouses", "All Warehouses")
	        };
	        WarehousesList.Insert(0, all);

	        if (SelectedWarehouse == null)
	        {
	            SelectedWarehouse = all;
	        }

	        UpdateMenuVisibility();
        }

	    /// <summary>
	    /// Clears the delegates of the persistent check handler so it no longer points back at this
	    /// view model. The order and scan handlers are left as they are.
	    /// </summary>
	    protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            miCheck.OnEvent.OnEventPre = null;
            miCheck.OnEvent.OnEventBackground = null;
            miCheck.OnEvent.OnEventPost = null;
        }

        /// <summary>
        /// Opens the platform scanner with the service's prefix and suffix. The scanned text is
        /// assigned to Filter on the UI thread, so it goes through the same suffix check as typed
        /// input.
        /// </summary>
        protected virtual EventResult OnScanPre(MEvent ev)
        {
            MApplication.Instance.Platform.ScanBarcode(scan =>
            {
                MApplication.Instance.PostponeExecuteInUI(() => { Filter = scan; });
            }, BarcodeService.ScanPrefix, BarcodeService.ScanSuffix);

            // Cancelling ends the event after this phase; the scan result arrives through the
            // callback.
            return EventResult.Canceled();
        }

        /// <summary>
        /// Builds the qualification choices. For example, if ShowLocationSelection is on and the
        /// LOV gives A and B, the result is [A, B, MaterialMaster]; with it off, only the
        /// MaterialMaster entry is returned.
        /// </summary>
        protected virtual List<MLOVEntry> GetMaterialQualificationsList()
        {
            var materialQualifications = new List<MLOVEntry>();
            if (ShowLocationSelection)
            {
                var qualifications = MLApplication.MLInstance.LOVManager.GetLov("MATERIAL_QUALIFICATION", "USAGE");
                // A null LOV result just leaves the stock qualifications out.
                if (qualifications != null)
                {
                    materialQualifications.AddRange(qualifications);
                }
            }

            materialQualifications.Add(
                new MLOVEntry
                {
                    Code = MaterialMaster,
                    Text = MApplication.Translate("AvailabilityCheckViewModel_MaterialMasters", "Material Masters")
                });

            return materialQualifications;
        }

        /// <summary>
        /// Called for barcode service notifications; the work is always moved to the UI thread
        /// because it changes bound collections.
        /// </summary>
        private void BarcodeProcessed(object source, BarcodeEvent barcodeEvent)
        {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                switch (barcodeEvent.EventType)
                {
                    case BarcodeEventType.Scan:
                        // A completed scan runs the exact lookup by key, external key or stock.
                        FindMaterialByBarcode(barcodeEvent.Message);
                        break;
                    case BarcodeEventType.Error:
                        // On an error the current filter is used as an ordinary search instead.
                        RefreshMaterials();
                        break;
                }
            });
        }

        public virtual MaterialMaster FindMaterialMasterByMaterialId(int id)
        {
            return MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(id);
        }

        public virtual IEnumerable<MaterialMaster> FindByMaterialKeyOrExternalKey(string barcode)
        {
			// The -1 is passed through to the manager as is.
			return MLApplication.MLInstance.MaterialMasterManager.FindByMaterialKeyOrExternalKey(barcode, -1);
        }

        public virtual IEnumerable<MaterialMaster> GetMaterials(string searchString)
        {
            // Searches material masters by a filter alone; UpdateErrorMessage uses it to choose
            // which "not found" text to show.
            return MLApplication.MLInstance.MaterialMasterManager.GetMaterials(new FieldSearchMaterialMaster
            {
                Filter = searchString
            }, true);
        }

        /// <summary>
        /// Exact barcode lookup for the current mode. When exactly one hit is found, it is selected
        /// at once.
        /// </summary>
        protected virtual void FindMaterialByBarcode(string barcode)
        {
            if (MaterialMaster.Equals(SelectedMaterialQualificationCode))
            {
                AllMaterials.Clear();
                var materials = FindByMaterialKeyOrExternalKey(barcode);

                if (materials != null)
                {
                    AllMaterials.AddRange(materials.Select(x => new MaterialMasterSummary(x)));
                    if (materials.Count() == 1)
                    {
                        // In material-master mode this only selects the material and updates the
                        // menu.
                        SetSelectedMaterialId(materials.First().Id);
                    }
                }
            }
            else
            {
                var stocks = _getStocksFromBarcode(barcode);
                if (stocks != null)
                {
                    // Replaces the stock list with the hits. A null result clears the list
                    // instead.
                    AvailableMaterials.Set(stocks);
                    if (stocks.Count() == 1)
                    {
                        // In stock mode selecting books the stock on the task and navigates back,
                        // so a unique scan hit is used right away.
                        SetSelectedMaterialId(stocks.First().Id);
                    }
                }
                else
                {
                    AvailableMaterials.Clear();
                }
            }
            // exactSearch is true here, so a partial match never gets the "contains the entered
            // string" message.
            UpdateErrorMessage(barcode, true);
            // Raised by hand so the view picks up a selection made inside SetSelectedMaterialId.
            OnPropertyChanged(nameof(SelectedMaterialId));
        }

        protected virtual IEnumerable<IStock> _getStocksFromBarcode(string barcode)
        {
            // Stock lookup is limited to the stock type of the current qualification.
            return StockStorage.Instance.GetStocks(barcode, _selectedMaterialQualification.ToStockType(), false);
        }

        public void OpenAdditionalMaterialInfos(int id)
        {
            AdditionalMaterialInfosViewModel vm;
            // In material-master mode the material is selected first (which also updates the
            // menu), and then the full master is loaded for the details screen.
            if (MaterialMaster.Equals(SelectedMaterialQualificationCode))
            {
                SetSelectedMaterialId(id);
                var selectedMaterialSummary = AllMaterials.FirstOrDefault(x => x.Id == id);
                var material = FindMaterialMasterByMaterialId(selectedMaterialSummary.Id);
                vm = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(material.Value);
            }
            else
            {
                var stock = AvailableMaterials.FirstOrDefault(x => x.Id == id);
                // In stock mode the stock entry itself is handed to the details view model.
                vm = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(stock);
            }

            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(AdditionalMaterialInfosViewModel.STACKMARK, vm);
            // The stack is trimmed back to this screen before the details screen is
            // pushed.
            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Material-master mode only selects. Stock mode finds the stock by id, adds it to the
        /// task's used materials and goes back one screen. Both paths end by trimming the stack to
        /// this screen's marker.
        /// </summary>
        public virtual void SetSelectedMaterialId(int id)
        {
            if (MaterialMaster.Equals(SelectedMaterialQualificationCode))
            {
                SelectedMaterialId = id;
                UpdateMenuVisibility();
            }
            else
            {
                var stock = AvailableMaterials.FirstOrDefault(x => x.Id == id);
                // An existing used material counts as the same item when its material master,
                // serial number and stock type all match this stock.
                var usedMaterial =
                    TaskMaterialsStorage.Instance.GetUsedMaterials()
                        .FirstOrDefault(x => 
                                             x.MaterialMasterId == stock.MaterialMaster.Id &&
                                             x.SerialNumber == stock.SerialNumber &&
                                             x.StockType.Equals(stock.StockType)
                                        );
                // For example, picking the same serial-numbered stock twice leaves one entry with
                // Quantity 2 rather than two entries.
                if (usedMaterial != null)
                {
                    usedMaterial.Quantity++;
                }
                else
                {
                    usedMaterial = CreateUsedMaterial(stock);
                }
                TaskMaterialsStorage.Instance.UseMaterialInTask(usedMaterial, false, false);
                XApplication.Instance.BackToPreviousScreen();
            }
            XApplication.Instance.BackToPreviousMarker(StackMark);
        }

        /// <summary>
        /// Builds a new used-material entry with quantity 1. The storage location is the current
        /// vanstock's id, or -1 when there is no vanstock, and the stock type is copied with
        /// MStockType.CopyFrom.
        /// </summary>
        protected virtual UsedMaterial CreateUsedMaterial(IStock stock)
        {
            var vs = Managers.VanstockManager.Instance.Vanstock;
            return new UsedMaterial
                   {
                       MaterialMasterId = stock.MaterialMaster.Id,
                       MaterialMaster = FindMaterialMasterByMaterialId(stock.MaterialMaster.Id),
                       Quantity = 1,
                       SerialNumber = stock.SerialNumber,
                       StockType = MStockType.CopyFrom(stock.StockType),
                       StorageLocationId = vs == null ? -1 : vs.Id,
                       TaskId = _task.Id,
                       Position = stock.Position
                   };
        }

        /// <summary>
        /// A null warehouse or Id -1 shows a warning and cancels. The -100 "All Warehouses" entry
        /// and real ids pass. A material must be selected as well.
        /// </summary>
        protected virtual EventResult PreCheck()
        {
            var allWarehousesSelected = (SelectedWarehouse != null && SelectedWarehouse.Id == -100);
            if (SelectedWarehouse == null || (SelectedWarehouse.Id == -1))
            {
                if (!allWarehousesSelected)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("Enter_Warehouse", "Please choose one or all warehouses"), MessageType.Info);
                    return EventResult.Canceled();
                }
            }

            if (SelectedMaterial == null)
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Warning", "Warning"),
                    MApplication.Translate("Enter_Material", "Please choose Material"),
                    MessageType.Info);
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        public EventResult OnCheckPre(MEvent ev)
        {
            return PreCheck();
        }

        public virtual EventResult OnCheckBackground(MEvent ev, EventResult param)
        {
            // Guards the dereference of SelectedWarehouse in BuildAvailabilityCheckRequest.
            if (SelectedWarehouse == null) { throw new Exception("no warehouse selected"); }

            var request = BuildAvailabilityCheckRequest();
            
            // The service result is passed on as the result value for OnCheckPost.
            return EventResult.OK(MLApplication.MLInstance.MonoService.AvailabilityCheck(request));
        }

        /// <summary>
        /// Builds the check request from the current selections; TaskId is null when there is no
        /// task.
        /// </summary>
        protected virtual AvailabilityCheckRequest BuildAvailabilityCheckRequest()
        {
            var request = new AvailabilityCheckRequest
                          {
                              MaterialMasterId = SelectedMaterial.Id,
                              IncludeVanstocks = SearchInVanstock,
                              TaskId = _task?.Id,
                              CustomCriteria = SelectedSearchCriteria
                          };

            // Only positive ids are real warehouses. The -100 pseudo entry and any other
            // non-positive id go out as -1; for example, "All Warehouses" sends WareHouseId -1.
            if (SelectedWarehouse.Id > 0)
            {
                request.WareHouseId = SelectedWarehouse.Id;
            }
            else
            {
                request.WareHouseId = -1;
            }
            return request;
        }

        /// <summary>
        /// The cast gives null when the result value is not a sequence of MAvailableMaterial.
        /// </summary>
        public virtual void OnCheckPost(MEvent ev, EventResult param)
        {
            // open result view
            var vm =
                MLApplication.MLInstance.MLViewModelFactory.CreateAvailabilityCheckResultViewModelDeprecated(this,
                    param.ResultValue as IEnumerable<MAvailableMaterial>);
            var resultView = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/AvailabilityCheckResponseView.html", vm);
	         // Gives the result screen its own marker so later navigation can return to it.
	         resultView.StackMarker = "AvailabilityCheckResult";
            // Trims the stack back to this screen before the result screen is pushed.
            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(resultView, NavigationType.Back);
        }

        /// <summary>
        /// Needs a selected material and builds a missing-material entry with quantity 1 for the
        /// background phase. The delivery location is the default storage location, or -1 when
        /// there is none.
        /// </summary>
        private EventResult OnOrderPre(MEvent ev)
        {
            if (SelectedMaterial == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("Enter_Material", "Please choose Material"), MessageType.Info);
                return EventResult.Canceled();
            }
            // With location selection on, one screen is removed from the stack before the order
            // screen opens.
            if (ShowLocationSelection)
            {
                XApplication.Instance.BackToPreviousScreen();
            }

            var stockMissingMaterial = new TaskMissingMaterial
                                       {
                                           MaterialMasterId = SelectedMaterial.Id,
                                           MaterialMaster = FindMaterialMasterByMaterialId(SelectedMaterial.Id),
                                           Quantity = 1,
                                           DeliverySl = MLApplication.MLInstance.LogisticsManager.GetDefaultStorageLocationId() ?? -1,
                                           TaskId = _task.Id
                                       };
            return EventResult.OK(stockMissingMaterial);
        }

        /// <summary>
        /// Builds the order view model from the pre-phase entry; isOrderingTask is true when a task
        /// exists.
        /// </summary>
        private EventResult OnOrderBackground(MEvent ev, EventResult param)
        {
            var stockMissingMaterial = param.ResultValue as TaskMissingMaterial;
            var isOrderingTask = _task != null;
            return
                EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateOrderMissingMaterialViewModel(stockMissingMaterial, isOrderingTask));
        }

        /// <summary>
        /// Opens the stock-order screen for the view model built in the background phase.
        /// </summary>
        protected virtual void OnOrderPost(MEvent ev, EventResult param)
        {
            var res = param.ResultValue as MLOrderMissingMaterialViewModel;
            var itemSelectionPage = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/StockOrder.html", res);
            XApplication.Instance.NavigateTo(itemSelectionPage, NavigationType.Back);
        }

        /// <summary>
        /// Command-bindable overload; the argument is ignored.
        /// </summary>
        public virtual  void RefreshMaterials(object o)
        {
            RefreshMaterials();
        }

        /// <summary>
        /// Reloads the list for the current mode from the current Filter and ordering.
        /// </summary>
        protected virtual void RefreshMaterials()
        {
            if (MaterialMaster.Equals(SelectedMaterialQualificationCode))
            {
                UpdateAllMaterials();
            }
            else
            {
                UpdateAvailableMaterials();
            }
        }

        /// <summary>
        /// Sets ErrorMsg to empty when the current mode's list has entries, and otherwise chooses
        /// among three messages.
        /// </summary>
        protected void UpdateErrorMessage(string searchString, bool exactSearch = false)
        {
            if (MaterialMaster.Equals(SelectedMaterialQualificationCode))
            {
                if (AllMaterials.Any())
                {
                    ErrorMsg = "";
                }
                else
                {
                    ErrorMsg = MApplication.Translate("MaterialNotFound", "No material found");
                }
            }
            else
            {
                if (AvailableMaterials.Any())
                {
                    ErrorMsg = "";
                }
                else
                {
                    // Checks whether the text names an existing material, to tell "no stock" apart
                    // from "no material".
                    var materials = GetMaterials(searchString);

                    // An exact match on material key, ExternalId2 or description means the
                    // material exists but has no matching stock.
                    if (materials.FirstOrDefault(x => string.Equals(searchString, x.MaterialKey)
                    || string.Equals(searchString, x.ExternalId2)
                    || string.Equals(searchString, x.Description)) != null)
                    {
                        ErrorMsg = MApplication.Translate("NoStock", "No Stock found");
                    }
                    else if (exactSearch || !materials.Any())
                    {
                        ErrorMsg = MApplication.Translate("MaterialNotFound", "No material found");
                    }
                    else
                    {
                        ErrorMsg = MApplication.Translate("NoExactMaterialFound", "No material found with a material key, external key or description equals to the entered string, but there exist materials which contain the entered string in the material key, external key or description");
                    }
                }
            }
        }

        protected virtual void UpdateAllMaterials()
        {
            // Finds the OrderingsList entry with the selected key, which gives the same entry as
            // _selectedOrdering.
            var sorting = OrderingsList.FirstOrDefault(x => string.Equals(x.Key, _selectedOrdering.Key));
            var fsmm = _buildFSMM(sorting);
            // Replaces the list contents in place, so bindings to AllMaterials stay attached.
            AllMaterials.ReplaceRange(MLApplication.MLInstance.MaterialMasterManager.GetSummaryMaterials(fsmm));

            MaterialIsMStock = false;
            // Uses the untrimmed backing filter, the same text that went into the search.
            UpdateErrorMessage(_filter);
        }

        /// <summary>
        /// Searches only managed, purchasable and active material masters; Stockonly is left null.
        /// The filter is the untrimmed field.
        /// </summary>
        protected virtual FieldSearchMaterialMaster _buildFSMM(Ordering sorting)
        {
            return new FieldSearchMaterialMaster
                   {
                       Filter = _filter,
                       Ordering = sorting?.OrderExp,
                       OracleOrdering = sorting?.OracleOrderExp,
                       Managed = true,
                       Stockonly = null,
                       Purchasable = true,
                       Active = true
                   };
        }

        protected virtual void UpdateAvailableMaterials()
        {
            var sorting = OrderingsList.FirstOrDefault(x => string.Equals(x.Key, _selectedOrdering.Key));
            string orderExp = sorting?.OrderExp;
            // Loads unused stock matching the trimmed Filter, using the generic order expression.
            // The cast on null picks the overload that takes an MStockType.
            AvailableMaterials.ReplaceRange(StockStorage.Instance.GetUnusedStocks(Filter, false, orderExp, (MStockType) null, 100));
            MaterialIsMStock = true;
            // Removes one trailing character when the filter ends with the scan suffix. For
            // example, "4711#" with the suffix "#" gives "4711".
            var searchString = Filter.EndsWith(BarcodeService.ScanSuffix) ? Filter.Substring(0, Filter.Length - 1) : Filter;
            UpdateErrorMessage(searchString);
        }

        /// <summary>
        /// Check and Order are shown only in material-master mode. Order is enabled only when the
        /// selected material is purchaseable.
        /// </summary>
        public virtual void UpdateMenuVisibility()
        {
            miCheck.IsVisible = MaterialMaster.Equals(SelectedMaterialQualificationCode);
            miOrder.IsVisible = MaterialMaster.Equals(SelectedMaterialQualificationCode);
            if (SelectedMaterial != null) 
            {
                StockStorage.Instance.GetUnusedStocks(SelectedMaterial.MaterialKey, true, null, (MStockType) null, 100);
            }
            miOrder.IsEnabled = (SelectedMaterial != null && SelectedMaterial.Purchaseable);
        }

        /// <summary>
        /// The scan command is always added, then Order (only when there is a task), then Check.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(miScanCommand);
            if (_task != null)
            {
                xcs.AddMenuElement(miOrder);
            }
            xcs.AddMenuElement(miCheck);
        }

    }
}
