/*
 * Backs a screen that edits the price, discount and quantity of one used-material line. The
 * constructor copies list price, key, description, discount and quantity from the SARMaterial, and
 * the Price and Discount setters each derive the other value. OK writes the description, and a
 * dummy's unit price, onto the line, hands discount and quantity to UpdatePriceCallBack and goes
 * back; Cancel only goes back.
 */
using MOT;
using MOT.Model;
using MOT.Storage.OM;
using MOT.ViewModel.Report;
using System;
using u = EvviRel.AppBase.X;

namespace LordaTia.ViewModel.Report
{
    using EvviRel.AppBase;
    using EvviRel.AppBase.Gui;
    using EvviRel.AppBase.Gui.Command;
    using EvviRel.AppBase.X;
    using System.Globalization;
    using EvveTra.Communication.Datatypes.Report;
    using EvveTra.Communication.Datatypes.Task;
    using EvveTra.Helpers;

    public class LordaTiaEditUsedMaterialPricingViewModel : u.XViewModel
    {
        public decimal MaterialPrice { get; set; }
        public string MaterialKey { get; set; }
        public string Description { get; set; }

        private decimal _price;
        private decimal? _dummyUnitPrice;
        public string Price
        {
            // Shown rounded to two places with a dot whatever the device culture, so 59.996
            // becomes "60.00".
            get => Math.Round(_price, 2).ToString("F", CultureInfo.InvariantCulture);
            set
            {
                // Text that is not an invariant-culture number (a cleared field) keeps the price.
                if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal inPrice))
                    return;

                // A dummy material with an editable quantity takes any price. OK writes it onto
                // the line as its unit price; the discount stays unchanged.
                if (IsDummy && QuantityEditable)
                {
                    _dummyUnitPrice = inPrice;
                    _price = inPrice;
                    OnPropertyChanged(nameof(Price));

                    return;
                }

                // For other materials a price above the list price is refused with a warning and
                // nothing changes.
                if (inPrice > MaterialPrice)
                {
                    var warningTitle = MApplication.Translate("Warning", "Warning");
                    var cannotExceedMsg =
                        MApplication.Translate("LordaTiaEditUsedMaterialPricing_PriceExceeded",
                            "Price exceed the material cost");
                    MLApplication.MLInstance.ShowMessage(warningTitle, cannotExceedMsg, MessageType.Warn);
                    return;
                }

                _price = inPrice;
                // The discount is derived back from the price: list 80 and price 60 give 1 - 0.75
                // = 0.25, shown as "25.00". A zero list price gives no discount.
                _discount = MaterialPrice == 0 ? 0 : 1 - (_price / MaterialPrice);
                OnPropertyChanged(nameof(Price));
                OnPropertyChanged(nameof(Discount));
            }
        }

        private decimal _discount;
        public string Discount
        {
            // Stored as a fraction and shown as a percentage, so 0.125 shows "12.50".
            get => Math.Round(_discount * 100, 2).ToString("F", CultureInfo.InvariantCulture);
            set
            {
                // The discount is kept as a fraction. Example: "25" gives 0.25, and on a list
                // price of 80 the price becomes 60. No upper limit is applied here, so values over
                // 100 give a negative price. Text that is no number keeps the discount.
                if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal inDiscount))
                    return;
                _discount = inDiscount / 100;
                _price = MaterialPrice * (1 - _discount);
                OnPropertyChanged(nameof(Price));
                OnPropertyChanged(nameof(Discount));
            }
        }

        /// <summary>
        /// Quantity changes stay here until OK hands them to the callback.
        /// </summary>
        private int _quantity;

        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value, nameof(Quantity));
        }

        public bool QuantityEditable { get; set; }
        public bool IsDummy { get; set; }

        /// <summary>
        /// Each screen instance owns its OK and Cancel commands; the constructor wires their
        /// handlers and AssignMenuCommands puts them on the screen.
        /// </summary>
        private readonly MMenuCommand OkCommand = new MMenuCommand(MApplication.GuiTranslate("OK", "OK"));
        private readonly MMenuCommand CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"));

        /// <summary>
        /// Receives the line, the discount in percent and the quantity on OK; with no subscriber
        /// only the description and a dummy's unit price reach the line.
        /// </summary>
        public event UpdatePriceHandler UpdatePriceCallBack;

        private LordaTiaSARViewModel.SARMaterial _sarMaterial;

        public LordaTiaEditUsedMaterialPricingViewModel(LordaTiaSARViewModel.SARMaterial sarMaterial, bool quantityEditable)
        {
            IsDummy = EvveTraMaterialHelper.IsDummyMaterial(sarMaterial.MaterialKey);
            MaterialPrice = sarMaterial.UnitNetPrice;
            MaterialKey = sarMaterial.MaterialKey;
            Description = sarMaterial.Description;
            // The line keeps its discount in percent, so 10 becomes 0.1 and the starting price is
            // 90% of the list price.
            _discount = sarMaterial.UnitDiscountPercentage / 100;
            _price = MaterialPrice * (1 - _discount);
            _quantity = sarMaterial.Quantity;
            QuantityEditable = quantityEditable;
            _sarMaterial = sarMaterial;
            OkCommand.OnEvent.OnEventPre = OnOkPre;
            CancelCommand.OnEvent.OnEventPre = OnCancel;
        }

        protected virtual void OnOnUpdatePriceCallBack()
        {
            // The discount goes back as an unrounded percentage, so 0.25 is passed as 25.
            UpdatePriceCallBack?.Invoke(_sarMaterial, _discount * 100, _quantity);
        }

        private EventResult OnOkPre(MEvent ev)
        {
            // The description, and a dummy's unit price, are copied straight onto the line. The
            // discount and quantity reach it through the callback handler.
            _sarMaterial.Description = Description;
            if (_dummyUnitPrice.HasValue)
                _sarMaterial.UnitNetPrice = _dummyUnitPrice.Value;
            OnOnUpdatePriceCallBack();

            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        private EventResult OnCancel(MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(OkCommand);
            xcs.AddMenuElement(CancelCommand);
        }

        /// <summary>
        /// The discount argument is in percent, as OnOnUpdatePriceCallBack passes it.
        /// </summary>
        public delegate void UpdatePriceHandler(LordaTiaSARViewModel.SARMaterial material, decimal discount, int quantity);
    }
}
