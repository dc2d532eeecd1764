/*
 * Lists stocks matching a search filter, a material qualification and a storage location, and
 * hands the chosen stock to a caller's callback. The constructor loads the qualification list and
 * storage locations, registers two orderings and subscribes to barcode and list-change events.
 * Searches go through SearchAvailableStocks: SearchStocksBack fetches local unused stocks for a
 * van stock qualification or remote stocks otherwise, filters and caps them at MaxElem, and
 * SearchStocksPost puts them into List. Each change to List recomputes ErrorMsg.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using MOT.Helpers;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.ViewModel.InventoryCounting;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Utils;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace MOT.ViewModel.Report {
  [JSDependency(name: "EvviRel.AppBase.UIXView.UIXViewModel.SearchList.Ordering")]
  public class StocksListViewModel : ListViewModel<IStock> {
    /// <summary>
    /// Receives the picked stock and the storage location id to use with it.
    /// </summary>
    public delegate void NotifyMaterialSelected(IStock material, int storageLocationId);

    public const string Html = "/logistics/StocksList.html";

    protected NotifyMaterialSelected onMaterialSelected;
    protected MaterialQualification _selectedMaterialQualification;
    public List<MLOVEntry> MaterialQualificationsList { get; set; }

    MMenuCommand ScanCommand;

    string _errorMsg; public string ErrorMsg { get { return _errorMsg; } set { SetProperty(ref _errorMsg, value); } }

    /// <summary>
    /// Upper bound on rows kept from one search; more results trigger a warning.
    /// </summary>
    protected int MaxElem = 200;

    /// <summary>
    /// useDefault decides whether a single qualification entry is preselected and whether storage
    /// locations are loaded at all.
    /// </summary>
    public StocksListViewModel(NotifyMaterialSelected onMaterialSelected, bool useDefault)
      : base(new ObservableRangeCollection<IStock>(), null, null) {

      // Row clicks from the base's SelectListItem are routed to onStockSelected, which adds the
      // location.
      this.OnListItemSelected = new NotifyListItemSelected(onStockSelected);
      this.onMaterialSelected = onMaterialSelected;

      // This handler is removed in Dispose, so the service drops its reference to this view
      // model when the screen closes.
      BarcodeService.CountingNotification += BarcodeProcessed;

      // SearchAvailableStocks becomes the base's filter-update callback.
      this._onSearchFilterUpdated = new NotifySearchFilterUpdated(SearchAvailableStocks);

      MaterialQualificationsList = MLApplication.MLInstance.LOVManager.GetLov("MATERIAL_QUALIFICATION", "USAGE", new LovParameters());

      // A code is preselected only when useDefault is set and the list has exactly one entry;
      // otherwise the qualification starts as null.
      string selectedMaterialQualification = null;
      if(useDefault) {
        if (MaterialQualificationsList?.Count == 1) {
          selectedMaterialQualification = MaterialQualificationsList[0].Code;
        }
      }
      _selectedMaterialQualification = new MaterialQualification(selectedMaterialQualification);
      if(VanstockManager.Instance.Vanstock == null) {
        Logger.info("No vanstock, remove qualification with van");
        // Without a van stock, qualifications whose code starts with V are dropped, e.g. [V1, W1]
        // becomes [W1].
        MaterialQualificationsList?.RemoveAll(x => x.Code.StartsWith("V"));
      }
      // Whenever entries remain, the first one becomes the selection, so in the example above W1
      // is chosen.
      if (MaterialQualificationsList != null && MaterialQualificationsList.Any()) {
        _selectedMaterialQualification.Qualification = MaterialQualificationsList[0].Code;
      }

      // With null locations, QualificationChanged skips its location fallback.
      StorageLocations = useDefault ? MLApplication.MLInstance.LogisticsManager.GetStorageLocations(null) : null;

      // Every change to List, Clear included, reruns OnListCollectionChanged to update ErrorMsg.
      List.CollectionChanged += OnListCollectionChanged;


      // Multiplying by 1 sorts keys by numeric value first, with the plain key breaking ties, so 9
      // comes before 10.
      OrderingsList.Add(new Ordering {
        Key = "MaterialKey",
        OrderExp = "MaterialKey * 1, MaterialKey",
        Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.MaterialKey", "MaterialKey"),
      });
      OrderingsList.Add(new Ordering {
        Key = "Description",
        OrderExp = "Description",
        Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.Description", "Description"),
      });
      // set default
      this._selectedOrdering = OrderingsList[0].Key;

      // Visible only when a camera exists and the user holds the barcode scanning grant.
      ScanCommand = new MMenuCommand(MApplication.GuiTranslate("TaskContactsView_Scan", "Scan")) {
        OnEvent = new MEventHandler(new MEventHandler.EventDelegatePre(OnScanPre)),
        IsVisible = MApplication.Instance.Platform.IsCameraAvailable() && MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING(),
      };

      // QualificationChanged runs as OnKnockoutReady, applying the initial qualification's
      // location choice as a later change would.
      OnKnockoutReady = QualificationChanged;
    }

    /// <summary>
    /// A SelectedLocationId of -1 means no fixed location, so the stock's own StorageLocationId is
    /// passed; without a callback nothing happens.
    /// </summary>
    void onStockSelected(IStock s) {
      if(onMaterialSelected != null) {
        onMaterialSelected(s, this.SelectedLocationId == -1 ? s.StorageLocationId : this.SelectedLocationId);
      }
    }

    /// <summary>
    /// Removing both handlers lets the list and the barcode service drop their references to this
    /// view model.
    /// </summary>
    protected override void Dispose(bool disposing) {
      base.Dispose(disposing);
      List.CollectionChanged -= OnListCollectionChanged;
      BarcodeService.CountingNotification -= BarcodeProcessed;
    }

    /// <summary>
    /// A filter ending with ScanSuffix loses its last character. A non-empty list clears the
    /// message. Otherwise the material master lookup decides: an exact MaterialKey, ExternalId2 or
    /// Description match means the material exists without stock; only partial matches, e.g. filter
    /// 123 finding key 1234, give the longer hint; no match gives material not found.
    /// </summary>
    protected virtual void OnListCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) {
      string filter = this.SearchFilter.EndsWith(BarcodeService.ScanSuffix) ? this.SearchFilter.Substring(0, this.SearchFilter.Length - 1) : this.SearchFilter;
      if (List.Any()) {
        ErrorMsg = "";
        return;
      }
      IEnumerable<MaterialMaster> MaterialMasterFound = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialKeyOrExternalKey(filter);
      if(MaterialMasterFound.FirstOrDefault(x => string.Equals(filter, x.MaterialKey) || string.Equals(filter, x.ExternalId2) || string.Equals(filter, x.Description)) != null) {
        ErrorMsg = MApplication.Translate("NoStock", "No Stock found");
      } else if (MaterialMasterFound.Any()) {
        ErrorMsg = MApplication.Translate("NoExactMaterialFound", "No material found with a material key, external key or description equals to the entered string, but there exist materials which contain the entered string in the material key, external key or description");
      } else {
        ErrorMsg = MApplication.Translate("MaterialNotFound", "No material found");
      }
    }

    /// <summary>
    /// Handling runs later on the UI thread. A scan starts a normal search with the scanned text
    /// and no ordering, unless the selected location is the van stock, where stocks are read
    /// locally and a single hit is selected at once; an error reruns the search with the current
    /// filter.
    /// </summary>
    protected virtual void BarcodeProcessed(object source, BarcodeEvent barcodeEvent) {
      MLApplication.MLInstance.PostponeExecuteInUI(delegate {
        switch (barcodeEvent.EventType) {
          case BarcodeEventType.Scan:
            if(VanstockManager.Instance.Vanstock == null || this._selectedLocationId != VanstockManager.Instance.Vanstock.Id) {
              SearchAvailableStocks(barcodeEvent.Message, null);
              break;
            }
            var stocks = StockStorage.Instance.GetStocks(barcodeEvent.Message, _selectedMaterialQualification.ToStockTypes());
            if (stocks != null) {
              List.Set(stocks);
              if (stocks.Count() == 1) {
                OnListItemSelected(stocks.First());
              }
            } else {
              List.Clear();
            }
            break;
          case BarcodeEventType.Error:
            SearchAvailableStocks();
            break;
        }
      });
    }

    /// <summary>
    /// The setter runs QualificationChanged before notifying, so location and visibility are
    /// already updated.
    /// </summary>
    public string SelectedMaterialQualification {
      get {
        return _selectedMaterialQualification.Qualification;
      }
      set {
        _selectedMaterialQualification.Qualification = value;
        QualificationChanged();
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// For a van stock qualification with a van stock present, the location is forced to the van
    /// and a search starts; the field is set directly, so the SelectedLocationId setter does not
    /// clear List. Otherwise a location not found in StorageLocations falls back to the first one.
    /// </summary>
    protected virtual void QualificationChanged() {
      if (_selectedMaterialQualification.IsVanstock && VanstockManager.Instance.Vanstock != null) {
        _selectedLocationId = VanstockManager.Instance.Vanstock.Id;
        SearchAvailableStocks();
        this.ShowStorageLocations = false;
      } else {
        this.ShowStorageLocations = true;
        if(this.StorageLocations != null && this.StorageLocations.Any() && !this.StorageLocations.Any(x => x.Id == this._selectedLocationId)) {
          this._selectedLocationId = this.StorageLocations[0].Id;
        }
      }
      ErrorMsg = "";
    }

    bool _showStorageLocations; public bool ShowStorageLocations { get { return _showStorageLocations; } set { SetProperty(ref _showStorageLocations, value); } }
    public ObservableRangeCollection<StorageLocation> StorageLocations { get; set; }

    /// <summary>
    /// Changing location empties List; that Clear fires OnListCollectionChanged, which may set a
    /// not-found message, so ErrorMsg is reset afterwards.
    /// </summary>
    int _selectedLocationId; public int SelectedLocationId {
      get {
        return _selectedLocationId;
      }
      set {
        SetProperty(ref _selectedLocationId, value);
        List.Clear();
        this.ErrorMsg = "";
      }
    }

    /// <summary>
    /// Uses the OrderExp of the selected ordering, or null when none matches; MaterialKey gets a
    /// variant qualified with tbstock.
    /// </summary>
    public virtual void SearchAvailableStocks() {
      var order = OrderingsList.FirstOrDefault(x => string.Equals(x.Key, SelectedOrdering));
      string orderExp = order?.OrderExp;
      if("MaterialKey".Equals(SelectedOrdering)) {
        orderExp = "tbstock.MaterialKey * 1, tbstock.MaterialKey";
      }
      SearchAvailableStocks(SearchFilter, orderExp);
    }

    /// <summary>
    /// The first delegate wraps SearchStocksBack's result in EventResult.OK, and the second passes
    /// that ResultValue to SearchStocksPost.
    /// </summary>
    public virtual void SearchAvailableStocks(string searchfilter, string order) {
      var ev = new MEventHandler(
        (ev1, result) => EventResult.OK(SearchStocksBack(searchfilter, order)),
        (ev1, result) => {
          SearchStocksPost(result.ResultValue as IEnumerable<IStock>);
        }
      );
      MLApplication.MLInstance.ExecuteEvent(ev);
    }

    /// <summary>
    /// A row's first line (the page's GetMaterialKeyAndSerialNr($data)): the material key and,
    /// for a serial stock, its serial number.
    /// </summary>
    public virtual string GetMaterialKeyAndSerialNr(IStock stock) {
      // A null stock gives an empty string; without a MaterialMaster a serial stock gives ' - '
      // plus the serial, e.g. ' - S1'.
      if (stock == null)
        return "";
      return string.IsNullOrEmpty(stock.SerialNumber) ? stock.MaterialMaster?.MaterialKey : stock.MaterialMaster?.MaterialKey + " - " + stock.SerialNumber;
    }

    /// <summary>
    /// Hook for subclasses to change or reject each fetched stock; here every stock is kept.
    /// </summary>
    protected virtual bool costumizeAndAcceptResult(IStock s) {
      return true;
    }

    /// <summary>
    /// Null or empty results clear List, which still raises the collection change that sets
    /// ErrorMsg.
    /// </summary>
    protected virtual void SearchStocksPost(IEnumerable<IStock> stocks) {
      if (stocks != null && stocks.Any()) {
        List.Set(stocks);
      } else {
        List.Clear();
      }
    }

    /// <summary>
    /// A van stock qualification reads unused stocks locally with a limit of 100 and flags more
    /// results when over MaxElem; other qualifications search remotely for the selected location,
    /// which reports the flag itself. Accepted stocks are collected up to MaxElem, translating
    /// material masters only for remote results. With 350 remote hits and the flag set, 200 are
    /// kept and the warning is shown.
    /// </summary>
    protected virtual IEnumerable<IStock> SearchStocksBack(string searchfilter, string order) {
      bool moreResults = false;
      IEnumerable<IStock> stocks;
      if(_selectedMaterialQualification.IsVanstock) {
        stocks = StockStorage.Instance.GetUnusedStocks(searchfilter, false, order, _selectedMaterialQualification.ToStockTypes(), 100);
        moreResults = stocks.Count() > MaxElem;
      } else {
        (stocks, moreResults) = StockStorage.Instance.SearchStocksRemote(this.SelectedLocationId, searchfilter, this._selectedMaterialQualification.ToStockType());
      }
      if (stocks != null) {
        List<IStock> tmpStocks = new List<IStock>();
        var translate = !_selectedMaterialQualification.IsVanstock;
        foreach(IStock s in stocks) {
          if(costumizeAndAcceptResult(s)) {
            if(translate) {
              MaterialMasterUtils.Translate(s.MaterialMaster);
            }
            tmpStocks.Add(s);
            if(tmpStocks.Count >= MaxElem) {
              break;
            }
          }
        }
        stocks = tmpStocks;

        if(moreResults) {
          MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("MoreResultsFound", "More than {0} materials found. Please use the filter to narrow the result.", MaxElem), MessageType.Info);
          stocks = stocks.Take(MaxElem);
        }
      }
      return stocks;
    }

    /// <summary>
    /// The scan entry is added ahead of the base class's menu entries.
    /// </summary>
    public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen xcs) {
      xcs.AddMenuElement(ScanCommand);
      base.AssignMenuCommands(xcs);
    }
  }
}
