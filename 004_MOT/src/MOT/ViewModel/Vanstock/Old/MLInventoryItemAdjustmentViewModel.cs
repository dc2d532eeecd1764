/*
 * Lets the user correct the quantity of one inventory record by a signed difference, with a chosen
 * reason. It can also remove the record's stock entirely. The constructor seeds the editable
 * values from the record and loads the reason and bin lists. The Ok command checks the input in
 * OnOkPre, sends the adjustment to the service in OnOkBack, and applies the same change to
 * InventoryStorage in OnOkPost before going back. The remove handlers reuse the same request
 * builder after setting Difference to minus the whole quantity.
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
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;

namespace MOT.ViewModel.Vanstock.Old
{
    public class MLInventoryItemAdjustmentViewModel : XViewModel
    {
        private Inventory _inventoryToAdjust;
        private MLOVEntry _selectedReason;
        private IBinLocation _selectedBinLocation;
        /// <summary>
        /// This is the signed change applied to the record's quantity: a negative value lowers
        /// stock and a positive value raises it.
        /// </summary>
        private int _difference;
        private string _serialNumber;

        protected MMenuCommand OkCmd;

        protected MMenuCommand CancelCmd;

        [Obsolete]
        protected MMenuCommand RemoveCmd;

        private int _splitValue;

        public Inventory InventoryToAdjust
        {
            get { return _inventoryToAdjust; }
            private set => SetProperty(ref _inventoryToAdjust, value);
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

        public int SplitValue
        {
            get => _splitValue;
            set => SetProperty(ref _splitValue, value);
        }

        /// <summary>
        /// These split value choices are loaded once, from the INVENTORY/SPLIT_VALUE list of
        /// values.
        /// </summary>
        public List<MLOVEntry> ValidSplitValues { get; }
        


        public MLInventoryItemAdjustmentViewModel(Inventory inventory)
        {
            InventoryToAdjust = inventory;
            SerialNumber = inventory.SerialNumber;
            SplitValue = inventory.SplitValue;
            // Serial-number-managed items start with a difference of 1 and other items with 0. A
            // null SerialNumberManaged counts as not managed.
            Difference = inventory.MaterialMaster.SerialNumberManaged == true ? 1 : 0;
            SelectedBinLocation = inventory.BinLocation;
            ValidSplitValues = MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "SPLIT_VALUE");

            OkCmd = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"));
            // OnOkPost casts the result value that OnOkBack returns, so these two handlers must
            // stay paired.
            OkCmd.Set(null, OnOkPre, OnOkBack, OnOkPost);

            CancelCmd =
                new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"));
            CancelCmd.Set(null, OnCancelPre);

            RemoveCmd = new MMenuCommand(MApplication.GuiTranslate("Remove", "Remove"));
            // Unlike Ok, the remove command passes a confirmation text as its first argument.
            RemoveCmd.Set(MApplication.Translate("NewInventoryItem_RemoveConfirmMsg",
                    "Are you sure you want to remove the entry?"), OnRemovePre, OnRemoveBack,
                    OnRemovePost);

            // Reasons are sorted by ShowSequence and then by Code, so entries with equal sequence
            // keep a stable alphabetical order.
            ReasonsList = MLApplication.MLInstance.LOVManager
                .GetLov("INVENTORY", "INVENTORY_ADJUSTMENT", new LovParameters(true))
                .OrderBy(l => l.ShowSequence).ThenBy(l => l.Code).ToList();

            // This list is shared with VanstockStorage rather than filtered for this record.
            BinLocationsList = VanstockStorage.Instance.Vanstock.BinLocations;
        }


        /// <summary>
        /// The checks run in order (reason, restriction, material, resulting quantity). The first
        /// one that fails shows its message and returns null instead of an OK result.
        /// </summary>
        private EventResult OnOkPre(MEvent ev)
        {
            if (_selectedReason == null || _selectedReason.Code == null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_MissingReasonTitle",
                        "Missing Reason"),
                    MApplication.Translate("NewInventoryItem_MissingReasonMsg",
                        "A reason must be selected"), MessageType.Info);
                return null;
            }

            // The reason's restriction is tested against the signed Difference. The switch below
            // only chooses the message text.
            if (_selectedReason.IsRestrictionConformant(Difference) == false)
            {
                string errorMessage;
                switch (_selectedReason.Restrictioncode)
                {
                    case (int) MLOVEntryRestriction.PositiveOnly: 
                        errorMessage = MApplication.Translate("NewInventoryItem_QuantityPositive",
                        "Quantity must be positive");
                        break;
                    case (int) MLOVEntryRestriction.NegativeOnly:
                        errorMessage = MApplication.Translate("NewInventoryItem_QuantityNegative",
                            "Quantity must be negative");
                        break;
                    case (int) MLOVEntryRestriction.ZeroPositiveOnly:
                        errorMessage = MApplication.Translate("NewInventoryItem_QuantityNonNegative",
                            "Quantity must be non negative");
                        break;
                    case (int) MLOVEntryRestriction.ZeroNegativeOnly:
                        errorMessage = MApplication.Translate("NewInventoryItem_QuantityNonPositive",
                            "Quantity must be non positive");
                        break;
                    default:
                        // A restriction code other than these four throws instead of showing a
                        // message.
                        throw new ArgumentOutOfRangeException();
                }
                
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_WrongQuantity",
                        "Wrong quantity"), errorMessage, MessageType.Info);
                return null;
            }

            if (_inventoryToAdjust == null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_MissingMaterialTitle",
                        "Missing Material"),
                    MApplication.Translate("NewInventoryItem_MissingMaterialMsg",
                        "A material must be selected"), MessageType.Info);
                return null;
            }

            // For example, quantity 3 with difference -5 gives -2 and is rejected, while a
            // difference of -3 leaves 0 and passes.
            if (InventoryToAdjust.Quantity + Difference < 0)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error",
                        "Error"),
                    MApplication.Translate("NewInventoryItem_QuantityNotSetMsg",
                        "Invalid value for quantity"), MessageType.Info);
                return null;
            }

            return EventResult.OK(null);
        }

        /// <summary>
        /// The sent request is passed on as the result value so that OnOkPost can mirror it
        /// locally. A null request becomes a canceled result.
        /// </summary>
        private EventResult OnOkBack(MEvent ev, EventResult param)
        {
           var message = SendInventoryAdjustmentRequest();

            if (message == null)
            {
                return EventResult.Canceled();
            }

            return EventResult.OK(message);
        }

        private void OnOkPost(MEvent ev, EventResult param)
        {
            // Storage changes by the request's signed Quantity, the same amount sent to the
            // service. The bin, however, is taken from the current selection and not from the
            // request.
            var message = (MInventoryAdjustmentRequest) param.ResultValue;
            InventoryStorage.Instance.UpdateQuantity(
                message.MaterialMasterId,
                message.Quantity,
                message.SerialNumber,
                SelectedBinLocationId,
                false,
                null,
                message.BatchNumber);

            XApplication.Instance.BackToPreviousScreen();
        }



        /// <summary>
        /// This navigates back before returning Canceled, so cancelling leaves the screen without
        /// sending anything.
        /// </summary>
        private EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        /// <summary>
        /// Removal only needs a reason. No restriction or quantity check runs, because OnRemoveBack
        /// computes the difference itself.
        /// </summary>
        private EventResult OnRemovePre(MEvent ev)
        {
            if (_selectedReason == null || _selectedReason.Code == null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("NewInventoryItem_MissingReasonTitle",
                        "Missing Reason"),
                    MApplication.Translate("NewInventoryItem_MissingReasonMsg",
                        "A reason must be selected"), MessageType.Info);
                return null;
            }

            return EventResult.OK(null);
        }

        private EventResult OnRemoveBack(MEvent ev, EventResult param)
        {
            // Setting Difference to minus the current quantity makes the request bring the record
            // to zero: for example, quantity 4 sends -4.
            Difference = -InventoryToAdjust.Quantity;

            var message = SendInventoryAdjustmentRequest();

            if (message != null)
            {
                return EventResult.OK(message);
            }

            return EventResult.Canceled();
        }

        private void OnRemovePost(MEvent ev, EventResult param)
        {
            var message = (MInventoryAdjustmentRequest)param.ResultValue;
            // Unlike OnOkPost, the bin here comes from the request, which holds null when the bin
            // list is null or empty.
            InventoryStorage.Instance.UpdateQuantity(
                message.MaterialMasterId,
                message.Quantity,
                message.SerialNumber,
                message.BinLocationId,
                false,
                null,
                message.BatchNumber);

            XApplication.Instance.BackToPreviousScreen();
        }


        #region REASON MANAGMENT

        public List<MLOVEntry> ReasonsList { get; set; }

        public MLOVEntry SelectedReason
        {
            get => _selectedReason;
            set => SetProperty(ref _selectedReason, value);
        }

        /// <summary>
        /// This binds by code. A value with no matching entry in ReasonsList clears the selected
        /// reason.
        /// </summary>
        public string SelectedReasonCode
        {
            get => _selectedReason?.Code;
            set => SelectedReason = ReasonsList.FirstOrDefault(r => r.Code == value);
        }

        #endregion

        #region BIN LOCATION MANAGEMENT

        public List<IBinLocation> BinLocationsList { get; set; }
        public IBinLocation SelectedBinLocation
        {
            get => _selectedBinLocation;
            set => SetProperty(ref _selectedBinLocation, value);
        }

        /// <summary>
        /// This binds by id. An id not found in BinLocationsList clears the selected bin.
        /// </summary>
        public int? SelectedBinLocationId
        {
            get => _selectedBinLocation?.Id;
            set => SelectedBinLocation = BinLocationsList.FirstOrDefault(bl => bl.Id == value);
        }
        #endregion

        /// <summary>
        /// Builds the request from the current screen values. BinLocationId is null when there is
        /// no bin list, and SplitValue is sent as its decimal text.
        /// </summary>
        private MInventoryAdjustmentRequest SendInventoryAdjustmentRequest()
        {
            var req = new MInventoryAdjustmentRequest
            {
                Quantity = Difference,
                SerialNumber = _serialNumber,
                Reason = _selectedReason?.Code,
                MaterialMasterId = _inventoryToAdjust.MaterialMasterId,
                BinLocationId = BinLocationsList != null && BinLocationsList.Count != 0 ? SelectedBinLocationId : null,
                SplitValue = SplitValue.ToString(),
            };

            // The request is returned right after this call, before any reply arrives. Failures
            // are reported later through AsyncResponceHandler.
            MLApplication.MLInstance.MonoService.InventoryAdjustment(new AsyncResponceHandler(), req);
            return req;
        }

        /// <summary>
        /// Only Cancel and Ok are added to the menu, in that order.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(CancelCmd);
            xcs.AddMenuElement(OkCmd);
        }
        


        /// <summary>
        /// A successful reply is ignored. An error shows its message and forces an immediate
        /// synchronization; unlike AbortInventoryMovementAsyncHandler, it does not log the error.
        /// </summary>
        public class AsyncResponceHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object result,
                Exception exception)
            {
                if (exception == null)
                    return;

                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error",
                        "Error"), exception.Message, MessageType.Info);
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
            }
        }
    }
}
