/*
 * Keeps an observable, filtered list of deliveries in step with the delivery manager's cache. The
 * constructor subscribes to the cache's collection changes and to barcode scans, and either one
 * rebuilds the list through UpdateDeliveriesList. That method takes the cached deliveries, keeps
 * those whose line material keys contain Filter, overlays saved line positions from
 * DeliveryLinesLog, and then replaces the contents of Deliveries. Selecting a delivery watches it
 * for property changes and opens a delivery screen. Dispose detaches the cache subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;

using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using MLApp = MOT.MLApplication;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.InventoryCounting;
using EvviRel.AppBase.Gui;
using ch.evvirel.mlogistics.core;

namespace MOT.ViewModel.Delivery
{
    using Utils = EvviRel.AppBase.Utils;
    public class DeliveriesViewModel : XViewModel
    {
        protected int type;

        public int Type
        {
            get { return type; }
        }

        protected readonly System.Func<Storage.OM.Delivery, bool> _deliverySelector;
        protected readonly Action OnGoodsReceived;

        public const string StackMark = "DELIVERIES";

        /// <summary>
        /// Read once when the instance is created; it is -1 when no van stock is loaded.
        /// </summary>
        protected int VanstockId = VanstockStorage.Instance.Vanstock == null ? -1 : VanstockStorage.Instance.Vanstock.Id;
        protected MDelivery SelectedDelivery = null;
        bool onlyVanStock = false;
        int _currentVanstockId;

        /// <summary>
        /// The selector defaults to accepting every delivery and the callback to a no-op, so
        /// neither needs a null check later.
        /// </summary>
        public DeliveriesViewModel(bool onlyVanStock, Func<Storage.OM.Delivery, bool> deliverySelector = null, Action onGoodsReceived = null)
        {
            _deliverySelector = deliverySelector ?? (_ => true);
            OnGoodsReceived = onGoodsReceived ?? delegate { };
            DeliveryLinesLog.Initialize();
            // Deliveries must exist before SelectedDestinationId is assigned below, because a
            // changed value in that setter runs UpdateDeliveriesList, which writes into
            // Deliveries.
            Deliveries = new Utils.ObservableRangeCollection<MDelivery>();

            this.onlyVanStock = onlyVanStock;
            if (!onlyVanStock)
            {
                StorageLocations = MLApp.MLInstance.LogisticsManager.GetStorageLocations();
                // Only the first storage location is preselected; with no locations the
                // destination keeps its default of 0.
                if (StorageLocations.Any()) SelectedDestinationId = StorageLocations[0].Id;
            }
            else
            {
                var vs = VanstockStorage.Instance.Vanstock;
                // With no van stock loaded, -1 is used here, matching VanstockId.
                SelectedDestinationId = vs?.Id ?? -1;
            }

            var del = MLApp.MLInstance.DeliveryManager.Deliveries as INotifyCollectionChanged;
            del.CollectionChanged += OnDeliveriesChanged;


            BarcodeService = MLApp.MLInstance.CreateBarcodeService();
            BarcodeService.CountingNotification += OnBarcodeScanned;
            DeliveriesFromOwnedVastock = MLApp.MLInstance.UserGrants.CanCHANGE_CURRENT_VANSTOCK_FROM_OWNED(false);

            CurrentVanstockId = VanstockId;
        }        

        /// <summary>
        /// This is handed to the delivery view model as a callback. It empties the positions of
        /// every line in every delivery in the current list.
        /// </summary>
        public virtual void CleanDataOnSaveToServer()
        {
            var dels = Deliveries;
            foreach (var d in dels)
            {
                foreach (var line in d.DeliveryLines)
                {
                    line.Positions.Clear();
                }
            }
        }

        public int CurrentVanstockId
        {
            get { return _currentVanstockId; }
            set { SetProperty(ref _currentVanstockId, value); }
        }

        /// <summary>
        /// Only Scan events act; Info, Error and unknown types are ignored.
        /// </summary>
        protected virtual void OnBarcodeScanned(object source, BarcodeEvent e)
        {
            switch (e.EventType)
            {
                case BarcodeEventType.Info:
                    break;
                case BarcodeEventType.Error:
                    break;
                case BarcodeEventType.Scan:
                    BarcodeScanCallback(e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The field is written directly, not through Filter, so the scanned text is not sent back
        /// to the barcode service. The default arguments make the rebuild navigate back to the
        /// marker.
        /// </summary>
        protected virtual void BarcodeScanCallback(BarcodeEvent e)
        {
            _filter = e.Message;
            UpdateDeliveriesList();
        }

        /// <summary>
        /// Any change to the cache rebuilds the whole list and then navigates back to the
        /// DELIVERIES marker.
        /// </summary>
        protected virtual void OnDeliveriesChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            UpdateDeliveriesList();
        }

        /// <summary>
        /// Removing the handler stops later cache changes from calling into a disposed view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            INotifyCollectionChanged del = MLApp.MLInstance.DeliveryManager.Deliveries;
            del.CollectionChanged -= OnDeliveriesChanged;
        }


        Utils.ObservableRangeCollection<StorageLocation> _storageLocations;

        public Utils.ObservableRangeCollection<StorageLocation> StorageLocations
        {
            get { return _storageLocations; }
            set { SetProperty(ref _storageLocations, value); }
        }

        int _selectedDestinationId;

        public int SelectedDestinationId
        {
            get { return _selectedDestinationId; }
            set
            {
                // A rebuild runs only when the value really changed, and it passes false so that
                // no navigation follows.
                if (!SetProperty(ref _selectedDestinationId, value)) return;
                UpdateDeliveriesList(false);
            }
        }


        public Utils.ObservableRangeCollection<MDelivery> Deliveries { get; private set; }


        protected string _filter;

        public string Filter
        {
            get { return _filter; }
            set
            {
                // Storing the text does not refresh the list by itself. Text that ends with the
                // scanner suffix is also passed to the barcode service.
                SetProperty(ref _filter, value);
                if (CanProcessBarcode())
                    if (BarcodeService.SuffixMatch(value))
                        BarcodeService.ProcessBarcode(value);
            }
        }

        /// <summary>
        /// A command entry point that rebuilds the list without navigating.
        /// </summary>
        public void ProcessBarcode(object ignore) { UpdateDeliveriesList(true, false); }



        protected virtual bool CanProcessBarcode()
        {
            return true;
        }

        protected virtual bool CanFilterDelivery() { return true; }


        bool _deliveriesFromOwnedVastock = false;
        public bool DeliveriesFromOwnedVastock
        {
            get { return _deliveriesFromOwnedVastock; }
            set
            {
                SetProperty(ref _deliveriesFromOwnedVastock, value);
            }
        }

        public BarcodeService BarcodeService { get; private set; }


        //Override for views with additional deliveries origins (e.g.: from HU)
        protected virtual List<Communication.Datatypes.Warehousing.Delivery.MDelivery> GetDelFromCache()
        {
            // Applies the constructor's selector to the cache and converts each delivery that
            // passes into an MDelivery.
            return MLApp.MLInstance.DeliveryManager.Deliveries.Where(_deliverySelector).Select(x => x.ToMDelivery()).ToList();
        }

        public void PrintDelivery()
        {
            var delim = "**************";
            try
            {
                // Exceptions from building the log text are logged and not thrown, so logging
                // never stops a rebuild.
                Logger.info($"{this}.PrintDelivery\n\t{delim}" +
                    $"{string.Join($"\n\t{delim}", Deliveries?.Select(d => $"\tId: {d.Id}, ExtId: {d.ExternalId}\t{delim}"))}");
            }
            catch (Exception e)
            {
                Logger.error(e);
            }
        }

        public virtual void UpdateDeliveriesList(bool fromCallBack = true, bool fromScanner = true)
        {
            // Example: with Filter "123", a delivery stays if any line has a material master whose
            // key contains it, such as "A1234". Lines without a material master never match. An
            // empty Filter, or CanFilterDelivery returning false, keeps the whole list.
            var list = GetDelFromCache();
            if (list is null)
            {
                Deliveries.Clear();
            }
            else
            {
                List<MDelivery> filteredList = string.IsNullOrEmpty(Filter) || !CanFilterDelivery() ? list :
                   list.Where(d => d.DeliveryLines.Any(dl => dl.MaterialMaster != null && dl.MaterialMaster.MaterialKey.Contains(Filter))).ToList();
                // Adjustments are applied before ReplaceRange, so bound views see the adjusted
                // positions.
                adjustList(filteredList);
                Deliveries.ReplaceRange(filteredList);
            }

            PrintDelivery();

            // fromCallBack selects navigation; callers that start a rebuild themselves pass false.
            if (fromCallBack)
                NavigationAfterCallback(/*snFound*/ false);
        }

        //This applies adjustments to produced deliveries using saved adjustments
        protected void adjustList(List<MDelivery> list)
        {
            // Adjustments are looked up by delivery id and matched to lines by line id.
            // Adjustments for lines that are not present are skipped. If two lines share one id,
            // SingleOrDefault throws.
            foreach (MDelivery del in list)
            {
                foreach (var adj in DeliveryLinesLog.GetDeliveryLineAdjustments(del.Id))
                {
                    var line = del.DeliveryLines.SingleOrDefault(dl => dl.Id == adj.Id);
                    if (line != null)
                        line.Positions = new Utils.ObservableRangeCollection<MDeliveryLinePosition>(adj.Positions);
                }
            }
        }
        

        protected virtual void NavigationAfterCallback(bool snFound = false)
        {
            // Navigation is deferred to the UI thread and unwinds the stack back to the DELIVERIES
            // marker.
            MLApp.MLInstance.PostponeExecuteInUI(() => XApplication.Instance.BackToPreviousMarker(StackMark), null);            
        }

        /// <summary>
        /// Searches only the current filtered list, so it returns null for a delivery that is
        /// filtered out.
        /// </summary>
        public virtual MDelivery GetDelivery(int id) { return Deliveries.FirstOrDefault(x => x.Id == id); }

        public virtual void SelectDelivery(int id)
        {
            // The handler is removed from the previous selection first, so an earlier delivery
            // stops updating this view model.
            if (SelectedDelivery != null)
                SelectedDelivery.PropertyChanged -= OnDeliveryFinished;

            SelectedDelivery = GetDelivery(id);

            // If the id is not found, the selection stays null and no screen opens.
            if (SelectedDelivery == null)
                return;

            SelectedDelivery.PropertyChanged += OnDeliveryFinished;
            
            XApplication.Instance.BackToPreviousMarker(StackMark);
            // The marker is unwound now, and the screen is opened later on the UI thread;
            // OpenDeliveryView unwinds to the marker once more.
            MApplication.Instance.PostponeExecuteInUI(() => { OpenDeliveryView(); }, null);
        }

        protected virtual void OpenDeliveryView()
        {
            XApplication.Instance.BackToPreviousMarker(StackMark);
            // The new view model receives CleanDataOnSaveToServer as its callback and the same
            // van-stock-only mode.
            XViewModel model = MLApp.MLInstance.MLViewModelFactory.CreateDeliveryViewModel(SelectedDelivery, CleanDataOnSaveToServer, onlyVanStock);
            XScreen view = MLApp.MLInstance.XViewFatory.CreateDeliveryView(model);
            XApplication.Instance.NavigateTo(view, NavigationType.Back);
        }

        /// <summary>
        /// This runs for any property change on the selected delivery, not only on completion. It
        /// re-points the selection to the sender and raises a collection notification so list views
        /// redraw.
        /// </summary>
        public virtual void OnDeliveryFinished(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            SelectedDelivery = sender as MDelivery;
            Deliveries.NotifyCollectionChanged();
        }

        public virtual List<MDelivery> CreateDeliveryFromQueries(QueryList<Sql.logistics.delivery.IQrDeliveryNote> qrDeliveryNote,
                                                 QueryList<Sql.logistics.delivery.IQrDeliveryNoteLine> qrDeliveryNoteLines,
                                                 QueryList<IMaterialMaster> qrMaterials)
        {

            List<MDelivery> dels = new List<MDelivery>();
            // Lines are attached to a note by deliverynoteid. A line whose material id has no
            // match keeps a null MaterialMaster.
            foreach (var iqrDel in qrDeliveryNote)
            {
                MDelivery del = new MDelivery(iqrDel);
                foreach (var iqrDelLine in qrDeliveryNoteLines.Where(x => x.deliverynoteid == iqrDel.id))
                {
                    var delLine = new MDeliveryLine(iqrDelLine);

                    IMaterialMaster qrMat = qrMaterials.FirstOrDefault(x => x.Id == delLine.MaterialMasterId);
                    if (qrMat != null)
                        delLine.MaterialMaster = new MMaterialMaster(qrMat);

                    del.DeliveryLines.Add(delLine);
                }
                dels.Add(del);
            }

            // Saved adjustments apply only to deliveries that match Filter, but every built
            // delivery is returned. CanFilterDelivery is not consulted here.
            foreach (var del in string.IsNullOrEmpty(Filter) ? dels :
                    dels.Where(d => d.DeliveryLines.Any(
                                 dl => dl.MaterialMaster != null && dl.MaterialMaster.MaterialKey.Contains(Filter))).ToList())
            {
                foreach (var adj in DeliveryLinesLog.GetDeliveryLineAdjustments(del.Id))
                {
                    var line = del.DeliveryLines.SingleOrDefault(dl => dl.Id == adj.Id);
                    if (line != null)
                        line.Positions = new Utils.ObservableRangeCollection<MDeliveryLinePosition>(adj.Positions);
                }
            }

            return dels;
        }
        
        public void OnScan(object param)
        {
            // The scanned text is assigned to Filter on the UI thread, so it goes through the
            // setter's suffix check.
            MApplication.Instance.Platform.ScanBarcode(delegate (string scan)
            {
                MApplication.Instance.PostponeExecuteInUI(() => Filter = scan, null);
            }, BarcodeService.ScanPrefix, BarcodeService.ScanSuffix);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}
