/*
 * Backs a screen for picking materials to record as used. Each pick is either registered in a task
 * or only created. Candidates come from a local inventory query. When there is no van stock and
 * the SYNC_FILTERED_CACHE parameter is "1", they come from a background material master search
 * instead. Changing the search type or the favourites flag reruns the query, and so does changing
 * the filter text while SearchOnType is set. Depending on MultipleSelectionAllowed, the user
 * selects one item or toggles a set of ids. The OK command's back stage turns the selection into
 * UsedMaterial objects, and its post stage passes them to NewMaterialAdded subscribers or goes
 * back a screen.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage.OM;
using MOT.Managers;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task
{
    public class MLTaskMaterialsAddUsedViewModel : XViewModel
    {
        /// <summary>
        /// SelectSubstitution unwinds navigation to the screen under this marker before it opens
        /// the substitution result view.
        /// </summary>
        public static readonly string Stackmark = "AddUsedMaterial";

        protected MOT.Communication.Datatypes.Task.MTask _task;

        private string _serialNumber;
        /// <summary>
        /// Starts at 1. Only non-serialized materials use this value; a serialized material is
        /// always created with quantity 1.
        /// </summary>
        private int _quantity = 1;
        private MOT.Storage.OM.Inventory _selectedUnusedMaterial;
        protected MMenuCommand _okCommand;
        private MMenuCommand _cancelCommand;
        private int _selectedSearchTypeIndex;
        /// <summary>
        /// Replaced in place by ReplaceRange and Set, so bindings to this collection see every
        /// refresh.
        /// </summary>
        private ObservableRangeCollection<MOT.Storage.OM.Inventory> _unusedMaterials = new ObservableRangeCollection<MOT.Storage.OM.Inventory>();
        private MaterialSearchEntity _selectedSearchType;
        /// <summary>
        /// Ids toggled in multiple-selection mode. OnOkCommandBack reads them through both this
        /// field and CheckedMaterialsIds.
        /// </summary>
        private ObservableRangeCollection<int> multipleSelectionUnusedMaterialIds = new ObservableRangeCollection<int>();

        protected string _searchFilter;

        private bool _isPreventiveMode = false;

        /// <summary>
        /// The setter swaps the whole collection without change notification.
        /// SetSelectedUnusedMaterialId and OnOkCommandBack then work on the new instance.
        /// </summary>
        public ObservableRangeCollection<int> CheckedMaterialsIds
        {
            get => multipleSelectionUnusedMaterialIds;
            set => multipleSelectionUnusedMaterialIds = value;
        }

        public bool IsPreventiveMode { get => _isPreventiveMode; set => SetProperty(ref _isPreventiveMode, value); }

        public virtual bool IsBinlocationVisible => MLApplication.MLInstance.UserGrants.CanSHOW_BINLOCATION_NAME();


        /// <summary>
        /// Row limit passed to the local inventory query; the remote search does not use it.
        /// </summary>
        public int MAX_RESULT = 100;




        public MLTaskMaterialsAddUsedViewModel(MOT.Communication.Datatypes.Task.MTask task, MaterialSearchEntity[] filters)
        {
            // Read once, so a parameter change takes effect only for a newly built view model.
            RemoteSearchAllowed = "1".Equals(ParametersStorage.Instance.Get("SYNC_FILTERED_CACHE"));

            _okCommand = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), OnOkCommandPre, OnOkCommandBack, OnOkCommandPost, null);
            // Cancel only leaves the screen; nothing is created or registered.
            _cancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"),
                xEvent =>
                {

                    XApplication.Instance.BackToPreviousScreen();

                    return EventResult.Canceled();
                }, null, null, null
            );

            _task = task;
            // A null filter array gives an empty list, which the next block fills with a single
            // "All" entry. SelectedSearchType can then always start from element 0.
            SearchTypes = (filters == null) ? new List<MaterialSearchEntity>() : new List<MaterialSearchEntity>(filters);
            UnusedMaterials = new ObservableRangeCollection<Inventory>();

            if (SearchTypes.Count == 0)
            {
                SearchTypes.Add(new MaterialSearchEntity()
                {
                    Caption = MApplication.Translate("TaskMaterialsAdd.All", "All"),
                    InventorySearchFilterType = InventorySearchFilterType.All

                });
            }

            // Assigned to the field directly so the setter's refresh does not run before
            // construction finishes; one refresh happens at the end of the constructor.
            _selectedSearchType = SearchTypes.ElementAt(0);

            _configureFavourite = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterialsAddUsedViewModel.Configure", "Configure"), null)
            {
                OnEvent = { OnEventPre = configureFavourite }
            };

            if (this.FavouriteEnabled)
            {
                this.OnlyFavourite = true;
            }

            // With SearchOnType set, every later SearchFilter assignment refreshes the list.
            SearchOnType = true;

            UpdateFilteredResult();
        }

        private EventResult configureFavourite(EvviRel.AppBase.MEvent ev)
        {
            // The favourite manager's change callback reruns UpdateFilteredResult, so this
            // screen's list reflects edited favourites.
            MaterialMasterFavouriteManagement mm = new MaterialMasterFavouriteManagement(new FieldSearchMaterialMaster(),
                    false, new FavouriteManager("MATERIAL_MASTER", (string s) => { UpdateFilteredResult(); }));

            var view = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/MaterialMasterSearchView.html", mm,
                      stackMarker: "/configuration/MaterialMasterFavouriteView.html");

            // Unwinds the stack to this view model's first screen before pushing the favourites
            // configuration view.
            XApplication.Instance.BackToFirstScreenModel(this, true);
            XApplication.Instance.NavigateTo(view, NavigationType.Back);

            return null;
        }

        /// <summary>
        /// Accepts unconditionally; subclasses can override it to block OK before the back stage
        /// runs.
        /// </summary>
        protected virtual EventResult OnOkCommandPre(EvviRel.AppBase.MEvent ev)
        {
            return EventResult.OK(null);
        }

        public List<MaterialSearchEntity> SearchTypes { get; private set; }

        public MaterialSearchEntity SelectedSearchType
        {
            get { return _selectedSearchType; }

            set
            {
                // Every assignment reruns the query, including one that sets the same value again.
                SetProperty(ref _selectedSearchType, value);
                UpdateFilteredResult();
            }
        }

        public bool SearchOnType { get; set; }

        public virtual string SearchFilter
        {
            get { return _searchFilter; }
            set
            {
                SetProperty(ref _searchFilter, value);
                if (SearchOnType)
                {
                    UpdateFilteredResult();
                }
            }
        }


        public ObservableRangeCollection<MOT.Storage.OM.Inventory> UnusedMaterials
        {
            get { return _unusedMaterials; }
            private set { SetProperty(ref _unusedMaterials, value); }
        }

        public MOT.Storage.OM.Inventory SelectedUnusedMaterial
        {
            get { return _selectedUnusedMaterial; }
            set
            {
                SetProperty(ref _selectedUnusedMaterial, value);

                // A null selection clears the serial to an empty string rather than null.
                SerialNumber = value == null ? "" : value.SerialNumber;
            }
        }

        [Obsolete("Serial is copied from selected material and edited in other screen")]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value); }
        }

        /// <summary>
        /// Stored only; changing it neither updates SelectedSearchType nor refreshes the list.
        /// </summary>
        public int SelectedSearchTypeIndex
        {
            get { return _selectedSearchTypeIndex; }
            set { SetProperty(ref _selectedSearchTypeIndex, value); }
        }


        /// <summary>
        /// In single mode, an id not present in UnusedMaterials clears the selection. In multiple
        /// mode the id is toggled: a second call with 7 removes the 7 added by the first.
        /// </summary>
        public virtual void SetSelectedUnusedMaterialId(int invId)
        {
            if (!MultipleSelectionAllowed)
            {
                SelectedUnusedMaterial = (UnusedMaterials.SingleOrDefault(inv => inv.Id == invId));
                return;
            }

            if (CheckedMaterialsIds.IndexOf(invId) >= 0)
            {
                CheckedMaterialsIds.RemoveAll(x => x == invId);
                return;
            }

            CheckedMaterialsIds.Add(invId);
        }

        /// <summary>
        /// Builds the materials handed to the post stage. An empty selection shows an error and
        /// returns null instead of a result.
        /// </summary>
        protected virtual EventResult OnOkCommandBack(EvviRel.AppBase.MEvent ev, EvviRel.AppBase.EventResult param)
        {
            List<UsedMaterial> newMaterialsList = new List<UsedMaterial>();

            if (!MultipleSelectionAllowed)
            {
                if (_selectedUnusedMaterial == null)
                {
                    string title = MApplication.Translate("TaskMaterialsAdd_SelectMatTitle", "Invalid Selection");
                    string message = MApplication.Translate("TaskMaterialsAdd_SelectMatMessage", "Confirm a material after selected it");
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                    return null;
                }
                UsedMaterial material = null;
                // With a task and not in preventive mode, the material is created and registered
                // in the task. Otherwise it is only created, with _task still passed along, which
                // may be null.
                if (this._task != null && !IsPreventiveMode)
                {
                    material = RegisterUsedMaterialInTask(SelectedUnusedMaterial.MaterialMaster, SelectedUnusedMaterial.SerialNumber,
                        SelectedUnusedMaterial.BinLocationName, SelectedUnusedMaterial.BinLocationId, SelectedUnusedMaterial.SplitValue, SelectedUnusedMaterial.BatchNumber);
                }
                else
                {
                    material = CreateUsedMaterial(SelectedUnusedMaterial.MaterialMaster, SelectedUnusedMaterial.SerialNumber,
                            SelectedUnusedMaterial.BinLocationName, SelectedUnusedMaterial.BinLocationId, SelectedUnusedMaterial.SplitValue, SelectedUnusedMaterial.BatchNumber);
                }

                newMaterialsList.Add(material);

            }
            else
            {
                if (!multipleSelectionUnusedMaterialIds.Any())
                {
                    string title = MApplication.Translate("TaskMaterialsAdd_SelectMatTitle", "Invalid Selection");
                    string message = MApplication.Translate("TaskMaterialsAdd_SelectMatMessage", "Confirm a material after selected it");
                    MApplication.Instance.ShowMessage(title, message, MessageType.Error);
                    return null;
                }

                foreach (int invId in CheckedMaterialsIds)
                {
                    UsedMaterial material = null;
                    // Checked ids may no longer be in the list after a new search replaced it;
                    // such ids are skipped silently.
                    Inventory selectedInventory = UnusedMaterials.SingleOrDefault(inv => inv.Id == invId);
                    if (selectedInventory == null)
                    {
                        continue;
                    }
                    if (this._task != null && !IsPreventiveMode)
                    {
                        material = RegisterUsedMaterialInTask(selectedInventory.MaterialMaster, selectedInventory.SerialNumber,
                            selectedInventory.BinLocationName, selectedInventory.BinLocationId, selectedInventory.SplitValue, selectedInventory.BatchNumber);
                    }
                    else
                    {
                        material = CreateUsedMaterial(selectedInventory.MaterialMaster, selectedInventory.SerialNumber,
                                selectedInventory.BinLocationName, selectedInventory.BinLocationId, selectedInventory.SplitValue, selectedInventory.BatchNumber);
                    }

                    newMaterialsList.Add(material);
                }
            }

            return EventResult.OK(newMaterialsList);
        }

        /// <summary>
        /// Creates the record through TaskMaterialsStorage. With no van stock, -1 is passed as the
        /// storage location. With Quantity 5, a serialized material still gets 1 and a
        /// non-serialized one gets 5.
        /// </summary>
        protected virtual UsedMaterial CreateUsedMaterial(MaterialMaster materialMaster, string serialNumber, string binLocationName, int binLocationId,
            int? splitValue = null, string batchNr = null)
        {
            var materialId = materialMaster.Id;
            var serialized = materialMaster.SerialNumberManaged;

            var storageLocationId = GetStorageLocation();
            var usedMaterial = TaskMaterialsStorage.Instance.CreateUsedMaterial(
                _task,
                materialMaster,
                (serialized) ? 1 : Quantity,
                serialNumber,
                storageLocationId ?? -1,
                binLocationName,
                binLocationId,
                splitValue,
                batchNr);
            // The callback receives this freshly created object, before any task registration in
            // RegisterUsedMaterialInTask.
            OnUsedMaterialCreated?.Invoke(usedMaterial);
            return usedMaterial;
        }

        /// <summary>
        /// Dereferences _task, so it is only reached when a task is set. The result is whatever
        /// UseMaterialInTask returns, not necessarily the object from CreateUsedMaterial.
        /// </summary>
        protected virtual UsedMaterial RegisterUsedMaterialInTask(MaterialMaster materialMaster, string serialNumber, string binLocationName, int binLocationId,
            int? splitValue = null, string batchNr = null)
        {

            var usedMaterial = this.CreateUsedMaterial(materialMaster, serialNumber, binLocationName, binLocationId, splitValue, batchNr);

            // The user's return-materials grant decides whether the material is taken out of the
            // van stock.
            bool removeFromVanstock = MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS();

            // Null leaves backflow tracking to the storage layer. The task's own BackflowTracking
            // value is passed only when the task overrides it.
            bool? trackBackflow = null;
            if (this._task.BackflowTrackingOverride)
            {
                trackBackflow = this._task.BackflowTracking;
            }

            return TaskMaterialsStorage.Instance.UseMaterialInTask(usedMaterial, trackBackflow, removeFromVanstock);
        }

        protected virtual int? GetStorageLocation()
        {
            // Reads VanstockStorage, while UpdateFilteredResult checks VanstockManager when
            // choosing remote search.
            if (VanstockStorage.Instance.Vanstock == null)
                return null;
            else
                return VanstockStorage.Instance.Vanstock.Id;
        }

        public event EventHandler<MaterialAddArgs> NewMaterialAdded;
        public Action<UsedMaterial> OnUsedMaterialCreated { get; set; }

        /// <summary>
        /// With a subscriber, the subscriber decides what happens next and the screen stays.
        /// Without one, the screen closes.
        /// </summary>
        protected virtual void OnOkCommandPost(EvviRel.AppBase.MEvent ev, EvviRel.AppBase.EventResult param)
        {
            if (NewMaterialAdded != null)
            {
                // The as-cast yields null materials if the back stage's result is not a
                // List<UsedMaterial>.
                NewMaterialAdded(this, new MaterialAddArgs { Materials = param.ResultValue as List<UsedMaterial> });
                return;
            }
            XApplication.Instance.BackToPreviousScreen();
        }

        /// <summary>
        /// Remote search needs both no van stock and the parameter allowing it; every other case
        /// queries local inventory.
        /// </summary>
        public virtual void UpdateFilteredResult()
        {
            if (VanstockManager.Instance.Vanstock == null && RemoteSearchAllowed)
            {
                UpdateRemoteFilteredResult();
                return;
            }
            UpdateLocalFilteredResult();
        }

        public bool FavouriteEnabled { get; set; }

        private MMenuCommand _configureFavourite;

        private bool _onlyFavourite;

        public bool RemoteSearchAllowed { get; private set; }

        public bool MultipleSelectionAllowed { get; set; }


        public bool OnlyFavourite
        {
            get { return _onlyFavourite; }
            // Every assignment refreshes the list.
            set { SetProperty(ref _onlyFavourite, value); UpdateFilteredResult();  }
        }

        /// <summary>
        /// The query runs in the platform's background stage. The list is updated in the post
        /// stage, and this method returns before results arrive.
        /// </summary>
        public virtual void UpdateRemoteFilteredResult()
        {

            EvviRel.AppBase.MEventHandler handler = new EvviRel.AppBase.MEventHandler()
            {
                OnEventBackground = (EvviRel.AppBase.MEvent ev, EvviRel.AppBase.EventResult result) =>
                {


                    FieldSearchMaterialMaster fsmat = new FieldSearchMaterialMaster()
                    {
                        Filter = SearchFilter
                    };
                    if (FavouriteEnabled)
                    {
                        var favorites = new FavouriteManager("MATERIAL_MASTER");
                        // Favourite ids are always passed when favourites are enabled;
                        // OnlyFavourite decides whether the search is limited to them.
                        fsmat.AllowedIds = favorites.GetValue();
                        fsmat.OnlyAllowed = OnlyFavourite;
                    }

                    var op = MLApplication.MLInstance.MaterialMasterManager.GetMaterials(fsmat, 50, true,false);
                    return EventResult.OK(op);
                },
                OnEventPost = (EvviRel.AppBase.MEvent ev, EvviRel.AppBase.EventResult result) =>
                {
                    IEnumerable<MaterialMaster> matlist = result.ResultValue as IEnumerable<MaterialMaster>;
                    // A result of any other type, or none, empties the list.
                    if (matlist == null)
                    {
                        this.UnusedMaterials.Clear();
                        return;
                    }
                    // An unseeded generator gives each remote search its own Id sequence; the Ids
                    // carry no link to real inventory records.
                    Random rnd = new Random();
                    // The wrapped entries set only MaterialMaster, Quantity and Id. Serial, bin
                    // location, split value and batch keep their defaults when passed to OK.
                    this.UnusedMaterials.Set(matlist.Select(x => new Inventory() { MaterialMaster = x, Quantity = 1, Id = rnd.Next() }));
                }
            };

            MLApplication.MLInstance.Platform.ExecuteEvent(handler, null);

        }
        public virtual void UpdateLocalFilteredResult()
        {

            // Without a selected search type, the filter falls back to All.
            InventorySearchFilter isf = new InventorySearchFilter()
            {
                Filter = this.SearchFilter,
                InventorySearchFilterType = this.SelectedSearchType?.InventorySearchFilterType ?? InventorySearchFilterType.All
            };

            List<Inventory> matlist = this.GetLocalUnusedMaterials(isf);
            // Sorted by material key with the default string comparison, so a null key sorts
            // first.
            matlist.Sort((x, y) => { return string.Compare(x.MaterialMaster.MaterialKey, y.MaterialMaster.MaterialKey); });           
            this.UnusedMaterials.ReplaceRange(matlist);
            // Empty hook, run after every local refresh; subclasses can act when the list holds
            // one entry.
            ActionOnSingleResult();
        }

        protected virtual List<Inventory> GetLocalUnusedMaterials(InventorySearchFilter isf)
        {
            return InventoryStorage.Instance.GetUnusedMaterials(isf, MAX_RESULT);
        }

        public virtual void ActionOnSingleResult()
        {
        }

        /// <summary>
        /// Case-insensitive substring match. An empty or null field never matches, even with an
        /// empty filter.
        /// </summary>
        private bool SearchFilterFieldCheck(string field, string filter)
        {
            if (string.IsNullOrEmpty(field))
                return false;

            return field.ToLowerInvariant().Contains(filter.ToLowerInvariant());
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_okCommand);
            xcs.AddMenuElement(_cancelCommand);

            // The Configure command is added only when favourites are enabled at the time the menu
            // is assigned.
            if (FavouriteEnabled)
                xcs.AddMenuElement(_configureFavourite);
        }

        /// <summary>
        /// Returns null when the service gives no list, and SelectSubstitution treats that as
        /// "nothing to show".
        /// </summary>
        protected virtual SubstitutionsResultViewModel CreateSubstitutionsResultViewModel(int matId, CancellationToken? ct)
        {
            List<MSubstitutionSearchResult> suggestList = MOT.Communication.MonoService.Instance.GetSubstitutionList(ct, matId, 5);
            if (suggestList != null)
            {
                return MLApplication.MLInstance.MLViewModelFactory.CreateSubstitutionsResultViewModel(null, suggestList, true);
            }
            return null;
        }

        public void SelectSubstitution(int matId)
        {
            CancellationToken? ct;
            try
            {
                // The token from the activity screen is passed to the service call, so cancelling
                // the activity screen can stop the lookup.
                ct = MApplication.Instance.Platform.ShowActivityScreen(true);

                // The task is not awaited. The outer catch only sees exceptions thrown while
                // starting it; failures inside are handled by its own try block.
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
                        // Both early exits hide the activity screen through the UI thread, so it
                        // never stays up after a failed or empty lookup.
                        MLApplication.MLInstance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                        return;
                    }
                    if (vm == null)
                    {
                        MLApplication.MLInstance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                        return;
                    }
                    // Subscribed before navigation, so a confirmation in the new view reaches
                    // OnSubstitutionConfirmed.
                    vm.SubstitutionConfirmed += OnSubstitutionConfirmed;
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        var view = MLApplication.MLInstance.XViewFatory.CreateSubstitutionsResultView(vm);
                        // Unwinds to the add-material screen marked by Stackmark, then pushes the
                        // result view; the activity screen is hidden last.
                        XApplication.Instance.BackToPreviousMarker(Stackmark);
                        XApplication.Instance.NavigateTo(view, NavigationType.Back);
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
        /// Shows the replacement's description and material key on two lines, using the message
        /// dialog's Error type.
        /// </summary>
        public virtual void showSubstitutionDetails(int replacementMatID)
        {
            var matMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(replacementMatID);
            string info = matMaster.Description + "\n" + matMaster.MaterialKey;
            MApplication.Instance.ShowMessage(MApplication.Translate("SubstitutionInfo", "Substitution"), info, MessageType.Error);
        }

        /// <summary>
        /// Empty hook; subclasses decide what a confirmed substitution does.
        /// </summary>
        protected virtual void OnSubstitutionConfirmed(object sender, SubstitutionResultEventArgs args)
        {
        }
    }
}
