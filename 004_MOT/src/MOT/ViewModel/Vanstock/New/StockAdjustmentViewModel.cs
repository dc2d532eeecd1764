/*
 * Edits the quantity, serial number and reason of one stock record and submits the change as a
 * stock adjustment. The constructor sets defaults, loads and filters the adjustment reasons, and
 * wires three menu commands. Confirm and remove share the check onOkPre, the back step onOkBack
 * and the post step OnOkPost. The back step sends the adjustment asynchronously and copies it into
 * local stock storage when the record is in the current van stock. The post step calls the
 * optional callback and returns to the van stock screen, and asynchronous failures are shown and
 * then followed by a forced sync.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Helpers;
using MOT.Sql.warehousing;
using MOT.Storage;
using System.Linq;
using System.Collections.Generic;
using MOT.Synchronization;
using MOT.Managers;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Vanstock.New
{
	public class StockAdjustmentViewModel : XViewModel
	{
		/// <summary>
		/// Callback type that OnOkPost invokes with the adjusted stock object.
		/// </summary>
		public delegate void OnNewStock(IStock stock);

        public List<MLOVEntry> ReasonsList { get; set; }
        private string _selectedReasonCode;
        private string _selectedReasonText;
        private IStock _stockToAdjust;
        /// <summary>
        /// Signed change applied to the current quantity. Confirming requires it to be non-zero and
        /// the resulting sum not to be negative.
        /// </summary>
        private int _difference = 0;
        private string _serialNumber;
        private OnNewStock _onNewStock;
        protected readonly MMenuCommand _okCmd;
        protected readonly MMenuCommand _cancelCmd;
        protected readonly MMenuCommand _removeCmd;

        public IStock StockToAdjust
        {
            get => _stockToAdjust;
            private set => SetProperty(ref _stockToAdjust, value);
        }

        public int Difference
        {
            get => _difference;
            set => SetProperty(ref _difference, value);
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        public StockAdjustmentViewModel(IStock stock, OnNewStock onNewStock = null)
        {
            StockToAdjust = stock;
            _onNewStock = onNewStock;
            SerialNumber = stock.SerialNumber;
            Difference = 0;
            // Serial-number-managed material starts at +1 instead of 0.
            if (stock.MaterialMaster != null && stock.MaterialMaster.SerialNumberManaged)
            {
                Difference = 1;
            }

            if (stock.StockType == null)
            {
                // Gives the caller's stock object a type when it has none, because the request and
                // the local lookup later read StockType.
                stock.StockType = new Communication.Datatypes.Warehousing.MStockType();
            }

            _okCmd = new MMenuCommand(MApplication.GuiTranslate("StockAdjustment_Confirm", "Confirm"));
            _okCmd.Set(null, onOkPre, onOkBack, OnOkPost);
            _cancelCmd = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"));
            _cancelCmd.Set(null, OnCancelPre);
            _removeCmd = new MMenuCommand(MApplication.GuiTranslate("Remove", "Remove"));
            // Remove asks for confirmation first, then runs OnRemovePre followed by the same back
            // and post steps as confirm.
            _removeCmd.Set(MApplication.Translate("NewInventoryItem_RemoveConfirmMsg", "Are you sure you want to remove the entry?"), OnRemovePre, onOkBack, OnOkPost);

            // Reasons are ordered by ShowSequence, then by Code.
            ReasonsList = MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "INVENTORY_ADJUSTMENT", true).OrderBy(l => l.ShowSequence).ThenBy(l => l.Code).ToList();
            if (stock.Quantity == 0)
            {
                // remove the reason entries that have restriction on decreaseing the quantity to 0
                ReasonsList.RemoveAll( l => 0 != l.Restrictioncode && 100 != l.Restrictioncode && 101 != l.Restrictioncode);
                // A zero quantity cannot be removed, so the Remove command is hidden.
                _removeCmd.IsVisible = false;
            }
            if(ReasonsList.Count() == 2 && null == ReasonsList[0].Code)
            {
                // remove the first empty element in case of having other elements. e.g. misclassification
                ReasonsList.RemoveAt(0);
            }

            // ReasonsList must be filled before this assignment, because the setter looks up the
            // reason text in it. The first remaining reason becomes the default.
            SelectedReasonCode = ReasonsList[0].Code;
        }

        protected virtual EventResult onOkPre(MEvent ev)
        {
            if(_stockToAdjust == null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_MissingMaterialTitle", "Missing Material"),
                    MApplication.Translate("NewInventoryItem_MissingMaterialMsg", "A material must be selected"),
                    MessageType.Error);
                return null;
            }
            // Example: quantity 3 with Difference -4 gives -1 and is rejected, and so is a
            // Difference of 0. Each failed check shows a message and returns null instead of an OK
            // result.
            if (StockToAdjust.Quantity + Difference < 0 || Difference == 0)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("NewInventoryItem_QuantityNotSetMsg", "Invalid value for quantity"),
                    MessageType.Error);
                return null;
            }
            if(SelectedReasonCode == null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_MissingReasonTitle", "Missing Reason"),
                    MApplication.Translate("NewInventoryItem_MissingReasonMsg", "A reason must be selected"),
                    MessageType.Error);
                return null;
            }
            // The chosen reason's own restriction decides whether this signed Difference is
            // allowed.
            if(!ReasonsList.FirstOrDefault(x => SelectedReasonCode.Equals(x.Code)).IsRestrictionConformant(Difference))
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_QuantityReasonMissmatchTitle", "Quantity Reason Missmatch"),
                    MApplication.Translate("NewInventoryItem_QuantityReasonMissmatchMsg", "When reason {0} is selected, available quantity must be smaller than current quantity", ReasonsList.FirstOrDefault(x => SelectedReasonCode.Equals(x.Code)).Text),
                    MessageType.Error);
                return null;
            }
            return EventResult.OK(null);
        }

        private EventResult onOkBack(MEvent ev, EventResult param)
        {
            // The service request is always sent. The local copy is updated only when the stock
            // lies in the current van stock location, but storage listeners are notified either
            // way.
            SendStockAdjustmentRequest();
            if (VanstockStorage.Instance.Vanstock != null && StockToAdjust.StorageLocationId == VanstockStorage.Instance.Vanstock.Id)
            {
                UpdateStockLocally();
            }
            VanstockStorage.Instance.NotifyStorageChange();
            return EventResult.OK(null);
        }

        private void OnOkPost(MEvent ev, EventResult param)
        {
            if(_onNewStock != null)
            {
                _onNewStock(_stockToAdjust);
            }
            XApplication.Instance.BackToPreviousMarker("/logistics/new/VanStock.html", 
                true);
        }

        private EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            // Navigates back itself and returns a canceled result.
            return EventResult.Canceled();
        }

        private EventResult OnRemovePre(MEvent ev)
        {
            // Sets the difference to the negated quantity so the new total is zero; for example,
            // quantity 5 gives Difference -5. The confirm checks then run as usual.
            Difference = -StockToAdjust.Quantity;
            return onOkPre(ev);
        }

        private void UpdateStockLocally()
        {
            // Holds the new total rather than the change: quantity 4 with Difference -1 gives 3.
            int quantityChange = _stockToAdjust.Quantity + Difference;
            if (_stockToAdjust.SerialNumber != null || SerialNumber != null)
            {
                // When the serial number was edited, for example from A to B, the old record is
                // set to zero and saved.
                if (_stockToAdjust.SerialNumber == null || !_stockToAdjust.SerialNumber.Equals(SerialNumber))
                {
                    _stockToAdjust.Quantity = 0;
                    StockStorage.Instance.UpdateStock(_stockToAdjust);
                }
            }
            IStock stockWithSerial = StockStorage.Instance.FindStock(_stockToAdjust.MaterialMaster.Id, SerialNumber, _stockToAdjust.StockType);
            // An existing record for the target serial and stock type gets the total as its
            // quantity. Otherwise the original object is reused with the new total and serial, but
            // only when that total is non-zero.
            if (stockWithSerial != null)
            {
                stockWithSerial.Quantity = quantityChange;
                StockStorage.Instance.UpdateStock(stockWithSerial);
            }
            else if (quantityChange != 0)
            {
                _stockToAdjust.Quantity = quantityChange;
                _stockToAdjust.SerialNumber = SerialNumber;
                StockStorage.Instance.UpdateStock(_stockToAdjust);
            }
            // Starts an asynchronous sync for the van stock key after the local changes.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKey(VanstockManager.Instance.GetKey()));
        }

        public string SelectedReasonCode
        {
            get { return _selectedReasonCode; }
            set
            {
                SetProperty(ref _selectedReasonCode, value);
                UpdateReasonText();
            }
        }

        protected virtual void UpdateReasonText()
        {
            SelectedReasonText = LovHelper.GetSelectedText(ReasonsList, SelectedReasonCode);
        }

        public string SelectedReasonText
        {
            get { return _selectedReasonText; }
            set { SetProperty(ref _selectedReasonText, value); }
        }

        /// <summary>
        /// Handles the asynchronous reply. On success it does nothing; on an exception it shows the
        /// message and then calls ForceNow for the van stock key.
        /// </summary>
        public class AsyncResponceHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object stockId, System.Exception exception)
            {
                if (null != exception)
                {
                    MLApplication.MLInstance.ShowMessage(
                        MApplication.Translate("Error", "Error"),
                        exception.Message,
                        MessageType.Error
                    );
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(new string[] { VanstockManager.Instance.GetKey()});
                }
            }
        }

        private MStockAdjustmentRequest SendStockAdjustmentRequest()
        {
            Logger.info("send stock adjustment: difference: {0}, reason: {1}", Difference, SelectedReasonText);
            // Quantity carries the signed difference. Source and destination get separate copies
            // of the same stock type, and the serial number goes from the stored value to the
            // edited one.
            MStockAdjustmentRequest request = new MStockAdjustmentRequest
            {
                StorageLocationId = _stockToAdjust.StorageLocationId,
                Quantity = Difference,
                ReasonCode = SelectedReasonCode,
                ReasonText = SelectedReasonText,
                MaterialMasterId = _stockToAdjust.MaterialMaster.Id,
                SourceSerialNumber = _stockToAdjust.SerialNumber,
                DestinationSerialNumber = _serialNumber,
                SourceStockType = MStockType.CopyFrom(_stockToAdjust.StockType),
                DestinationStockType = MStockType.CopyFrom(_stockToAdjust.StockType)
            };

            MLApplication.MLInstance.MonoService.StockAdjustment(new AsyncResponceHandler(), request);

            return request;
        }
        public override void AssignMenuCommands(XScreen xcs)
        {
            // Menu order is Remove, Confirm, Cancel; Remove is added even when it is hidden for a
            // zero quantity.
            xcs.AddMenuElement(_removeCmd);
            xcs.AddMenuElement(_okCmd);
            xcs.AddMenuElement(_cancelCmd);
        }
    }
}
