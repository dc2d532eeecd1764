/*
 * Represents one appliance line of an exchange proposal, tied by Id to an element of the P2C price
 * list, and derives its discounted prices from that element's text prices. Five percentage
 * discounts apply in turn. The PriceAfter chain rounds after each step through
 * ComputingUtility.DoApproximation, while FinalPriceAfterDiscount multiplies all the factors and
 * rounds once. Changing a discount or Quantity raises change notifications for the two final
 * prices so bound totals refresh.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes;
using MOT;
using LordaTia.Storage;
using EvveTra;
using System.Globalization;


namespace LordaTia.ViewModel.OfferP2C.Utility {
    public class ExchangeApplianceEntry : BindableBase {
        int _id = 0;
        public int Id {
            get { return _id; }
            set {
                SetProperty<int>(ref this._id, value, "Id");
                // The price-list element is looked up again on every Id assignment. Until Id is
                // set it stays null, and every price property below would then throw.
                _appliancePriceListElement = LordaTiaApplication.LordaTiaInstance.P2CPriceListManager.FindById(_id);
            }
        }

        bool _checked = false;
        public bool Checked {
            get { return _checked; }
            set { SetProperty<bool>(ref this._checked, value, "Checked"); }
        }

        WcSeP2CPriceListElement _appliancePriceListElement = null;
        [Transient] public WcSeP2CPriceListElement AppliancePriceListElement { get { return _appliancePriceListElement; } }

        decimal _basicDiscount = 0;
        public decimal BasicDiscount {
            get { return _basicDiscount; }
            set {
                SetProperty<decimal>(ref this._basicDiscount, value, "BasicDiscount");
                OnApplianceDataChanged();
            }
        }

        /// <summary>
        /// Discounts are percentages: a price of "1000" with BasicDiscount 10 gives 1000 × 0.9 =
        /// 900 before DoApproximation. Price text that does not parse counts as 0 instead of
        /// throwing.
        /// </summary>
        public decimal PriceAfterBasicDiscount {
            get {
                decimal price;
                if (!decimal.TryParse(_appliancePriceListElement.P2CPriceListEntry.Price, NumberStyles.Currency, CultureInfo.InvariantCulture, out price)) {
                    price = 0;
                }

                return ComputingUtility.DoApproximation(price * (1 - _basicDiscount / 100));
            }
        }

        decimal _additionalDiscount = 0;
        public decimal AdditionalDiscount {
            get { return _additionalDiscount; }
            set {
                SetProperty<decimal>(ref this._additionalDiscount, value, "AdditionalDiscount");
                OnApplianceDataChanged();
            }
        }

        public decimal PriceAfterAdditionalDiscount {
            get {
                // Each step discounts the previous step's already approximated result, so the
                // chain runs basic, additional, action, repurchase, loyalty.
                return ComputingUtility.DoApproximation(PriceAfterBasicDiscount * (1 - _additionalDiscount / 100));
            }
        }

        decimal _actionDiscount = 0;
        public decimal ActionDiscount {
            get { return _actionDiscount; }
            set {
                SetProperty<decimal>(ref this._actionDiscount, value, "ActionDiscount");
                OnApplianceDataChanged();
            }
        }

        public decimal PriceAfterActionDiscount {
            get {
                return ComputingUtility.DoApproximation(PriceAfterAdditionalDiscount * (1 - _actionDiscount / 100));
            }
        }

        decimal _repurchaseDiscount = 0;
        public decimal RepurchaseDiscount {
            get { return _repurchaseDiscount; }
            set {
                SetProperty<decimal>(ref this._repurchaseDiscount, value, "RepurchaseDiscount");
                OnApplianceDataChanged();
            }
        }

        public decimal PriceAfterRepurchaseDiscount {
            get {
                return ComputingUtility.DoApproximation(PriceAfterActionDiscount * (1 - _repurchaseDiscount / 100));
            }
        }

        decimal _loyaltyDiscount = 0;
        public decimal LoyaltyDiscount {
            get { return _loyaltyDiscount; }
            set {
                SetProperty<decimal>(ref this._loyaltyDiscount, value, "LoyaltyDiscount");
                OnApplianceDataChanged();
            }
        }

        public decimal PriceAfterLoyaltyDiscount {
            get {
                return ComputingUtility.DoApproximation(PriceAfterRepurchaseDiscount * (1 - _loyaltyDiscount / 100));
            }
        }

        int _quantity = 0;
        public int Quantity {
            get { return _quantity; }
            set {
                SetProperty<int>(ref this._quantity, value, "Quantity");
                OnApplianceDataChanged();
            }
        }

        /// <summary>
        /// Multiplies the list price by all five (100 − discount)/100 factors and applies
        /// DoApproximation once, so the result can differ from PriceAfterLoyaltyDiscount by
        /// rounding. Example: 1000 with 10 and 5 percent gives 1000 × 0.9 × 0.95 = 855. Unlike
        /// PriceAfterBasicDiscount, price text that does not parse throws here. The exchange totals
        /// multiply this value by Quantity.
        /// </summary>
        public decimal FinalPriceAfterDiscount {
            get {
                return ComputingUtility.DoApproximation(decimal.Parse(this.AppliancePriceListElement.P2CPriceListEntry.Price, CultureInfo.InvariantCulture) * ((100 - BasicDiscount) / 100) * ((100 - AdditionalDiscount) / 100) * ((100 - ActionDiscount) / 100) * ((100 - LoyaltyDiscount) / 100) * ((100 - RepurchaseDiscount) / 100));
            }
        }

        /// <summary>
        /// Uses the stepwise price after all discounts, the loyalty discount last, and the add-on
        /// prices count once regardless of Quantity.
        /// </summary>
        public decimal FinalPriceAfterDiscountWithInstallation {
            get {
                return PriceAfterLoyaltyDiscount +
                    (decimal.Parse(this.AppliancePriceListElement.P2CPriceListEntry.RecyclePrice, CultureInfo.InvariantCulture)) +
                    (decimal.Parse(this.AppliancePriceListElement.P2CPriceListEntry.TwoManPrice, CultureInfo.InvariantCulture)) +
                    (decimal.Parse(this.AppliancePriceListElement.P2CPriceListEntry.InstallPrice, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The discount and Quantity setters call this. The PriceAfter properties get no
        /// notification from it.
        /// </summary>
        public void OnApplianceDataChanged() {
            OnPropertyChanged("FinalPriceAfterDiscount");
            OnPropertyChanged("FinalPriceAfterDiscountWithInstallation");
        }
    }
}
