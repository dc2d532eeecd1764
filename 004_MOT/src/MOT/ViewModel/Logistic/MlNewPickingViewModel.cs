/*
 * Moves materials from a storage location into the user's vanstock. Materials are added by camera
 * scan, scanner input or search, and each path ends in OnMaterialSelected, which adds a row or
 * raises a count. In each row, Quantity is the amount to move and FreeQuantity is the stock found
 * at the location. The Confirm menu command runs ConfirmPre to validate and then ConfirmPost,
 * which calls MoveMaterial, updates the local stock records and navigates to a new vanstock view.
 * STACKMARK is the navigation marker that search and selection return to.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Vanstock.New;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Logistic
{
    /// <summary>
    /// Displays the storage location's materials
    /// </summary>
    public class MlNewPickingViewModel : EvviRel.AppBase.X.XViewModel
    {
        public const string STACKMARK = "/logistics/new/NewPicking.html";

        public ObservableRangeCollection<IStock> Materials { get; set; }

        public BarcodeService BarcodeService { get; set; }

        public RelayCommand ScanCommand { get; private set; }

        public RelayCommand SearchMaterialCommand { get; private set; }

        public StorageLocation SelectedLocation { get; set; }

        /// <summary>
        /// The constructor gives it ConfirmPre as its pre step and ConfirmPost as its post step,
        /// and AssignMenuCommands adds it to the screen menu.
        /// </summary>
        public MMenuCommand ConfirmCommand =
            new MMenuCommand(MApplication.GuiTranslate("MlNewPicking_MoveMaterial", "Material verschieben"), null);

        public MlNewPickingViewModel(StorageLocation sl)
        {
            SelectedLocation = sl;

            Materials = new ObservableRangeCollection<IStock>();

            // Barcode Scanner Events
            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            // The handler is detached again in Dispose, so the service stops calling into a
            // disposed view model.
            BarcodeService.CountingNotification += this.OnCountingNotification;

            SearchMaterialCommand = new RelayCommand(OnSearchMaterial);
            ScanCommand = new RelayCommand(OnScan);

            ConfirmCommand.Set(ev => this.ConfirmPre(),
                               null,
                               this.ConfirmPost);
        }

        /// <summary>
        /// Each of three checks shows a warning and returns Canceled, which stops the post step.
        /// The checks are: no row with a positive quantity, a row asking for more than its
        /// FreeQuantity, and reserved QR stock. For example, with FreeQuantity 10, ReservedQuantity
        /// 4 and Quantity 7, 7 exceeds 6, so a question is shown. That question's handler carries
        /// ConfirmPost as its post step in place of the menu command.
        /// </summary>
        public EventResult ConfirmPre()
        {
            if (!Materials.Any(x => x.Quantity > 0))
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("MlNewPicking_NoMaterial", "Kein Material ausgewählt."),
                    MessageType.Warn);

                return EventResult.Canceled();
            }

            var missingEntries = Materials.FirstOrDefault(x => x.FreeQuantity < x.Quantity);
            if (missingEntries != null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("MlNewPicking_NotEnoughStock", "Zuwenig Bestand von {0}", missingEntries.MaterialMaster.MaterialKey),
                    MessageType.Warn);

                return EventResult.Canceled();
            }

            if (Materials.Any(m => m is QrStock && m.Quantity > m.FreeQuantity - (m as QrStock).ReservedQuantity))
            {
                MLApplication.MLInstance.ShowYesNoCancelMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("MlNewPicking_StockReserved", "Ein Teil der Umlagerung ist reserviert. Trotzdem verschieben?"),
                    new MEventHandler(null, null, ConfirmPost));

                return EventResult.Canceled();
            }

            return EventResult.OK(null);
        }

        public virtual void ConfirmPost(MEvent e, EvviRel.AppBase.EventResult r)
        {
            // Only rows with a positive quantity are sent. Each becomes an inventory count with
            // its material id, serial number, quantity and a stock type built by
            // MStockType.CopyFrom.
            var materialsToMove = Materials.Where(x => x.Quantity > 0).ToList();
            var countLis = materialsToMove.Select(x => new MInventoryCount
            {
                MaterialMasterId = x.MaterialMaster.Id,
                SerialNumber = x.SerialNumber,
                Quantity = x.Quantity,
                Stocktype = MStockType.CopyFrom(x.StockType)
            }).ToList();

            // Bestand dem Fahrzeug zuschreiben
            var move = MonoService.Instance.MoveMaterial(SelectedLocation.Id, VanstockManager.Instance.Vanstock.Id, countLis);

            // Local stock records are reassigned to the vanstock only when MoveMaterial returns a
            // result. Navigation to the vanstock view below happens either way.
            var vanstockId = VanstockManager.Instance.Vanstock.Id;
            // Bestand der VOR-Lagerort entfernen
            foreach (var stock in move != null ? materialsToMove : new List<IStock>())
            {
                stock.StorageLocationId = vanstockId;
                StockStorage.Instance.UpdateStock(stock);
            }

            if (move != null)
            {
                if (!string.IsNullOrEmpty(move.Message))
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Info", "Info"),
                                                      move.Message,
                                                      MessageType.Info);
                }

                // A result code of 10 forces an immediate synchronization for the vanstock key.
                if (move.Code == 10)
                {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(VanstockManager.Instance.GetKey());
                }
            }

            var vanstockVm = MLApplication.MLInstance.MLViewModelFactory.CreateVanstockViewModel();
            var vanstockScreen = MLApplication.MLInstance.XViewFatory.CreateVanstockView(vanstockVm);
            XApplication.Instance.NavigateTo(vanstockScreen, NavigationType.Back);
        }

        protected override void Dispose(bool disposing)
        {
            BarcodeService.CountingNotification -= OnCountingNotification;
            base.Dispose(disposing);
        }

        /// <summary>
        /// A Scan event looks up the scanned text, and an Error event falls back to the text
        /// currently in Filter. Info is only logged.
        /// </summary>
        protected virtual void OnCountingNotification(object source, BarcodeEvent e)
        {
            switch (e.EventType)
            {
                case BarcodeEventType.Scan:
                    ProcessMaterialKey(e.Message);
                    return;
                case BarcodeEventType.Info:
                    Logger.info(e.Message);
                    break;
                case BarcodeEventType.Error:
                    ProcessMaterialKey(Filter);
                    break;
            }
        }

        private string _filter = "";
        /// <summary>
        /// When the text ends with the scanner suffix, Filter is passed to
        /// BarcodeService.ProcessBarcode through a platform event handled by OnProcessBarcodeBack.
        /// </summary>
        public string Filter {
            get => _filter;
            set
            {
                SetProperty(ref _filter, value);
                if (BarcodeService.SuffixMatch(value))
                {
                    MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnProcessBarcodeBack, null), Filter);
                }
            }
        }

        /// <summary>
        /// On the UI side, the raw scan goes to ProcessBarcode through an event, and then Filter
        /// shows the filtered text.
        /// </summary>
        public void OnScan(object param)
        {
            MApplication.Instance.Platform.ScanBarcode(scan =>
                                                       {
                                                           MApplication.Instance.PostponeExecuteInUI(() =>
                                                                                                     {
                                                                                                         MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnProcessBarcodeBack, null), scan); Filter = BarcodeService.FilterBarcode(scan);
                                                                                                     });
                                                       },
                                                       BarcodeService.ScanPrefix,
                                                       BarcodeService.ScanSuffix);
        }

        private EventResult OnProcessBarcodeBack(MEvent ev, EvviRel.AppBase.EventResult param)
        {
            var scan = ev.Additional as string;
            BarcodeService.ProcessBarcode(scan);

            return EvviRel.AppBase.EventResult.OK(null);
        }

        /// <summary>
        /// The chosen stock comes back through OnMaterialSelected. Navigation first returns to the
        /// STACKMARK marker, and then the search screen is opened.
        /// </summary>
        public virtual void OnSearchMaterial(object param)
        {
            var searchVm = new MlSearchSlMaterial(SelectedLocation, OnMaterialSelected);
            var searchScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/VanStock.html", searchVm);

            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            XApplication.Instance.NavigateTo(searchScreen, NavigationType.Back);
        }

        /// <summary>
        /// Null or empty keys are ignored. When several stocks match, only the first is added; when
        /// none match, a message shows the key.
        /// </summary>
        private void ProcessMaterialKey(string key)
        {
            if (key == null || key.Length == 0)
            {
                return;
            }

            var materials = _searchStocksRemote(key);
            if (!materials.Any())
            {
                MLApplication.MLInstance.ShowMessage("Error",
                                                     MApplication.Translate("MlNewPicking_UnknownMaterialOrNoStock", "Unbekanntes Material oder kein Bestand: {0} ", key),
                                                     MessageType.Info);

                return;
            }

            OnMaterialSelected(materials.First());
        }

        protected virtual IEnumerable<IStock> _searchStocksRemote(string key)
        {
            var materials = StockStorage.Instance.SearchStocksRemote(SelectedLocation.Id,
                                                                     key,
                                                                     new MStockType());
            // Item1 of the remote result holds the stocks. Equals is an ordinal, case-sensitive
            // comparison, so "abc" does not match a material key "ABC".
            return materials.Item1.Where(x => x.MaterialMaster.MaterialKey.Equals(key));
        }

        /// <summary>
        /// Rows are merged by material master id only for materials that are not serial-managed:
        /// selecting the same such material three times gives one row with Quantity 3. A
        /// serial-managed material gets a new row on each selection. A new row goes on top, with
        /// FreeQuantity taken from the found stock's Quantity and Quantity reset to 1.
        /// </summary>
        public void OnMaterialSelected(IStock mm)
        {
            XApplication.Instance.BackToPreviousMarker(STACKMARK);

            var stock = Materials.FirstOrDefault(x => x.MaterialMaster.Id == mm.MaterialMaster.Id
                                                      && !x.MaterialMaster.SerialNumberManaged);

            if (stock != null)
            {
                stock.Quantity++;

                Materials.NotifyCollectionChanged();
                return;
            }

            mm.FreeQuantity = mm.Quantity;
            mm.Quantity = 1;
            Materials.Insert(0, mm);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(ConfirmCommand);
        }
    }
}
