/*
 * Bindable data holders for the offer forms: one exchange proposal with its combos, entry lists
 * and add/remove commands, plus rows for special cases, additional costs and repair material,
 * facility details and repair totals. Every bindable property keeps a backing field, and its
 * setter goes through SetProperty of BindableBase. The two Totals classes are plain property bags
 * without that base class. No calculation or validation happens in these classes; callers fill and
 * read the values.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Utility;
using EvveTra;

namespace LordaTia.ViewModel.OfferP2C.Utility
{
    /// <summary>
    /// One exchange proposal. Each section pairs a ComboInfo picker or input fields with an
    /// ObservableRangeCollection of entries and an add and a remove RelayCommand. The commands are
    /// plain auto-properties, so assigning them raises nothing through SetProperty.
    /// </summary>
    public class ExchangeSingleProposal : BindableBase
    {
        /// <summary>
        /// Number of this proposal; nothing in the class keeps it unique or in range.
        /// </summary>
        int _proposalNr;
        public int ProposalNr {
            get { return _proposalNr; }
            set
            {
                SetProperty(ref _proposalNr, value);
            }
        }

        /// <summary>
        /// Together with SpecialSituationCombo and ExchangeSpecialCaseEntries, this forms the
        /// special-situation section; no link between these values is enforced here.
        /// </summary>
        bool _specialSituationCheck;
        public bool SpecialSituationCheck
        {
            get { return _specialSituationCheck; }
            set
            {
                SetProperty(ref _specialSituationCheck, value);
            }
        }

        ComboInfo _specialSituationCombo;
        public ComboInfo SpecialSituationCombo
        {
            get { return _specialSituationCombo; }
            set
            {
                SetProperty(ref _specialSituationCombo, value);
            }
        }

        /// <summary>
        /// Replacing the whole collection goes through SetProperty, but adding or removing entries
        /// inside it does not touch this setter.
        /// </summary>
        ObservableRangeCollection<ExchangeSpecialCaseEntry> _exchangeSpecialCaseEntries;
        public ObservableRangeCollection<ExchangeSpecialCaseEntry> ExchangeSpecialCaseEntries
        {
            get
            {
                return _exchangeSpecialCaseEntries;
            }
            set
            {
                SetProperty(ref _exchangeSpecialCaseEntries, value);
            }
        }

        public RelayCommand AddExchangeSpecialCaseCommand { set; get; }
        public RelayCommand RemoveExchangeSpecialCaseCommand { set; get; }
        public RelayCommand SpecialCaseCheckChangedCommand { set; get; }

        ObservableRangeCollection<ExchangeApplianceEntry> _exchangeApplianceseEntries;
        public ObservableRangeCollection<ExchangeApplianceEntry> ExchangeApplianceseEntries
        {
            get
            {
                return _exchangeApplianceseEntries;
            }
            set
            {
                SetProperty(ref _exchangeApplianceseEntries, value);
            }
        }

        public RelayCommand AddExchangeAppliancesCommand { set; get; }
        public RelayCommand RemoveExchangeAppliancesCommand { set; get; }

        /// <summary>
        /// Follows the same pattern as the special-case section: a ComboInfo picker beside a list
        /// of entries with its add and remove commands. None of these is created in this class, so
        /// all start as null.
        /// </summary>
        ComboInfo _servicesCombo;
        public ComboInfo ServicesCombo
        {
            get { return _servicesCombo; }
            set
            {
                SetProperty(ref _servicesCombo, value);
            }
        }

        ObservableRangeCollection<ExchangeServicesEntry> _exchangeServicesEntries;
        public ObservableRangeCollection<ExchangeServicesEntry> ExchangeServicesEntries
        {
            get
            {
                return _exchangeServicesEntries;
            }
            set
            {
                SetProperty(ref _exchangeServicesEntries, value);
            }
        }
        public RelayCommand AddExchangeServicesCommand { set; get; }
        public RelayCommand RemoveExchangeServicesCommand { set; get; }

        /// <summary>
        /// These three fields sit beside ExchangeAdditionalCostEntries; nothing in this class moves
        /// their values into the list or clears them.
        /// </summary>
        string _additionalCostDesc;
        public string AdditionalCostDesc
        {
            get {
                return _additionalCostDesc;
            }
            set
            {
                SetProperty(ref _additionalCostDesc, value);
            }
        }

        /// <summary>
        /// Decimal keeps base-10 amounts such as 0.10 exact; zero or negative values are accepted
        /// because no setter checks ranges.
        /// </summary>
        decimal _additionalCostPrice;
        public decimal AdditionalCostPrice
        {
            get
            {
                return _additionalCostPrice;
            }
            set
            {
                SetProperty(ref _additionalCostPrice, value);
            }
        }

        /// <summary>
        /// Integer quantity, unlike the decimal Quantity of MoreAdditionaoCostEntry, so fractional
        /// amounts cannot be held here.
        /// </summary>
        int _additionalCostQuantity;
        public int AdditionalCostQuantity
        {
            get
            {
                return _additionalCostQuantity;
            }
            set
            {
                SetProperty(ref _additionalCostQuantity, value);
            }
        }

        /// <summary>
        /// Additional-cost entries; ExchangeAdditionalCostEntry is a different type from the
        /// MoreAdditionaoCostEntry row below.
        /// </summary>
        ObservableRangeCollection<ExchangeAdditionalCostEntry> _exchangeAdditionalCostEntries;
        public ObservableRangeCollection<ExchangeAdditionalCostEntry> ExchangeAdditionalCostEntries
        {
            get
            {
                return _exchangeAdditionalCostEntries;
            }
            set
            {
                SetProperty(ref _exchangeAdditionalCostEntries, value);
            }
        }
        public RelayCommand AddExchangeAdditionalCostCommand { set; get; }
        public RelayCommand RemoveExchangeAdditionalCostCommand { set; get; }

        /// <summary>
        /// Installation and delivery section, laid out like the services section; the list and its
        /// commands are null until a caller assigns them.
        /// </summary>
        ComboInfo _instDelivCombo;
        public ComboInfo InstDelivCombo
        {
            get { return _instDelivCombo; }
            set
            {
                SetProperty(ref _instDelivCombo, value);
            }
        }

        ObservableRangeCollection<ExchangeInstAndDelivEntry> _exchangeInstDelivEntries;
        public ObservableRangeCollection<ExchangeInstAndDelivEntry> ExchangeInstDelivEntries
        {
            get
            {
                return _exchangeInstDelivEntries;
            }
            set
            {
                SetProperty(ref _exchangeInstDelivEntries, value);
            }
        }
        public RelayCommand AddExchangeInstDelivCommand { set; get; }
        public RelayCommand RemoveExchangeInstDelivCommand { set; get; }

        /// <summary>
        /// Free-text remark for the proposal; null until set.
        /// </summary>
        string _remark;
        public string Remark
        {
            get { return _remark; }
            set
            {
                SetProperty(ref _remark, value);
            }
        }
    } // end of class ExchangeSingleProposal

    /// <summary>
    /// One selectable special-case row: Checked marks it as chosen, CodeInLOV holds the code from
    /// the list of values, and Description holds its display text.
    /// </summary>
    public class ExchangeSpecialCaseEntry : BindableBase
    {        
        bool _checked;
        public bool Checked {
            get { return _checked; }
            set { SetProperty(ref _checked, value); }
        }

        string _codeInLOV;
        public string CodeInLOV
        {
            get { return _codeInLOV; }
            set { SetProperty(ref _codeInLOV, value); }
        }

        string _description;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
    }

    /// <summary>
    /// Facility and contact data for the form; all fields start as null or false, and nothing here
    /// validates them.
    /// </summary>
    public class FacilityInformation : BindableBase
    {
        string _orderingParty;
        public string OrderingParty
        {
            get
            {
                return _orderingParty;
            }
            set
            {
                SetProperty(ref _orderingParty, value);
            }
        }

        string _managerAddress;
        public string ManagerAddress
        {
            get
            {
                return _managerAddress;
            }
            set
            {
                SetProperty(ref _managerAddress, value);
            }
        }

        string _managerName;
        public string ManagerName
        {
            get
            {
                return _managerName;
            }
            set
            {
                SetProperty(ref _managerName, value);
            }
        }

        string _managerPhone;
        public string ManagerPhone
        {
            get
            {
                return _managerPhone;
            }
            set
            {
                SetProperty(ref _managerPhone, value);
            }
        }

        bool _applOutOfOrder;
        public bool ApplOutOfOrder
        {
            get
            {
                return _applOutOfOrder;
            }
            set
            {
                SetProperty(ref _applOutOfOrder, value);
            }
        }
    }

    /// <summary>
    /// Selectable additional-cost row with its own price and quantity. Both are decimal, so if a
    /// caller multiplies them, a Price of 12.50 times a Quantity of 1.5 gives 18.75.
    /// </summary>
    public class MoreAdditionaoCostEntry : BindableBase
    {        
        string _codeInLOV;
        public string CodeInLOV
        {
            get { return _codeInLOV; }
            set { SetProperty(ref _codeInLOV, value); }
        }

        bool _checked;
        public bool Checked
        {
            get { return _checked; }
            set { SetProperty(ref _checked, value); }
        }

        string _description;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        decimal _price;
        public decimal Price
        {
            get { return _price; }
            set { SetProperty(ref _price, value); }
        }

        decimal _quantity;
        public decimal Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value); }
        }
    }

    /// <summary>
    /// Repair material row holding the chosen MaterialMaster with an integer quantity, a discount
    /// and a final price, all stored as given; no property recomputes FinalPrice when Quantity or
    /// Discount changes.
    /// </summary>
    public class RepairMaterialEntry : BindableBase
    {
        bool _checked;
        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                SetProperty(ref _checked, value);
            }
        }

        MaterialMaster _materialMaster;
        public MaterialMaster MaterialMaster
        {
            get
            {
                return _materialMaster;
            }
            set
            {
                SetProperty(ref _materialMaster, value);
            }
        }

        int _quantity;
        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                SetProperty(ref _quantity, value);
            }
        }
        decimal _discount;
        public decimal Discount
        {
            get { return _discount; }
            set
            {
                SetProperty(ref _discount, value);
            }
        }
        decimal _finalPrice;
        public decimal FinalPrice
        {
            get { return _finalPrice; }
            set
            {
                SetProperty(ref _finalPrice, value);
            }
        }
    }

    /// <summary>
    /// Bindable repair totals. Net, VAT value, gross and rounded gross are independent fields, so
    /// the caller keeps them consistent; for example, net 100.00 plus VAT value 20.00 gives gross
    /// 120.00.
    /// </summary>
    public class RepairProposalInformation : BindableBase
    {
        decimal _totNet;
        public decimal TotNet
        {
            get
            {
                return _totNet;
            }
            set
            {
                SetProperty(ref _totNet, value);
            }
        }

        decimal _totGross;
        public decimal TotGross
        {
            get
            {
                return _totGross;
            }
            set
            {
                SetProperty(ref _totGross, value);
            }
        }
        /// <summary>
        /// Kept apart from TotGross so both the exact and the rounded gross can be shown; no
        /// rounding is applied here.
        /// </summary>
        decimal _totGrossRounded;
        public decimal TotGrossRounded
        {
            get
            {
                return _totGrossRounded;
            }
            set
            {
                SetProperty(ref _totGrossRounded, value);
            }
        }

        decimal _vatvalue;
        public decimal Vatvalue
        {
            get
            {
                return _vatvalue;
            }
            set
            {
                SetProperty(ref _vatvalue, value);
            }
        }
    }

    /// <summary>
    /// Plain repair totals with lower-case property names and no change notification. It mirrors
    /// RepairProposalInformation field by field, so values can be copied across one to one.
    /// </summary>
    public class TotalsRepairComputation
    {
        public decimal totNet { set; get; }
        public decimal vatvalue { set; get; }
        public decimal totGross { set; get; }
        public decimal totGrossRounded { set; get; }        
    }

    /// <summary>
    /// Plain exchange totals: sums per section, then net, VAT, gross, rounded gross and final
    /// gross. The two bool fields sit beside totalTwoMen and totalInstallDelivFromPricelist, and
    /// nothing here sets them.
    /// </summary>
    public class TotalsExchangeComputation
    {
        public decimal totalAppliancesWithoutInstallation { set; get; }
        public decimal totalServices { set; get; }
        public decimal totalAdditionalCost { set; get; }
        public decimal totalRecycleCostFromPriceList { set; get; }
        public decimal totalTwoMen { set; get; }        
        public bool totalTwoMenAlert { set; get; }        
        public decimal totalInstallDelivFromPricelist { set; get; }
        public bool totalInstallDelivFromPricelistAlert { set; get; }
        public decimal totalInstallDeliv { set; get; }
        public decimal totNet { set; get; }
        public decimal vatvalue { set; get; }
        public decimal totGross { set; get; }
        /// <summary>
        /// totGrossRounded and totGrossFinalPrice are separate, so a final price can differ from
        /// the rounded gross; no property derives one from the other.
        /// </summary>
        public decimal totGrossRounded { set; get; }
        public decimal totGrossFinalPrice { set; get; }
    }
}
