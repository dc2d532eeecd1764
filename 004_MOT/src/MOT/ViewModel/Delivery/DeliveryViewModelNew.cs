/*
 * Runs the goods receipt for one delivery. Each line is wrapped for display, and scans from the
 * shared barcode service are passed on the UI thread to a DeliveryCountingService for this
 * delivery, whose messages appear in BarcodeMsg. Finish is split into steps: it first checks that
 * every quantity difference has a reason, then books the delivery in the background, and then
 * either shows the booking error or navigates back to the deliveries screen. The barcode handler
 * is removed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Managers;
using MOT.Storage;
using MOT.ViewModel.InventoryCounting;

namespace MOT.ViewModel.Delivery
{
    /// <summary>
    /// Goods receipt page of the new logistics (DeliveryViewNew): the delivery's lines with expected
    /// and received quantity and reason; scanned barcodes count lines (DeliveryCountingService) and
    /// Finish books the delivery into the van's first bin location (DeliveryManager.FinishDelivery).
    /// </summary>
    public class DeliveryViewModelNew : XViewModel
    {
        private readonly Action _cleanDataOnSaveToServer;
        private readonly DeliveryCountingService _counting;
        private readonly BarcodeService _barcodeService;
        private string _barcodeMsg;

        public MDelivery Delivery { get; private set; }
        public bool OnlyVanstock { get; }
        public List<DeliveryLineWrapper> DeliveryLines { get; }
        public List<MLOVEntry> ReasonsList { get; }

        public MMenuCommand FinishCmd { get; }

        public DeliveryViewModelNew(MDelivery delivery, bool onlyVanstock = true) : this(delivery, null, onlyVanstock)
        {
        }

        public DeliveryViewModelNew(MDelivery delivery, Action cleanDataOnSaveToServer, bool onlyVanstock = true)
        {
            Delivery = delivery;
            OnlyVanstock = onlyVanstock;
            _cleanDataOnSaveToServer = cleanDataOnSaveToServer;
            // The wrappers are built once from the delivery's lines, and a delivery without lines
            // gives an empty list.
            DeliveryLines = (delivery.DeliveryLines ?? Enumerable.Empty<MDeliveryLine>()).Select(x => new DeliveryLineWrapper(x)).ToList();

            // The reasons are sorted by code, and the default entry is inserted after sorting, so
            // it always stays first.
            ReasonsList = MLApplication.MLInstance.LOVManager.GetLov("RECEIVING_GOOD", "REASON_CODE").OrderBy(l => l.Code).ToList();
            ReasonsList.Insert(0, new DefaultMLOVEntry());

            _counting = new DeliveryCountingService(delivery);
            // The counting service's messages become the page's barcode message.
            _counting.CountingNotification += (s, e) => BarcodeMsg = e.Message;
            _barcodeService = MLApplication.MLInstance.CreateBarcodeService();
            // This handler is attached to a service object that the view model does not own, so
            // Dispose detaches it again.
            _barcodeService.CountingNotification += OnBarcode;

            FinishCmd = new MMenuCommand(MApplication.GuiTranslate("DeliveryView_Finish", "Finish"), OnFinishPre, OnFinishBack, OnFinishPost);
        }

        public string BarcodeMsg { get => _barcodeMsg; set => SetProperty(ref _barcodeMsg, value); }

        private void OnBarcode(object sender, BarcodeEvent e)
        {
            // Only scan events that carry a code are counted, and the counting is run on the UI
            // thread.
            if (e.EventType == BarcodeEventType.Scan && !string.IsNullOrEmpty(e.Message))
                MLApplication.MLInstance.PostponeExecuteInUI(() => _counting.ProcessBarcode(e.Message));
        }

        /// <summary>Called by the page: opens or closes the line's details.</summary>
        public void ExpandDeliveryLine(int index)
        {
            // Indexes outside the list are ignored.
            if (index >= 0 && index < DeliveryLines.Count)
                DeliveryLines[index].Open = !DeliveryLines[index].Open;
        }

        /// <summary>Called by the page: opens the additional infos of the line's material.</summary>
        public void OpenAdditionalMaterialInfos(int index)
        {
            if (index < 0 || index >= DeliveryLines.Count)
                return;
            var vm = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(DeliveryLines[index].DeliveryLine.MaterialMaster);
            XApplication.Instance.NavigateTo(MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(Vanstock.New.AdditionalMaterialInfosViewModel.STACKMARK, vm), NavigationType.Back);
        }

        /// <summary>
        /// Called by the page when a line's header is tapped: opens or closes the line's details,
        /// as its chevron does.
        /// </summary>
        public void SelectDeliveryLine(DeliveryLineWrapper line)
        {
            if (line != null)
                line.Open = !line.Open;
        }

        /// <summary>A line whose received quantity differs from the expected one needs a reason.</summary>
        protected virtual EventResult OnFinishPre(MEvent ev)
        {
            // The check runs on the delivery's own lines rather than on the wrappers. A line is
            // blocked only when it has no reason and its quantities differ; for example, 10
            // expected and 8 received needs a reason, while 10 and 10 does not.
            if (Delivery.DeliveryLines != null && Delivery.DeliveryLines.Any(l => string.IsNullOrEmpty(l.ReasonCode) && l.ExpectedQuantity != l.ReceivedQuantity))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("DeliveryView_ReasonCodeMissing", "Please insert reason code for difference in quantities"), MessageType.Error);
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        protected virtual EventResult OnFinishBack(MEvent ev, EventResult pre)
        {
            try
            {
                // The goods are booked into the first bin location listed for the van stock.
                int binLocationId = VanstockStorage.Instance.Vanstock.BinLocations.First().Id;
                MLApplication.MLInstance.DeliveryManager.FinishDelivery(Delivery, binLocationId, false);
                // The cleanup callback runs only after FinishDelivery returns without an
                // exception.
                _cleanDataOnSaveToServer?.Invoke();
            }
            catch (DeliveryException ex)
            {
                // A delivery error is handed to the post step as the result value so the message
                // can be shown there; other exceptions are not caught here.
                return EventResult.OK(ex);
            }
            return EventResult.OK(null);
        }

        protected virtual void OnFinishPost(MEvent ev, EventResult back)
        {
            // After a booking error the page stays open so the user can correct the lines.
            if (back?.ResultValue is DeliveryException ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                return;
            }
            // On success the app navigates back to the DELIVERIES marker.
            XApplication.Instance.BackToPreviousMarker("DELIVERIES", true);
        }

        protected override void Dispose(bool disposing)
        {
            _barcodeService.CountingNotification -= OnBarcode;
            base.Dispose(disposing);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(FinishCmd);
        }
    }
}
