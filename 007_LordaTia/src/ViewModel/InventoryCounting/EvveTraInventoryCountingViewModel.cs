/*
 * Extends the base inventory counting screen with a partial count limited to a list of bin
 * locations, plus a result handler for an asynchronous start. Starting a count resets the
 * vanstock's task id to 0, asks the server synchronously for a new id and stores it. It then fills
 * the expected counts from the current inventory of the listed bins only. A partial start opens a
 * bin location selection web view. The selection saved under PARTIAL_INVENTORY_BINLOCS restores
 * the list while a task is executing and is deleted on confirm or abort. Before confirming, a
 * warning lists entries without a bin location and duplicate materials.
 */
using MOT;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.ViewModel.InventoryCounting;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT.Sql.warehousing;
using LordaTia.Model;
using System;
using System.Text;
using MOT.Communication;
using MOT.Sql.sync;
using System.Collections.Generic;
using System.Linq;

namespace LordaTia.ViewModel.InventoryCounting
{
    internal class EvveTraInventoryCountingViewModel : InventoryCountingViewModel
    {
        #region commands
        // Made with the field, before the base constructor calls UpdateScreen, which sets it.
        public MMenuCommand StartPartialInventoryTaskCommand = new MMenuCommand(MApplication.GuiTranslate("InventoryCountingView_PartialStart", "Partial Start"), null);
        #endregion

        /// <summary>
        /// Set to true in the constructor and again by the asynchronous result handler once the
        /// expected counts are stored.
        /// </summary>
        private bool _isCountingPrepared;

        /// <summary>
        /// Getter to validate if the Partial Inventory Counting is preparing the expected inventory list
        /// </summary>
        public bool IsCountingPrepared
        {
            get { return _isCountingPrepared; }
            set { SetProperty(ref _isCountingPrepared, value); }
        }


        #region constructors
        public EvveTraInventoryCountingViewModel(IEnumerable<BinLocation> binLocations = null, bool startInventory=false) : base(binLocations)
        {
            IsCountingPrepared = true;
            // Refreshes the filtered inventories on every change to the counted inventory storage.
            InventoryCountStorage.Instance.StoreChanged += (_, _) => UpdateFilteredInventories();

            // The back step creates the selection view model and returns it as the result value,
            // which the post step casts back and opens. The two handlers must therefore stay
            // paired.
            StartPartialInventoryTaskCommand.Set(null, OnPartialStartBack, OnPartialStartPost);

            // Run again here so the partial start visibility is computed with this class's state
            // in place.
            UpdateScreen();

            if (startInventory)
            {
                // When requested, the normal start command is fired at once, as if the user had
                // pressed it.
                MApplication.Instance.Platform.ExecuteEvent(StartInventoryTaskCommand.OnEvent);
            }

            BinLocationEnabled = true;

            var activeInventoryTask = SmallStuffStorage.Instance.Get<QrInventoryTask>("ACTICE_INVENTORY_TASK");
            // The bin list is rebuilt only for a task in executing state. It uses the saved
            // partial selection if present, otherwise every bin of the current vanstock, sorted by
            // name; for example, saved bins B2 and A1 become A1, B2.
            if (activeInventoryTask != null && activeInventoryTask.Status == QrInventoryTask.STATUS_EXECUTING)
            {
                var binlocWordsAux = TempEntityStorage.Get<BinLocation[]>("PARTIAL_INVENTORY_BINLOCS", null);
                BinLocationsList = (binlocWordsAux ?? VanstockStorage.Instance.Vanstock.BinLocations.ToArray()).OrderBy(bl => bl.Name).ToList();
            }
        }
        #endregion


        #region partial inventory methods
        private EventResult OnPartialStartBack(MEvent ev, EventResult param)
        {
            return EventResult.OK(new EvveTraBinLocationSelectionViewModel());
        }

        private void OnPartialStartPost(MEvent ev, EventResult param)
        {
            EvveTraBinLocationSelectionViewModel vm = (EvveTraBinLocationSelectionViewModel)param.ResultValue;

            // The selection screen is a web view bound to the view model made in the back step.
            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("task/logistics/BinLocationSelection.html", vm);

            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            
        }
        #endregion
        /// <summary>
        /// Enables start only while no count is running; the inconsistent vanstock and blocked
        /// flags are ignored here.
        /// </summary>
        protected override bool StartInventoryTaskCountEnabled(bool InventoryCountingStarted, bool InconsistentVanstockStatus, bool blocked)
        {
            return !InventoryCountingStarted;
        }

        protected override void UpdateScreen()
        {
            base.UpdateScreen();
            // Partial start needs all four conditions: the grant (default false when absent), a
            // loaded vanstock, no count in progress, and the logistics manager allowing task
            // creation.
            StartPartialInventoryTaskCommand.IsVisible =  WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_PARTIALINVENTORY_COUNTING", false) && VanstockManager.Instance.Vanstock != null && !InventoryCountingStarted && MLApplication.MLInstance.LogisticsManager.UserCanCreateInventoryTask;
        }

        /// <summary>
        /// Confirm is always enabled, whatever the count state.
        /// </summary>
        protected override bool IsConfirmInventoryEnabled()
        {
            return true;
        }

        protected override EventResult OnConfirmBack(MEvent ev, EventResult eventResult)
        {
            // The check only warns; confirmation continues to the base step whatever it finds.
            CheckInventoryCount();
            // The saved partial selection is removed so a later screen does not restore it.
            new TempEntityStorage().Delete("PARTIAL_INVENTORY_BINLOCS");
            return base.OnConfirmBack(ev, eventResult);
        }

        private void CheckInventoryCount()
        {
            var err = new StringBuilder();

            // Groups by bin location. For example, bin A holding M1, M1 and M2 yields one
            // duplicate, M1. Entries with a null bin form their own group, which is reported by
            // the check below and also checked for duplicates.
            var invenGroup = InventoryCountStorage.Instance.Inventories.GroupBy(i => i.BinLocationId);

            if (invenGroup.Any(g => g.Key == null))
            {
                err.AppendLine($"There are inventory entries without a binlocation!");
            }

            foreach (var invenBinLoc in invenGroup)
                {
                    var duplicateds = invenBinLoc.GroupBy(g => g.MaterialMasterId).Where(m => m.Count() > 1);
                    if (duplicateds.Any()) {
                        err.AppendLine($"For the binloc '{invenBinLoc.Key}' there are the following duplicated materials:\n{string.Join("\n", duplicateds.Select(m => m.Key))}");
                    }
                }

            // Nothing is shown when no problem was found.
            if (err.Length > 0)
            {
                err.AppendLine("\nPlease contact EvviRel");
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),err.ToString(), MessageType.Warn);
            }
        }

        protected override EventResult OnAbortBack(MEvent ev, object r)
        {
            new TempEntityStorage().Delete("PARTIAL_INVENTORY_BINLOCS");
            return base.OnAbortBack(ev, r);
        }

        /// <summary>
        /// Empty override: the base post-confirm step is not run.
        /// </summary>
        protected override void OnConfirmPost(MEvent ev, EventResult param)
        {
        }

        /// <summary>
        /// On success a synchronization is forced at once; on failure the start is canceled.
        /// </summary>
        protected override EventResult OnStartBack(MEvent ev, object r)
        {
            BinLocationEnabled = true;
            if (!StartBlindInventoryCount(null))
            {
                return EventResult.Canceled();
            }
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            return EventResult.OK();
        }

        public override bool StartBlindInventoryCount(IInventoryTask t)
        {
            //Fist Set the inventoryTaskID = 0 so that the app sends the request...
            VanstockStorage.Instance.Vanstock.InventoryTaskId = 0;
            // The zeroed id is written to the database before the server is asked.
            VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB,VanstockManager.Instance.Vanstock);
            MStartInventoryCountResult result;

            try
            {
                // A synchronous call, unlike the path through
                // EvveTraStartInventoryCountResultHandler. A thrown exception shows an error,
                // clears the active task, is logged and makes the method return false.
                result = MonoService.Instance.StartInventoryCount();
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                EvviRel.AppBase.Log.Logger.error(ex);
                return false;
            }

            // ...then we have a valid inventory count task id.
            VanstockStorage.Instance.Vanstock.InventoryTaskId = result.InventoryTaskId;
            VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB,VanstockStorage.Instance.Vanstock);
            
            // Only inventory in bins present in BinLocationsList becomes expected, so an empty
            // list means nothing is expected. The query runs when ToList is called below.
            var inventories = InventoryStorage.Instance.Inventories.Where(i => BinLocationsList.Any(bl => i.BinLocationId == bl.Id)).Select(i => new MInventoryCount
            {
                BinlocationId = i.BinLocationId,
                BatchNumber = i.BatchNumber,
                MaterialMasterId = i.MaterialMasterId,
                Quantity = i.Quantity,
                SerialNumber = i.SerialNumber,
                SplitValue = i.SplitValue,
                TagNumber = i.TagNumber
            });
            InventoryCountStorage.Instance.SetExpectedInventoryCount(inventories.ToList());
            return true;
        }

        #region Context menu

        public override void AssignMenuCommands(XScreen xcs)
        {
            base.AssignMenuCommands(xcs);
            xcs.AddMenuElement(StartPartialInventoryTaskCommand);
        }
        #endregion
    }

    /// <summary>
    /// Handles the answer of an asynchronous start. On error it reports, clears the active task and
    /// logs. On success it stores the task id and the expected counts, then marks the view model
    /// prepared.
    /// </summary>
    internal class EvveTraStartInventoryCountResultHandler : IAsyncResultHandler<MStartInventoryCountResult>
    {
        IEnumerable<BinLocation> _binLocations;
        EvveTraInventoryCountingViewModel _vm;

        public EvveTraStartInventoryCountResultHandler() { }

        public EvveTraStartInventoryCountResultHandler(IEnumerable<BinLocation> binLocations, EvveTraInventoryCountingViewModel vm)
        {
            _binLocations = binLocations;
            _vm = vm;
        }

        public void AsyncResultHandler(MRpcMessage msg, MStartInventoryCountResult result, Exception exception)
        {
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                InventoryCountStorage.Instance.ActiveInventoryTask = null;
                EvviRel.AppBase.Log.Logger.error(exception);
                return;
            }

            VanstockStorage.Instance.Vanstock.InventoryTaskId = result.InventoryTaskId;
            VanstockStorage.Instance.SetCurrentVanstock(MLApplication.MLInstance.DB, VanstockStorage.Instance.Vanstock);

            // Unlike StartBlindInventoryCount, no bin filter is applied: every inventory entry
            // becomes an expected count.
            var inventories = InventoryStorage.Instance.Inventories.Select(i => new MInventoryCount
            {
                BinlocationId = i.BinLocationId,
                BatchNumber = i.BatchNumber,
                MaterialMasterId = i.MaterialMasterId,
                Quantity = i.Quantity,
                SerialNumber = i.SerialNumber,
                SplitValue = i.SplitValue,
                TagNumber = i.TagNumber
            });

            InventoryCountStorage.Instance.SetExpectedInventoryCount(inventories.ToList());

            // Ensure that modification of a StateProperty is executed on UI.
            MApplication.Instance.PostponeExecuteInUI(() =>
            {
                _vm.IsCountingPrepared = true;
            });
        }
    }
}
