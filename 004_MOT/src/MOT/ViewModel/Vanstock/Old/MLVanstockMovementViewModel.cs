/*
 * Moves a quantity of one inventory item from the current van stock to another van stock picked
 * from a list that can be filtered by license plate. The constructor copies material, serial
 * number, quantity and source bin from the inventory, takes one snapshot of all cached van stocks
 * and offers those with a license plate other than the current van stock. The OK command runs
 * three steps: the pre step validates quantity and target, the background step calls MoveMaterial,
 * and the post step lowers the local inventory quantity and returns to "VanstockOverview".
 * VanstockMovementResultHandler receives the service result, shows its message, and forces
 * synchronization for reply code 10 or on an exception.
 */
namespace MOT.ViewModel.Vanstock.Old
{
    using EvviRel.AppBase;
    using EvviRel.AppBase.Gui;
    using EvviRel.AppBase.Utils;
    using EvviRel.AppBase.X;
    using MOT.Communication;
    using MOT.Communication.Datatypes;
    using MOT.Communication.Datatypes.Warehousing;
    using MOT.Managers;
    using MOT.Storage;
    using MOT.Storage.OM;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class MLVanstockMovementViewModelOld : XViewModel
    {
        public Vanstock Vanstock { get; private set; }
        /// <summary>
        /// Snapshot taken once in the constructor; RefreshVanstocks only refilters it and never
        /// reloads from the cache manager.
        /// </summary>
        private List<VanstockCache> _allVanstock;
        private MMenuCommand miOk = new MMenuCommand(MApplication.GuiTranslate("Ok"));
        private MMenuCommand miCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel"));

        public ObservableRangeCollection<VanstockCache> AvailableVanstocks { get; private set; }
        public MaterialMaster SelectedMaterial { get { return _selectedMaterial; } set { SetProperty(ref _selectedMaterial, value, "SelectedMaterial"); } }
        public string SerialNumber { get { return _serialNumber; } set { SetProperty(ref _serialNumber, value, "SerialNumber"); } }
        public int QuantityToMove { get { return _quantityToMove; } set { SetProperty(ref _quantityToMove, value, "QuantityToMove"); } }
        /// <summary>
        /// Setting Filter rebuilds AvailableVanstocks at once.
        /// </summary>
        public string Filter { get { return _filter; } set { SetProperty(ref _filter, value, "Filter"); RefreshVanstocks(); } }
        /// <summary>
        /// Keeps _selectedVanstockId in step with the selection, using -1 when it is cleared.
        /// </summary>
        public Vanstock SelectedVanstock { get { return _selectedVanstock; } set { SetProperty(ref _selectedVanstock, value, "SelectedVanstock"); _selectedVanstockId = _selectedVanstock != null ? _selectedVanstock.Id : -1; } }

        public int OriginalQuantity { get { return _originalQuantity; } }
        /// <summary>
        /// -1 means no target; OnOkPre rejects the move in that case.
        /// </summary>
        private int _selectedVanstockId = -1;
        private MaterialMaster _selectedMaterial;
        private string _serialNumber;
        private int _quantityToMove;
        private int _originalQuantity;
        private string _filter;
        private int _srcBinLocationId;
        private Vanstock _selectedVanstock;

        public MLVanstockMovementViewModelOld(Inventory inventory)
        {
            _originalQuantity = inventory.Quantity;
            // The quantity to move starts at 1.
            _quantityToMove = 1;
            _selectedMaterial = inventory.MaterialMaster;
            _serialNumber = inventory.SerialNumber;
            this.Vanstock = VanstockManager.Instance.Vanstock;
            _srcBinLocationId = inventory.BinLocationId;
            _allVanstock = VanstockCacheManager.Vanstocks.ToList();
            AvailableVanstocks = new ObservableRangeCollection<VanstockCache>();
            // Excludes van stocks without a license plate and the current van stock, ordered by
            // plate; if there is no current van stock the list is empty.
            AvailableVanstocks.Set(_allVanstock.Where(vs => !string.IsNullOrEmpty(vs.LicensePlateNr) && this.Vanstock != null && vs.Id != this.Vanstock.Id).OrderBy(vs => vs.LicensePlateNr));

            // Confirmation text plus the pre, background and post steps of the OK command.
            miOk.Set(MApplication.Translate("VanstockMovement_ConfirmMovementMsg", "Are you sure moving material?"),
           OnOkPre,
           OnOkBackground,
           OnOkPost);
            // Cancel navigates back in the pre step and returns Canceled so that no further step
            // runs.
            miCancel.OnEvent.OnEventPre = OnCancelPre;

            MOT.Storage.VanstockStorage.Instance.StorageEventNotification += this.OnStockStorageChanged;
        }

        protected override void Dispose(bool disposing)
        {
            MOT.Storage.VanstockStorage.Instance.StorageEventNotification -= this.OnStockStorageChanged;
            base.Dispose(disposing);
        }

        private void OnStockStorageChanged(object sender, EventArgs eventArgs)
        {
            this.RefreshVanstocks();
        }

        private void RefreshVanstocks()
        {
            AvailableVanstocks.Clear();
            IEnumerable<VanstockCache> result;

            // Without a filter, the same van stocks as in the constructor are offered, but
            // unordered. With a filter, the plate must contain it case-insensitively, e.g. "ab"
            // matches "XAB 123".
            if (_filter.IsNullOrEmpty())
            {
                result = _allVanstock.Where(vs => !string.IsNullOrEmpty(vs.LicensePlateNr) && this.Vanstock != null && vs.Id != this.Vanstock.Id);
                this.AvailableVanstocks.Set(result);
            }
            else
            {
                var filteredResult = _allVanstock.Where(vs => !string.IsNullOrEmpty(vs.LicensePlateNr) && vs.LicensePlateNr.ToLowerInvariant().Contains(_filter.ToLowerInvariant())
                            && this.Vanstock != null && vs.Id != this.Vanstock.Id);
                this.AvailableVanstocks.Set(filteredResult);

            }
        }

        /// <summary>
        /// Sets the target id directly without changing SelectedVanstock.
        /// </summary>
        public void SetSelectedVanstockId(int id)
        {
            _selectedVanstockId = id;
        }

        private EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.BackToPreviousMarker("VanstockOverview", true, null, true);
            return EventResult.Canceled();
        }

        private EventResult OnOkPre(MEvent ev)
        {
            // Checks run in order: quantity above stock, then quantity zero or less, then missing
            // target. E.g. stock 3 and quantity 5 gives the first warning.
            if (QuantityToMove > OriginalQuantity)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"),
                                                  MApplication.Translate("VanstockMovement_QuantityNotAvailable", "Quantity to be moved is greater than available quantity"),
                                                  MessageType.Warn);
                return EventResult.Canceled();
            }

            if (QuantityToMove <= 0)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"),
                                                  MApplication.Translate("VanstockMovement_QuantityNull", "Please select quantity to be moved"),
                                                  MessageType.Warn);
                return EventResult.Canceled();
            }

            if (_selectedVanstockId == -1)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"),
                                                  MApplication.Translate("VanstockMovement_SelectVanstock", "Please select one vanstock"),
                                                  MessageType.Warn);
                return EventResult.Canceled();
            }

            return EventResult.OK(null);
        }

        private EventResult OnOkBackground(MEvent ev, EventResult param)
        {
            // Arguments are material id, serial number, quantity, source van stock id, source bin
            // location id and target van stock id; the reply goes to
            // VanstockMovementResultHandler.
            MLApplication.MLInstance.MonoService.MoveMaterial(new VanstockMovementResultHandler<object>(),
                SelectedMaterial.Id, _serialNumber, QuantityToMove, this.Vanstock.Id, _srcBinLocationId, _selectedVanstockId, null, null);
            return EventResult.OK(null);
        }

        private void OnOkPost(MEvent ev, EventResult param)
        {
            // Subtracts the moved quantity locally by material id.
            InventoryStorage.Instance.UpdateQuantity(SelectedMaterial.Id, -QuantityToMove);
            XApplication.Instance.BackToPreviousMarker("VanstockOverview", true, null, true);
            MApplication.Instance.ShowMessageAsync(new MessageButton[1],
                                                   MApplication.Translate("Information"),
                                                   MApplication.Translate("VanstockMovement_Response", "Movement occurred"));
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(miOk);
            xcs.AddMenuElement(miCancel);
        }
    }

    public class VanstockMovementResultHandler<T> : IAsyncResultHandler<T>
    {
        public virtual void AsyncResultHandler(MRpcMessage msg, T result, Exception exception)
        {
            // Results that are not MMovementRes skip the message and code handling.
            var res = result as MMovementRes;
            if (res != null)
            {
                if (!string.IsNullOrEmpty(res.Message))
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Info"), res.Message, MessageType.Warn);
                }
                // Reply code 10 forces a synchronization of the current van stock.
                if (res.Code == 10)
                {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(VanstockManager.Instance.GetKey());
                }
            }
            // On an exception the error is shown, synchronization is forced, and a storage change
            // notification is posted to the UI thread.
            if (exception != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error"), exception.Message, MessageType.Error);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(VanstockManager.Instance.GetKey());
                MApplication.Instance.PostponeExecuteInUI(() => VanstockStorage.Instance.NotifyStorageChange());
            }
        }
    }
}
