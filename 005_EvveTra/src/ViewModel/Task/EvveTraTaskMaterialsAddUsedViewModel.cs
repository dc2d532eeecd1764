/*
 * Backs the add-used-material screen with three sources: the van stock list inherited from the
 * base view model, a BOM list built from the task's BOM ids, and a warehouse search run in the
 * background, either locally or remotely. Choosing an entry records in _isUseFromVanSelected
 * whether it is backed by van stock, and that flag steers confirmation. Van choices build a used
 * material from the selected stock row. Other choices build one from a bare material, which must
 * be unmanaged unless the screen is in preventive mode. OnOkCommandPre hands the built
 * UsedMaterial to NewMaterialForPreventiveCallBack listeners, and OnOkCommandBack registers a
 * non-van material in the task outside preventive mode.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using MOT.ViewModel.Vanstock.Old;
using System;
using System.Collections.Generic;
using System.Linq;
using EvveTra.Helpers;
using static MOT.MLApplication;

namespace EvveTra.ViewModel.Task
{
    public class EvveTraTaskMaterialsAddUsedViewModel : MLTaskMaterialsAddUsedViewModel
    {
        public delegate void NewMaterialForPreventiveHandler(UsedMaterial um);
        /// <summary>
        /// Raised from OnOkCommandPre with the used material built from the confirmed choice, in
        /// both the van and the non-van branch.
        /// </summary>
        public event NewMaterialForPreventiveHandler NewMaterialForPreventiveCallBack;
        private string _searchBomFilter;
        private string _searchAllFilter;
        /// <summary>
        /// Unfiltered BOM materials, loaded once in the constructor; UpdateBomFilteredResult
        /// rebuilds UnusedBomMaterials from this list on each filter change.
        /// </summary>
        private ObservableRangeCollection<MOT.Storage.OM.MaterialMaster> _bomList;
        private MaterialMaster _wcSelectedUnusedMaterial = null;
        /// <summary>
        /// These flags say which tab is showing. OnSubstitutionConfirmed reads them to decide which
        /// search filter receives the substitute's material key.
        /// </summary>
        private bool _vanStockTab=false;
        private bool _bomTab=false;
        private bool _warehouseTab=false;
        /// <summary>
        /// True after a warehouse search returned a list, even an empty one. False after an empty
        /// filter cleared the results.
        /// </summary>
        private bool _validSearch = false;
        public bool VanStockTab   {
            get { return _vanStockTab; }
            set { SetProperty(ref _vanStockTab, value); }
        } 
        
        public bool BomTab   {
            get { return _bomTab; }
            set { SetProperty(ref _bomTab, value); }
        }
        public bool WarehouseTab
        {
            get { return _warehouseTab; }
            set { SetProperty(ref _warehouseTab, value); }
        }
        public bool ValidSearch
        {
            get { return _validSearch; }
            set { SetProperty(ref _validSearch, value); }
        }

        /**
         * A command to make an inventory adjustment, that is add stock in the vanstock
         * if that should be needed.
         */
        public RelayCommand MakeInventoryAdjustmentCommand { get; private set; }

        protected virtual void OnNewMaterialForPreventiveCallBack(UsedMaterial um)
        {
            NewMaterialForPreventiveCallBack?.Invoke(um);
        }

        #region ListCollection1
        private ObservableRangeCollection<MaterialMasterPlus> _unusedBomMaterials = new ObservableRangeCollection<MaterialMasterPlus>();
        /// <summary>
        /// True when the current choice is backed by van stock. False means a bare material from
        /// the BOM or warehouse list, which changes the OK checks, the UsedMaterial that is built
        /// and whether the inventory adjustment screen is prefilled. It starts true, so the
        /// inherited van stock flow applies by default.
        /// </summary>
        private bool _isUseFromVanSelected=true;

        public ObservableRangeCollection<MaterialMasterPlus> UnusedBomMaterials
        {
            get { return _unusedBomMaterials; }
            private set { SetProperty(ref _unusedBomMaterials, value); }
        }
        public string SearchBomFilter
        {
            get
            {
                return _searchBomFilter;
            }

            set
            {
                SetProperty(ref _searchBomFilter, value);
                // Unlike SearchAllFilter, setting this refilters at once, because the BOM list is
                // filtered in memory on every change.
                UpdateBomFilteredResult();
            }
        }
        #endregion

        #region ListCollection2

        private ObservableRangeCollection<MaterialMasterPlus> _unusedAllMaterials = new ObservableRangeCollection<MaterialMasterPlus>();

        public ObservableRangeCollection<MaterialMasterPlus> UnusedAllMaterials
        {
            get { return _unusedAllMaterials; }
            private set { SetProperty(ref _unusedAllMaterials, value); }
        }

        public string SearchAllFilter
        {
            get
            {
                return _searchAllFilter;
            }

            set
            {
                // This only stores the text; the results change only when ExecuteLocalSearch or
                // ExecuteRemoteSearch runs.
                SetProperty(ref _searchAllFilter, value);
            }
        }

        #endregion
        public MaterialMaster WcSelectedUnusedMaterial
        {
            get { return _wcSelectedUnusedMaterial; }
            set { SetProperty(ref _wcSelectedUnusedMaterial, value); }
        }

/// <summary>
/// Set once in the constructor; true only when the SYNC_FILTERED_CACHE parameter is exactly "1".
/// </summary>
public bool RemoteSearchAllowed { get;  private set; }

        public EvveTraTaskMaterialsAddUsedViewModel(MTask task, MaterialSearchEntity[] filters)
            : base(task, filters)
        {
            RemoteSearchAllowed = "1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE"));
            
            this._bomList = new ObservableRangeCollection<MaterialMaster>();
               // Only this task type carries BOM ids. For any other task, or a null list, the BOM
               // list stays empty and UpdateBomFilteredResult below yields no rows.
               if (task is EvveTra.Communication.Datatypes.Task.MWCTask  t && t.BomListID != null)
            {
                var ids = new int[t.BomListID.Count];
                for (var i = 0; i < t.BomListID.Count; i++)
                {
                    var id = t.BomListID[i];
                    // BomListID holds nullable ids, so a null entry makes id.Value throw
                    // InvalidOperationException.
                    ids[i] = id.Value;
                }
                // All ids are resolved in one dictionary lookup, so the row order comes from
                // enumerating the returned dictionary, not from BomListID.
                foreach (var item in MLInstance.MaterialMasterManager.FindAsDictionary(ids, 200))
                {
                    this._bomList.Add(item.Value);
                }
            }
            UpdateBomFilteredResult();
            MakeInventoryAdjustmentCommand = new RelayCommand(OnMakeInventoryAdjustment);
            // Single selection matches the single WcSelectedUnusedMaterial and
            // _isUseFromVanSelected that this class tracks.
            MultipleSelectionAllowed = false;
        }



        private void OnMakeInventoryAdjustment(object userdata)
        {
            MaterialMaster matMaster = null;
            // With a van stock choice the adjustment screen opens with no material. With a bare
            // BOM or warehouse choice it is prefilled with WcSelectedUnusedMaterial, so stock can
            // be added for it.
            if (!this._isUseFromVanSelected)
            {
                matMaster = this.WcSelectedUnusedMaterial;

            }
            var viewModel = new MLNewInventoryItemViewModel(matMaster);
            var screen = MLApplication.MLInstance.XViewFatory.CreateNewInventoryItemView(viewModel);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        private void UpdateBomFilteredResult()
        {
            UnusedBomMaterials.Clear();
            // A null or empty filter keeps every material. Otherwise a case-sensitive substring
            // match on Description or MaterialKey decides; for example, filter "12" keeps key
            // "A123" but not "a-1-2".
            foreach (var el in _bomList.Where(entry => (_searchBomFilter.IsNullOrEmpty()) ||
                                                             (entry.Description.Contains(_searchBomFilter)) ||
                                                             entry.MaterialKey.Contains(_searchBomFilter)))
            {
                // Each material expands into one row per inventory record, or into a single row
                // without inventory when it has none; a material with two inventories gives two
                // rows.
                var invList = InventoryStorage.Instance.FindInventories(el.Id);
                if (invList == null || invList.Count == 0)
                {
                    UnusedBomMaterials.Add(new MaterialMasterPlus(el));
                }
                else
                {
                    foreach (var inv in invList)
                    {
                        UnusedBomMaterials.Add(new MaterialMasterPlus(el, inv));
                    }
                }
            }
        }

        public void ExecuteRemoteSearch()
        {
            UpdateAllFilteredResult(false);
        }

        public void ExecuteLocalSearch()
        {
            UpdateAllFilteredResult(true);
        }


        /// <summary>
        /// Runs the warehouse search as a background event, then publishes the result in the post
        /// step. It returns up to 50 materials matching _searchAllFilter, each expanded into
        /// inventory rows as in the BOM list.
        /// </summary>
        private void UpdateAllFilteredResult(bool localSearch=true)
        {
            var ev = new EvviRel.AppBase.MEventHandler
            {
                OnEventBackground = (ev, result) =>
                {
                
                    // An empty filter returns a null result, which the post step treats as no
                    // search: the list is cleared and ValidSearch becomes false.
                    if (_searchAllFilter.IsNullOrEmpty())
                    {

                        return EventResult.OK(null);
                    }
                    
                    var filter = new MOT.ViewModel.FieldSearchMaterialMaster
                        { Filter = _searchAllFilter };

                    var res = new List<MaterialMasterPlus>();
                    // localSearch is passed to GetMaterials to choose a local or remote lookup.
                    // The 50 limit caps materials, not rows, so expansion by inventory can give
                    // more than 50 rows.
                    foreach (var el in MLInstance.MaterialMasterManager.GetMaterials(filter,50, localSearch))
                    {
                        var invList = InventoryStorage.Instance.FindInventories(el.Id);
                        if (invList == null || invList.Count == 0)
                        {
                            res.Add(new MaterialMasterPlus(el));
                        }
                        else
                        {
                            res.AddRange(invList.Select(inv => new MaterialMasterPlus(el, inv)));
                        }
                    }
                    return EventResult.OK(res);

                },
                OnEventPost = (ev, result) =>
                {
                    // Any non-null list counts as a valid search, even an empty one, and replaces
                    // the current contents.
                    if (result.ResultValue is IEnumerable<MaterialMasterPlus>  r)
                    {
                        UnusedAllMaterials.Set(r);
                        ValidSearch = true;
                    }
                    else
                    {
                        UnusedAllMaterials.Clear();
                        ValidSearch = false;
                    }
                }
            };
            MLApplication.MLInstance.Platform.ExecuteEvent(ev, null);
        }


        /// <summary>
        /// Handles a selection from the BOM list. It calls the base setter directly, bypassing the
        /// override below, so the flag is not forced to true. If invId matches a van stock entry,
        /// that entry's material is used; otherwise the material is loaded by matId. In both cases
        /// the flag follows VanstockAvailable.
        /// </summary>
        public void SetSelectedUnusedBomMaterialId(int invId, int matId)
        {
            base.SetSelectedUnusedMaterialId(invId);
            if (SelectedUnusedMaterial != null)
            {
                WcSelectedUnusedMaterial = SelectedUnusedMaterial.MaterialMaster;
                _isUseFromVanSelected=_wcSelectedUnusedMaterial.VanstockAvailable;
            }
            else
            {
                // matId must resolve to a material, because a null result makes the next line
                // throw.
                WcSelectedUnusedMaterial = MLInstance.MaterialMasterManager.FindByMaterialId(matId);
                _isUseFromVanSelected = _wcSelectedUnusedMaterial.VanstockAvailable;
            }
        }

        public override void SetSelectedUnusedMaterialId(int invId)
        {
            // A selection from the van stock tab always counts as a van choice.
            _isUseFromVanSelected = true;
            base.SetSelectedUnusedMaterialId(invId);
        }

        public void SetSelectedUnusedAllMaterialId(int invId, int matId)
        {
            // Writes the picked search result's material master to the local DB before selecting
            // it. matId must match an entry in UnusedAllMaterials; otherwise FirstOrDefault
            // returns null and .MaterialMaster throws.
            MLInstance.DB.Create(UnusedAllMaterials.FirstOrDefault(x=>x.MaterialMasterId== matId).MaterialMaster,true);
            base.SetSelectedUnusedMaterialId(invId);
            // From here on, the logic mirrors SetSelectedUnusedBomMaterialId.
            if (SelectedUnusedMaterial != null)
            {
                WcSelectedUnusedMaterial = SelectedUnusedMaterial.MaterialMaster;
                _isUseFromVanSelected = _wcSelectedUnusedMaterial.VanstockAvailable;
            }
            else
            {
                WcSelectedUnusedMaterial = MLInstance.MaterialMasterManager.FindByMaterialId(matId);
                _isUseFromVanSelected = _wcSelectedUnusedMaterial.VanstockAvailable;
            }
        }

        protected override void OnSubstitutionConfirmed(object sender, SubstitutionResultEventArgs args)
        {
            // Returns to this screen's stack mark, then adopts the substitute material as the
            // current choice.
            XApplication.Instance.BackToPreviousMarker(Stackmark, true, null, true);

            _isUseFromVanSelected = args.SelectedMaterial.VanstockAvailable;
            _wcSelectedUnusedMaterial = args.SelectedMaterial;

            // A van-stocked substitute is not confirmed directly. Its key goes into the active
            // tab's filter and the selection is cleared, so the user picks a concrete stock row;
            // only the BOM filter refilters at once. Any other substitute runs OK immediately as a
            // bare material.
            if (_isUseFromVanSelected)
            {
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    if (VanStockTab) {SearchFilter = _wcSelectedUnusedMaterial.MaterialKey;}
                    if (BomTab) { SearchBomFilter = _wcSelectedUnusedMaterial.MaterialKey; }
                    if (WarehouseTab) { SearchAllFilter = _wcSelectedUnusedMaterial.MaterialKey; }
                    SelectedUnusedMaterial = null;
                });
            }
            else
            {
                _okCommand.Execute(null);
            }
        }

        protected override EventResult OnOkCommandPre(MEvent ev)
        {
            if (_isUseFromVanSelected)
            {
                // When no van row is selected, the error message is shown and null is returned;
                // the non-van branch returns Canceled instead.
                if (SelectedUnusedMaterial == null)
                {
                    var title = MApplication.Translate("TaskMaterialsAdd_SelectMatTitle",
                        "Invalid Selection");
                    var message =
                        MApplication.Translate("TaskMaterialsAdd_SelectMatMessage",
                            "Confirm a material after selected it");
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                    return null;
                }

                int wcSelectedUnusedMaterialId = SelectedUnusedMaterial.MaterialMasterId;
                var vanStockSerialNumber = SelectedUnusedMaterial.MaterialMaster.SerialNumberManaged;
                var curStorageLocationId = VanstockStorage.Instance.Vanstock.Id;
                // The bin name is looked up from the selected row's bin id.
                // VanstockStorage.Instance.Vanstock must be set here, whereas the non-van branch
                // accepts a null van stock.
                var curBinLocationKey = BinLocationManager.GetById(SelectedUnusedMaterial.BinLocationId).Name;
                // A serial-managed material is always one unit per entry: with Quantity 5, a
                // serial-managed pick gives 1 and an unmanaged one gives 5.
                var um = new UsedMaterial()
                {
                    StorageLocationId = curStorageLocationId,
                    MaterialMaster = SelectedUnusedMaterial.MaterialMaster,
                    MaterialMasterId = wcSelectedUnusedMaterialId,
                    TaskId = _task.Id,
                    Quantity = vanStockSerialNumber ? 1 : Quantity,
                    SerialNumber = SelectedUnusedMaterial.SerialNumber,
                    BinLocationKey = curBinLocationKey,
                    BinLocationId = SelectedUnusedMaterial.BinLocationId,
                    Cat3 = Guid.NewGuid().ToString()
                };
                OnNewMaterialForPreventiveCallBack(um);
            }
            else
            {
                if (this._wcSelectedUnusedMaterial == null)
                {
                    var title = MApplication.Translate("TaskMaterialsAdd_SelectMatTitle",
                        "Invalid Selection");
                    var message =
                        MApplication.Translate("TaskMaterialsAdd_SelectMatMessage",
                            "Confirm a material after selected it");
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                    return EventResult.Canceled();
                }

                // A managed material may be taken without van stock only in preventive mode;
                // unmanaged materials are always allowed.
                if (this._wcSelectedUnusedMaterial.Managed && !IsPreventiveMode)
                {
                    var title = MApplication.Translate("TaskMaterialsAdd_SelectMatTitle",
                        "Invalid Selection");
                    var message = MApplication.Translate("TaskMaterialsAdd_SelectedUnusableMat",
                        "Selecting materials that are not in the vanstock is allowed only for UnmanagedMaterials or during offers");
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                    return EventResult.Canceled();
                }

                int wcSelectedUnusedMaterialId = this._wcSelectedUnusedMaterial.Id;
                bool vanStockSerialNumber = this._wcSelectedUnusedMaterial.SerialNumberManaged;
                int? curStorageLocationId = VanstockStorage.Instance.Vanstock?.Id;
                // The entry carries no serial number and no bin key, with BinLocationId set to -1.
                // Its storage location is the van's id, or null when there is no van stock.
                var um = new UsedMaterial()
                {
                    StorageLocationId = curStorageLocationId,
                    MaterialMaster = this._wcSelectedUnusedMaterial,
                    MaterialMasterId = wcSelectedUnusedMaterialId,
                    TaskId = _task.Id,
                    Quantity = vanStockSerialNumber ? 1 : Quantity,
                    SerialNumber = null,
                    BinLocationKey = null,
                    BinLocationId = -1
                };
                OnNewMaterialForPreventiveCallBack(um);
            }

            return EventResult.OK(null);
        }

        protected override EventResult OnOkCommandBack(MEvent ev, EventResult param)
        {
            // Van choices use the base handling. A non-van choice is checked again here and then
            // registered in the task with no serial, no bin and bin id -1.
            if (_isUseFromVanSelected)
            {
                return base.OnOkCommandBack(ev, param);
            }
            else
            {
                if (this._wcSelectedUnusedMaterial == null)
                {
                    var title = MApplication.Translate("TaskMaterialsAdd_SelectMatTitle",
                        "Invalid Selection");
                    var message =
                        MApplication.Translate("TaskMaterialsAdd_SelectMatMessage",
                            "Confirm a material after selected it");
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                    return EventResult.Canceled();
                }

                UsedMaterial um = null;
                // In preventive mode, or without a task, nothing is registered and the result is
                // OK with null; the material reached only the NewMaterialForPreventiveCallBack
                // listeners.
                if (_task != null && !IsPreventiveMode)
                {
                    um = RegisterUsedMaterialInTask(this.WcSelectedUnusedMaterial, null, null, -1);
                }

                return EventResult.OK(um);
            }
        }
    }
}
