/*
 * Holds one manual install-and-delivery charge of an exchange proposal as a bindable row. The
 * totals computation adds Price times Quantity of every row, checked or not. A row whose Action
 * equals the replace-action constant removes the price-list install and two-man costs from the
 * proposal.
 */
using System;
using EvviRel.AppBase.Model;


namespace LordaTia.ViewModel.OfferP2C.Utility {
    public class ExchangeInstAndDelivEntry : BindableBase {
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
        public decimal Price {
            get { return _price; }
            set { SetProperty<decimal>(ref this._price, value, "Price"); }
        }
        int _quantity = 0;
        public int Quantity {
            get { return _quantity; }
            set { SetProperty<int>(ref this._quantity, value, "Quantity"); }
        }

        /// <summary>
        /// The totals code compares this only with INSTALL_AND_DELIVERY_ACTION_REPLACE.
        /// </summary>
        int _action = 0;
        public int Action {
            get { return _action; }
            set { SetProperty<int>(ref this._action, value, "Action"); }
        }
    }
}
