/*
 * Lets the user edit a chosen material's discount, final price and quantity, and reports the
 * result through the UpdateMaterialAdded event. ComputingUtility supplies the VAT and two-decimal
 * rounding helpers. Discount, a percentage, and FinalPrice stay consistent: setting either one
 * recomputes the other from the unit price, which is grossed up by the VAT when includeVat is set.
 * Confirm checks the quantity, sends the discount as an amount along with the rounded final price,
 * then returns to the previous screen. Remove sends quantity 0, and Cancel only navigates back.
 */
using System;
using Appbase = EvviRel.AppBase;
using AppbaseGui = EvviRel.AppBase.Gui;
using AppbaseGuiCommand = EvviRel.AppBase.Gui.Command;
using AppbaseX = EvviRel.AppBase.X;
using XApplication = EvviRel.AppBase.X.XApplication;
using XViewModel = EvviRel.AppBase.X.XViewModel;
using MApplication = EvviRel.AppBase.MApplication;
using EvveTra.ViewModel;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Task;
using MOT.Communication.Datatypes.Lov;
using static EvviRel.AppBase.MApplication;
using System.Globalization;


namespace EvveTra
{
    public static class ComputingUtility
    {
        /// <summary>
        /// Parses with the invariant culture, so "12.5" reads as 12.5 whatever the device locale
        /// is. Malformed text gives zero, while an overflowing value still throws
        /// OverflowException.
        /// </summary>
        public static decimal reportConvertDecimalValue(string valueToConvert)
        {
            try
            {
                return Convert.ToDecimal(valueToConvert, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return decimal.Zero;
            }
        }
        /// <summary>
        /// The vat is a percentage, not a fraction. For example, net 100 with vat 22 gives 100 ×
        /// 1.22 = 122.00.
        /// </summary>
        public static decimal GetGrossPrice(decimal netPrice, decimal vat)
        {
            return DoApproximation(netPrice * (1 + vat / 100));
        }

        /// <summary>
        /// This is the inverse of GetGrossPrice: 122 with vat 22 gives 100.00. A vat of -100 makes
        /// the divisor zero and throws DivideByZeroException.
        /// </summary>
        public static decimal GetNetPrice(decimal grossPrice, decimal vat)
        {
            return DoApproximation(grossPrice / (1 + vat / 100));
        }

        /// <summary>
        /// Extension method that rounds to two decimals with midpoints going away from zero, so
        /// 2.345 becomes 2.35 and -2.345 becomes -2.35.
        /// </summary>
        public static decimal DoApproximation(this decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }
    }
    public class EvveTraMaterialEditViewModel : XViewModel
    {
        public const string Stackmark = "EvveTraMaterialEditViewModel";

        /// <summary>
        /// When this is set, the discount and final price are measured against the unit price
        /// grossed up by _vat; otherwise against the net unit price.
        /// </summary>
        private readonly bool _includeVat;

        private readonly decimal _vat;

        private AppbaseGui.MMenuCommand ConfirmCommand { get; } =
            new AppbaseGui.MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"), null);

        private AppbaseGui.MMenuCommand RemoveCommand { get; } =
            new AppbaseGui.MMenuCommand(MApplication.GuiTranslate("Remove", "Remove material"), null);

        private AppbaseGui.MMenuCommand CancelCommand { get; } =
            new AppbaseGui.MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), null);

        /// <summary>
        /// Copied from the incoming args and sent back unchanged on confirm.
        /// </summary>
        private int _indexInList;
        private MaterialAddUpdateArgs _material;

        /// <summary>
        /// Held as a percentage of the total price; the args carry it as an amount, and it is
        /// converted in the constructor and in OnOkPre.
        /// </summary>
        private decimal _discount;
        private decimal _finalPrice;
        private int _quantity;
        /// <summary>
        /// Null means there is no stock cap. It is set only when the args enable van stock
        /// availability.
        /// </summary>
        private int? maxAllowedQuantity;
        public event EventHandler<MaterialAddUpdateArgs> UpdateMaterialAdded;

        /// <summary>
        /// Material to display and modify.
        /// </summary>
        public MaterialAddUpdateArgs Material
        {
            get => _material;
            set => this.SetProperty(ref _material, value, nameof(Material));
        }

        /// <summary>
        /// Discount (in %) given to the customer.
        /// </summary>
        public string Discount
        {
            // Math.Round without a mode rounds midpoints to even, unlike DoApproximation, so 1.125
            // shows as 1.12.
            get => Math.Round(_discount, 2).ToString("F", CultureInfo.InvariantCulture);
            set
            {
                // Empty or malformed text (a cleared field, a lone sign) keeps the discount.
                if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var discount))
                    return;
                _discount = discount;

                // Example: unit price 10, vat 22 and VAT included give a total of 12.20, and
                // discount 10 gives 12.20 × 90 / 100 = 10.98. A missing unit price counts as 0, so
                // the final price becomes 0.
                decimal totalPrice = _includeVat
                    ? ComputingUtility.GetGrossPrice(Material.Material.UnitPriceAsDecimal ?? 0, _vat)
                    : Material.Material.UnitPriceAsDecimal ?? 0;
                _finalPrice = totalPrice * (100 - _discount) / 100;

                // Both properties are raised because each of the two setters changes both backing
                // fields.
                OnPropertyChanged(nameof(FinalPrice));
                OnPropertyChanged(nameof(Discount));
            }
        }

        /// <summary>
        /// Final price, after discount was applied.
        /// </summary>
        public string FinalPrice
        {
            get => Math.Round(_finalPrice, 2).ToString("F", CultureInfo.InvariantCulture);
            set
            {
                // Empty or malformed text keeps the final price, as in the Discount setter.
                if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var finalPrice))
                    return;
                _finalPrice = finalPrice;

                decimal totalPrice = _includeVat
                    ? ComputingUtility.GetGrossPrice(Material.Material.UnitPriceAsDecimal ?? 0, _vat)
                    : Material.Material.UnitPriceAsDecimal ?? 0;
                // This is the inverse of the Discount setter: total 12.20 and final price 9.15
                // give 100 × 3.05 / 12.20 = 25. A zero total gives discount 0 instead of dividing
                // by zero.
                _discount = totalPrice == 0 ? 0 : 100 * (totalPrice - _finalPrice) / totalPrice;

                OnPropertyChanged(nameof(FinalPrice));
                OnPropertyChanged(nameof(Discount));
            }
        }

        /// <summary>
        /// Quantity to add to material.
        /// </summary>
        public int Quantity
        {
            get => _quantity;
            set => this.SetProperty(ref _quantity, value, nameof(Quantity));
        }

        public EvveTraMaterialEditViewModel(MaterialAddUpdateArgs material, bool includeVat = false, decimal vat = 0)
        {
            _includeVat = includeVat;
            _vat = vat;
            // The handlers are attached to the commands' OnEventPre slots here, before
            // AssignMenuCommands adds the commands to a screen.
            ConfirmCommand.OnEvent.OnEventPre = OnOkPre;
            CancelCommand.OnEvent.OnEventPre = OnCancel;
            RemoveCommand.OnEvent.OnEventPre = OnRemove;

            Material = material;

            decimal totalPrice = _includeVat
                ? ComputingUtility.GetGrossPrice(material.Material.UnitPriceAsDecimal ?? 0, _vat)
                : material.Material.UnitPriceAsDecimal ?? 0;
            // material.discount arrives as an amount and is turned back into a percentage: an
            // amount of 3.05 on a total of 12.20 gives 25.
            _discount = totalPrice == 0 ? 0 : 100 * material.discount / totalPrice;
            _quantity = material.quantity;
            // The final price is taken as given, not recomputed from the discount.
            _finalPrice = material.finalPrice;
            _indexInList = material.indexInList;
            if(material.enableAvailabilitiInVanStock)
            {
                // The cap is the quantity of this material's inventory in the given bin location.
                maxAllowedQuantity = MOT.Storage.InventoryStorage.Instance.FindInventory(material.Material.Id, "", material.binLocationId).Quantity;
            }
        }


       
        private Appbase.EventResult OnRemove(Appbase.MEvent ev)
        {
            // Signals removal as quantity 0 with the same material and bin location. Nothing is
            // sent when there are no subscribers.
            UpdateMaterialAdded?.Invoke(this, new MaterialAddUpdateArgs
            {
                discount = _discount,
                Material = Material.Material,
                finalPrice = _finalPrice,
                quantity = 0,
                binLocationId = Material.binLocationId,
                binLocationName = Material.binLocationName
            });

            XApplication.Instance.BackToPreviousScreen();

            // Each handler in this class navigates back by itself and then returns
            // EventResult.Canceled.
            return Appbase.EventResult.Canceled();
        }

        private Appbase.EventResult OnCancel(Appbase.MEvent ev)
        {
            XApplication.Instance.BackToPreviousScreen();
            return Appbase.EventResult.Canceled();
        }

        private Appbase.EventResult OnOkPre(Appbase.MEvent ev)
        {

            // && binds before ||, so a negative quantity is always refused, and a quantity above
            // the cap is refused only when a cap exists. Example: with cap 5, quantity 6 shows the
            // warning and the screen stays open.
            if (maxAllowedQuantity != null && (Quantity > maxAllowedQuantity) || Quantity < 0)
            {
                MApplication.Instance.ShowMessage(Translate("Warning", "Warning"),
                    Translate("EvveTraMaterialSearch_QuantityWrong",
                        "You cannot choose a negative quantity o a value greater than the amount in the binlocation."));
                return Appbase.EventResult.Canceled();
            }

            if (UpdateMaterialAdded != null)
            {
                decimal totalPrice = _includeVat
                    ? ComputingUtility.GetGrossPrice(Material.Material.UnitPriceAsDecimal ?? 0, _vat)
                    : Material.Material.UnitPriceAsDecimal ?? 0;
                UpdateMaterialAdded(this,
                    new MaterialAddUpdateArgs
                    {
                        discount = Math.Round(_discount * totalPrice / 100, 2),
                        Material = Material.Material,
                        finalPrice = Math.Round(_finalPrice, 2),
                        quantity = Quantity,
                        binLocationId = Material.binLocationId,
                        binLocationName = Material.binLocationName,
                        indexInList = _indexInList
                    });
            }

            XApplication.Instance.BackToPreviousScreen();

            return Appbase.EventResult.Canceled();
        }

        public override void AssignMenuCommands(AppbaseX.XScreen xcs)
        {
            // The menu order follows the order of these calls: Remove, Confirm, Cancel.
            xcs.AddMenuElement(RemoveCommand);
            xcs.AddMenuElement(ConfirmCommand);
            xcs.AddMenuElement(CancelCommand);
        }
    }

}
