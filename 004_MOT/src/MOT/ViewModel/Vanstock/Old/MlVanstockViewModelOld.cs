/*
 * Holds the state behind a van stock list: the inventory rows, a text filter, a bin location
 * filter, overall totals and six menu commands. The constructor builds the commands and the bin
 * location choices, loads the list, and subscribes to VanstockStorage change events; Dispose
 * removes that subscription. The Filter and SelectedBinLocationId setters and each storage event
 * re-run RefreshVanstock, which queries InventoryStorage and replaces the rows. The current
 * selection decides which row commands are visible. Most command handlers first unwind navigation
 * to the StackMark marker and then build the next view model and screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using MOT.Managers;
using MOT.Sql;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MOT.ViewModel.Vanstock.Old
{
    public class MlVanstockViewModelOld : XViewModel
    {
        private ObservableRangeCollection<Inventory> _inventories;
        protected Inventory _selectedInventory;
        /// <summary>
        /// -1 means no bin location filter; it matches the Id of the "Show all binlocations" entry
        /// added in the constructor.
        /// </summary>
        protected int _selectedBinLocationId = -1;
        protected string _filter = "";
        private MOT.Storage.OM.Vanstock _vanstock;
        private List<IBinLocation> _binlocations;
        public IEnumerable<IBinLocation> Binlocations => _binlocations;

        public bool IsShowBinLoc { get; protected set; }
        public bool IsShowPrice { get; protected set; }

        #region commands

        /// <summary>
        /// Marker name passed to BackToPreviousMarker, so commands and callers return the
        /// navigation stack to this screen before going elsewhere.
        /// </summary>
        public const string StackMark = "VanstockOverview";

        protected readonly MMenuCommand _inventoryAdjustmentCmd;
        protected readonly MMenuCommand _inventoryMovementCmd;
        private readonly MMenuCommand _newInventoryCmd;
        protected readonly MMenuCommand _moveVanstockCmd;
        private readonly MMenuCommand _replenishmentCmd;
        private readonly MMenuCommand _binLocationManagementCmd;
        #endregion

        public MlVanstockViewModelOld()
        {
            IsShowBinLoc = false;
            IsShowPrice = true;
            Inventories = new ObservableRangeCollection<Inventory>();
            // Read only once here, so commands disabled while a van inventory count is running are
            // not enabled again when the count ends.
            bool inCountingMode = VanstockManager.Instance.VanInventoryCountStarted();

            _newInventoryCmd = new MMenuCommand(MApplication.GuiTranslate("Vanstock_Add", "Add"), null);
            _newInventoryCmd.OnEvent.OnEventPre = OnNewInventory;
            _newInventoryCmd.Visible = IsNewInventoryVisible();
            _newInventoryCmd.IsEnabled = !inCountingMode;

            // The pre step returns Canceled when no inventory is selected. The background step
            // builds the adjustment view model from SelectedInventory. The post step casts
            // ResultValue back to that view model type to create the screen.
            MEventHandler ev = new MEventHandler
            {
                OnEventPre = (MEvent ev) =>
                {
                    XApplication.Instance.BackToPreviousMarker(StackMark);
                    if (_selectedInventory != null) return EventResult.OK(null);
                    return EventResult.Canceled();
                },
                OnEventBackground = (MEvent ev, EventResult result) =>
                {
                    return EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateInventoryItemAdjustmentViewModel(SelectedInventory));
                },
                OnEventPost = (MEvent ev, EventResult result) =>
                {
                    XScreen x = MLApplication.MLInstance.XViewFatory.CreateInventoryItemAdjustmentView(result.ResultValue as MLInventoryItemAdjustmentViewModel);
                    XApplication.Instance.NavigateTo(x, NavigationType.Back);
                    // Clearing the selection after navigating also runs
                    // SetInventoryMovementVisibility, which hides the selection-dependent commands
                    // again.
                    SelectedInventory = null;
                }
            };
            _inventoryAdjustmentCmd = new MMenuCommand(MApplication.GuiTranslate("Vanstock_InventoryAdjustment", "Inventory Adjustment"), null) { Visible = false };
            _inventoryAdjustmentCmd.OnEvent = ev;
            _inventoryAdjustmentCmd.IsEnabled = !inCountingMode;

            ev = new MEventHandler
            {
                OnEventPre = (MEvent ev) =>
                {
                    XApplication.Instance.BackToPreviousMarker(StackMark);
                    if (_selectedInventory != null) return EventResult.OK(null);
                    return EventResult.Canceled();
                },                
                OnEventBackground = (MEvent ev, EventResult result) =>
                {
                    return EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateInventoryItemMovementViewModel(SelectedInventory));
                },
                OnEventPost = (MEvent ev, EventResult result) =>
                {
                    XScreen x = MLApplication.MLInstance.XViewFatory.CreateInventoryItemMovementView(result.ResultValue as MLInventoryItemMovementViewModel);
                    XApplication.Instance.NavigateTo(x, NavigationType.Back);
                    SelectedInventory = null;
                }
            };
            _inventoryMovementCmd = new MMenuCommand(MApplication.GuiTranslate("Vanstock_InventoryMovement", "Inventory Movement"), null) { Visible = false };
            _inventoryMovementCmd.OnEvent = ev;
            // Moving stock between bins needs at least two bin locations; a van with a single bin
            // gets a disabled command.
            _inventoryMovementCmd.IsEnabled = !inCountingMode && VanstockManager.Instance.Vanstock != null && VanstockManager.Instance.Vanstock.BinLocations.Count() > 1;
            
            // Same pattern as the two handlers above, but the post step does not clear the
            // selection after navigating.
            ev = new MEventHandler
            {
                OnEventPre = (MEvent evt) =>
                {
                    XApplication.Instance.BackToPreviousMarker(StackMark);
                    if (_selectedInventory == null) return EventResult.Canceled();
                    return EventResult.OK(null);
                },
                OnEventBackground = (MEvent ev, EventResult result) =>
                {
                    return EventResult.OK(new MLVanstockMovementViewModelOld(SelectedInventory));
                },
                OnEventPost = (MEvent ev, EventResult result) =>
                {
                    XScreen x = MLApplication.MLInstance.XViewFatory.CreateVanstockMovementView(result.ResultValue as MLVanstockMovementViewModelOld);
                    XApplication.Instance.NavigateTo(x, NavigationType.Back);
                }
            };
            _moveVanstockCmd = new MMenuCommand(MApplication.GuiTranslate("VanstockView_Move", "Move"), null)
            {Visible=false };
            _moveVanstockCmd.OnEvent = ev;
            _moveVanstockCmd.IsEnabled = !inCountingMode;
            // Needs no selection, so there is no pre step; visibility comes from the replenishment
            // grant at construction only.
            ev = new MEventHandler
            {
                OnEventBackground = (MEvent ev, EventResult result) =>
                {
                    return EventResult.OK(new MLReplenishmentViewModel());
                },
                OnEventPost = (MEvent ev, EventResult result) =>
                {
                    XScreen x = MLApplication.MLInstance.XViewFatory.CreateReplenishmentView(result.ResultValue as MLReplenishmentViewModel);
                    XApplication.Instance.NavigateTo(x, NavigationType.Back);
                }
            };
            _replenishmentCmd = new MMenuCommand(MApplication.GuiTranslate("VanstockView_Replenishment", "Replenishment"), null) { Visible = MLApplication.MLInstance.UserGrants.CanREPLENISHMENT_ALLOWED(false) };
            _replenishmentCmd.OnEvent = ev;

            ev = new MEventHandler
            {
                OnEventBackground = (MEvent ev, EventResult result) =>
                {
                    return EventResult.OK(new MLBinLocationManagementViewModel());
                },
                OnEventPost = (MEvent ev, EventResult result) =>
                {
                    // Here the stack is unwound in the post step, after the view model has been
                    // built, not in a pre step.
                    XApplication.Instance.BackToPreviousMarker(StackMark);
                    XScreen x = MLApplication.MLInstance.XViewFatory.CreateBinLocationManagementView(result.ResultValue as MLBinLocationManagementViewModel);
                    XApplication.Instance.NavigateTo(x, NavigationType.Back);
                }
            };
            _binLocationManagementCmd = new MMenuCommand(MApplication.GuiTranslate("VanstockView_BinLocationMgmt", "BinLocations"), null) { Visible = MLApplication.MLInstance.UserGrants.CanVANSTOCK_CONFIG(false) };
            _binLocationManagementCmd.OnEvent = ev;

            // Copies the stored bin locations, adds a "show all" entry with Id -1, then sorts
            // everything by Name. The extra entry therefore lands in alphabetical order, not
            // necessarily first.
            _binlocations = new List<IBinLocation>(VanstockStorage.Instance.Vanstock.BinLocations);
            _binlocations.Insert(0, new BinLocation { Id = -1, Name = MApplication.Translate("VanstockView_ShowAllBinlocations", "Show all binlocations") });
            _binlocations.Sort((x, y) => x.Name.CompareTo(y.Name));

            // RefreshVanstock also assigns Vanstock, which sets the new-inventory visibility once
            // the Vanstock is known.
            RefreshVanstock();
            refreshTotals();

            // The handler stays attached until Dispose removes it.
            VanstockStorage.Instance.StorageEventNotification += OnVanStockStorageChanged;
        }

        public int SelectedBinLocationId
        {
            get { return _selectedBinLocationId; }
            set
            {
                // The list is refreshed on every set, even when the value did not change.
                SetProperty(ref _selectedBinLocationId, value);
                RefreshVanstock();
            }
        }

        public MOT.Storage.OM.Vanstock Vanstock
        {
            get { return _vanstock; }
            protected set
            {
                SetProperty(ref _vanstock, value);
                // New-inventory visibility depends on Vanstock being non-null, so it is recomputed
                // on every assignment.
                _newInventoryCmd.Visible = IsNewInventoryVisible();
            }
        }

        public ObservableRangeCollection<Inventory> Inventories
        {
            get { return _inventories; }
            set { SetProperty(ref _inventories, value); }
        }

        public virtual Inventory SelectedInventory
        {
            get { return _selectedInventory; }
            set
            {
                SetProperty(ref _selectedInventory, value);
                // Every selection change, including to null, recomputes visibility of the commands
                // that act on a selected row.
                SetInventoryMovementVisibility();
            }
        }
        protected virtual void SetInventoryMovementVisibility()
        {
            // Adjustment and movement are hidden for users with the deny grant. Move needs its own
            // grant. Movement also needs more than one bin location.
            _inventoryAdjustmentCmd.Visible = (_selectedInventory != null) && !MLApplication.MLInstance.UserGrants.CanDENY_STOCK_ADJUSTMENT(false);
            _moveVanstockCmd.Visible = (_selectedInventory != null) && MLApplication.MLInstance.UserGrants.CanINVENTORY_MOVEMENT_TO_VANSTOCK(false);
            _inventoryMovementCmd.Visible = (SelectedInventory != null) && !MLApplication.MLInstance.UserGrants.CanDENY_STOCK_ADJUSTMENT(false) && VanstockManager.Instance.Vanstock != null && VanstockManager.Instance.Vanstock.BinLocations.Count() > 1;
        }

        /// <summary>
        /// Uses -1 for no selection. Setting an Id that is not in the current list gives null from
        /// FirstOrDefault, which clears the selection.
        /// </summary>
        public int SelectedInventoryId
        {
            get { return SelectedInventory != null ? SelectedInventory.Id : -1; }
            set { SelectedInventory = Inventories.FirstOrDefault(inv => inv.Id == value); }
        }

        public bool HasMultipleBinLocations
        {
            get
            {
                if (Vanstock == null) return false;
                return Vanstock.BinLocations.Count > 1;
            }
        }

        /// <summary>
        /// Selects by Id from the loaded rows, then returns navigation to this screen's marker.
        /// </summary>
        public void SetSelectedInventoryId(int id)
        {
            SelectedInventoryId = id;
            XApplication.Instance.BackToPreviousMarker(StackMark);
        }

        /// <summary>
        /// Does all its work in the pre step: it builds the new-item view model and screen,
        /// navigates, and returns Canceled. The selection is cleared both before and after
        /// navigating.
        /// </summary>
        private EventResult OnNewInventory(MEvent ev)
        {
            var newInvVm = MLApplication.MLInstance.MLViewModelFactory.CreateNewInventoryItemViewModel();
            XScreen v = MLApplication.MLInstance.XViewFatory.CreateNewInventoryItemView(newInvVm);

            SelectedInventory = null;
            XApplication.Instance.NavigateTo(v, NavigationType.Back);
            SelectedInventory = null;
            return EventResult.Canceled();
        }

        public virtual string Filter
        {
            get { return _filter; }
            set
            {
                SetProperty(ref _filter, value);
                RefreshVanstock();
            }
        }

        /// <summary>
        /// Both totals come from InventoryStorage as a whole, so they ignore the text and bin
        /// location filters.
        /// </summary>
        private int _totalInventoryItems;
        public int TotalInventoryItems
        {
            get { return _totalInventoryItems; }
            private set
            {
                SetProperty(ref _totalInventoryItems, value);
            }
        }

        private double _totalInventoryValue;
        public double TotalInventoryValue
        {
            get { return _totalInventoryValue; }
            private set
            {
                SetProperty(ref _totalInventoryValue, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detaching the handler stops storage events from refreshing a disposed view model.
            VanstockStorage.Instance.StorageEventNotification -= OnVanStockStorageChanged;
        }

        /// <summary>
        /// A storage change reloads the filtered list and the totals together.
        /// </summary>
        private void OnVanStockStorageChanged(object sender, EventArgs args)
        {
            RefreshVanstock();
            refreshTotals();
        }

        private void refreshTotals()
        {
            TotalInventoryItems = InventoryStorage.Instance.TotalInventories;
            TotalInventoryValue = InventoryStorage.Instance.TotalInventoryValue;
        }

        /// <summary>
        /// Builds an InventorySearchFilter from the text filter and adds a bin location only when
        /// one is chosen. It sorts and replaces the rows, then refreshes Vanstock. If the selected
        /// row is no longer listed, the selection is cleared. Example: with row 7 selected, a
        /// filter that excludes row 7 sets the selection to null and hides the row commands.
        /// </summary>
        public virtual void RefreshVanstock()
        {
            var inventorySearchFilter = new InventorySearchFilter();
            inventorySearchFilter.Filter = Filter;
            inventorySearchFilter.InventorySearchFilterType = InventorySearchFilterType.All;
            if (_selectedBinLocationId != -1)
            {
                inventorySearchFilter.BinlocationId = _selectedBinLocationId;
            }

            var filteredInvs = InventoryStorage.Instance.GetInventories(inventorySearchFilter, 100);

            // Sorting is skipped for a null or empty result, but a null result is still passed to
            // RefreshInventories.
            if (filteredInvs != null && filteredInvs.Any())
                Sort(filteredInvs);

            RefreshInventories(filteredInvs);
            Vanstock = VanstockManager.Instance.Vanstock;

            if (SelectedInventoryId != -1 && Inventories.FirstOrDefault(i => i.Id == SelectedInventoryId) == null)
                SelectedInventory = null;
        }

        /// <summary>
        /// Replaces the whole collection contents at once; subclasses can override how rows are
        /// applied.
        /// </summary>
        protected virtual void RefreshInventories(List<Inventory> filteredInvs)
        {
            Inventories.Set(filteredInvs);
        }

        protected virtual void Sort(List<Inventory> invs)
        {
            // Orders rows by material key with string.Compare; a null key sorts before any
            // non-null key.
            invs.Sort((x, y) => string.Compare(x.MaterialMaster.MaterialKey, y.MaterialMaster.MaterialKey));
        }

        /// <summary>
        /// Adds all six commands to the given screen; each command's own Visible and IsEnabled
        /// values decide whether it can be used.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_binLocationManagementCmd);
            xcs.AddMenuElement(_replenishmentCmd);
            xcs.AddMenuElement(_inventoryAdjustmentCmd);
            xcs.AddMenuElement(_inventoryMovementCmd);
            xcs.AddMenuElement(_newInventoryCmd);
            xcs.AddMenuElement(_moveVanstockCmd);
        }

        /// <summary>
        /// Base rule: new items need a loaded Vanstock and a user without the deny stock adjustment
        /// grant. Subclasses may change it.
        /// </summary>
        protected virtual bool IsNewInventoryVisible()
        {
            return (Vanstock != null) && !MLApplication.MLInstance.UserGrants.CanDENY_STOCK_ADJUSTMENT(false);
        }

        /// <summary>
        /// Lets callers return to this screen through the shared StackMark marker.
        /// </summary>
        public void ForceBackToScreen()
        {
            XApplication.Instance.BackToPreviousMarker(StackMark);
        }
    }
}
