/*
 * Shows stock for one material qualification and one storage location, filtered by typed or
 * scanned text and sorted by a chosen key. The constructor loads the qualifications, locations and
 * two orderings, picks the defaults, subscribes to barcode events and sets Search to run once the
 * page is ready. Changing the location, ordering or qualification, or a barcode event, reruns
 * Search. Search hands the query to the event handler and passes its result to ShowStocks;
 * van-stock qualifications read local unused stock, and the others ask the server about the
 * selected location. Selecting a stock shows Movement and Adjustment, unless the deny grant is
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Helpers;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Report;

namespace MOT.ViewModel.Vanstock.New
{
    /// <summary>
    /// Stock screen of the new logistics ("/logistics/new/VanStock.html"): the stock of a storage
    /// location (the van by default) for a material qualification, filtered by text or barcode
    /// and sorted; the chosen stock can be moved or adjusted.
    /// </summary>
    public class MlVanstockViewModelNew : XViewModel
    {
        /// <summary>
        /// The navigation marker of this page; Movement and Adjustment go back to it before opening
        /// their screen, so that screen opens straight above this one.
        /// </summary>
        public const string StackMark = "/logistics/new/VanStock.html";

        protected IStock _selectedStock;
        protected int _selectedLocationId;
        /// <summary>
        /// Changed in place by the SelectedMaterialQualification setter; its IsVanstock flag
        /// decides between a local and a remote search.
        /// </summary>
        protected MaterialQualification _selectedMaterialQualification;
        /// <summary>
        /// Never null, because the Filter setter turns null into empty text.
        /// </summary>
        private string _filter = "";
        private string _errorMsg;
        private bool _showStorageLocations;
        private string _selectedOrdering;

        private readonly MMenuCommand _movementCmd;
        private readonly MMenuCommand _adjustmentCmd;

        public BarcodeService BarcodeService { get; }

        public ObservableRangeCollection<IStock> Stock { get; } = new ObservableRangeCollection<IStock>();

        public List<MLOVEntry> MaterialQualificationsList { get; }
        public ObservableRangeCollection<StorageLocation> StorageLocations { get; }
        public List<Ordering> OrderingsList { get; } = new List<Ordering>();

        public MlVanstockViewModelNew()
        {
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            // Every barcode event reaches BarcodeProcessed until Dispose removes the handler.
            BarcodeService.CountingNotification += BarcodeProcessed;

            MaterialQualificationsList = MLApplication.MLInstance.LOVManager.GetLov("MATERIAL_QUALIFICATION", "USAGE", new LovParameters());
            if (VanstockManager.Instance.Vanstock == null)
            {
                // With no van assigned, qualification codes that begin with "V" are dropped, so
                // the default picked below comes from the remaining entries.
                MaterialQualificationsList?.RemoveAll(x => x.Code.StartsWith("V"));
            }
            // The default qualification is the first remaining entry; if the list is null or
            // empty, a null code is passed.
            _selectedMaterialQualification = new MaterialQualification(MaterialQualificationsList?.FirstOrDefault()?.Code);
            StorageLocations = MLApplication.MLInstance.LogisticsManager.GetStorageLocations(null, true);
            // The default location is the van's id, or else the first storage location's, or else
            // -1; for example, with no van and locations 7 and 9, the default is 7.
            _selectedLocationId = VanstockManager.Instance.Vanstock?.Id ?? StorageLocations.FirstOrDefault()?.Id ?? -1;

            OrderingsList.Add(new Ordering
            {
                Key = "MaterialKey",
                OrderExp = "MaterialKey * 1, MaterialKey",
                Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.MaterialKey", "MaterialKey"),
            });
            OrderingsList.Add(new Ordering
            {
                Key = "Description",
                OrderExp = "Description",
                Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.Description", "Description"),
            });
            // The first ordering is the default; Search finds its sort expression by this Key.
            _selectedOrdering = OrderingsList[0].Key;

            _movementCmd = new MMenuCommand(MApplication.GuiTranslate("VanstockView_InventoryMovement", "Movement"), null);
            _movementCmd.OnEvent.OnEventPre = OnMovement;
            _adjustmentCmd = new MMenuCommand(MApplication.GuiTranslate("VanstockView_InventoryAdjustment", "Adjustment"), null);
            _adjustmentCmd.OnEvent.OnEventPre = OnAdjustment;
            // No stock is selected yet, so this hides both commands at the start.
            UpdateMenuVisibilities();

            // The first search waits until the page's bindings are ready, rather than running in
            // the constructor.
            OnKnockoutReady = Search;
        }

        #region Bound values

        public string Filter
        {
            get { return _filter; }
            set { SetProperty(ref _filter, value ?? ""); }
        }

        public string ScanSuffix => BarcodeService?.ScanSuffix;

        public string ErrorMsg
        {
            get { return _errorMsg; }
            set { SetProperty(ref _errorMsg, value); }
        }

        /// <summary>Other locations than the van are chosen from a list.</summary>
        public bool ShowStorageLocations
        {
            get { return _showStorageLocations; }
            set { SetProperty(ref _showStorageLocations, value); }
        }

        public int SelectedLocationId
        {
            get { return _selectedLocationId; }
            set
            {
                SetProperty(ref _selectedLocationId, value);
                // The old location's rows and message are cleared before the new search, and the
                // search runs even when the same id is set again.
                Stock.Clear();
                ErrorMsg = "";
                Search();
            }
        }

        public string SelectedOrdering
        {
            get { return _selectedOrdering; }
            set
            {
                SetProperty(ref _selectedOrdering, value);
                Search();
            }
        }

        public string SelectedMaterialQualification
        {
            get { return _selectedMaterialQualification.Qualification; }
            set
            {
                // The qualification object is changed rather than replaced, so the change notice
                // is raised by hand.
                _selectedMaterialQualification.Qualification = value;
                OnPropertyChanged(nameof(SelectedMaterialQualification));
                // The location list appears only for qualifications that are not van stock.
                ShowStorageLocations = !_selectedMaterialQualification.IsVanstock;
                if (_selectedMaterialQualification.IsVanstock && VanstockManager.Instance.Vanstock != null)
                {
                    // For a van-stock qualification the location returns to the van; the field is
                    // set directly so that only the single search below runs, not a second one
                    // from the SelectedLocationId setter.
                    _selectedLocationId = VanstockManager.Instance.Vanstock.Id;
                    OnPropertyChanged(nameof(SelectedLocationId));
                }
                Stock.Clear();
                Search();
            }
        }

        public virtual IStock SelectedStock
        {
            get { return _selectedStock; }
            set
            {
                SetProperty(ref _selectedStock, value);
                // SelectedStockId is computed from the selection and has no setter, so its change
                // notice is raised here.
                OnPropertyChanged(nameof(SelectedStockId));
                UpdateMenuVisibilities();
            }
        }

        public int SelectedStockId => SelectedStock?.Id ?? -1;

        #endregion

        #region Page calls

        public void SelectStock(IStock stock)
        {
            SelectedStock = stock;
        }

        /// <summary>The quantity shown beside a stock: the free of the whole, for a van stock.</summary>
        public string GetMaterialQty(IStock stock)
        {
            if (stock == null)
                return "";
            // With a free quantity of 3 out of 5, this shows "3/5"; without a free quantity, it
            // shows "5".
            return stock.FreeQuantity.HasValue ? $"{stock.FreeQuantity}/{stock.Quantity}" : stock.Quantity.ToString();
        }

        public void OpenAdditionalMaterialInfos(IStock stock)
        {
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(stock);
            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(AdditionalMaterialInfosView.HtmlConst, vm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Searches the stock of the chosen location: the van's locally, any other on the server.
        /// </summary>
        public void Search()
        {
            // If the filter ends with the scanner's suffix, the suffix is cut before searching;
            // Filter itself keeps it, and typed text without it is used as it stands.
            var filter = BarcodeService.SuffixMatch(Filter) ? BarcodeService.TrimSuffix(Filter) : Filter;
            // An unknown ordering key gives a null sort expression.
            var order = OrderingsList.FirstOrDefault(x => x.Key == SelectedOrdering)?.OrderExp;
            MLApplication.MLInstance.ExecuteEvent(new MEventHandler(null,
                (ev, pre) => EventResult.OK(SearchStocks(filter, order)),
                (ev, back) => ShowStocks(back.ResultValue as IEnumerable<IStock>)));
        }

        protected virtual IEnumerable<IStock> SearchStocks(string filter, string order)
        {
            if (_selectedMaterialQualification.IsVanstock)
            {
                // The van search uses the qualification's stock types and up to 100 rows, and does
                // not use _selectedLocationId.
                return StockStorage.Instance.GetUnusedStocks(filter, false, order, _selectedMaterialQualification.ToStockTypes(), 100);
            }
            // Only the first item of the returned tuple is used as the result.
            return StockStorage.Instance.SearchStocksRemote(_selectedLocationId, filter, _selectedMaterialQualification.ToStockType()).Item1;
        }

        protected virtual void ShowStocks(IEnumerable<IStock> stocks)
        {
            // A null or empty result clears the list and shows a translated "No Stock found".
            if (stocks != null && stocks.Any())
            {
                Stock.Set(stocks);
                ErrorMsg = "";
            }
            else
            {
                Stock.Clear();
                ErrorMsg = MApplication.Translate("NoStock", "No Stock found");
            }
        }

        protected virtual void BarcodeProcessed(object source, BarcodeEvent barcodeEvent)
        {
            // The handler is queued onto the UI thread: a scan replaces Filter with the scanned
            // text, and any other event type only reruns the search with the current filter.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                if (barcodeEvent.EventType == BarcodeEventType.Scan)
                {
                    Filter = barcodeEvent.Message;
                }
                Search();
            });
        }

        #endregion

        #region Menu

        protected virtual void UpdateMenuVisibilities()
        {
            // When the deny grant is set, both commands stay hidden whatever is selected.
            bool deny = MLApplication.MLInstance.UserGrants.CanDENY_STOCK_ADJUSTMENT(false);
            _movementCmd.Visible = SelectedStock != null && !deny;
            _adjustmentCmd.Visible = SelectedStock != null && !deny;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_movementCmd);
            xcs.AddMenuElement(_adjustmentCmd);
        }

        private EventResult OnMovement(MEvent ev)
        {
            // This is null when the selected id is not in StorageLocations, as with the -1
            // default.
            var source = StorageLocations.FirstOrDefault(s => s.Id == _selectedLocationId);
            var vm = new MLVanstockMovementViewModelNew(source, SelectedStock, _selectedMaterialQualification);
            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(MLApplication.MLInstance.XViewFatory.CreateVanstockMovementView(vm), NavigationType.Back);
            return null;
        }

        private EventResult OnAdjustment(MEvent ev)
        {
            var vm = new StockAdjustmentViewModel(SelectedStock);
            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(StockAdjustmentView.HtmlViewConst, vm), NavigationType.Back);
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removes the barcode handler added in the constructor, so the service no longer calls
            // back into this disposed model.
            BarcodeService.CountingNotification -= BarcodeProcessed;
        }

        #endregion
    }
}
