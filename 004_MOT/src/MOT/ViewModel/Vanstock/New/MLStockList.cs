/*
 * Shows a list of stocks, each with an editable quantity to move, together with a destination
 * storage location, and hands both to a callback when the OK command fires. The constructor wraps
 * each stock in EditableData, collects the distinct stock types merged with the destination type's
 * flags, and wires the OK command. OpenStorageLocationSelector passes those types and the
 * direction settings to MLSearchStorageLocation, whose callback writes the pick back into SL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Storage.OM;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Gui.Command;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;
using EvviRel.AppBase.X;
using MOT.Sql.warehousing;
using MOT.Model;

namespace MOT.ViewModel.Vanstock.New
{
    using StorageLocation = MOT.Storage.OM.StorageLocation;

    public class MLStockList : XViewModel
    {
        public const String StackMark = "logistics/new/StockList.html";
        

        /// <summary>
        /// Pairs one stock with the quantity the user chooses to move; both properties raise change
        /// notifications.
        /// </summary>
        public class EditableData : BindableBase
        {
            private int _qty;
            public int QuantityToMove
            {
                get
                {
                    return _qty;
                }
                set
                {
                    SetProperty(ref _qty, value);
                }
            }

            private IStock _stock;
            public IStock Stock
            {
                get
                {
                    return _stock;
                }
                set
                {
                    SetProperty(ref _stock, value);
                }
            }
        }


        public string Title { get; set; } = "";
        /// <summary>
        /// Filled once in the constructor and passed to onBack as the same list instance, so the
        /// callback sees the quantities edited on its items.
        /// </summary>
        public List<EditableData> StockList { get; set; } = new();

        private StorageLocation _storageLocation;
        public StorageLocation SL
        {
            get
            {
                return _storageLocation;
            }
            set
            {
                SetProperty(ref _storageLocation, value);
                // SLName is a plain auto-property, so its change notification is raised here by
                // hand; a null location gives an empty name.
                SLName = value?.Name1 ?? "";
                OnPropertyChanged(nameof(SLName));
            }
        }
        public string SLName { get; set; } = "";

        public bool FixedStorageLocation { get; set; }

        public bool AllSelected { get; set; }
        
        
        private int? boId;
        private string storageLocationDirection;
        private string vanStockDirection;

        public string StockName { get; set; } = "";

        /// <summary>
        /// Distinct stock types after merging with the destination's flags; the selector derives
        /// its restriction and any missing direction from them.
        /// </summary>
        private List<IStockType> availableStockType = new();

        public MLStockList(string title, List<IStock> stocks, StorageLocation defaultSL,
            Action<List<EditableData>, StorageLocation> onBack, bool initToMaxQty, bool allSelected, string stockName,
            MStockType destinationStockType, int? boId, string storageLocationDirection, string vanStockDirection,
            bool allowChange, bool confirmNeeded)
        {
            this.Title = title;
            this.StockName = stockName;
            this.AllSelected = allSelected;
            this.storageLocationDirection = storageLocationDirection;
            this.vanStockDirection = vanStockDirection;
            this.boId = boId;

            foreach (IStock s in stocks.OrEmptyIfNull())
            {
                // The quantity starts at the full stock quantity when initToMaxQty is set,
                // otherwise at 1.
                var itemData = new EditableData
                {
                    QuantityToMove = initToMaxQty ? s.Quantity : 1,
                    Stock = s,
                };
                // Flags are merged with OR. Example: a source type with Returned false moved to a
                // destination with Returned true yields Returned true.
                var sType = MStockType.CopyFrom(s.StockType);
                if (destinationStockType != null)
                {
                    sType.Returned = sType.Returned || destinationStockType.Returned;
                    sType.Defective = sType.Defective || destinationStockType.Defective;
                    // Used is set from the destination's Used flag and also from its Defective flag.
                    sType.Used = sType.Used || destinationStockType.Used || destinationStockType.Defective;
                }

                // A type is only added when Contains finds no equal entry already in the list.
                if (!availableStockType.Contains(sType))
                {
                    availableStockType.Add(sType);
                }

                this.StockList.Add(itemData);
            }
            if (confirmNeeded)
            {
                // Both branches read StockList and SL when the command fires, not now, so a
                // location picked later is the one passed to onBack.
                miOk.Set(MApplication.Translate("MLStockList.ConfirmMessage", "Sind sie sicher, dass sie fortfahren möchten?"),
                    e =>
                    {
                        onBack(StockList, SL);
                        return null;
                    }, null, null);
            }
            else
            {
                // Without confirmation, the callback is attached as the OK event's pre-handler.
                miOk.OnEvent.OnEventPre = e =>
                {
                    onBack(StockList, SL);
                    return null;
                };
            }
            // Assigned through the property so that SLName is filled as well.
            SL = defaultSL;
            // The location is fixed when a default was given, unless allowChange lets the user
            // pick another.
            FixedStorageLocation = defaultSL != null;
            if (allowChange)
            {
                FixedStorageLocation = false;
            }

        }

        public void OpenStorageLocationSelector()
        {
            XApplication.Instance.BackToLastScreenModel(this, true);
            // useStockRestriction is left false, so the selector queries with a null restriction.
            // autoClose keeps its default, so the selector goes back after a valid pick.
            var vm = new MLSearchStorageLocation(availableStockType,
                slSelected => { this.SL = slSelected; },
                storageLocationDirection, vanStockDirection, boId: boId);
            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(
                "/logistics/new/StorageLocationChooser.html", vm, null,
                MLSearchStorageLocation.StackMark);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so miOk already exists when the
        /// constructor configures it.
        /// </summary>
        MMenuCommand miOk = new MMenuCommand(MApplication.GuiTranslate("MLStockList.Confirm", "Confirm"));

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(miOk);
        }
    }
}
