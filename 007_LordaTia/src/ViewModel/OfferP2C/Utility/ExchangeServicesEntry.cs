/*
 * Holds one service line of an exchange proposal as a bindable row, with each setter raising a
 * change notification under its property name. The totals computation sums Quantity times Price of
 * every row into the services total, regardless of Checked. CodeInLOV and Description are not used
 * there.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes;
using MOT;
using System.Windows;


namespace LordaTia.ViewModel.OfferP2C.Utility {
    public class ExchangeServicesEntry : BindableBase {
        bool _checked = false;
        public bool Checked {
            get { return _checked; }
            set { SetProperty<bool>(ref this._checked, value, "Checked"); }
        }
        string _codeInLOV = null;
        public string CodeInLOV {
            get { return _codeInLOV; }
            set { SetProperty<string>(ref this._codeInLOV, value, "CodeInLOV"); }
        }
        string _description = null;
        public string Description {
            get { return _description; }
            set { SetProperty<string>(ref this._description, value, "Description"); }
        }

        decimal _price = 0;
        /// <summary>
        /// Price is per unit: a row with Quantity 3 and Price 20 adds 60 to the services total.
        /// </summary>
        public decimal Price {
            get { return _price; }
            set { SetProperty<decimal>(ref this._price, value, "Price"); }
        }
        int _qunatity = 0;
        public int Quantity {
            get { return _qunatity; }
            set { SetProperty<int>(ref this._qunatity, value, "Quantity"); }
        }
    }
}
