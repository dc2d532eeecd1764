/*
 * Lets the user confirm a quantity of a material-to-return entry that is either scrapped or sent
 * back to the warehouse, and posts an inventory adjustment for it. The constructor fixes the mode
 * from the two flags. Those flags decide whether Ok is shown, which warning appears and which
 * reason code is sent. On Ok the quantity is range-checked and the adjustment request goes out
 * asynchronously. ConfirmCallBack then receives the quantity and the screen goes back, all without
 * waiting for the server's answer. Cancel only navigates back.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using EvveTra.Sql.SE;
using System;
using static EvviRel.AppBase.MApplication;

namespace LordaTia.ViewModel.CustomFeatures
{
    public class LordaTiaMaterialToReturnAdjustmentViewModel : XViewModel
    {
        /// <summary>
        /// Receives the server's answer to the adjustment request. It only reports an exception as
        /// an error message and does nothing on success.
        /// </summary>
        public class AsyncResponceHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
            {
                if(exception != null)
                {
                    MLApplication.MLInstance.ShowMessage(Translate("Error", "Error"), exception.Message, MessageType.Error);
                }
            }
        }

        public new const string Stackmark = "LordaTiaMaterialToReturnAdjustmentViewModel";

        readonly QrListMaterialToReturn _entryToManage;
        public QrListMaterialToReturn EntryToManage { get { return _entryToManage; } private set { } }



        private int _quantity;
        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        public string WarningMessage
        {
            get; set;
        }

        MMenuCommand OkCmd;
        MMenuCommand CancelCmd;
        bool _scrap;
        bool _retWarehouse;

        /// <summary>
        /// The parameter of the action is the quantity that the user wants to return. 
        /// If the user presses cancel the action will not be executed and nothing will be done.
        /// </summary>
        public Action<int> ConfirmCallBack { get; set; }

        public LordaTiaMaterialToReturnAdjustmentViewModel (QrListMaterialToReturn entry, bool scrap = false, bool retWarehouse = false)
        { 
            _entryToManage = entry;
            // Starts at the full entry quantity, which is also the upper bound checked in
            // OnOkCmdPre.
            Quantity = _entryToManage.Quantity;

            OkCmd = new MMenuCommand(Translate("Ok", "Ok"), new MEventHandler(OnOkCmdPre));
            CancelCmd = new MMenuCommand(Translate("Cancel", "Cancel"), new MEventHandler(OnCancelCmdPre));

            _scrap = scrap;
            _retWarehouse = retWarehouse;
            // Ok is shown only when exactly one of the two flags is true. With both false or both
            // true the screen offers only Cancel, and WarningMessage stays empty.
            OkCmd.Visible = (!scrap && retWarehouse || scrap && !retWarehouse);

            WarningMessage = "";
            if (scrap && !retWarehouse)
            {
                WarningMessage = Translate("MaterialToReturnAdjustment_WarningMessageReturn", "Be careful: material will be scraped");
            }

            if(!scrap && retWarehouse)
            {
                WarningMessage = Translate("MaterialToReturnAdjustment_WarningMessageScrap", "Be careful: material will be returned to Warehouse");
            }
        }


        #region command methods
        EventResult OnOkCmdPre(MEvent ev)
        {

            // Accepts 0 up to the entry quantity inclusive. For example, with an entry quantity of
            // 5, values 0 to 5 pass, while 6 or -1 show the error and stop before any request is
            // sent.
            if (Quantity < 0 || Quantity > _entryToManage.Quantity)
            {
                MLApplication.MLInstance.ShowMessage(Translate("MaterialToReturnAdjustmentViewModel.Quantity", "Wrong Quantity"),
                                                       Translate("MaterialToReturnAdjustmentViewModel.QuantityMessage", "A valid quantity is positive and lower than {0}", _entryToManage.Quantity), MessageType.Error);
                return null;
            }

            string reason = "";

            // The reason code follows the same flag combination as the Ok visibility, so whenever
            // Ok can run, one of the two codes is set.
            if (_scrap && !_retWarehouse)
                reason = "60";

            if (!_scrap && _retWarehouse)
                reason = "80";
            
            SendInventoryAdjustmentRequest(reason);

            // Called right after the request is queued, not after the server answers, so a later
            // server error does not undo what the caller does with the quantity.
            ConfirmCallBack(Quantity);

            XApplication.Instance.BackToPreviousScreen();

            return EventResult.OK();
        }

        EventResult OnCancelCmdPre(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();

            return EventResult.Canceled();
        }
        #endregion


        /// <summary>
        /// Builds the request with the quantity negated, so a Quantity of 3 is sent as -3, and
        /// takes the material and bin location from the entry. It sends the request through the
        /// asynchronous service with a fresh handler and returns the request object.
        /// </summary>
        MInventoryAdjustmentRequest SendInventoryAdjustmentRequest(string reason)
        {
            var adjustment = new MInventoryAdjustmentRequest
            {
                Quantity = - Quantity,
                SerialNumber = "",
                SplitValue = "",
                Reason = reason,
                MaterialMasterId = _entryToManage.matId,
                BinLocationId = _entryToManage.BinLocId
            };
            AsyncResponceHandler arh = new AsyncResponceHandler();
            MLApplication.MLInstance.MonoService.InventoryAdjustment(arh, adjustment);

            return adjustment;
        }

        #region Context menu
        /// <summary>
        /// Adds Ok and Cancel to the screen menu. Ok's visibility was already fixed in the
        /// constructor.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(OkCmd);
            xcs.AddMenuElement(CancelCmd);
        }
        #endregion
    }
}
