/*
 * Drives a service activity report for the "DE" master type with euro prices. Pick lists come from
 * LOVManager in LoadLOVs. They are filled with defaults by InitValues or with stored values from a
 * saved report by InitializeFromReport. CheckReport validates the entries and SaveReport writes
 * them back. Changes to the cost combos, work units and materials all feed ComputePrices, which
 * rebuilds the totals in ReportPrices. The shared _isComputePricesDisabled flag stops
 * recomputation while many fields are set in a row or while a computation is already running.
 * Fix-price mode zeroes work and material costs and lets the net or gross total be typed in
 * directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Model;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel;
using MOT.ViewModel.Report;
using MOT.ViewModel.Utility;
using EvveTra;
using EvveTra.Helpers;
using EvveTra.ViewModel.Utility;
using LordaTia.ViewModel.Task;

namespace LordaTia.ViewModel.Report
{
    /// <summary>
    /// Country-specific report view model on top of LordaTiaSARViewModel. Each ReadReportPageN has
    /// a matching SaveReportPageN and CheckReportPageN working on the same report categories and
    /// field names, so a field added on one side must be added on the other.
    /// </summary>
    public class LordaTiaSAR_DEViewModel : LordaTiaSARViewModel
    {
        /// <summary>
        /// Identifier returned by GetStackmark.
        /// </summary>
        public const string Stackmark = "LordaTiaSAR_DEViewModel";
        /// <summary>
        /// LOV type names passed together with MasterTypeLov to LOVManager.GetLov. Some also serve
        /// as report field names, such as LAYOUTTYPE, VEHICLECOST, ADDITIONALCOSTS and
        /// PREFILLEDWORKREPORT.
        /// </summary>
        public const string CONTRACTNRMASTER = "CONTRACTNR_MASTER";

        public const string LAYOUTTYPE = "LAYOUT_TYPE";


        /// <summary>
        /// Re-entrancy and batching guard. While it is true, both ComputePrices overloads return at
        /// once. It is set during report loading, during fix-price prefilling and during each
        /// computation, so setters that call ComputePrices do nothing until the caller clears it
        /// and recomputes once.
        /// </summary>
        private bool _isComputePricesDisabled;
        public const string BACODE = "BACODE";

        public const string TRAVELCOST = "TRIP_COST";
        public const string VEHICLECOST = "VEHICLE_COST";

        public const string SPECIALTRAVELCOST = "SPECIAL_TRAVEL";
        public const string REPAIR_UNITS = "REPAIR_UNITS";

        public const string ADDITIONALCOSTS = "ADDITIONAL_COST";
        public const string PREFILLEDWORKREPORT = "REPAIR_TEXT";
        public const string WORKUNIT_FLATRATE = "WTFR";

        /// <summary>
        /// One-based character positions in the fourth comma-separated field of the selected BA
        /// code's additional info. CheckDependency reads these to decide which appliance and
        /// contract fields are mandatory.
        /// </summary>
        protected const int DependencyPurchaseDate = 1;
        protected const int DependencySerialNumber = 2;
        protected const int DependencyContractNumber = 3;
        protected const int Dependency12NC = 4;
        protected const int DependencyAuthorizationNr = 5;

        public RelayCommand ChangeModelSerialCommand { get; private set; }
        public RelayCommand AddPrefilledWorkReportCommand { get; private set; }

        private ComboInfo _bACode;
        private bool _contractNrValid;
        private ComboInfo _contractNrType;
        private ComboInfo _layoutType;
        private bool _layoutTypeEnabled;
        private string _contractNr;
        private string _workReport;
        private ComboInfo _travelCost;
        private ComboInfo _vehicleCost;
        private ComboInfo _specialTravelCost;
        private int? _workUnits;
        private ComboInfo _repairUnits;
        /// <summary>
        /// One combo per distinct first character of the additional-cost LOV codes, sorted by that
        /// character. Each combo's Key is that character, and ReadReportPage3 uses it to route a
        /// stored code back to its combo.
        /// </summary>
        private List<WCMultipleComboInfo> _mapListAdditionalCosts;

        private ComboInfo _prefilledWorkReport;

        private string _authorizationNr;

        /// <summary>
        /// Layout code used whenever the layout combo is not enabled, or when the selected contract
        /// type has no additional info.
        /// </summary>
        private const string DefaultLayoutType = "SAR";

        /// <summary>
        /// Always false here, so the owner contact is never read, saved or checked by the page
        /// methods below.
        /// </summary>
        public override bool IsShowOwner => false;

        public bool IsAuthorizationNrMandatory => CheckDependency(DependencyAuthorizationNr, false);
        public bool IsPurchaseDateMandatory => CheckDependency(DependencyPurchaseDate, false);
        public bool IsSerialNumberMandatory => CheckDependency(DependencySerialNumber, false);
        public bool IsContractNrMandatory => CheckDependency(DependencyContractNumber, false);
        public bool IsModel12NCMandatory => CheckDependency(Dependency12NC, false);
        /// <summary>
        /// True when the selected contract type carries non-empty additional info. CheckReportPage1
        /// uses this to waive the purchase date.
        /// </summary>
        public bool IsContract => !ContractNrType.GetSelectedEntryAdditionalInfo().IsNullOrEmpty();
        public bool IsPurchaseDateEditable => true;

        /// <summary>
        /// Reads a single flag character from the selected BA code. With no selection, or on any
        /// failure, it returns defaultValue. Failures include a missing fourth field, a string
        /// shorter than pos, or null info. Example: additional info "x,y,z,10100" with pos 3 gives
        /// field "10100", character index 2 is '1', so the result is true. With pos 2 the character
        /// is '0', so the result is false.
        /// </summary>
        protected bool CheckDependency(int pos, bool defaultValue)
        {
            if (BACode.GetSelectedEntryCode() == null)
            {
                return defaultValue;
            }

            try
            {
                // The catch below turns an index out of range or a null reference into
                // defaultValue. A short or malformed flag field therefore makes the field optional
                // instead of failing.
                return BACode.GetSelectedEntryAdditionalInfo().Split(',')[3][pos - 1] == '1';
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public ComboInfo BACode
        {
            get => _bACode;
            set => SetProperty(ref _bACode, value);
        }

        public bool ContractNrValid
        {
            get => _contractNrValid;
            set => SetProperty(ref _contractNrValid, value);
        }

        public ComboInfo ContractNrType
        {
            get => _contractNrType;
            set => SetProperty(ref _contractNrType, value);
        }

        public ComboInfo LayoutType
        {
            get => _layoutType;
            private set => SetProperty(ref _layoutType, value);
        }

        public bool LayoutTypeEnabled
        {
            get => _layoutTypeEnabled;
            private set => SetProperty(ref _layoutTypeEnabled, value);
        }

        public bool LayoutTypeVisible { get; private set; }

        /// <summary>
        /// Setting the number re-runs validation and then tries to pick a contract type from its
        /// first three characters. A null value would make CheckContractTypePrefilling dereference
        /// null, which is why the constructor starts the field at string.Empty.
        /// </summary>
        public string ContractNr
        {
            get => _contractNr;
            set
            {
                SetProperty(ref _contractNr, value);
                // Validation runs before prefilling. When prefilling selects a type,
                // ContractNrType's UpdateSelectedEntryEvent, hooked in LoadLOVs, validates again
                // against that type.
                ContractNrValid = IsContractNrValid();
                CheckContractTypePrefilling();
            }
        }

        public string WorkReport
        {
            get => _workReport;
            set => SetProperty(ref _workReport, value);
        }

        public ComboInfo TravelCost
        {
            get => _travelCost;
            set => SetProperty(ref _travelCost, value);
        }

        public ComboInfo VehicleCost
        {
            get => _vehicleCost;
            set => SetProperty(ref _vehicleCost, value);
        }

        public ComboInfo SpecialTravelCost
        {
            get => _specialTravelCost;
            set => SetProperty(ref _specialTravelCost, value);
        }

        /// <summary>
        /// Every change recomputes the totals, because the work cost is WorkUnits times the flat
        /// work-unit value. Under _isComputePricesDisabled the recomputation is skipped.
        /// </summary>
        public int? WorkUnits
        {
            get => _workUnits;
            set
            {
                SetProperty(ref _workUnits, value);
                ComputePrices();
            }
        }

        public ComboInfo RepairUnits
        {
            get => _repairUnits;
            set => SetProperty(ref _repairUnits, value);
        }

        public List<WCMultipleComboInfo> MapListAdditionalCosts
        {
            get => _mapListAdditionalCosts;
            set => SetProperty(ref _mapListAdditionalCosts, value);
        }

        public ComboInfo PrefilledWorkReport
        {
            get => _prefilledWorkReport;
            set => SetProperty(ref _prefilledWorkReport, value);
        }

        /// <summary>
        /// IsAuthorizationNrMandatory is a computed property, so the view is told to re-read it
        /// explicitly.
        /// </summary>
        public string AuthorizationNr
        {
            get => _authorizationNr;
            set
            {
                SetProperty(ref _authorizationNr, value);
                OnPropertyChanged(nameof(IsAuthorizationNrMandatory));
            }
        }

        /// <summary>
        /// MasterTypeLov is the first key of every LOV lookup in this class. Country is "DE".
        /// </summary>
        public override string MasterTypeLov => "SAR_DE";
        public override string Country => "DE";

        /// <summary>
        /// Fix-price report types are offered only when the stored parameter is exactly the string
        /// "1". Any other value, including a missing one, disables them.
        /// </summary>
        public override bool IsFixPriceLogicEnabled => "1".Equals(ParametersStorage.Instance.Get("DE_FIXEDPRICE_ACTIVE"));


        /// <summary>
        /// The base constructor runs first. CombosActions then dereferences RepairUnits,
        /// TravelCost, VehicleCost, SpecialTravelCost and MapListAdditionalCosts, so those must
        /// already exist when this body runs.
        /// </summary>
        public LordaTiaSAR_DEViewModel(ReportContext context) : base(context)
        {
            ChangeModelSerialCommand = new RelayCommand(OnChangeModelSerial);
            AddPrefilledWorkReportCommand = new RelayCommand(OnAddPrefilledWorkReport);
            // Handlers attach to the combo instances present now. A combo later replaced by a new
            // instance would carry no handler.
            CombosActions();
            _sarCurrency = "EUR";
            _sarCurrencySimbol = "€";
            // The custom layout combo is shown only for users holding this grant. The grant check
            // defaults to false.
            LayoutTypeVisible =
                LordaTia.Model.WCUserGrantsSE.hasGrant("MonoMOT.CUSTOM_SAR_LAYOUT_ENABLED", false);
            // Overwrites the field without raising change notification or validation. This leaves
            // ContractNr non-null before any Length access.
            _contractNr = string.Empty;
        }

        protected override bool sarNeedCheckSerialNrAgainstDates()
        {
            return true;
        }


        /// <summary>
        /// Switches the cost pickers to their zero-priced entries and recomputes once at the end.
        /// The guard stops each intermediate selection, and the WorkUnits setter, from triggering
        /// their own recomputation.
        /// </summary>
        protected override void ActivatePrefillingFixPrice()
        {
            base.ActivatePrefillingFixPrice();
            this._isComputePricesDisabled = true;
            // Each combo needs at least one entry whose additional info parses to 0 with invariant
            // culture. Otherwise LINQ First throws InvalidOperationException. A non-numeric
            // additional info throws from Convert.ToDecimal.
            TravelCost.SelectedEntry = this.TravelCost.ListLOV
                .First(x => System.Convert.ToDecimal(x.Additionalinfo, System.Globalization.CultureInfo.InvariantCulture) == 0)
                .Code;
            VehicleCost.SelectedEntry = this.VehicleCost.ListLOV
                .First(x => System.Convert.ToDecimal(x.Additionalinfo, System.Globalization.CultureInfo.InvariantCulture) == 0)
                .Code;
            SpecialTravelCost.SelectedEntry = this.SpecialTravelCost.ListLOV
                .First(x => System.Convert.ToDecimal(x.Additionalinfo, System.Globalization.CultureInfo.InvariantCulture) == 0)
                .Code;
            // Goes through the property, but its ComputePrices call returns early because the
            // guard is still set.
            WorkUnits = 0;
            foreach (var ammount in MapListAdditionalCosts)
            {
                ammount.SelectedEntry = ammount.ListLOV
                    .First(x => System.Convert.ToDecimal(x.Additionalinfo, System.Globalization.CultureInfo.InvariantCulture) == 0).Code;
            }

            // Clearing the guard before the call is required. Otherwise this final ComputePrices
            // would also return without doing anything.
            this._isComputePricesDisabled = false;
            ComputePrices();
        }

        /// <summary>
        /// Wires the cost combos to the price computation. Any change of travel, vehicle, special
        /// travel or an additional-cost selection recomputes totals. A repair-unit change first
        /// derives WorkUnits from the chosen entry.
        /// </summary>
        private void CombosActions()
        {
            RepairUnits.UpdateSelectedEntryEvent += entry =>
            {
                // An empty selection is ignored, so clearing the combo keeps the current
                // WorkUnits.
                if ("".Equals(RepairUnits.SelectedEntry))
                {
                    return;
                }

                var valueUnit = _repairUnits.ListLOV.Find(le => le.Code == RepairUnits.SelectedEntry);
                if (valueUnit == null)
                {
                    EvviRel.AppBase.Log.Logger.error("unexpected null searchin in RepairUnits LOV");
                    WorkUnits = 0;
                }
                else
                {
                    // In fix-price mode the units are forced to 0. Otherwise the entry's
                    // additional info is the unit count, for example "6" gives WorkUnits 6. The
                    // WorkUnits setter already recomputes, so the explicit call below computes a
                    // second time.
                    WorkUnits = FIX_PRICE.Equals(IsFixPriceLogic)
                        ? 0
                        : System.Convert.ToInt32(valueUnit.Additionalinfo, CultureInfo.InvariantCulture);
                }

                ComputePrices();
            };

            TravelCost.UpdateSelectedEntryEvent += _ => ComputePrices();
            VehicleCost.UpdateSelectedEntryEvent += _ => ComputePrices();
            SpecialTravelCost.UpdateSelectedEntryEvent += _ => ComputePrices();
            // Only the combos in the list at this moment get handlers. The list is built once by
            // ComputeListsAdditionalCosts.
            foreach (var cost in MapListAdditionalCosts)
            {
                cost.UpdateSelectedEntryEvent += _ => ComputePrices();
            }
        }

        /// <summary>
        /// Appends the text of the selected prefilled entry to WorkReport on a new line. Example:
        /// WorkReport "Checked pump" plus entry text "Replaced seal" gives "Checked pump\nReplaced
        /// seal". A null WorkReport concatenates as empty, giving "\nReplaced seal".
        /// </summary>
        private void OnAddPrefilledWorkReport(object userdata)
        {
            if (PrefilledWorkReport.SelectedEntry != null)
            {
                WorkReport = WorkReport + "\n" + PrefilledWorkReport.ListLOV.Find(le => le.Code == PrefilledWorkReport.SelectedEntry).Text;
            }
        }

        /// <summary>
        /// Opens the model/serial change page as a dialog. The sub view model receives the current
        /// task and the base class's OnChangeModelSerialCompleteDoRefresh as its completion
        /// callback. The WebViewHandler binds the page to that sub model.
        /// </summary>
        private void OnChangeModelSerial(object userData)
        {
            LordaTiaChangeModelAndSerialViewModel subModel = new LordaTiaChangeModelAndSerialViewModel(WCSeTask, null, OnChangeModelSerialCompleteDoRefresh);
            WebViewHandler handler = new WebViewHandler(subModel);
            var cad = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(
                "/task/ChangeApplianceModelAndSerial.html",
                subModel,
                handler), subModel);
            XApplication.Instance.NavigateToDialog(cad, subModel);
        }

        public override string GetStackmark()
        {
            return Stackmark;
        }

        /// <summary>
        /// Auto-selects a contract type from the contract number. This happens only when no type is
        /// selected yet and the number is exactly three characters long. The first LOV entry whose
        /// third additional-info field starts with those three characters wins.
        /// </summary>
        private void CheckContractTypePrefilling()
        {
            if (!string.IsNullOrEmpty(ContractNrType.SelectedEntry))
            {
                // already prefilled or set
                return;
            }

            // Requires a non-null ContractNr. Longer or shorter numbers never prefill, so the
            // match only happens while the first three characters are being typed.
            if (ContractNr.Length != 3)
            {
                return;
            }

            MLOVEntry match = null;
            int idx = 0;
            // The loop stops at the first match. Setting match makes the while condition false, so
            // the continue leaves the loop without advancing idx. Each entry's additional info
            // must have at least three comma-separated fields, or the Split index throws.
            while (match == null && idx < ContractNrType.ListLOV.Count)
            {
                var check = ContractNrType.ListLOV[idx];
                var checkCode = check.Additionalinfo.Split(',')[2];
                if (checkCode.Length >= 3 && checkCode.Substring(0, 3) == ContractNr.Substring(0, 3))
                {
                    match = check;
                    continue;
                }

                idx++;
            }

            if (match != null)
            {
                // InitSelectedEntry is followed by a manual notification so the view refreshes the
                // type combo.
                ContractNrType.InitSelectedEntry(match.Code);
                OnPropertyChanged("ContractNrType");
            }
        }

        /// <summary>
        /// Loads a saved report with price computation suppressed, so the many setters and combo
        /// events fired while reading do not recompute half-loaded data. Afterwards it recomputes
        /// once, except in fix-price mode. There the stored totals read by ReadReportPage6 must
        /// survive, because ComputePrices would rebuild them from zeroed work and material costs.
        /// </summary>
        protected override void InitializeFromReport(MReport report)
        {
            this._isComputePricesDisabled = true;
            ReadReportPage1(report);
            ReadReportPage2(report);
            ReadReportPage3(report);
            ReadReportPage4(report);
            ReadReportPage5(report);
            ReadReportPage6(report);
            this._isComputePricesDisabled = false;
            if (!FIX_PRICE.Equals(IsFixPriceLogic))
            {
                ComputePrices();
            }
        }

        private void ReadReportPage1(MReport r)
        {
            ReportType.InitSelectedEntry(
                PullEntryValue(r, "SAR_CAT", REPORT_TYPE, null, ""));
            BACode.InitSelectedEntry(
                PullEntryValue(r, "-", "BACODE_LOV", null, ""));
            // Setting ContractNr runs validation and prefilling with the type combo still empty;
            // the stored contract type is applied right after.
            ContractNr = PullEntryValue(r, "-", "CONTRACT_NR", null, "");
            string contractTypeText = PullEntryValue(r, "-", "CONTRACT_TYPE", null, "");
            // The contract type is stored as display text. It is mapped back to the code of the
            // first entry with that text. If no entry matches, the stored text itself is used as
            // the code.
            ContractNrType.InitSelectedEntry(
                ContractNrType.ListLOV.Find(le => le.Text == contractTypeText)?.Code ?? contractTypeText);
            LayoutType.InitSelectedEntry(PullEntryValue(r, "SAR_CAT", LAYOUTTYPE, null, ""));
            // The stored flag is compared with "True" ignoring case. Any other or missing value
            // means false.
            SendPdfViaEmail = string.Equals(PullEntryValue(r, "-", "SEND_PDF_VIA_EMAIL", null, ""),
                bool.TrueString, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Each contact block is loaded only when its LAST_NAME entry exists. The null default
        /// distinguishes an absent entry from an empty one.
        /// </summary>
        private void ReadReportPage2(MReport r)
        {
            if (PullEntryValue(r, "BILL_ADDR", "LAST_NAME", null, null) != null)
            {
                var createOrUpdateFlag = PullEntryValue(r, "BILL_ADDR", "INSERT_CHANGE", null, "");

                // An empty INSERT_CHANGE means the stored contact was not editable, and the choice
                // falls back to "U". SaveReportPage2 writes an empty flag for non-editable panels,
                // so a save/load round trip keeps the editable state.
                InvoiceContactPanel.Editable = !string.IsNullOrEmpty(createOrUpdateFlag);
                InvoiceContactPanel.InsertUpdateChoice = InvoiceContactPanel.Editable ? createOrUpdateFlag : "U";
                InvoiceContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(r, "BILL_ADDR", "FIRST_NAME", null, "");
                InvoiceContactPanel.Contact.ContactInformation.LastName = PullEntryValue(r, "BILL_ADDR", "LAST_NAME", null, "");
                InvoiceContactPanel.Contact.ContactInformation.Street = PullEntryValue(r, "BILL_ADDR", "STREET", null, "");
                InvoiceContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(r, "BILL_ADDR", "HOUSENR", null, "");
                InvoiceContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(r, "BILL_ADDR", "ZIP", null, "");
                InvoiceContactPanel.Contact.ContactInformation.City = PullEntryValue(r, "BILL_ADDR", "CITY", null, "");
                InvoiceContactPanel.Contact.ContactInformation.Phone = PullEntryValue(r, "BILL_ADDR", "PHONE", null, "");
                InvoiceContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(r, "BILL_ADDR", "PHONE2", null, "");
                InvoiceContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(r, "BILL_ADDR", "PHONE3", null, "");
                InvoiceContactPanel.Contact.ContactInformation.Email = PullEntryValue(r, "BILL_ADDR", "EMAIL", null, "");
                InvoiceContactPanel.Contact.Reference = PullEntryValue(r, "BILL_ADDR", "CONTACTNR", null, "");
            }

            if (PullEntryValue(r, "CUST_ADDR", "LAST_NAME", null, null) != null)
            {
                var createOrUpdateFlag = PullEntryValue(r, "CUST_ADDR", "INSERT_CHANGE", null, "");

                CustomerContactPanel.Editable = !string.IsNullOrEmpty(createOrUpdateFlag);
                CustomerContactPanel.InsertUpdateChoice = CustomerContactPanel.Editable ? createOrUpdateFlag : "U";
                CustomerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(r, "CUST_ADDR", "FIRST_NAME", null, "");
                CustomerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(r, "CUST_ADDR", "LAST_NAME", null, "");
                CustomerContactPanel.Contact.ContactInformation.Street = PullEntryValue(r, "CUST_ADDR", "STREET", null, "");
                CustomerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(r, "CUST_ADDR", "HOUSENR", null, "");
                CustomerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(r, "CUST_ADDR", "ZIP", null, "");
                CustomerContactPanel.Contact.ContactInformation.City = PullEntryValue(r, "CUST_ADDR", "CITY", null, "");
                CustomerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(r, "CUST_ADDR", "PHONE", null, "");
                CustomerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(r, "CUST_ADDR", "PHONE2", null, "");
                CustomerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(r, "CUST_ADDR", "PHONE3", null, "");
                CustomerContactPanel.Contact.ContactInformation.Email = PullEntryValue(r, "CUST_ADDR", "EMAIL", null, "");
                CustomerContactPanel.Contact.Reference = PullEntryValue(r, "CUST_ADDR", "CONTACTNR", null, "");
            }

            // IsShowOwner is false in this class, so this block is skipped.
            if (IsShowOwner)
            {
                if (PullEntryValue(r, "OWNER_ADDR", "LAST_NAME", null, null) != null)
                {
                    var createOrUpdateFlag = PullEntryValue(r, "OWNER_ADDR", "INSERT_CHANGE", null, "");

                    OwnerContactPanel.Editable = !string.IsNullOrEmpty(createOrUpdateFlag);
                    OwnerContactPanel.InsertUpdateChoice = OwnerContactPanel.Editable ? createOrUpdateFlag : "U";
                    OwnerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(r, "OWNER_ADDR", "FIRST_NAME", null, "");
                    OwnerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(r, "OWNER_ADDR", "LAST_NAME", null, "");
                    OwnerContactPanel.Contact.ContactInformation.Street = PullEntryValue(r, "OWNER_ADDR", "STREET", null, "");
                    OwnerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(r, "OWNER_ADDR", "HOUSENR", null, "");
                    OwnerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(r, "OWNER_ADDR", "ZIP", null, "");
                    OwnerContactPanel.Contact.ContactInformation.City = PullEntryValue(r, "OWNER_ADDR", "CITY", null, "");
                    OwnerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(r, "OWNER_ADDR", "PHONE", null, "");
                    OwnerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(r, "OWNER_ADDR", "PHONE2", null, "");
                    OwnerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(r, "OWNER_ADDR", "PHONE3", null, "");
                    OwnerContactPanel.Contact.ContactInformation.Email = PullEntryValue(r, "OWNER_ADDR", "EMAIL", null, "");
                    OwnerContactPanel.Contact.Reference = PullEntryValue(r, "OWNER_ADDR", "CONTACTNR", null, "");
                }
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so no property-change or recomputation runs here.
        /// Missing entries fall back to the current selection, which keeps any defaults already
        /// chosen.
        /// </summary>
        private void ReadReportPage3(MReport r)
        {
            _travelCost.InitSelectedEntry(PullEntryValue(r, "COSTS_CAT", "TRAVEL_TOTAL_CODE", null, _travelCost.SelectedEntry));
            _vehicleCost.InitSelectedEntry(PullEntryValue(r, "COSTS_CAT", "VEHICLE_COST_CODE", null, _vehicleCost.SelectedEntry));
            _specialTravelCost.InitSelectedEntry(PullEntryValue(r, "COSTS_CAT", "SPECIALTRAVEL_TOTAL_CODE", null, _specialTravelCost.SelectedEntry));
            string repairUnit = PullEntryValue(r, "COSTS_CAT", "REPAIR_UNITS_CODE", null, "");
            if (repairUnit != null)
            {
                _repairUnits.InitSelectedEntry(repairUnit);
            }

            // Stored work units are applied only when _workUnits already has a value. The current
            // value then serves as the default if the entry is missing.
            if (_workUnits != null)
            {
                _workUnits = Convert.ToInt32(PullEntryValue(r, "COSTS_CAT", "WORK_UNITS", null, _workUnits.Value.ToString(CultureInfo.InvariantCulture)),
                    CultureInfo.InvariantCulture);
            }

            // Reads one stored additional-cost code per combo position, matching the position
            // numbers written by SaveReportPage3. The code's first character selects the combo by
            // Key. For example, a code "T2" goes to the combo keyed "T". A code whose key has no
            // combo is skipped.
            for (int position = 0; position < MapListAdditionalCosts.Count; position++)
            {
                string additionalCostCode = PullEntryValue(r, "COSTS_CAT", "ADDITIONAL_COST_CODE", position, "");
                if (additionalCostCode.Length > 0)
                {
                    var itemCost = MapListAdditionalCosts.Find(elem => elem.Key == additionalCostCode.Substring(0, 1));
                    itemCost?.InitSelectedEntry(additionalCostCode);
                }
            }
        }

        /// <summary>
        /// Rebuilds the material lines from the SPARE_PART entries, one line per MATERIALNR entry,
        /// and collects the other fields by that entry's sequence. Afterwards it realigns them with
        /// the consumed materials in storage and updates prices from the preventive data.
        /// </summary>
        private void ReadReportPage4(MReport r)
        {
            // The query is lazy and runs inside AddRange. Every row's quantity, prices and
            // discount go through int.Parse and decimal.Parse before the where filter, so an empty
            // or malformed number throws. The stored discount is an amount and becomes a
            // percentage here: net 50.00 with discount 5.00 gives 10. A zero net price gives 0 and
            // avoids division by zero. Dummy materials are matched by material key and GUID
            // (Cat3), others by key only. A row is kept if the template closes the task or the
            // material appears in the previous or current usage.
            var taskMaterialsList =
                from entrySpareKey in r.Entries.Where(entry => entry.Category == "SPARE_PART" && entry.Fieldname == "MATERIALNR")
                let entrySpareDiscount = PullEntryValue(r, "SPARE_PART", "DISCOUNT", entrySpareKey.Sequence, "")
                let entrySparePriceNoDiscount = PullEntryValue(r, "SPARE_PART", "UNIT_PRICE_NO_DISCOUNT", entrySpareKey.Sequence, "")
                let entrySparePrice = PullEntryValue(r, "SPARE_PART", "UNIT_PRICE", entrySpareKey.Sequence, "")
                let entrySpareMatNumber = PullEntryValue(r, "SPARE_PART", "MATERIALNR", entrySpareKey.Sequence, "")
                let entrySpareQuantity = PullEntryValue(r, "SPARE_PART", "QUANTITY", entrySpareKey.Sequence, "")
                let entrySpareIsCurrentVisit = PullEntryValue(r, "SPARE_PART", "IN_LAST_VISIT", entrySpareKey.Sequence, "")
                let entrySpareGuid = PullEntryValue(r, "SPARE_PART", "USED_GUID", entrySpareKey.Sequence, "")
                let entrySpareDescription = PullEntryValue(r, "SPARE_PART", "MATERIALDESC", entrySpareKey.Sequence, "")
                let isCurrentUsage = !string.IsNullOrEmpty(entrySpareIsCurrentVisit) && bool.Parse(entrySpareIsCurrentVisit)
                let qty = int.Parse(entrySpareQuantity, CultureInfo.InvariantCulture)
                let unitPrice = decimal.Parse(entrySparePrice, CultureInfo.InvariantCulture)
                let unitNetPriceNoDiscount = decimal.Parse(entrySparePriceNoDiscount, CultureInfo.InvariantCulture)
                let discountPrice = decimal.Parse(entrySpareDiscount, CultureInfo.InvariantCulture)
                let isDummy = EvveTra.Helpers.EvveTraMaterialHelper.IsDummyMaterial(entrySpareMatNumber)
                let newMat = new SARMaterial
                {
                    IsDummy = isDummy,
                    CurrentVisit = isCurrentUsage,
                    MaterialKey = entrySpareMatNumber,
                    Description = entrySpareDescription,
                    Quantity = qty,
                    Guid = entrySpareGuid,
                    UnitNetPrice = unitNetPriceNoDiscount,
                    UnitDiscountPercentage = unitNetPriceNoDiscount == decimal.Zero
                        ? decimal.Zero
                        : discountPrice / unitNetPriceNoDiscount * 100
                }
                let usedMaterialPreviosVisit = isDummy
                    ? Task.UsedMaterials.Find(m => m.MaterialKey == entrySpareMatNumber && m.Cat3 == entrySpareGuid)
                    : Task.UsedMaterials.Find(m => m.MaterialKey == entrySpareMatNumber)
                let usedMaterialsForTask = MOT.Storage.TaskMaterialsStorage.Instance.GetUsedMaterialsForTask(Task.Id)
                let usedMaterialInThisVisit = isDummy
                    ? usedMaterialsForTask.Find(m => m.MaterialMaster.MaterialKey == entrySpareMatNumber && m.Cat3 == entrySpareGuid)
                    : usedMaterialsForTask.Find(m => m.MaterialMaster.MaterialKey == entrySpareMatNumber)
                where ReportTemplate.DestinationStatus == TaskStatus.Closed.ToInt() || usedMaterialInThisVisit != null || usedMaterialPreviosVisit != null
                select newMat;

            TaskMaterialsList.AddRange(taskMaterialsList);
            // Runs only after AddRange, so the realignment sees the freshly read lines.
            RealignMaterialsToStorageForConsumed(false);
            UpdateMaterialPricesFromPreventive(r);
        }

        /// <summary>
        /// Work report, SIRIAS codes, repair text and the appliance-confirmation flag.
        /// </summary>
        private void ReadReportPage5(MReport report)
        {
            WorkReport = PullEntryValue(report, "-", "WORK_REPORT", null, "");
            string repairCode = PullEntryValue(report, "-", "REPAIR_CODE", null, "");
            if (repairCode != null)
            {
                // Only repair codes of length 9 or 7 are split into component, defect and
                // reclamation codes by the base helpers. Any other length leaves those combos
                // unchanged.
                if (repairCode.Length == 9 || repairCode.Length == 7)
                {
                    SiriasComponentCode.InitSelectedEntry(GetSiriasComponentCodeFromRepairCode(repairCode));
                    SiriasDefectCode.InitSelectedEntry(GetSiriasDefectCodeFromRepairCode(repairCode));
                    SiriasReclamationCode.InitSelectedEntry(GetSiriasReclamationCodeCodeFromRepairCode(repairCode));
                }
            }

            // The repair text is stored under the PREFILLEDWORKREPORT field name.
            RepairText = PullEntryValue(report, "-", PREFILLEDWORKREPORT, null, "");
            ApplianceInfoConfirmed = string.Equals(PullEntryValue(report, "-", "APPLIANCEINFOCONFIRMED", null, ""),
                bool.TrueString, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Restores the stored totals as they were saved. In fix-price mode these are the final
        /// figures, because InitializeFromReport then skips ComputePrices.
        /// </summary>
        private void ReadReportPage6(MReport r)
        {
            ReportPrices.TotalNetPrice = ComputingUtility.reportConvertDecimalValue(PullEntryValue(r, "COSTS_CAT", "BRUTTO", null, ""));
            ReportPrices.TotalAdditionalDiscount = ComputingUtility.reportConvertDecimalValue(PullEntryValue(r, "COSTS_CAT", "DISCOUNT", null, ""));
            ReportPrices.TotalMaterialDiscountNetto = ComputingUtility.reportConvertDecimalValue(PullEntryValue(r, "COSTS_CAT", "MATERIAL_DISCOUNT", null, ""));
            ReportPrices.TotalWithDiscountAndNetto = ComputingUtility.reportConvertDecimalValue(PullEntryValue(r, "COSTS_CAT", "EXCL", null, ""));
            ReportPrices.TotalWithDiscountAndGross = ComputingUtility.reportConvertDecimalValue(PullEntryValue(r, "COSTS_CAT", "INCL", null, ""));
            ReportPrices.TotalVATValue = ComputingUtility.reportConvertDecimalValue(PullEntryValue(r, "COSTS_CAT", VAT, null, ""));
            // Goes through the setter so the view re-reads IsAuthorizationNrMandatory.
            AuthorizationNr = PullEntryValue(r, "-", "AUTHORIZATION_NR", null, "");
            PaymentMethod.InitSelectedEntry(PullEntryValue(r, "CASH_BOOK_CAT", PAYMENT_METHOD, 0, ""));
        }


        /// <summary>
        /// Rewrites the report from scratch on every save. The entry list is created or emptied
        /// first, so no stale entry from an earlier save survives. Nothing is saved when there is
        /// no report.
        /// </summary>
        protected override void SaveReport()
        {
            if (TaskReport == null)
            {
                return;
            }

            if (TaskReport.Entries == null)
            {
                TaskReport.Entries = new List<MReportEntry>();
            }
            else
            {
                TaskReport.Entries.Clear();
            }

            // Page order only affects entry order, since each page pushes its own fields.
            SaveReportPage1();
            SaveReportPage2();
            SaveReportPage3();
            SaveReportPage4();
            SaveReportPage5();
            SaveReportPage6();
        }

        /// <summary>
        /// Header fields, including the fix-price marker and the PDF-emailing fields.
        /// </summary>
        protected virtual void SaveReportPage1()
        {
            // With no vanstock loaded, the entry is pushed with a null value.
            PushEntryValue(TaskReport, "-", "USED_VANSTOCK", VanstockManager.Instance.Vanstock == null ? null : VanstockManager.Instance.Vanstock.LicensePlateNr);
            PushEntryValue(TaskReport, "SAR_CAT", REPORT_TYPE, ReportType.GetSelectedEntryCode());
            PushEntryValue(TaskReport, "-", "BACODE_LOV", BACode.GetSelectedEntryCode());
            PushEntryValue(TaskReport, "-", "CONTRACT_NR", ContractNr);
            // Stored as display text. ReadReportPage1 maps the text back to a code.
            PushEntryValue(TaskReport, "-", "CONTRACT_TYPE", ContractNrType.GetSelectedEntryText());
            PushEntryValue(TaskReport, "SAR_CAT", LAYOUTTYPE, LayoutType.GetSelectedEntryCode());
            PushEntryValue(TaskReport, "-", "APPLIANCEINFOCONFIRMED", ApplianceInfoConfirmed.ToString());
            // The fix-price marker is written only for non-preventive reports.
            if (!IsPreventiveSAR)
            {
                PushEntryValue(TaskReport, "-", FIX_PRICE, IsFixPriceLogic);
            }

            // When emailing is not offered, the flags are forced to false and the address to
            // empty, whatever SendPdfViaEmail holds. IS_ALREADY_SENT_PDF_VIA_EMAIL is false on
            // both paths.
            if (!ShowEmailingPDF)
            {
                PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", false.ToString());
                PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", false.ToString());
                PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", "");
                return;
            }

            PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", SendPdfViaEmail.ToString());
            PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", false.ToString());
            PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", CustomerContactPanel.Contact.ContactInformation.Email);
        }

        /// <summary>
        /// After the base defaults, emailing is pre-enabled only when it is offered and an address
        /// is present.
        /// </summary>
        protected override void FillDefaultReportEntries(MReport report)
        {
            base.FillDefaultReportEntries(report);
            SendPdfViaEmail = ShowEmailingPDF && !SendPdfViaEmailAddress.IsNullOrEmpty();
        }

        /// <summary>
        /// Only visible contact sections are written. INSERT_CHANGE is empty for non-editable
        /// panels, which ReadReportPage2 reads back as non-editable with choice "U".
        /// </summary>
        private void SaveReportPage2()
        {
            if (IsShowInvoice)
            {
                PushEntryValue(TaskReport, "BILL_ADDR", "FIRST_NAME", InvoiceContactPanel.Contact.ContactInformation.FirstName);
                PushEntryValue(TaskReport, "BILL_ADDR", "LAST_NAME", InvoiceContactPanel.Contact.ContactInformation.LastName);
                PushEntryValue(TaskReport, "BILL_ADDR", "STREET", InvoiceContactPanel.Contact.ContactInformation.Street);
                PushEntryValue(TaskReport, "BILL_ADDR", "HOUSENR", InvoiceContactPanel.Contact.ContactInformation.HouseNr);
                PushEntryValue(TaskReport, "BILL_ADDR", "ZIP", InvoiceContactPanel.Contact.ContactInformation.Zipcode);
                PushEntryValue(TaskReport, "BILL_ADDR", "CITY", InvoiceContactPanel.Contact.ContactInformation.City);
                PushEntryValue(TaskReport, "BILL_ADDR", "PHONE", InvoiceContactPanel.Contact.ContactInformation.Phone);
                PushEntryValue(TaskReport, "BILL_ADDR", "PHONE2", InvoiceContactPanel.Contact.ContactInformation.Phone2);
                PushEntryValue(TaskReport, "BILL_ADDR", "PHONE3", InvoiceContactPanel.Contact.ContactInformation.Phone3);
                PushEntryValue(TaskReport, "BILL_ADDR", "EMAIL", InvoiceContactPanel.Contact.ContactInformation.Email);
                PushEntryValue(TaskReport, "BILL_ADDR", "CONTACTNR", InvoiceContactPanel.Contact.Reference);
                PushEntryValue(TaskReport, "BILL_ADDR", "INSERT_CHANGE", InvoiceContactPanel.Editable ? InvoiceContactPanel.InsertUpdateChoice : "");
            }

            if (IsShowCustomer)
            {
                PushEntryValue(TaskReport, "CUST_ADDR", "FIRST_NAME", CustomerContactPanel.Contact.ContactInformation.FirstName);
                PushEntryValue(TaskReport, "CUST_ADDR", "LAST_NAME", CustomerContactPanel.Contact.ContactInformation.LastName);
                PushEntryValue(TaskReport, "CUST_ADDR", "STREET", CustomerContactPanel.Contact.ContactInformation.Street);
                PushEntryValue(TaskReport, "CUST_ADDR", "HOUSENR", CustomerContactPanel.Contact.ContactInformation.HouseNr);
                PushEntryValue(TaskReport, "CUST_ADDR", "ZIP", CustomerContactPanel.Contact.ContactInformation.Zipcode);
                PushEntryValue(TaskReport, "CUST_ADDR", "CITY", CustomerContactPanel.Contact.ContactInformation.City);
                PushEntryValue(TaskReport, "CUST_ADDR", "PHONE", CustomerContactPanel.Contact.ContactInformation.Phone);
                PushEntryValue(TaskReport, "CUST_ADDR", "PHONE2", CustomerContactPanel.Contact.ContactInformation.Phone2);
                PushEntryValue(TaskReport, "CUST_ADDR", "PHONE3", CustomerContactPanel.Contact.ContactInformation.Phone3);
                PushEntryValue(TaskReport, "CUST_ADDR", "EMAIL", CustomerContactPanel.Contact.ContactInformation.Email);
                PushEntryValue(TaskReport, "CUST_ADDR", "CONTACTNR", CustomerContactPanel.Contact.Reference);
                PushEntryValue(TaskReport, "CUST_ADDR", "INSERT_CHANGE", CustomerContactPanel.Editable ? CustomerContactPanel.InsertUpdateChoice : "");
            }

            if (IsShowOwner)
            {
                PushEntryValue(TaskReport, "OWNER_ADDR", "FIRST_NAME", OwnerContactPanel.Contact.ContactInformation.FirstName);
                PushEntryValue(TaskReport, "OWNER_ADDR", "LAST_NAME", OwnerContactPanel.Contact.ContactInformation.LastName);
                PushEntryValue(TaskReport, "OWNER_ADDR", "STREET", OwnerContactPanel.Contact.ContactInformation.Street);
                PushEntryValue(TaskReport, "OWNER_ADDR", "HOUSENR", OwnerContactPanel.Contact.ContactInformation.HouseNr);
                PushEntryValue(TaskReport, "OWNER_ADDR", "ZIP", OwnerContactPanel.Contact.ContactInformation.Zipcode);
                PushEntryValue(TaskReport, "OWNER_ADDR", "CITY", OwnerContactPanel.Contact.ContactInformation.City);
                PushEntryValue(TaskReport, "OWNER_ADDR", "PHONE", OwnerContactPanel.Contact.ContactInformation.Phone);
                PushEntryValue(TaskReport, "OWNER_ADDR", "PHONE2", OwnerContactPanel.Contact.ContactInformation.Phone2);
                PushEntryValue(TaskReport, "OWNER_ADDR", "PHONE3", OwnerContactPanel.Contact.ContactInformation.Phone3);
                PushEntryValue(TaskReport, "OWNER_ADDR", "EMAIL", OwnerContactPanel.Contact.ContactInformation.Email);
                PushEntryValue(TaskReport, "OWNER_ADDR", "CONTACTNR", OwnerContactPanel.Contact.Reference);
                PushEntryValue(TaskReport, "OWNER_ADDR", "INSERT_CHANGE", OwnerContactPanel.Editable ? OwnerContactPanel.InsertUpdateChoice : "");
            }
        }

        /// <summary>
        /// Each cost is saved as a price, taken from the entry's additional info, plus the entry
        /// code. ReadReportPage3 restores the selection from the code.
        /// </summary>
        private void SaveReportPage3()
        {
            PushEntryValue(TaskReport, "COSTS_CAT", "TRAVEL_TOTAL_PRICE", _travelCost.GetSelectedEntryAdditionalInfo());
            PushEntryValue(TaskReport, "COSTS_CAT", "TRAVEL_TOTAL_CODE", _travelCost.GetSelectedEntryCode());
            PushEntryValue(TaskReport, "COSTS_CAT", VEHICLECOST, _vehicleCost.GetSelectedEntryAdditionalInfo());
            PushEntryValue(TaskReport, "COSTS_CAT", "VEHICLE_COST_CODE", _vehicleCost.GetSelectedEntryCode());
            PushEntryValue(TaskReport, "COSTS_CAT", "SPECIALTRAVEL_TOTAL_PRICE", _specialTravelCost.GetSelectedEntryAdditionalInfo());
            PushEntryValue(TaskReport, "COSTS_CAT", "SPECIALTRAVEL_TOTAL_CODE", _specialTravelCost.GetSelectedEntryCode());
            // Recomputed from WorkUnits and the flat value, or 0 in fix-price mode.
            PushEntryValue(TaskReport, "COSTS_CAT", "WORK_TOTAL_PRICE", GetWorkCost().ToString(CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", "REPAIR_UNITS_CODE", _repairUnits.GetSelectedEntryCode());
            // Nullable.Value throws InvalidOperationException when WorkUnits is null.
            // CheckReportPage3 rejects that case before a checked save.
            PushEntryValue(TaskReport, "COSTS_CAT", "WORK_UNITS", _workUnits.Value.ToString(CultureInfo.InvariantCulture));
            decimal totalAdditionalCostsNet = 0;
            int position = 0;
            // For each combo, position n gets type text, rounded amount and code. The sum of all
            // raw amounts is written at the end.
            foreach (var combo in MapListAdditionalCosts)
            {
                var costEntryCombo = combo.ListLOV.Find(le => le.Code == combo.SelectedEntry);
                // The selected entry is looked up by code. Its additional info is converted with
                // invariant culture and added to the total before rounding.
                totalAdditionalCostsNet += Convert.ToDecimal(costEntryCombo.Additionalinfo, CultureInfo.InvariantCulture);
                PushEntryValue(TaskReport, "COSTS_CAT", "ADDITIONAL_COST_TYPE", costEntryCombo.Text, position);
                string value = "";
                // The amount is rounded with DoApproximation and formatted "0.00". If the
                // conversion fails, the raw additional info is stored instead.
                try
                {
                    value = ComputingUtility.DoApproximation(Convert.ToDecimal(costEntryCombo.Additionalinfo, CultureInfo.InvariantCulture))
                        .ToString("0.00", CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    value = costEntryCombo.Additionalinfo;
                }
                PushEntryValue(TaskReport, "COSTS_CAT", "ADDITIONAL_COST_AMOUNT", value, position);
                PushEntryValue(TaskReport, "COSTS_CAT", "ADDITIONAL_COST_CODE", costEntryCombo.Code, position);

                ++position;
            }

            // The total is formatted "0.00" but not passed through DoApproximation, unlike the
            // per-line amounts.
            PushEntryValue(TaskReport, "COSTS_CAT", ADDITIONALCOSTS, totalAdditionalCostsNet.ToString("0.00", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Only lines with a positive quantity are saved. Positions are renumbered from 0 with no
        /// gaps, so zero-quantity lines disappear from the stored report.
        /// </summary>
        private void SaveReportPage4()
        {
            // Save Materials
            int position = 0;
            foreach (SARMaterial mat in TaskMaterialsList.Where(mat => mat.Quantity > 0))
            {
                PushEntryValue(TaskReport, "SPARE_PART", "USED_GUID", mat.Guid, position, true);
                PushEntryValue(TaskReport, "SPARE_PART", "MATERIALNR", mat.MaterialKey, position);
                PushEntryValue(TaskReport, "SPARE_PART", "QUANTITY", mat.Quantity.ToString(CultureInfo.InvariantCulture), position);
                PushEntryValue(TaskReport, "SPARE_PART", "UNIT_PRICE_NO_DISCOUNT", mat.UnitNetPrice.ToString("0.00", CultureInfo.InvariantCulture),
                    position);
                PushEntryValue(TaskReport, "SPARE_PART", "UNIT_PRICE", mat.UnitNetPriceDiscounted.ToString("0.00", CultureInfo.InvariantCulture),
                    position);
                // DISCOUNT holds the per-unit discount amount. ReadReportPage4 turns it back into
                // UnitDiscountPercentage against UNIT_PRICE_NO_DISCOUNT.
                PushEntryValue(TaskReport, "SPARE_PART", "DISCOUNT", mat.UnitDiscountPrice.ToString("0.00", CultureInfo.InvariantCulture), position);
                PushEntryValue(TaskReport, "SPARE_PART", "IN_LAST_VISIT", mat.CurrentVisit.ToString(), position);
                PushEntryValue(TaskReport, "SPARE_PART", "MATERIALDESC", mat.Description.ToString(), position);
                ++position;
            }
        }

        private void SaveReportPage5()
        {
            PushEntryValue(TaskReport, "-", "WORK_REPORT", WorkReport);
            PushEntryValue(TaskReport, "-", "REPAIR_CODE", GetRepairCode());
            PushEntryValue(TaskReport, "-", PREFILLEDWORKREPORT, RepairText);
        }

        private void SaveReportPage6()
        {
            PushEntryValue(TaskReport, "COSTS_CAT", "BRUTTO", ReportPrices.TotalNetPrice.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", "DISCOUNT", ReportPrices.TotalAdditionalDiscount.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", "MATERIAL_DISCOUNT", ReportPrices.TotalMaterialDiscountNetto.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", "EXCL", ReportPrices.TotalWithDiscountAndNetto.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", "INCL", ReportPrices.TotalWithDiscountAndGross.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", VAT, ReportPrices.TotalVATValue.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", "TAX_RATE", _vatPerc.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "COSTS_CAT", "CURRENCY", _sarCurrency);

            PushEntryValue(TaskReport, "COSTS_CAT", "MATERIALS_COST", ReportPrices.TotalMaterialsPriceNoDiscount.ToString("0.00", CultureInfo.InvariantCulture));
            PushEntryValue(TaskReport, "-", "AUTHORIZATION_NR", AuthorizationNr);
            PushEntryValue(TaskReport, "CASH_BOOK_CAT", PAYMENT_METHOD, PaymentMethod.GetSelectedEntryCode(), 0);
            PushEntryValue(TaskReport, "CASH_BOOK_CAT", "AMOUNT", ReportPrices.TotalWithDiscountAndGross.ToString("0.00", CultureInfo.InvariantCulture), 0);
        }


        /// <summary>
        /// The &amp;&amp; chain stops at the first failing page. The user sees at most one message
        /// per attempt, and later pages are not checked.
        /// </summary>
        protected override bool CheckReport()
        {
            return CheckReportPage1() && CheckReportPage2() && CheckReportPage3() && CheckReportPage4() && CheckReportPage5()
                   && CheckReportPage6();
        }

        /// <summary>
        /// Checks header and appliance data in a fixed order and shows one message for the first
        /// problem. The order decides which message the user sees first.
        /// </summary>
        private bool CheckReportPage1()
        {
            // The status properties are compared with the literal "nok" and must be non-null here.
            if (ApplianceModelNumberStatus.Equals("nok"))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Appliance Model Number", MessageType.Info);
                return false;
            }

            if (ApplianceSerialNumberStatus.Equals("nok"))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Appliance Serial Number", MessageType.Info);
                return false;
            }

            if (AppliancePurchaseDateStatus.Equals("nok"))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Appliance PurchaseDate", MessageType.Info);
                return false;
            }

            if (ReportType.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "ReportType", MessageType.Info);
                return false;
            }

            // A contract number is required only when the BA code's third flag is set. It must
            // then pass IsContractNrValid against the selected type.
            if (IsContractNrMandatory && !IsContractNrValid())
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "ContractNr", MessageType.Info);
                return false;
            }

            // With the 12NC flag set, a purchase date is required unless a contract type with
            // additional info is selected.
            if (IsModel12NCMandatory)
            {
                if (WCSeTask.AppliancePurchaseDate == null && !IsContract)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "PurchaseDate", MessageType.Info);
                    return false;
                }
            }

            if (IsModel12NCMandatory && string.IsNullOrEmpty(WCSeTask.ApplianceModelNumber))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Model12NC", MessageType.Info);
                return false;
            }

            if (IsSerialNumberMandatory && string.IsNullOrEmpty(WCSeTask.ApplianceSerialNumber))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "SerialNumber", MessageType.Info);
                return false;
            }

            // Confirmation is required on every report, whatever the BA code flags say.
            if (!ApplianceInfoConfirmed)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_APP_INFO_NOT_CHECKED", "Appliance info must be verified and confirmed"),
                    MessageType.Info);
                return false;
            }

            if (BACode.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "BA Code", MessageType.Info);
                return false;
            }

            // Emailing the PDF requires a customer email address, which SaveReportPage1 writes as
            // EMAIL_PDF_ADDRESS.
            if (SendPdfViaEmail && string.IsNullOrEmpty(CustomerContactPanel.Contact.ContactInformation.Email))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Customer email", MessageType.Info);
                return false;
            }

            return true;
        }

        private bool CheckReportPage2()
        {
            if (IsShowOwner && !CheckContactValid(OwnerContactPanel.Contact))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Owner Contact", MessageType.Info);
                return false;
            }

            if (IsShowInvoice && !CheckContactValid(InvoiceContactPanel.Contact))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Invoice Contact", MessageType.Info);
                return false;
            }

            if (IsShowCustomer && !CheckContactValid(CustomerContactPanel.Contact))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Customer Contact", MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks repair units and the work unit count.
        /// </summary>
        private bool CheckReportPage3()
        {
            // Repair units must be selected only outside fix-price mode, and only when the
            // family-filtered list offers any entries.
            if (!FIX_PRICE.Equals(IsFixPriceLogic) && RepairUnits.ListLOV.Count > 0 && RepairUnits.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Repair Units", MessageType.Info);
                return false;
            }

            if (WorkUnits == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Work units", MessageType.Info);
                return false;
            }

            // The accepted range is 0 to 999 inclusive. A value of 1000 or -1 fails.
            if (WorkUnits < 0
                || WorkUnits > 999)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT_WORKUNIT_WRONG", "WorkUnits should be between 0 and 999: "), MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks price consistency on lines with a positive quantity, and description and price on
        /// dummy lines of the current visit.
        /// </summary>
        private bool CheckReportPage4()
        {
            foreach (SARMaterial mat in TaskMaterialsList.Where(mat => mat.Quantity > 0))
            {
                // Fails only when the discounted price is negative and the discount also exceeds
                // the net price. Either condition alone passes.
                if (mat.UnitNetPriceDiscounted < decimal.Zero && mat.UnitDiscountPrice > mat.UnitNetPrice)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("SOR_CHECKREPORT_MATPRICE_CONSISTENCY", "There is a consistency error in the price or discount for materials"),
                        MessageType.Info);
                    return false;
                }
            }

            // Only dummy materials used in the current visit are checked. A dummy needs a price
            // above zero even at quantity 0, and a description only when the quantity is positive.
            foreach (SARMaterial mat in TaskMaterialsList.Where(mat => mat.CurrentVisit))
            {
                if (!mat.IsDummy)
                {
                    continue;
                }

                if ((mat.Quantity > 0 && string.IsNullOrEmpty(mat.Description)) ||
                    mat.UnitNetPrice <= decimal.Zero)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("SOR_CHECKREPORT_DUMMY_MISSING_DESCRIPTION_OR_UNIPRICE",
                            "Missing description or price for the material dummy"), MessageType.Info);
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// All three SIRIAS codes and the repair text are required.
        /// </summary>
        private bool CheckReportPage5()
        {
            if (SiriasComponentCode.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "SIRIAS Component", MessageType.Info);
                return false;
            }

            if (SiriasDefectCode.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "SIRIAS Defect", MessageType.Info);
                return false;
            }

            if (SiriasReclamationCode.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "SIRIAS Reclamation", MessageType.Info);
                return false;
            }

            // RepairText must be non-null here. An empty string fails the check.
            if (RepairText.Length == 0)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Repair text", MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The authorization number is required only when the BA code's fifth flag is set. A
        /// payment method is always required.
        /// </summary>
        private bool CheckReportPage6()
        {
            if (IsAuthorizationNrMandatory && string.IsNullOrEmpty(AuthorizationNr))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "AuthorisationNr", MessageType.Info);
                return false;
            }

            if (PaymentMethod.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Payment method", MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Filters report types by code prefix. Preventive reports get codes starting with "E".
        /// Otherwise codes starting with "B" are offered, plus FIX_PRICE_CODE when
        /// IsFixPriceLogicEnabled holds.
        /// </summary>
        protected override List<MLOVEntry> GetReportTypeLOV()
        {
            var lov = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, REPORT_TYPE, new LovParameters());

            if (IsPreventiveSAR)
            {
                return lov.FindAll(le => le.Code.StartsWith("E"));
            }

            if (!IsFixPriceLogicEnabled)
            {
                return lov.FindAll(le => le.Code.StartsWith("B"));
            }

            return lov.FindAll(le => le.Code.StartsWith("B") || le.Code.Equals(FIX_PRICE_CODE));
        }

        /// <summary>
        /// Creates all combos and fills their lists after the base LOVs are loaded. It also reads
        /// the VAT percentage and the work-unit value. Both LOVs must have exactly one entry, or an
        /// IllegalStateException is thrown.
        /// </summary>
        protected override void LoadLOVs()
        {
            base.LoadLOVs();
            ContractNrType = new ComboInfo();
            BACode = new ComboInfo();
            TravelCost = new ComboInfo();
            SpecialTravelCost = new ComboInfo();
            VehicleCost = new ComboInfo();
            PrefilledWorkReport = new ComboInfo();
            // The layout combo starts on the first LOV entry, or on no entry when the LOV is
            // empty.
            LayoutType = new ComboInfo { ListLOV = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, LAYOUTTYPE, new LovParameters()) };
            LayoutType.SelectedEntry = LayoutType.ListLOV.FirstOrDefault()?.Code;
            ReportType.UpdateSelectedEntryEvent += x =>
            {
                RefreshLayoutTypeCombo();
            };
            // The handler is attached before ListLOV is set. A type change revalidates the
            // contract number and refreshes the layout, since the layout is taken from the type's
            // sixth field.
            ContractNrType.UpdateSelectedEntryEvent += x =>
            {
                ContractNrValid = IsContractNrValid();
                RefreshLayoutTypeCombo();
            };
            ContractNrType.ListLOV = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, CONTRACTNRMASTER, new LovParameters());
            // The BA code list depends on the appliance purchase date. SetAppliancePurchaseDate
            // rebuilds it.
            BACode.ListLOV = ComputeBaCode();
            // A new BA code can change which fields are mandatory, so the view is told to re-read
            // those flags.
            BACode.UpdateSelectedEntryEvent += (x) =>
            {
                OnPropertyChanged("IsAuthorizationNrMandatory");
                OnPropertyChanged("IsContractNrMandatory");
                OnPropertyChanged("IsModel12NCMandatory");
                OnPropertyChanged("IsSerialNumberMandatory");
            };
            PrefilledWorkReport.ListLOV = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, PREFILLEDWORKREPORT, new LovParameters());
            TravelCost.ListLOV = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, TRAVELCOST, new LovParameters());
            SpecialTravelCost.ListLOV =
                MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, SPECIALTRAVELCOST, new LovParameters());
            VehicleCost.ListLOV = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, VEHICLECOST, new LovParameters());
            // Both are built once here. CombosActions in the constructor attaches its handlers to
            // these instances.
            RepairUnits = ComputeRepairsUnit();
            MapListAdditionalCosts = ComputeListsAdditionalCosts();

            var vatLov = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, VAT, new LovParameters());
            if (vatLov.Count != 1)
            {
                throw new IllegalStateException("Cannot find the VAT %.");
            }

            // The single VAT entry's code is the percentage, parsed with invariant culture.
            _vatPerc = decimal.Parse(vatLov[0].Code, CultureInfo.InvariantCulture);
            var workvaluerate = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, WORKUNIT_FLATRATE, new LovParameters());
            if (workvaluerate.Count != 1)
            {
                throw new IllegalStateException("Cannot find the WorkUnit value from flatrates.");
            }

            // The single flat-rate entry's additional info is the value of one work unit.
            // GetWorkCost multiplies it by WorkUnits.
            _workUntiValue = decimal.Parse(workvaluerate[0].Additionalinfo, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The layout combo is enabled only for the INVOICE_CODE report type. It then follows the
        /// contract type's sixth field. Otherwise it is reset to DefaultLayoutType.
        /// </summary>
        private void RefreshLayoutTypeCombo()
        {
            LayoutTypeEnabled = INVOICE_CODE.Equals(ReportType.GetSelectedEntryCode());
            // GetLayoutTypeFromContractNrType returns null when the type info has fewer than six
            // fields, which leaves the layout unselected.
            LayoutType.SelectedEntry = LayoutTypeEnabled ? GetLayoutTypeFromContractNrType(ContractNrType.SelectedAdditionalInfo) : DefaultLayoutType;
        }

        /// <summary>
        /// Sets defaults for a new report and computes the first totals. The travel, vehicle,
        /// special-travel and every additional-cost combo select their first entry, so each list
        /// must be non-empty or First throws.
        /// </summary>
        protected override void InitValues()
        {
            base.InitValues();
            SendPdfViaEmail = false;
            IsShowOwner = false;
            IsShowCustomer = true;
            IsShowInvoice = true;
            TravelCost.InitSelectedEntry(TravelCost.ListLOV.First().Code);
            VehicleCost.InitSelectedEntry(VehicleCost.ListLOV.First().Code);
            SpecialTravelCost.InitSelectedEntry(SpecialTravelCost.ListLOV.First().Code);

            // Work units are taken from worked minutes in steps of five, rounded up, with a
            // minimum of 2. Example: 12 minutes gives (12 - 1) / 5 + 1 = 2 + 1 = 3. 7 minutes
            // gives 6 / 5 + 1 = 2. 0 minutes gives -1 / 5 + 1 = 1, which is raised to 2, since
            // integer division truncates toward zero.
            int intCurrentWorkVal = (WCSeTask.TimeInfo.CurrentWorkTimeMinutes - 1) / 5 + 1;
            if (intCurrentWorkVal < 2)
            {
                intCurrentWorkVal = 2;
            }

            // Written to the field directly, so the setter's recomputation does not run before the
            // combos below are initialized.
            _workUnits = intCurrentWorkVal;
            foreach (WCMultipleComboInfo item in MapListAdditionalCosts)
            {
                item.InitSelectedEntry(item.ListLOV.First().Code);
            }

            // One computation once all defaults are in place.
            ComputePrices();
        }

        /// <summary>
        /// Rebuilds every total in ReportPrices from the cost combos, work units and material
        /// lines. The additional discount is kept unless resetDiscount is set, and is then trimmed
        /// to what the net total can absorb.
        /// </summary>
        protected override void ComputePrices(bool resetDiscount = false)
        {
            // Covers both re-entry from setters fired during this computation and deliberate
            // suppression by callers.
            if (_isComputePricesDisabled)
            {
                return;
            }

            // Prepaid orders keep whatever totals they already have.
            if (IsPrepaidOrder)
            {
                return;
            }

            // Property-change events are muted while totals are written and raised once at the
            // end.
            _isComputePricesDisabled = true;
            IsPropertyChangedDisabled = true;
            decimal totalTravelCostAdding = Convert.ToDecimal(_travelCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            decimal totalVehicleCost = Convert.ToDecimal(_vehicleCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            decimal totalSpecialTravelCost = Convert.ToDecimal(_specialTravelCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            decimal totalWorkCost = GetWorkCost();
            decimal totalAdditionalCostsNet = MapListAdditionalCosts.Sum(additionalCostCombo => Convert.ToDecimal(additionalCostCombo.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture));
            decimal totalMaterialDiscounted = 0;
            decimal totalMaterialNoDiscounted = 0;

            // Lines with quantity 0 are skipped. totalMaterialDiscounted collects discount amounts
            // and totalMaterialNoDiscounted collects discounted prices, so their sum is the
            // undiscounted material value.
            foreach (SARMaterial materialInfo in TaskMaterialsList.Where(materialInfo => materialInfo.Quantity != 0))
            {
                totalMaterialDiscounted += materialInfo.UnitDiscountPrice * materialInfo.Quantity;
                totalMaterialNoDiscounted += materialInfo.UnitNetPriceDiscounted * materialInfo.Quantity;
            }

            // In fix-price mode materials contribute nothing to the net total. Their discount is
            // still carried into TotalMaterialDiscountNetto below.
            ReportPrices.TotalMaterialsPriceNoDiscount = IsFixPriceLogic != null && IsFixPriceLogic.Equals(FIX_PRICE)
                ? decimal.Zero
                : totalMaterialNoDiscounted + totalMaterialDiscounted;

            EvviRel.AppBase.Log.Logger.info("- Materials DONE");

            if (resetDiscount)
            {
                ReportPrices.TotalAdditionalDiscount = decimal.Zero;
            }

            // The net total is the sum of materials, work, travel, vehicle, special travel and
            // additional costs.
            ReportPrices.TotalNetPrice = ReportPrices.TotalMaterialsPriceNoDiscount + totalWorkCost + totalTravelCostAdding + totalVehicleCost + totalSpecialTravelCost + totalAdditionalCostsNet;
            ReportPrices.TotalMaterialDiscountNetto = totalMaterialDiscounted;
            ReportPrices.TotalGrossPrice = ComputingUtility.GetGrossPrice(ReportPrices.TotalNetPrice, _vatPerc);
            // Discounts cannot push the discounted net below zero. Example: net 100, material
            // discount 10 and additional discount 95 give 100 - 105 = -5, which is clamped to 0.
            ReportPrices.TotalWithDiscountAndNetto = Math.Max(ReportPrices.TotalNetPrice - (ReportPrices.TotalAdditionalDiscount + ReportPrices.TotalMaterialDiscountNetto), 0m);

            // VAT is computed on the discounted net and rounded before the gross total is formed.
            // Example: discounted net 90.00 at a VAT rate of 20 gives VAT 18.00 and gross 108.00.
            ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndNetto * _vatPerc / 100);
            ReportPrices.TotalWithDiscountAndGross = ComputingUtility.DoApproximation(ReportPrices.TotalVATValue + ReportPrices.TotalWithDiscountAndNetto);

            // All totals are rounded with DoApproximation before the additional discount is
            // derived from them.
            ReportPrices.TotalNetPrice = ComputingUtility.DoApproximation(ReportPrices.TotalNetPrice);
            ReportPrices.TotalMaterialDiscountNetto = ComputingUtility.DoApproximation(ReportPrices.TotalMaterialDiscountNetto);
            ReportPrices.TotalGrossPrice = ComputingUtility.DoApproximation(ReportPrices.TotalGrossPrice);
            ReportPrices.TotalWithDiscountAndNetto = ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndNetto);
            ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(ReportPrices.TotalVATValue);
            ReportPrices.TotalWithDiscountAndGross = ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndGross);


            // The additional discount is recomputed from the rounded totals, so it never exceeds
            // what was actually deducted. In the clamped example, 100 - (10 + 0) leaves 90 instead
            // of 95.
            ReportPrices.TotalAdditionalDiscount =
                ComputingUtility.DoApproximation(ReportPrices.TotalNetPrice -
                 (ReportPrices.TotalMaterialDiscountNetto + ReportPrices.TotalWithDiscountAndNetto));

            EvviRel.AppBase.Log.Logger.info("- Summary costs DONE");
            // Notifications are re-enabled before raising them. The guard flag is cleared last, so
            // setters fired by these notifications cannot recompute.
            IsPropertyChangedDisabled = false;
            OnPropertyChanged("ReportPrices");
            OnPropertyChanged("AdditionalDiscount");
            _isComputePricesDisabled = false;
        }

        /// <summary>
        /// Work cost is WorkUnits times the flat work-unit value. It is zero in fix-price mode or
        /// when WorkUnits is null.
        /// </summary>
        private decimal GetWorkCost()
        {
            decimal totalWorkCosts = 0;
            if (WorkUnits != null && !FIX_PRICE.Equals(IsFixPriceLogic))
            {
                // Example: 3 units at a flat value of 10.50 give 31.50.
                totalWorkCosts = (decimal)WorkUnits * _workUntiValue;
            }
            else
            {
                totalWorkCosts = 0;
            }

            return totalWorkCosts;
        }

        /// <summary>
        /// Handles a total typed in by the user. A specificChangeField of 10 means the discounted
        /// net, 30 means the discounted gross, and other values change nothing here. The value must
        /// parse with invariant culture or Convert.ToDecimal throws.
        /// </summary>
        protected override void ComputePrices(int specificChangeField, string value)
        {
            if (_isComputePricesDisabled)
            {
                return;
            }

            _isComputePricesDisabled = true;

            // In fix-price mode the typed total becomes the price itself. All dependent totals are
            // set from it and the method returns without the full recomputation, which would
            // rebuild them from costs.
            if (FIX_PRICE.Equals(IsFixPriceLogic))
            {
                decimal newval = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                switch (specificChangeField)
                {
                    // A negative net zeroes the totals. Otherwise net and discounted net take the
                    // value, and VAT and gross are derived from it.
                    case 10:
                        {
                            //Dependent field netto
                            if (newval < decimal.Zero)
                            {
                                ReportPrices.TotalNetPrice = decimal.Zero;
                                ReportPrices.TotalVATValue = decimal.Zero;
                                ReportPrices.TotalWithDiscountAndNetto = decimal.Zero;
                                ReportPrices.TotalWithDiscountAndGross = decimal.Zero;
                            }
                            else
                            {
                                ReportPrices.TotalNetPrice = newval;
                                ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(newval * _vatPerc / 100);
                                ReportPrices.TotalWithDiscountAndNetto = newval;
                                ReportPrices.TotalWithDiscountAndGross = ComputingUtility.GetGrossPrice(newval, _vatPerc);
                            }

                            break;
                        }

                    // The gross value is converted to net first. A negative result zeroes net,
                    // discounted net and gross. Otherwise the totals are rebuilt from that net.
                    case 30:
                        {
                            //Dependent field gross
                            if (ComputingUtility.GetNetPrice(newval, _vatPerc) < decimal.Zero)
                            {
                                ReportPrices.TotalNetPrice = decimal.Zero;
                                ReportPrices.TotalWithDiscountAndNetto = decimal.Zero;
                                ReportPrices.TotalWithDiscountAndGross = decimal.Zero;
                            }
                            else
                            {
                                decimal onlyNetto = ComputingUtility.GetNetPrice(newval, _vatPerc);
                                ReportPrices.TotalNetPrice = onlyNetto;
                                ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(onlyNetto * _vatPerc / 100);
                                ReportPrices.TotalWithDiscountAndNetto = onlyNetto;
                                ReportPrices.TotalWithDiscountAndGross = ComputingUtility.GetGrossPrice(onlyNetto, _vatPerc);
                            }

                            break;
                        }
                }

                // The guard is cleared and the view refreshed. No recomputation follows in this
                // mode.
                _isComputePricesDisabled = false;
                OnPropertyChanged("ReportPrices");
                return;
            }

            // Outside fix-price mode the typed total is turned into an additional discount, and
            // ComputePrices then rebuilds every total from it.
            decimal val = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            switch (specificChangeField)
            {
                // Negative values clamp the discounted net to 0, and values above the net total
                // clamp it to the net total. In range, the additional discount becomes net minus
                // material discount minus the current discounted net.
                case 10:
                    {
                        //Dependent field netto
                        if (val < decimal.Zero)
                        {
                            ReportPrices.TotalWithDiscountAndNetto = decimal.Zero;
                        }
                        else if (val > ReportPrices.TotalNetPrice)
                        {
                            ReportPrices.TotalWithDiscountAndNetto = ReportPrices.TotalNetPrice;
                        }
                        else
                        {
                            // Example: net 200, material discount 20 and discounted net 150 give
                            // an additional discount of 30.
                            ReportPrices.TotalAdditionalDiscount = ReportPrices.TotalNetPrice -
                                                                   ReportPrices.TotalMaterialDiscountNetto -
                                                                   ReportPrices.TotalWithDiscountAndNetto;
                        }

                        break;
                    }

                // Same as the net case, but the typed gross is converted to net first. In range,
                // the discount uses the net equivalent of the current TotalWithDiscountAndGross.
                case 30:
                    {
                        //Dependent field gross
                        decimal onlyNetto = ComputingUtility.GetNetPrice(val, _vatPerc);
                        if (onlyNetto < decimal.Zero)
                        {
                            ReportPrices.TotalWithDiscountAndNetto = decimal.Zero;
                        }
                        else if (onlyNetto > ReportPrices.TotalNetPrice)
                        {
                            ReportPrices.TotalWithDiscountAndNetto = ReportPrices.TotalNetPrice;
                        }
                        else
                        {
                            decimal nettoptionsubmit =
                                ComputingUtility.GetNetPrice(ReportPrices.TotalWithDiscountAndGross, _vatPerc);
                            ReportPrices.TotalAdditionalDiscount = ReportPrices.TotalNetPrice -
                                                                   ReportPrices.TotalMaterialDiscountNetto -
                                                                   nettoptionsubmit;
                        }

                        break;
                    }
            }

            // The guard must be cleared before this call, or ComputePrices would return
            // immediately.
            _isComputePricesDisabled = false;
            ComputePrices();
        }

        /// <summary>
        /// Returns the BA code LOV filtered by purchase date. Without a purchase date the whole LOV
        /// is returned. Each entry's additional info must start with three integer fields, or
        /// Convert.ToInt32 throws.
        /// </summary>
        protected List<MLOVEntry> ComputeBaCode()
        {
            var baCodes = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, BACODE, new LovParameters());
            if (WCSeTask.AppliancePurchaseDate == null)
            {
                return baCodes;
            }

            var checkDate = (DateTime)WCSeTask.AppliancePurchaseDate;
            var filteredBaCodes = new List<MLOVEntry>();
            foreach (MLOVEntry baCode in baCodes)
            {
                // The first field minus one and the second field are both subtracted as months
                // from now, and the third as days. Example "12,24,30": the purchase date must be
                // earlier than 11 months ago and later than 24 months plus 30 days ago. Both
                // bounds are strict.
                string[] spliBaCodes = baCode.Additionalinfo.Split(',');
                int month = Convert.ToInt32(spliBaCodes[0]) - 1;
                int yearWarr = Convert.ToInt32(spliBaCodes[1]);
                int days = Convert.ToInt32(spliBaCodes[2]);
                DateTime datepast = DateTime.Now;
                DateTime dateWarr = DateTime.Now;
                datepast = datepast.AddMonths(-month);
                dateWarr = dateWarr.AddMonths(-yearWarr);
                dateWarr = dateWarr.AddDays(-days);
                if (checkDate < datepast && checkDate > dateWarr)
                {
                    filteredBaCodes.Add(baCode);
                }
            }

            return filteredBaCodes;
        }

        /// <summary>
        /// Once the base accepts the new date, the BA code list is rebuilt, because its filter
        /// depends on that date.
        /// </summary>
        public override bool SetAppliancePurchaseDate(DateTime? purchaseDate, bool ignorePurchasDateInPastCheck)
        {
            if (!base.SetAppliancePurchaseDate(purchaseDate, ignorePurchasDateInPastCheck))
            {
                return false;
            }

            BACode.ListLOV = ComputeBaCode();
            OnPropertyChanged("BACode");

            return true;
        }

        /// <summary>
        /// Builds the repair-unit combo from the LOV entries of the task's product family. Each
        /// entry is copied into a new MLOVEntry, so the LOV entries keep their own text.
        /// </summary>
        private ComboInfo ComputeRepairsUnit()
        {
            List<MLOVEntry> lovRepairUnits = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, REPAIR_UNITS, new LovParameters());
            // The family code plus "." is the prefix. Family "XY" matches "XY.01" but not
            // "XYZ.01". The displayed text is the original text, " - ", the unit count, and " AW".
            string productFamilyCode = WCSeTask.ApplianceProductFamilyCode + ".";
            return new ComboInfo
            {
                ListLOV = lovRepairUnits.Where(wu => wu.Code.StartsWith(productFamilyCode))
                    .Select(lovEntry => new MLOVEntry
                    {
                        Code = lovEntry.Code,
                        Text = lovEntry.Text + " - " + lovEntry.Additionalinfo + " AW",
                        Additionalinfo = lovEntry.Additionalinfo
                    }).ToList()
            };
        }

        /// <summary>
        /// Groups the additional-cost LOV by the first character of each code, one combo per
        /// character, and sorts the combos by key with ordinal comparison. Example: codes "B1",
        /// "A1", "B2" give combo "A" with A1 and combo "B" with B1 and B2. Every code must be
        /// non-empty or Substring throws.
        /// </summary>
        private List<WCMultipleComboInfo> ComputeListsAdditionalCosts()
        {
            var listCosts = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, ADDITIONALCOSTS, new LovParameters());
            var mapCosts = new List<WCMultipleComboInfo>();
            foreach (MLOVEntry lovEntry in listCosts)
            {
                // SingleOrDefault is safe here, because a key is added to mapCosts only when it is
                // not found, so each key occurs at most once.
                string startCode = lovEntry.Code.Substring(0, 1);
                var wcMultipleCombo = mapCosts.SingleOrDefault(el => el.Key == startCode);
                if (wcMultipleCombo == null)
                {
                    wcMultipleCombo = new WCMultipleComboInfo
                    {
                        Key = startCode,
                        ListLOV = new List<MLOVEntry>()
                    };
                    wcMultipleCombo.InitSelectedEntry(null);
                    mapCosts.Add(wcMultipleCombo);
                }

                wcMultipleCombo.ListLOV.Add(lovEntry);
            }

            // order by keys
            mapCosts.Sort((w1, w2) => string.CompareOrdinal(w1.Key, w2.Key));
            // Each new combo starts with no selection. InitValues or ReadReportPage3 sets it
            // later.
            return mapCosts;
        }

        /// <summary>
        /// Validates the contract number against the selected type's six comma-separated fields:
        /// minimum, maximum, lower text bound, upper text bound, check flag, and layout. No type,
        /// type "-", or a field count other than six is invalid.
        /// </summary>
        protected virtual bool IsContractNrValid()
        {
            if (ContractNrType.GetSelectedEntryCode() == null || ContractNrType.GetSelectedEntryCode() == "-")
            {
                return false;
            }

            var splitInfo = ContractNrType.GetSelectedEntryAdditionalInfo().Split(',');
            if (splitInfo.Length != 6)
            {
                return false;
            }

            // Only a check flag of exactly "1" enables the checks. Any other flag accepts any
            // number, even an empty one.
            if (splitInfo[4] != "1")
            {
                return true;
            }

            // Non-numeric numbers and bounds become -1, which routes the number to the text
            // comparison or makes the bounds unusable.
            if (!int.TryParse(ContractNr, out int intContractNr))
            {
                intContractNr = -1;
            }

            if (!int.TryParse(splitInfo[0], out int minValueAllowed))
            {
                minValueAllowed = -1;
            }

            if (!int.TryParse(splitInfo[1], out int maxValueAllowed))
            {
                maxValueAllowed = -1;
            }

            string startWith = splitInfo[2];
            string endWith = splitInfo[3];
            // A non-negative numeric number is checked inclusively against both bounds, and only
            // when both bounds parse as non-negative. Example: bounds 100 and 199 accept "150" and
            // reject "250". With an unusable bound, the method falls through and returns false.
            if (intContractNr >= 0)
            {
                if (minValueAllowed >= 0 && maxValueAllowed >= 0)
                {
                    if (intContractNr < minValueAllowed)
                    {
                        return false;
                    }

                    if (intContractNr > maxValueAllowed)
                    {
                        return false;
                    }

                    return true;
                }
            }
            else if (ContractNr.Length == startWith.Length
                     && string.Compare(startWith, ContractNr, StringComparison.CurrentCultureIgnoreCase) <= 0
                     && string.Compare(ContractNr, endWith, StringComparison.CurrentCultureIgnoreCase) <= 0)
            {
                // Non-numeric (or negative) numbers must have the same length as the lower text
                // bound and sort between the two bounds inclusively, ignoring case, under the
                // current culture. Example: bounds "AB000" and "AB999" accept "ab123" and reject
                // "AB12".
                return true;
            }
            else
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Takes the layout code from a contract type's additional info. Empty info gives
        /// DefaultLayoutType, fewer than six fields gives null, and otherwise the sixth field is
        /// returned.
        /// </summary>
        private string GetLayoutTypeFromContractNrType(string contractNr)
        {
            if (string.IsNullOrEmpty(contractNr))
            {
                return DefaultLayoutType;
            }

            string[] splitInfo = contractNr.Split(',');
            if (splitInfo.Length < 6)
            {
                return null;
            }

            return splitInfo[5];
        }
    }
}
