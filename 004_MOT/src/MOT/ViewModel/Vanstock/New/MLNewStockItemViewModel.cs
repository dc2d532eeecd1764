/*
 * Backs the screen that creates a new stock item: the user chooses a material, quantity, serial
 * number and adjustment reason for one storage location and stock type. Confirming runs three
 * stages handed to one MEventHandler: onOkPre validates the input, onOkBack sends a stock
 * adjustment request to the service without waiting for its result, and onOkPost builds a local
 * QrStock, passes it to the caller's OnNewStock callback and returns to the VanStock page. Cancel
 * goes back one screen. Errors from the asynchronous call are shown by AsyncHandler, which also
 * forces a synchronization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing;
 using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.Sql;
 using MOT.Sql.warehousing;
 using MOT.Storage;

namespace MOT.ViewModel.Vanstock.New
{
    public class MLNewStockItemViewModel : XViewModel
    {
        /// <summary>
        /// Receives the locally built stock once the OK flow reaches its last stage.
        /// </summary>
        public delegate void OnNewStock(IStock stock);

        private IMaterialMaster _selectedMaterial;

        private int _quantity;

        private string _serialNumber;

        private MLOVEntry _selectedReason;
        private MStockType _stockType;

        public IMaterialMaster SelectedMaterial { 
            get 
            {
                return _selectedMaterial;
            } 
            set
            {
                SetProperty(ref _selectedMaterial, value);
            }
        }

        public int Quantity { 
            get {
                return _quantity;
            }
            set {
                SetProperty(ref _quantity, value);
            } 
        }

        public string SerialNumber { 
            get {
                return _serialNumber;
            } 
            set {
                SetProperty(ref _serialNumber, value);

                // A non-empty serial number forces the quantity to 1; clearing the serial number
                // leaves the quantity unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    Quantity = 1;
                }
            } 
        }

        public List<MLOVEntry> ReasonsList { get; set; }

        public MLOVEntry SelectedReason { get { return _selectedReason; } set { SetProperty(ref _selectedReason, value); } }

        /// <summary>
        /// The setter writes the field directly, so no change notification is raised; an unknown
        /// code yields null, which onOkPre later rejects as a missing reason.
        /// </summary>
        public string SelectedReasonCode { get { return _selectedReason?.Code; } set { _selectedReason = ReasonsList.FirstOrDefault(r => r.Code==value); } }
        private int _storageLocationId;
        private readonly MMenuCommand _okCmd;
        private readonly MMenuCommand _cancelCmd;
        private readonly MEventHandler _okEvent;
        private readonly MEventHandler _cancelEvent;
        private OnNewStock _onNewStock;

        public MLNewStockItemViewModel(IMaterialMaster material, int storageLocation, MStockType stockType, OnNewStock onNewStock)
        {
            _onNewStock = onNewStock;
            _stockType = stockType;
            SelectedMaterial = material;
            _storageLocationId = storageLocation;
            // The field is written directly, making 1 the default quantity without raising a
            // change notification.
            _quantity = 1;
            
            _okEvent = new MEventHandler(
                    onOkPre,
                    onOkBack,
                    onOkPost);

            _cancelEvent = new MEventHandler(
                   ev =>
                   {
                       XApplication.Instance.BackToPreviousScreen();
                       return EventResult.Canceled();
                   });

            _okCmd = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), _okEvent);
            _cancelCmd = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), _cancelEvent);

            // Only reasons with restriction code 0, 100 or 101 are kept, sorted by Code, so an
            // entry with a null code sorts first.
            ReasonsList = MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "INVENTORY_ADJUSTMENT", true)
                .Where((l) => l.Restrictioncode == 0 || 100 == l.Restrictioncode || 101 == l.Restrictioncode)
                .OrderBy((l) => l.Code).ToList();

            // A list of exactly two whose first entry has no code is a placeholder plus one real
            // reason, e.g. [null, "A1"] becomes ["A1"], so the real reason is preselected.
            if (ReasonsList.Count() == 2 && ReasonsList[0].Code == null)
            {
                ReasonsList.RemoveAt(0);
            }

            // The filtered list must hold at least one entry, since element 0 is read here.
            SelectedReason = ReasonsList[0];
        }

        private EventResult onOkPre(MEvent ev)
        {
            // Checks run in this order and stop at the first failure: serial rule, positive
            // quantity, reason present, reason restriction, duplicate stock.
            if (_selectedMaterial.SerialNumberManaged && !string.IsNullOrEmpty(SerialNumber) && _quantity!=1)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                           MApplication.Translate("NewInventoryItem_QuantityForSerialManagedMustBeOne", "Quantity for serial managed material must be 1."),
                           MessageType.Error);
                return EventResult.Canceled();
            }

            // Zero or negative quantities are rejected, e.g. 0 stops here with the
            // invalid-quantity message.
            if (_quantity <= 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("NewInventoryItem_QuantityNotSetMsg", "Invalid value for quantity"),
                    MessageType.Error);
                return null;
            }

            // A reason with a null code is the placeholder entry and counts as no selection.
            if (_selectedReason == null || _selectedReason.Code == null)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("NewInventoryItem_MissingReasonTitle", "Missing Reason"),
                    MApplication.Translate("NewInventoryItem_MissingReasonMsg", "A reason must be selected"),
                    MessageType.Error);
                return null;
            }

            // The selected reason decides whether this quantity is allowed for it.
            if (!_selectedReason.IsRestrictionConformant(_quantity))
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("NewInventoryItem_InvalidDifferenceRestrictionTitle", "Invalid Restriction"),
                    MApplication.Translate("NewInventoryItem_InvalidDifferenceRestrictionMsg", "The difference is not conformant with the reason"),
                    MessageType.Error);
                return null;
            }

            // The duplicate check runs only when the target location is the current vanstock; the
            // lookup matches material, serial number and stock type.
            if (VanstockManager.Instance.Vanstock != null && VanstockManager.Instance.Vanstock.Id == _storageLocationId)
            {
                if (StockStorage.Instance.FindStock(_selectedMaterial.Id, SerialNumber,_stockType, null) != null)
                {
                    MLApplication.MLInstance.ShowMessage(
                             MApplication.Translate("NewStockItem_StockAlreadyExistsTitle", "Stock Already Exists"),
                             MApplication.Translate("NewStockItem_StockAlreadyExistsMsg", "A stock with the selected material, serialnumber and stocktype already exists.\nUse Stock Adjustment to make changes."), 
                            MessageType.Error);
                    return null;
                }
            }

            return EventResult.OK(null);
        }

        private EventResult onOkBack(MEvent ev, EventResult param)
        {
            // The request becomes the stage result; a null request cancels the flow.
            MStockAdjustmentRequest stAdjustRequest = SendStockAdjustmentRequest();

            if (stAdjustRequest != null)
            {
                return EventResult.OK(stAdjustRequest);
            }

            return EventResult.Canceled();
        }

        /// <summary>
        /// The stock is built from the screen's current fields, not from any service response, and
        /// the reason is not copied onto it.
        /// </summary>
        private void onOkPost(MEvent ev, EventResult param)
        {
            var stock = BaseClass.GetInstance<QrStock>();
            stock.MaterialMaster = _selectedMaterial;
            stock.Quantity = _quantity;
            stock.SerialNumber = _serialNumber;
            stock.StockType = _stockType;
            _onNewStock(stock);

            XApplication.Instance.BackToPreviousMarker("/logistics/new/VanStock.html", true, null, true);
        }

        protected virtual MStockAdjustmentRequest SendStockAdjustmentRequest()
        {
            MStockAdjustmentRequest stAdjustRequest = CreateRequest();

            // The call does not wait for a response; failures surface later through AsyncHandler.
            MLApplication.MLInstance.MonoService.StockAdjustment(new AsyncHandler(), stAdjustRequest);

            return stAdjustRequest;
        }

        protected MStockAdjustmentRequest CreateRequest() 
        {
            // Source and destination carry the same serial number and stock type, so the request
            // describes a quantity change of a single stock.
            return new MStockAdjustmentRequest
            {
                StorageLocationId = _storageLocationId,
                MaterialMasterId = _selectedMaterial.Id,
                Quantity = _quantity,
                SourceSerialNumber = _serialNumber,
                DestinationSerialNumber = _serialNumber,
                ReasonCode = _selectedReason.Code,
                ReasonText = SelectedReason.Text,
                SourceStockType = _stockType,
                DestinationStockType = _stockType,
            };
        }

        /// <summary>
        /// Only failures are acted on: the exception text is shown and a synchronization is forced
        /// at once; the successful result is ignored.
        /// </summary>
        public class AsyncHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object stockId, System.Exception exception)
            {
                if (exception != null)
                {
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();

                }
            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // Cancel is added to the menu before OK.
            xcs.AddMenuElement(_cancelCmd);
            xcs.AddMenuElement(_okCmd);
        }
    }
}
