/*
 * Backs a material search screen whose criteria live in one shared FieldSearchMaterialMaster:
 * filter text, type, ordering, van-stock and purchasable flags are written into it. Changing type,
 * ordering or either flag calls RefreshMaterials, which runs GetMaterialsFiltered as the back step
 * of a platform event and then replaces Materials in the post step. Camera scans and
 * barcode-service events feed the filter; the service path looks up exact matches, falls back to
 * "like" matching on error, and auto-selects a single hit. A chosen material is reported through
 * one of two events, either alone, with a quantity, or as a checked set via the Add menu.
 * Substitution lookups run on a background task and navigate to a result screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Report;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System.Threading.Tasks;
using System.Threading;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Vanstock.New;
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing;

namespace MOT.ViewModel
{

    public class MaterialMasterSearchViewModel : XViewModel, IMaterialMasterSearchViewModel
    {
        /// <summary>
        /// Built in the constructor and visible only when a camera is available and the user holds
        /// the barcode-scanning grant.
        /// </summary>
        protected MMenuCommand ScanCommand;
        /// <summary>
        /// Navigation marker passed to BackToPreviousMarker before pushing the detail or
        /// substitution screen, and again after a substitution is confirmed.
        /// </summary>
        public const string StackMark = "/logistics/MaterialMasterSearchView.html";
        private string _selectedOrdering;

        /// <summary>
        /// Its handler is attached only when AllowAdding is set to true; it stays disabled until at
        /// least one material is checked.
        /// </summary>
        protected MMenuCommand MiAdd = new MMenuCommand(MApplication.GuiTranslate("Add", "Add"));

        private bool _allowAdding;
        private bool _onlyVanStock;
        private bool _showStockFilter = true;
        private bool _showPurchaseFilter = true;
        private bool _onlyPurchasableArticles;
        private bool _showVanstockIcon = true;
        private ObservableRangeCollection<MaterialMaster> _Materials = new ObservableRangeCollection<MaterialMaster>();
        private string _filter = "";



        //Barcode Processing Part
        public BarcodeService BarcodeService { get; private set; }



        /// <summary>
        /// Toggled by CheckMaterialById and read by OnAdd; ids refer to entries in Materials at the
        /// time of checking.
        /// </summary>
        public ObservableRangeCollection<int> CheckedMaterialsIds { get; set; } = new ObservableRangeCollection<int>();

        /// <summary>
        /// Optional validator for OnMaterialWithQuantitySelected; when null, any quantity is
        /// accepted.
        /// </summary>
        public Func<int, bool> CheckQuantity { get; set; }

        public bool AllowAdding
        {
            get { return _allowAdding; }

            // Setting true wires OnAdd and disables the Add item until something is checked;
            // setting false leaves the handler attached. AssignMenuCommands reads this flag, so it
            // must be set before the menu is built.
            set
            {
                if (value)
                {
                    MiAdd.OnEvent.OnEventPre = OnAdd;
                    MiAdd.IsEnabled = false;
                }

                SetProperty(ref _allowAdding, value);
            }
        }

        public FieldSearchMaterialMaster FieldSearchMaterialMaster { get; set; }

        public List<Ordering> OrderingsList { get; private set; }

        public bool QuantityRequired { get; private set; }

        /// <summary>
        /// Reads and writes straight through to FieldSearchMaterialMaster, so that object must be
        /// non-null; every assignment triggers a refresh.
        /// </summary>
        public string Type
        {
            get => FieldSearchMaterialMaster.Type;
            set
            {
                FieldSearchMaterialMaster.Type = value;
                OnPropertyChanged(nameof(Type));
                RefreshMaterials();
            }
        }

        public string CustomTitle { get; set; }

        public string SelectedOrdering
        {
            get => _selectedOrdering;
            // Only the key is stored here; the refresh resolves it to order expressions in
            // SetFieldOnFieldSerachMaterialMaster.
            set
            {
                SetProperty(ref _selectedOrdering, value);
                RefreshMaterials();
            }
        }

        /// <summary>
        /// Hands the current filter text to the barcode service; the value the service returns is
        /// not used here.
        /// </summary>
        public void ProcessBarcode(object o = null)
        {
            BarcodeService.ProcessBarcode(Filter);
        }

        /// <summary>
        /// Finds the material by id in the currently loaded list, then opens its additional-info
        /// screen above the search screen's marker.
        /// </summary>
        public virtual void OpenAdditionalMaterialInfos(int id)
        {
            MaterialMaster mmSel = Materials.FirstOrDefault(x => x.Id == id);

            AdditionalMaterialInfosViewModel vm =
                MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(mmSel.Value);

            XScreen viewScreen = MLApplication.MLInstance.XViewFatory.CreateAdditionalMaterialInfoView(vm);

            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(viewScreen, NavigationType.Back);
        }

        [Obsolete("In base class MaterialMasterSearchViewModel add a list of search sources that cab be set from callers")]
        public bool OnlyVanStock
        {
            // A value set on FieldSearchMaterialMaster takes precedence over the backing field.
            get
            {
                if (FieldSearchMaterialMaster != null)
                {

                    if(FieldSearchMaterialMaster.OnlyVanStock != null)
                    {
                        return FieldSearchMaterialMaster.OnlyVanStock.Value;
                    }
                }

                return _onlyVanStock;
            }
            set
            {
                // Stores true or null, so unchecking removes the van-stock restriction rather than
                // asking for non-van-stock items.
                FieldSearchMaterialMaster.OnlyVanStock = value ? true : null;

                RefreshMaterials();

                SetProperty(ref _onlyVanStock, value);
            }
        }

        public bool ShowStockFilter
        {
            get => _showStockFilter;
            set => SetProperty(ref _showStockFilter, value);
        }

        public bool ShowPurchaseFilter
        {
            get => _showPurchaseFilter;
            set => SetProperty(ref _showPurchaseFilter, value);
        }

        public bool OnlyPurchasableArticles
        {
            get => _onlyPurchasableArticles;
            set
            {

                // Same true-or-null pattern: false means no purchasable filter at all, not "only
                // non-purchasable".
                FieldSearchMaterialMaster.Purchasable = value ? true : null;

                RefreshMaterials();

                SetProperty(ref _onlyPurchasableArticles, value);
            }
        }

        /// <summary>
        /// The constructor assigns the search object before anything reads it; the default ordering
        /// is the first entry of GetOrderingsListLov, so an override must return at least one
        /// entry.
        /// </summary>
        public MaterialMasterSearchViewModel(FieldSearchMaterialMaster fieldSearchMaterialMaster, bool quantityRequired = false)
        {
            // Remote search is offered only when the SYNC_FILTERED_CACHE parameter equals "1".
            RemoteSearchAllowed = "1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE"));
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            BarcodeService.CountingNotification += BarcodeProcessed;

            FieldSearchMaterialMaster = fieldSearchMaterialMaster;

            OrderingsList = GetOrderingsListLov();

            _selectedOrdering = OrderingsList[0].Key;

            QuantityRequired = quantityRequired;

            

            // The initial filter goes through the Filter setter so suffix processing applies; an
            // empty or null filter is skipped and _filter stays "".
            if (!fieldSearchMaterialMaster.Filter.IsNullOrEmpty())
            {
                Filter = fieldSearchMaterialMaster.Filter;
            }

            _selectedOrdering = OrderingsList[0].Key;

            QuantityRequired = quantityRequired;

            var searchCmd = new MMenuCommand(MApplication.GuiTranslate("TaskContactsView_Scan", "Scan"));
            searchCmd.OnEvent = new MEventHandler(OnScanPre);
            searchCmd.IsVisible = MApplication.Instance.Platform.IsCameraAvailable() && MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING();
            ScanCommand = searchCmd;
        }

        /// <summary>
        /// Each ordering pairs a local expression with an Oracle one. The key ordering sorts by the
        /// numeric value of the key first, then by its text, so "9" comes before "10"; the Oracle
        /// form maps non-numeric keys to 0 before the text comparison.
        /// </summary>
        protected virtual List<Ordering> GetOrderingsListLov()
        {
            return new List<Ordering>
            {
                new Ordering()
                {
                    Key = "MaterialKey",
                    OrderExp = "MaterialKey * 1, MaterialKey",
                    OracleOrderExp = "NVL(to_int_or_null(\"MaterialKey\"),0),\"MaterialKey\"",
                    Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " +
                                  MApplication.Translate("MaterialMaster.MaterialKey", "Key")
                },
                new Ordering()
                {
                    Key = "Description",
                    OrderExp = "Description",
                    OracleOrderExp = "Description",
                    Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " +
                                  MApplication.Translate("MaterialMaster.Description", "Description")
                }
            };
        }

        /// <summary>
        /// The scan result is applied in the callback on the UI thread. The Filter assignment runs
        /// second, and its setter writes its own value into FieldSearchMaterialMaster.Filter, so
        /// that value is the one left in the search criteria. No refresh is started here.
        /// </summary>
        protected virtual EventResult OnScanPre(MEvent ev)
        {
            MApplication.Instance.Platform.ScanBarcode((scan) =>
            {
                MApplication.Instance.PostponeExecuteInUI(() =>
                {
                    FieldSearchMaterialMaster.Filter = BarcodeService.FilterBarcode(scan);
                    Filter = scan;
                });

            }, BarcodeService.ScanPrefix, BarcodeService.ScanSuffix);

            return EventResult.Canceled();
        }

        /// <summary>
        /// Runs on the UI thread. Scan does a synchronous exact-match lookup, replaces Materials
        /// and auto-selects when exactly one material matches. Error switches to "like" matching,
        /// refreshes, and then queues a second event that auto-selects if the list holds exactly
        /// one entry.
        /// </summary>
        protected virtual void BarcodeProcessed(object source, BarcodeEvent barcodeEvent)
        {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                switch (barcodeEvent.EventType)
                {
                    case BarcodeEventType.Scan:
                        var list = ProcessBarcodeValue(barcodeEvent.Message);
                        Materials.Clear();

                        if (list != null)
                        {
                            Materials.AddRange(list);

                            if (list.Count() == 1)
                            {
                                AutoSelectIfSingleResult(list);
                            }
                        }

                        break;

                    case BarcodeEventType.Error:
                        FieldSearchMaterialMaster.FilterMatchingType = FieldSearchMaterialMaster.FilterMatchType.fmtLike;
                        RefreshMaterials();

                        MApplication.Instance.Platform.ExecuteEvent(
                            new MEventHandler(null, (ev, param) =>
                        {
                            if (Materials.Count() == 1)
                            {
                                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                                {
                                    AutoSelectIfSingleResult(Materials);
                                });
                            }

                            return EventResult.Canceled();
                        }, null), null);
                        break;
                }
            });
        }

        /// <summary>
        /// Uses First, so callers must pass a non-empty sequence; both callers check for a count of
        /// one.
        /// </summary>
        protected virtual void AutoSelectIfSingleResult(IEnumerable<MaterialMaster> materials)
        {
            SetSelectedMaterialId(materials.First().Id);
        }

        /// <summary>
        /// A null result from the service becomes a null view model, which SelectSubstitution
        /// treats as nothing to show.
        /// </summary>
        protected virtual SubstitutionsResultViewModel CreateSubstitutionsResultViewModel(int matId, CancellationToken? ct)
        {
            var result = MonoService.Instance.GetSubstitutionList(ct, matId, 5);
            if (result == null) return null;
            return MLApplication.MLInstance.MLViewModelFactory.CreateSubstitutionsResultViewModel(null, result);
        }

        /// <summary>
        /// The activity screen is hidden on every path: no result, a failed lookup, after
        /// navigating, or on cancellation.
        /// </summary>
        public void SelectSubstitution(int matId)
        {
            CancellationToken? ct = null;
            try
            {
                
                 // The token from the activity screen is passed to the substitution lookup.
                 ct = MApplication.Instance.Platform.ShowActivityScreen();
                
                // The lookup runs off the UI thread; every screen change and HideActivityScreen
                // call is marshalled back through PostponeExecuteInUI.
                System.Threading.Tasks.Task.Run(() =>
                {

                    SubstitutionsResultViewModel vm;
                    try
                    {
                        vm = CreateSubstitutionsResultViewModel(matId, ct);
                    }
                    catch (Exception ex)
                    {
                        Logger.error(ex);
                        MLApplication.MLInstance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                        return;
                    }
                    if (vm == null)
                    {
                        MLApplication.MLInstance.PostponeExecuteInUI(() =>
                        {
                            MApplication.Instance.Platform.HideActivityScreen();
                        });
                        return;
                    }

                    // Subscribed before navigating, so a confirmation on the result screen updates
                    // this search.
                    vm.SubstitutionConfirmed += OnSubstitutionConfirmed;

                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        XScreen v = MLApplication.MLInstance.XViewFatory.CreateSubstitutionsResultView(vm);

                        XApplication.Instance.BackToPreviousMarker(StackMark);
                        XApplication.Instance.NavigateTo(v, NavigationType.Back);
                        MApplication.Instance.Platform.HideActivityScreen();
                    });
                });

            }
            catch (TaskCanceledException e)
            {
                Logger.error(e);
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }
       
        

        /// <summary>
        /// Puts the confirmed material's key into the filter, or "" when none was chosen, then
        /// returns to the search screen. It does not start a refresh itself.
        /// </summary>
        private void OnSubstitutionConfirmed(object sender, SubstitutionResultEventArgs e)
        {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                Filter = e.SelectedMaterial != null ? e.SelectedMaterial.MaterialKey : "";

                XApplication.Instance.BackToPreviousMarker(StackMark);
            });

        }

        public event MaterialMasterSelectedDelegate OnMaterialMasterSelected;

        public event MaterialMasterWithQuantitySelectedHandler OnMaterialMasterWithQuantitySelected;

        public bool ShowVanstockIcon
        {
            get => _showVanstockIcon;
            set => SetProperty(ref _showVanstockIcon, value);
        }

        public ObservableRangeCollection<MaterialMaster> Materials
        {
            get => _Materials;
            set => SetProperty(ref _Materials, value);
        }

        public string Filter
        {
            get => _filter;
            set
            {
                // When the input ends with the barcode suffix, the processed barcode replaces it,
                // and both the bound field and the search criteria receive the processed value.
                string newValue = value;

                // check if suffix match on input (value from handheld)
                if (BarcodeService != null && BarcodeService.SuffixMatch(value))
                {
                    newValue = BarcodeService.ProcessBarcode(value);
                }

                this.FieldSearchMaterialMaster.Filter = newValue;
                SetProperty(ref _filter, newValue);
            }
        }

        public bool RemoteSearchAllowed { get; set; }
        public bool VanstockSearchAllowed { get; set; }

        /// <summary>
        /// Passes false, which GetMaterialsFiltered forwards to the manager as a non-local search
        /// and which also bypasses the minimum-length check.
        /// </summary>
        public void ExecuteRemoteSearch()
        {
            RefreshMaterials(false);
        }

        public virtual void ExecuteLocalSearch()
        {
            // Forces "like" matching, undoing the exact matching that ProcessBarcodeValue leaves
            // behind.
            this.FieldSearchMaterialMaster.FilterMatchingType = FieldSearchMaterialMaster.FilterMatchType.fmtLike;
            this.RefreshMaterials();
        }

        public virtual void RefreshMaterials(bool localSearch = true)
        {
            // No pre step; the query runs in onRefreshBack and the list update in onRefreshPost.
            // The localSearch flag travels as the event's additional value.
            MApplication.Instance.Platform.ExecuteEvent(
                    new MEventHandler(
                        null,
                        onRefreshBack,
                        onRefreshPost),
                    localSearch);
        }

        protected virtual EventResult onRefreshBack(MEvent ev, EventResult preResult)
        {
            var localSearch = (bool)ev.Additional;
            return EventResult.OK(GetMaterialsFiltered(localSearch));
        }

        private void onRefreshPost(MEvent ev, EventResult backResult)
        {
            // Set replaces the collection's contents in place, followed by an explicit change
            // notification for Materials.
            var list = backResult.ResultValue as IEnumerable<MaterialMaster>;
            Materials.Set(list);
            OnPropertyChanged("Materials");
        }

        public void showSubstitutionDetails(int replacementMatID)
        {
            MaterialMaster replMM = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(replacementMatID);
            string replacementDesc = replMM.Description + "\n" + replMM.MaterialKey;
            MApplication.Instance.ShowMessage(MApplication.Translate("SubstitutionInfo", "Substitution"), replacementDesc);
        }

        protected virtual void SetFieldOnFieldSerachMaterialMaster()
        {
            // An unknown key clears both order expressions to null.
            var curOrdering = OrderingsList.FirstOrDefault(x => string.Equals(x.Key, _selectedOrdering));

            this.FieldSearchMaterialMaster.Ordering = curOrdering == null ? null : curOrdering.OrderExp;
            this.FieldSearchMaterialMaster.OracleOrdering = curOrdering == null ? null : curOrdering.OracleOrderExp;
        }

        protected virtual IEnumerable<MaterialMaster> GetMaterialsFiltered(bool localSearch = true)
        {
            // With SYNC_FILTERED_CACHE set to "0", a local search whose filter is shorter than the
            // minimum returns an empty list without querying; for example, minimum 3 and filter
            // "ab" gives no results. A negative minimum disables the check.
            if ("0".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE")))
            {
                if (localSearch && MaterialMasterStorage.minLengthFilterForLocalSearch >= 0 && this.FieldSearchMaterialMaster.Filter.Length < MaterialMasterStorage.minLengthFilterForLocalSearch)
                {
                    return new List<MaterialMaster>();
                }
            }

            SetFieldOnFieldSerachMaterialMaster();

            List<MaterialMaster> resultList = MLApplication.MLInstance.MaterialMasterManager.GetMaterials(this.FieldSearchMaterialMaster, localSearch);

            return ValidateMaterials(resultList);
        }

        /// <summary>
        /// Exact matching stays set on the shared criteria for later refreshes until
        /// ExecuteLocalSearch or the barcode error path switches it back to "like".
        /// </summary>
        protected virtual IEnumerable<MaterialMaster> ProcessBarcodeValue(string barcode)
        {
            this.FieldSearchMaterialMaster.Filter = barcode;
            this.FieldSearchMaterialMaster.FilterMatchingType = FieldSearchMaterialMaster.FilterMatchType.fmtEqual;

            return GetMaterialsFiltered();
        }

        /// <summary>
        /// Hook for subclasses to drop or adjust results; the base returns the list unchanged.
        /// </summary>
        protected virtual List<MaterialMaster> ValidateMaterials(List<MaterialMaster> resultList)
        {
            return resultList;
        }

        /// <summary>
        /// Only ids present in the loaded list are honoured; the material is added to the search
        /// cache before listeners are told.
        /// </summary>
        public virtual void SetSelectedMaterialId(int id)
        {
            MaterialMaster mmSel = Materials.Find(x => x.Id == id);
            if (mmSel == null) return;
            MLApplication.MLInstance.MaterialMasterManager.AddMaterialInSearchCache(mmSel);
            ExecDelegate(new List<IMaterialMaster> { mmSel.Value });
        }

        protected virtual void ExecDelegate(List<IMaterialMaster> mats)
        {
            OnMaterialMasterSelected?.Invoke(mats);
        }
        private bool IsQuantitySelectedValid(int quantity)
        {
            return CheckQuantity == null || CheckQuantity(quantity);
        }
        /// <summary>
        /// An invalid quantity returns silently without caching or notifying; a missing material is
        /// not reported to listeners.
        /// </summary>
        public void OnMaterialWithQuantitySelected(int id, int quantity)
        {
            MaterialMaster mmSel = Materials.SingleOrDefault(m => m.Id == id);

            if (!IsQuantitySelectedValid(quantity))
            {
              return;
            }

            MLApplication.MLInstance.MaterialMasterManager.AddMaterialInSearchCache(mmSel);
            InvokeSelectedWithQtyCallback(quantity, mmSel);
        }

        protected virtual void InvokeSelectedWithQtyCallback(int quantity, MaterialMaster mat)
        {
            if (OnMaterialMasterWithQuantitySelected != null && mat != null)
            {
                OnMaterialMasterWithQuantitySelected(mat.Value, quantity);
            }
        }

        /// <summary>
        /// The scan item is always added, with its visibility fixed in the constructor; the Add
        /// item appears only when adding is allowed.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(ScanCommand);

            if (AllowAdding)
            {
                xcs.AddMenuElement(MiAdd);
            }
        }

        /// <summary>
        /// Toggles the id in the checked set; ids of zero or below, or ids not in the loaded list,
        /// are ignored. Add is enabled exactly while something is checked.
        /// </summary>
        public void CheckMaterialById(int id)
        {
            if(id <= 0) //material not exists.
            {
                return;
            }

            MaterialMaster mmSel = Materials.SingleOrDefault(m => m.Id == id);

            if (mmSel == null)
            {
                return;
            }

            if (CheckedMaterialsIds.Contains(mmSel.Id))
            {
                CheckedMaterialsIds.Remove(mmSel.Id);
            }
            else
            {
                CheckedMaterialsIds.Add(mmSel.Id);
            }

            MiAdd.IsEnabled = CheckedMaterialsIds.Any();
        }

        /// <summary>
        /// Checked ids that are no longer in Materials, for example after a refresh, are logged and
        /// skipped. Listeners are still notified even if the resulting list is empty.
        /// </summary>
        private EventResult OnAdd(MEvent ev)
        {
            var materials = new List<IMaterialMaster>();
            foreach (var matId in CheckedMaterialsIds)
            {
                var mmSel = Materials.Find(x => x.Id == matId);
                if (mmSel == null)
                {
                    Logger.error("MaterialMasterSearchViewModel.OnAdd: Material with id {0} not found!", matId);
                    continue;
                }
                MLApplication.MLInstance.MaterialMasterManager.AddMaterialInSearchCache(mmSel);
                materials.Add(mmSel.Value);
            }

            MaterialMasterSelected(materials);
            return EventResult.OK(null);
        }

        protected virtual void MaterialMasterSelected(List<IMaterialMaster> list)
        {
            OnMaterialMasterSelected?.Invoke(list);
        }
    }
}
