/*
 * Bindable summary of one exchange proposal that the screen binds to: its number, the command that
 * shows it and every total produced for it. PutExchangeTotalsOnScreen fills the total and alert
 * properties from a computed result, and each setter raises a change notification under its
 * property name. TotFinalPriceDescription and ProposalNr are not written by that code.
 */
using System.Linq;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes;
using MOT;
using EvviRel.AppBase;

namespace LordaTia.ViewModel.OfferP2C.Utility {
    public class ExchangeProposalInformation : BindableBase {
        int _proposalNr;
        public int ProposalNr {
            get {
                return this._proposalNr;
            }
            set {
                SetProperty<int>(ref this._proposalNr, value, "ProposalNr");
            }
        }

        RelayCommand _showExchangeProposalCommand = null;
        public RelayCommand ShowExchangeProposalCommand {
            get { return _showExchangeProposalCommand; }
            set { SetProperty<RelayCommand>(ref this._showExchangeProposalCommand, value, "ShowExchangeProposalCommand"); }
        }

        bool _enableExchangeProposal;
        public bool EnableExchangeProposal {
            get {
                return this._enableExchangeProposal;
            }
            set {
                SetProperty<bool>(ref this._enableExchangeProposal, value, "EnableExchangeProposal");
                // ShowExchangeProposalCommand must be assigned before this setter runs; otherwise
                // the call throws NullReferenceException after the flag is stored. The command's
                // enabled state follows this flag.
                ShowExchangeProposalCommand.IsEnabled = value;
            }
        }

        /// <summary>
        /// Sum of appliances, services, install/delivery and additional costs before VAT.
        /// </summary>
        decimal _totNet;
        public decimal TotNet {
            get {
                return this._totNet;
            }
            set {
                SetProperty<decimal>(ref this._totNet, value, "TotNet");
            }
        }

        /// <summary>
        /// TotNet plus Vatvalue, before the five-cent rounding.
        /// </summary>
        decimal _totGross;
        public decimal TotGross {
            get {
                return this._totGross;
            }
            set {
                SetProperty<decimal>(ref this._totGross, value, "TotGross");
            }
        }

        /// <summary>
        /// TotGross moved to a multiple of 0.05, so 133.33 is shown as 133.35.
        /// </summary>
        decimal _totGrossRounded;
        public decimal TotGrossRounded {
            get {
                return this._totGrossRounded;
            }
            set {
                SetProperty<decimal>(ref this._totGrossRounded, value, "TotGrossRounded");
            }
        }

        /// <summary>
        /// The totals code sets this to the same rounded amount as TotGrossRounded.
        /// </summary>
        decimal _totGrossFinalPrice;
        public decimal TotGrossFinalPrice {
            get {
                return this._totGrossFinalPrice;
            }
            set {
                SetProperty<decimal>(ref this._totGrossFinalPrice, value, "TotGrossFinalPrice");
            }
        }

        string _totFinalPriceDescription;
        public string TotFinalPriceDescription {
            get {
                return this._totFinalPriceDescription;
            }
            set {
                SetProperty<string>(ref this._totFinalPriceDescription, value, "TotFinalPriceDescription");
            }
        }
        /// <summary>
        /// The VAT amount in money, rounded to two decimals, not the rate.
        /// </summary>
        decimal _vatvalue;
        public decimal Vatvalue {
            get {
                return this._vatvalue;
            }
            set {
                SetProperty<decimal>(ref this._vatvalue, value, "Vatvalue");
            }
        }

        /* The fields from the XML taken directly */

        decimal _totalAppliancesWithoutInstallation = 0;
        /// <summary>
        /// Sum of each appliance's FinalPriceAfterDiscount times Quantity, without add-on costs.
        /// </summary>
        public decimal TotalAppliancesWithoutInstallation {
            get { return _totalAppliancesWithoutInstallation; }
            set { SetProperty<decimal>(ref this._totalAppliancesWithoutInstallation, value, "TotalAppliancesWithoutInstallation"); }
        }
        decimal _totalServices = 0;
        public decimal TotalServices {
            get { return _totalServices; }
            set { SetProperty<decimal>(ref this._totalServices, value, "TotalServices"); }
        }
        /// <summary>
        /// Manual install/delivery entries plus recycling, plus the price-list install and two-man
        /// costs when no entry has the replace action.
        /// </summary>
        decimal _totalInstallDeliv = 0;
        public decimal TotalInstallDeliv {
            get { return _totalInstallDeliv; }
            set { SetProperty<decimal>(ref this._totalInstallDeliv, value, "TotalInstallDeliv"); }
        }
        /// <summary>
        /// Price-list two-man cost times quantity, or 0 when a replace entry exists.
        /// </summary>
        decimal _totalTwoMen = 0;
        public decimal TotalTwoMen {
            get { return _totalTwoMen; }
            set { SetProperty<decimal>(ref this._totalTwoMen, value, "TotalTwoMen"); }
        }
        decimal _totalInstallDelivFromPricelist = 0;
        public decimal TotalInstallDelivFromPricelist {
            get { return _totalInstallDelivFromPricelist; }
            set { SetProperty<decimal>(ref this._totalInstallDelivFromPricelist, value, "TotalInstallDelivFromPricelist"); }
        }

        /// <summary>
        /// Both alerts are set together, and they are true only when a replace entry zeroed the
        /// matching price-list totals.
        /// </summary>
        bool _totalTwoMenAlert;
        public bool TotalTwoMenAlert {
            get { return _totalTwoMenAlert; }
            set { SetProperty<bool>(ref this._totalTwoMenAlert, value, "TotalTwoMenAlert"); }
        }
        bool _totalInstallDelivFromPricelistAlert;
        public bool TotalInstallDelivFromPricelistAlert {
            get { return _totalInstallDelivFromPricelistAlert; }
            set { SetProperty<bool>(ref this._totalInstallDelivFromPricelistAlert, value, "TotalInstallDelivFromPricelistAlert"); }
        }


        /// <summary>
        /// Always filled and always part of TotalInstallDeliv, whether or not there is a replace
        /// entry.
        /// </summary>
        decimal _totalRecycleCostFromPriceList = 0;
        public decimal TotalRecycleCostFromPriceList {
            get { return _totalRecycleCostFromPriceList; }
            set { SetProperty<decimal>(ref this._totalRecycleCostFromPriceList, value, "TotalRecycleCostFromPriceList"); }
        }

        decimal _totalAdditionalCost = 0;
        public decimal TotalAdditionalCost {
            get { return _totalAdditionalCost; }
            set { SetProperty<decimal>(ref this._totalAdditionalCost, value, "TotalAdditionalCost"); }
        }        
    }
}
