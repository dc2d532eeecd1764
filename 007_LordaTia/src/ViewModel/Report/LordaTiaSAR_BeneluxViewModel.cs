/*
 * Drives the service report form for two report variants, taking NL or BE lists and parameters
 * depending on whether the template type is SOR_BE. LoadLOVs builds the combos.
 * EvveTraPostInitialize wires their selection events to price recomputation, validity flags and
 * account handling. InitValues fills the form from the task, and InitializeFromReport fills it
 * from a stored report. Stored reports are flat entries keyed by category, field name and
 * sequence: the ReadReportPage methods turn them into properties, the SaveReportPage methods write
 * the same keys back, and the CheckReportPage methods gate completion page by page. ComputePrices
 * derives every total in ReportPrices from the chosen flat rates and materials, under a shared
 * flag that keeps loading and nested events from recomputing midway.
 */
namespace LordaTia.ViewModel.Report
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using EvviRel.AppBase;
    using EvviRel.AppBase.Gui.Command;
    using EvviRel.AppBase.Utilities;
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
    using MOT.ViewModel;
    using MOT.ViewModel.Report;
    using MOT.ViewModel.Task;
    using MOT.ViewModel.Utility;
    using EvveTra;
    using EvveTra.Communication.Datatypes.Task;
    using EvveTra.Helpers;
    using LordaTia.ViewModel.Task;

    /// <summary>
    /// Mixes parameter for old SAR NL and SAR BE logic
    /// Be carefull before editing this file
    /// </summary>
    public class LordaTiaSAR_BeneluxViewModel : LordaTiaSARViewModel
    {
        /// <summary>
        /// Master LOV type used only for the prefilled notes list, so those notes do not follow the
        /// NL/BE choice made by MasterTypeLov.
        /// </summary>
        public const string SarMasterType = "SAR_CH";
        /// <summary>
        /// LOV group names that the Get...Lov helpers near the end look up under MasterTypeLov;
        /// each group feeds one combo of the form.
        /// </summary>
        public const string TripTimeFlatrateLovGroup = "TTFR";
        public const string WorkunitFlatrateLovGroup = "WTFR";
        /// <summary>
        /// Besides naming the LOV group, this value is reused as the field name under COSTS_CAT for
        /// the rounded sum of all chosen additional costs in SaveReportPage3.
        /// </summary>
        public const string AdditionalFlatrateLovGroup = "ADDITIONAL_COST";
        public const string FcCodeLovGroup = "SAR_FC_CODE";
        public const string MaxAmountLovGroup = "MAXFR";
        public const string ReportCodeLovGroup = "REPORT_CODE";
        public const string AccountFlatrateLovGroup = "ACCOUNTFR";
        public const string NoticesLovGroup = "SAR_NOTICES";
        /// <summary>
        /// Returned by GetStackmark; the value is used exactly as it stands here.
        /// </summary>
        public const string Stackmark = "LordaTiaSAR_NLViewModel";
        /// <summary>
        /// Account flat-rate codes that AccountChange compares with the selected account entry's
        /// Code to pick a dedicated branch; any other code goes to the default branch, which reads
        /// a gross amount from the entry's Additionalinfo.
        /// </summary>
        private const string ACCOUNT_BELGIUM_ZENVENOR = "619";
        private const string ACCOUNT_2222222 = "2222222";
        private const string ACCOUNT_BELGIUM_602825 = "602825";
        private const string ACCOUNT_NETHERLAND_8888888 = "8888888";

        /// <summary>
        /// Filled in the constructor straight from the task's contract data, so no change
        /// notification is raised for the first value; later values come from the CONTRACT_TYPE and
        /// CONTRACT_NR entries of a stored report.
        /// </summary>
        private string _contractType;
        private string _contractNumber;

        private string _customerDescription;
        private string _probableCause;
        private string _solution;

        /// <summary>
        /// Kept in step with the Compliants combo by UpdateCompliantValid; CheckReportPage5 refuses
        /// the report while it is false.
        /// </summary>
        private bool _compliantValid;

        private string _vatNr;
        private string _peppoLId;

        private DateTime _appliancePurchaseDate;
        /// <summary>
        /// Result of UpdateReasonValid: true when a discount reason is present exactly when some
        /// discount exists.
        /// </summary>
        private bool _reasonValid;
        private bool _maxAmountValid;

        private string _accountContractNumber;

        /// <summary>
        /// Backing value of ChooseAccount; its setter also clears account data and reasons when set
        /// to false.
        /// </summary>
        private bool _chooseAccount;

        /// <summary>
        /// True while the selected billing code starts with "TI", which makes the account contract
        /// number mandatory in CheckReportPage6.
        /// </summary>
        private bool _isMandatoryContractNumberByBLogic;

        private string _notes;
        /// <summary>
        /// Suspends ComputePrices. It is set while a stored report is being read, so combo events
        /// fired during loading do not price half-filled data, and during a computation, so
        /// handlers triggered by its own changes return at once.
        /// </summary>
        private bool _isComputePricesDisabled;

        private bool _matListConfirmed;

        /// <summary>
        /// Work time in whole minutes, either summed from the task visits or read back from the
        /// WORK_TIME entry.
        /// </summary>
        private int _workTime;

        private bool _isValidEmail;

        private string _sendPdfViaEmailText;

        /// <summary>
        /// Set by AccountChange when the selected account carries a non-zero gross amount;
        /// ComputePrices then turns the gap to that amount into an additional discount.
        /// </summary>
        private bool _forceCostsToAccountOnly;

        private bool _isWarranty;

        private decimal _accountFlatRateDiscount;

        public bool MatListConfirmed
        {
            get { return this._matListConfirmed; }
            set { this.SetProperty(ref this._matListConfirmed, value, nameof(this.MatListConfirmed)); }
        }

        /// <summary>
        /// Hides the base WorkTime with a local value that is saved under WORK_TIME in
        /// SaveReportPage3 and parsed back in ReadReportPage3.
        /// </summary>
        public new int WorkTime
        {
            get { return this._workTime; }
            set
            {
                this.SetProperty(ref this._workTime, value, nameof(this.WorkTime));
            }
        }

        public bool IsValidEmail
        {
            get { return this._isValidEmail; }
            set { this.SetProperty(ref this._isValidEmail, value, nameof(this.IsValidEmail)); }
        }

        /// <summary>
        /// Email address typed for sending the PDF; setting it also refreshes IsValidEmail and
        /// overwrites the customer contact's email.
        /// </summary>
        public string SendPdfViaEmailText
        {
            get
            {
                return this._sendPdfViaEmailText;
            }
            set
            {
                this.SetProperty(ref this._sendPdfViaEmailText, value, nameof(this.SendPdfViaEmailText));
                // A null or empty value counts as invalid without running the pattern; otherwise
                // the whole string, matched case-insensitively from start to end, must look like
                // local-part@domain with at least one dot in the domain.
                this.IsValidEmail = !Extentions.IsNullOrEmpty(value) ? Regex.IsMatch(value, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase) : false;
                // The address is written into the customer contact, so SaveReportPage2 stores it
                // under CUST_ADDR and SaveReportPage1 uses it as EMAIL_PDF_ADDRESS.
                this.CustomerContactPanel.Contact.ContactInformation.Email = value;
            }
        }

        /// <summary>
        /// Bound to OnChangeModelSerial, which opens the web dialog for changing the appliance
        /// model and serial number.
        /// </summary>
        public RelayCommand ChangeModelSerialCommand { get; private set; }

        /// <summary>
        /// Which LOV is used for SAR category
        /// LOV :- SAR_NL or SAR_BE
        /// </summary>
        public override string MasterTypeLov
        {
            // Only SOR_BE selects the BE list; every other report type, SOR_NL included, falls
            // back to SAR_NL, and every LOV lookup built on MasterTypeLov follows this choice.
            get
            {
                return (this.ReportTemplate.ReportType != EvveTra.Communication.Datatypes.Report.MWCReportConstant.SOR_BE) ? "SAR_NL" : "SAR_BE";
            }
        }

        /// <summary>
        /// Country to be appended to configuration parameters
        /// LOV :- NL or BE
        /// </summary>
        public override string Country
        {
            // Same split as MasterTypeLov: BE for SOR_BE, NL for any other report type.
            get
            {
                return (this.ReportTemplate.ReportType != EvveTra.Communication.Datatypes.Report.MWCReportConstant.SOR_BE) ? "NL" : "BE";
            }
        }

        public sealed override bool IsFixPriceLogicEnabled
        {
            get
            {
                // The parameter key follows the same BE/NL split; the feature counts as enabled
                // only when the stored value is exactly "1", so a missing value or "true" leaves
                // it off.
                string paramKey = (this.ReportTemplate.ReportType == EvveTra.Communication.Datatypes.Report.MWCReportConstant.SOR_BE) ? "BE_FIXEDPRICE_ACTIVE" : "NL_FIXEDPRICE_ACTIVE";
                return "1".Equals(ParametersStorage.Instance.Get(paramKey));
            }
        }

        /// <summary>
        /// Report Language
        /// LOV :- SAR_LANG
        /// </summary>
        public ComboInfo ReportLanguage { get; private set; }

        public string ContractType
        {
            get { return this._contractType; }
            set { this.SetProperty(ref this._contractType, value, nameof(this.ContractType)); }
        }

        public string ContractNumber
        {
            get { return this._contractNumber; }
            set { this.SetProperty(ref this._contractNumber, value, nameof(this.ContractNumber)); }
        }

        public bool IsWarranty
        {
            get { return this._isWarranty; }
            set { this.SetProperty(ref this._isWarranty, value, nameof(this.IsWarranty)); }
        }

        public decimal AccountFlatRateDiscount
        {
            get { return this._accountFlatRateDiscount; }
            set { this.SetProperty(ref this._accountFlatRateDiscount, value, nameof(this.AccountFlatRateDiscount)); }
        }

        /// <summary>
        /// Runs the base defaults first and then derives the email flag, the total work time and
        /// the Peppol id from the task.
        /// </summary>
        protected override void FillDefaultReportEntries(MReport report)
        {
            base.FillDefaultReportEntries(report);

            // Add additional init not covered by previous code
            this.SendPdfViaEmail = this.ShowEmailingPDF && !Extentions.IsNullOrEmpty(this.CustomerContactPanel.Contact.ContactInformation.Email);
            // Each visit contributes End minus Start in minutes, and a visit without Start
            // contributes 0. Example: visits of 90.5 and 30 minutes plus one without Start sum to
            // 120.5, which the int cast truncates to 120.
            this.WorkTime = (int)this.TaskVisits.Select(tv => tv.End - tv.Start).Sum(ts =>
            {
                if (!ts.HasValue)
                {
                    return 0.0;
                }

                return ts.Value.TotalMinutes;
            });

            // Any exception here is swallowed and PeppolId stays as it was, for example when
            // SingleOrDefault meets more than one invoice contact or the contact information is
            // not the expected type.
            try
            {
                var peppolIdContact = this.Task.Contacts.SingleOrDefault<MTaskContact>((MTaskContact c) => c.ContactType == (int)MOT.ViewModel.TaskContactType.Invoice);
                if (peppolIdContact != null)
                {
                    this.PeppolId = ((peppolIdContact.ContactInformation as EvveTra.Communication.Datatypes.Task.MWCContactInformation)).PeppolId;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on every billing code selection, after UpdateBillingCode, and resets material
        /// discounts and flat rates according to the code's first letter.
        /// </summary>
        private void RecalculateBecauseGaranties(ComboInfo cbBillingCode)
        {
            if (this.BillingCodes.GetSelectedEntryCode() != null)
            {
                var selEntry = this.BillingCodes.GetSelectedEntryCode();
                // IsWarranty is true when the selected code appears as a substring of the
                // BILLINGCODE_WARRANTY parameter string; for example, a parameter "T1,T2" matches
                // the codes "T1" and "T2".
                this.IsWarranty = ParametersStorage.Instance.Get("BILLINGCODE_WARRANTY").Contains(selEntry);

                // The query is lazy and is re-evaluated by whichever loop below runs, so only
                // materials with a positive quantity at that moment are touched.
                var ci = this.TaskMaterialsList.Where(mat =>
                    mat.Quantity > 0); // No point include dummies they are replaced with materials from storage later
                // Codes starting with "T" restore full material prices (0% discount). Every other
                // code gives materials a 100% discount, resets travel and work costs to their
                // placeholder entries, and replaces the additional costs with a single empty
                // combo.
                if ("T" == selEntry.Substring(0, 1))
                {
                    foreach (SARMaterial m in ci)
                    {
                        m.UnitDiscountPercentage = 0;
                    }
                }
                else
                {
                    foreach (SARMaterial m in ci)
                    {
                        m.UnitDiscountPercentage = 100;
                    }

                    // The first entry of both lists is the placeholder inserted by the LOV
                    // builders, with a null code and "0.00" as price, so this leaves no travel or
                    // work cost selected.
                    this.TravelCost.InitSelectedEntry(this.TravelCost.ListLOV.First().Code);
                    this.WorkCost.InitSelectedEntry(this.WorkCost.ListLOV.First().Code);
                    this.InitializeAdditionalConsts();

                    // The additional discount is zeroed because, with all materials free and no
                    // flat rates, there is nothing left to discount.
                    this.ReportPrices.TotalAdditionalDiscount = 0;
                }

                // Runs for both branches so the contract-number rule always reflects the newly
                // selected code.
                this.LogicForNorvanixSpecificCode();
            }
        }

        /// <summary>
        /// Makes the account contract number mandatory for billing codes starting with "TI"; for
        /// every other code, and when nothing is selected, the requirement is dropped and any typed
        /// contract number is erased.
        /// </summary>
        private void LogicForNorvanixSpecificCode()
        {
            var selEntry = this.BillingCodes.GetSelectedEntryCode();
            if (selEntry != null && selEntry.StartsWith("TI"))
            {
                // force to enter account
                this.IsMandatoryContractNumberByBLogic = true;
            }
            else
            {
                // This branch also runs while ReadReportPage5 loads a report, which is why
                // ReadReportPage6 reads CNTR_NR only afterwards.
                this.IsMandatoryContractNumberByBLogic = false;

                // And reset the value what user typed
                // HOTFIX S12053
                this.AccountContractNumber = string.Empty;
            }

            // Raised explicitly in addition to the setter's own notification.
            this.OnPropertyChanged(nameof(this.IsMandatoryContractNumberByBLogic));
        }

        /// <summary>
        /// Costs per visit (depending on amount of km)
        /// LOV :- TTFR
        /// </summary>
        public ComboInfo TravelCost { get; private set; }

        /// <summary>
        /// Cost per hour spent by working
        /// LOV :- WTFR
        /// </summary>
        public ComboInfo WorkCost { get; private set; }

        /// <summary>
        /// Pricecode NL opgeven
        /// N - Total costs invoiced
        /// LOV :- ADDITIONAL_COST
        /// </summary>
        public List<ComboInfo> AdditionalCosts { get; private set; }

        /// <summary>
        /// The additional discount of the summary costs (ReportPrices.TotalAdditionalDiscount).
        /// </summary>
        public decimal AdditionalDiscount { get { return this.ReportPrices.TotalAdditionalDiscount; } }

        /// <summary>
        /// Pricecode NL opgeven
        /// B - Billing Code = trick to fill dd with values based on selection of prev dd
        /// LOV :- SAR_FC_CODE
        /// </summary>
        public ComboInfo BillingCodes { get; private set; }

        /// <summary>
        /// Compliant?
        /// LOV :- COMPLIANT_VALUE
        /// </summary>
        public ComboInfo Compliants { get; private set; }

        /// <summary>
        /// Only UpdateCompliantValid sets this, so the flag cannot drift from the Compliants
        /// selection through outside writes.
        /// </summary>
        public bool CompliantValid
        {
            get { return this._compliantValid; }
            private set { this.SetProperty(ref this._compliantValid, value, nameof(this.CompliantValid)); }
        }

        public string VatNr
        {
            get { return this._vatNr; }
            set { this.SetProperty(ref this._vatNr, value, nameof(this.VatNr)); }
        }

        public string PeppolId
        {
            get { return this._peppoLId; }
            set { this.SetProperty(ref this._peppoLId, value, nameof(this.PeppolId)); }
        }

        /// <summary>
        /// Reason
        /// LOV :- REPORT_CODE
        /// </summary>
        public ComboInfo Reasons { get; private set; }

        /// <summary>
        /// Max amount
        /// LOV :- MAXFR
        /// </summary>
        public ComboInfo MaxAmount { get; private set; }

        /// <summary>
        /// Private setter; UpdateReasonValid recomputes the value after price or reason changes.
        /// </summary>
        public bool ReasonValid
        {
            get { return this._reasonValid; }
            private set { this.SetProperty(ref this._reasonValid, value, nameof(this.ReasonValid)); }
        }

        /// <summary>
        /// True unless the discount reason is "M" or "T" and no maximum amount is selected; see
        /// UpdateMaxAmountValid.
        /// </summary>
        public bool MaxAmountValid
        {
            get { return this._maxAmountValid; }
            private set { this.SetProperty(ref this._maxAmountValid, value, nameof(this.MaxAmountValid)); }
        }

        /// <summary>
        /// Account flatrate
        /// LOV :-ACCOUNTFR
        /// </summary>
        public ComboInfo AccountFlatrates { get; private set; }

        /// <summary>
        /// Controls the account section. Turning it off blanks the account contract number and the
        /// flat-rate selection. In both directions AccountCheck runs afterwards, which empties
        /// Reasons and ContractNumber when no account is chosen.
        /// </summary>
        public bool ChooseAccount
        { // Handler used to control visibility of parameters in UI
            get
            {
                return this._chooseAccount;
            }
            set
            {
                this.SetProperty(ref this._chooseAccount, value, nameof(this.ChooseAccount));
                // Checks the stored field after SetProperty, so the clearing happens whenever the
                // new value is false, even if it was already false.
                if (!this._chooseAccount)
                {
                    this.AccountContractNumber = string.Empty;
                    this.AccountFlatrates.SelectedEntry = null;
                }

                // Passes null because AccountCheck ignores its argument and looks only at
                // ChooseAccount.
                this.AccountCheck(null);
            }
        }

        /// <summary>
        /// Set by the billing-code rule and checked in CheckReportPage6 together with
        /// AccountContractNumber.
        /// </summary>
        public bool IsMandatoryContractNumberByBLogic
        {
            get
            {
                return this._isMandatoryContractNumberByBLogic;
            }
            set
            {
                this.SetProperty(ref this._isMandatoryContractNumberByBLogic, value, nameof(this.IsMandatoryContractNumberByBLogic));
            }
        }

        /// <summary>
        /// Account contract number saved under ACCOUNT/CNTR_NR; it is required when ChooseAccount
        /// is on or the billing code starts with "TI".
        /// </summary>
        public string AccountContractNumber
        {
            get { return this._accountContractNumber; }
            set { this.SetProperty(ref this._accountContractNumber, value, nameof(this.AccountContractNumber)); }
        }

        /// <summary>
        /// Prefilled notes sorted by text; AddSelectedNote appends the chosen one to Notes.
        /// </summary>
        public ComboInfo PreffiledNotes { get; private set; }

        /// <summary>
        /// Free-text notes saved under NOTICE_CAT/NOTICE_TEXT; AddSelectedNote can append to them.
        /// </summary>
        public string Notes
        {
            get { return this._notes; }
            set { this.SetProperty(ref this._notes, value, nameof(this.Notes)); }
        }

        #region Technichal page

        public string CustomerDescription
        {
            get { return this._customerDescription; }
            set { this.SetProperty(ref this._customerDescription, value, nameof(this.CustomerDescription)); }
        }

        public string ProbableCause
        {
            get { return this._probableCause; }
            set { this.SetProperty(ref this._probableCause, value, nameof(this.ProbableCause)); }
        }

        public string Solution
        {
            get { return this._solution; }
            set { this.SetProperty(ref this._solution, value, nameof(this.Solution)); }
        }

        #endregion

        /// <summary>
        /// Builds the change-model command and copies the contract data when the context entity is
        /// an MWCTaskSe; for any other entity type both contract fields stay null until a stored
        /// report or the user fills them.
        /// </summary>
        public LordaTiaSAR_BeneluxViewModel(ReportContext context)
            : base(context)
        {
            var task = context.Entity as MWCTaskSe;
            this.ChangeModelSerialCommand = new RelayCommand(this.OnChangeModelSerial);
            if (task != null)
            {
                // Assigned to the backing fields directly, so no property-changed events fire
                // while the object is still being constructed.
                this._contractType = task.ContractData.ContractType;
                this._contractNumber = task.ContractData.ContractNumber;
            }
        }

        /// <summary>
        /// Prepares the form for a fixed price: travel and work are set to the zero-priced entries,
        /// the additional costs are replaced by a single empty combo, and the fixed price is
        /// applied as a gross value.
        /// </summary>
        protected override void ActivatePrefillingFixPrice()
        {
            base.ActivatePrefillingFixPrice();

            // The first entry whose Additionalinfo converts to 0 is normally the inserted
            // placeholder with code null, so this clears the selection; First throws if the list
            // holds no zero-priced entry.
            this.TravelCost.SelectedEntry = this.TravelCost.ListLOV.First(x => Convert.ToDecimal(x.Additionalinfo, CultureInfo.InvariantCulture) == 0).Code;
            this.WorkCost.SelectedEntry = this.WorkCost.ListLOV.First(x => Convert.ToDecimal(x.Additionalinfo, CultureInfo.InvariantCulture) == 0).Code;

            // The old combos are unsubscribed before being discarded, so they can no longer
            // trigger OnAdditionalCostSelected or a recomputation.
            foreach (ComboInfo ac in this.AdditionalCosts)
            {
                ac.UpdateSelectedEntryEvent -= this.OnAdditionalCostSelected;
            }

            // Leaves exactly one fresh, empty additional-cost combo, which is wired to
            // OnAdditionalCostSelected.
            this.InitializeAdditionalConsts();

            // Field code 30 means a gross value; in fixed-price mode this sets net, VAT and gross
            // directly from _fixedPrice, formatted with two decimals in the invariant culture.
            this.ComputePrices(30, this._fixedPrice.ToString("0.00", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets defaults for a new report: the language comes from the customer contact or the app
        /// preferences, the report type is the first LOV entry, and the PDF email comes from the
        /// customer contact; the validity flags are then computed once.
        /// </summary>
        protected override void InitValues()
        {
            base.InitValues();

            // Languages
            MOT.Communication.Datatypes.Task.MTaskContact taskContact = this.WCSeTask.Contacts.FirstOrDefault((MOT.Communication.Datatypes.Task.MTaskContact x) => x.ContactType == (int)MOT.ViewModel.TaskContactType.Customer);
            // The customer contact's language wins when it exists and is not null; otherwise the
            // language from the application preferences is used.
            string lang = taskContact != null && taskContact.ContactInformation.Language != null ? taskContact.ContactInformation.Language : MLApplication.MLInstance.Preferences.Language;
            // The language is uppercased before matching, so "fr" selects "FR"; a language missing
            // from the allowed list selects null, which leaves the combo empty.
            this.ReportLanguage.InitSelectedEntry(this.ReportLanguage.ListLOV.FirstOrDefault((MLOVEntry x) => x.Code == lang.ToUpper())?.Code);

            // Select Field Assistance by default
            this.ReportType.InitSelectedEntry(this.ReportType.ListLOV.First().Code);

            // Goes through the property setter, so IsValidEmail is computed and the address is
            // written back to the customer contact; without a customer contact the text becomes
            // empty and IsValidEmail false.
            this.SendPdfViaEmailText = taskContact != null ? taskContact.ContactInformation.Email : "";

            // Initialize the flags to right values
            this.UpdateReasonValid();
            // Brings CompliantValid in line with whatever the Compliants combo holds after
            // initialization.
            this.UpdateCompliantValid();
        }

        /// <summary>
        /// Always requests the serial-number-against-dates check for this report.
        /// </summary>
        protected override bool sarNeedCheckSerialNrAgainstDates()
        {
            return true;
        }

        // This is SOR specific feature
        private void OnChangeModelSerial(object userData)
        {
            // The dialog's view model gets the task and a callback to refresh this report once the
            // model or serial number has been changed.
            var vm = new LordaTiaChangeModelAndSerialViewModel(this.WCSeTask, null, this.OnChangeModelSerialCompleteDoRefresh);
            var webViewHandler = new WebViewHandler(vm);

            var dialog = new XDialog(
                MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(
                    "/task/ChangeApplianceModelAndSerial.html",
                    vm, webViewHandler),
                vm);

            // The dialog loads the ChangeApplianceModelAndSerial page in a web view backed by vm
            // and is shown through XApplication navigation.
            XApplication.Instance.NavigateToDialog(dialog, vm);
        }

        /// <summary>
        /// Returns the Stackmark constant declared at the top of the class.
        /// </summary>
        public override string GetStackmark()
        {
            return Stackmark;
        }

        /// <summary>
        /// Fills every page from a stored report, with price computation suspended so combo events
        /// raised while loading do nothing; one full computation then runs at the end.
        /// </summary>
        protected override void InitializeFromReport(MReport report)
        {
            // Must stay set until all seven pages are read, because materials, flat rates and
            // discounts arrive on different pages and a partial set would give wrong totals.
            this._isComputePricesDisabled = true;

            this.ReadReportPage1(report);
            this.ReadReportPage2(report);
            this.ReadReportPage3(report);
            this.ReadReportPage4(report);
            this.ReadReportPage5(report);
            this.ReadReportPage6(report);
            this.ReadReportPage7(report);
            // Cleared before the final ComputePrices call, which would otherwise return
            // immediately.
            this._isComputePricesDisabled = false;

            // The report type is set again from SAR_CAT after loading, or to the first entry when
            // none was stored.
            this.ReportType.InitSelectedEntry(PullEntryValue(report, "SAR_CAT", REPORT_TYPE, null, this.ReportType.ListLOV.First().Code));

            // false keeps the additional discount that ReadReportPage6 loaded instead of zeroing
            // it.
            this.ComputePrices(false);
        }

        /// <summary>
        /// Reads report type, language, contract fields and two flags; the flags are true only when
        /// the stored text equals "True", compared ignoring case.
        /// </summary>
        private void ReadReportPage1(MReport report)
        {
            this.ReportType.InitSelectedEntry(PullEntryValue(report, "SAR_CAT", REPORT_TYPE, null, ""));
            this.ReportLanguage.InitSelectedEntry(PullEntryValue(report, "-", "SAR_LANG", null, ""));
            this.ContractNumber = PullEntryValue(report, "-", "CONTRACT_NR", null, "");
            this.ContractType = PullEntryValue(report, "-", "CONTRACT_TYPE", null, "");
            // Matched against bool.ToString, which is what SaveReportPage1 stores, so "true" and
            // "True" both read as true and anything else, an empty value included, reads as false.
            this.SendPdfViaEmail = string.Equals(PullEntryValue(report, "-", "SEND_PDF_VIA_EMAIL", null, ""), true.ToString(), StringComparison.CurrentCultureIgnoreCase);
            this.ApplianceInfoConfirmed = string.Equals(PullEntryValue(report, "-", "APPLIANCEINFOCONFIRMED", null, ""), true.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Restores the three address panels. Each block is read only when its LAST_NAME entry
        /// exists, which is probed by passing null as the fallback, and the owner block is read
        /// only when the owner panel is shown.
        /// </summary>
        private void ReadReportPage2(MReport report)
        {
            // Without a stored invoice address the panel keeps whatever contact it was built with.
            if (PullEntryValue(report, "BILL_ADDR", "LAST_NAME", null, null) != null)
            {
                this.InvoiceContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(report, "BILL_ADDR", "FIRST_NAME", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.LastName = PullEntryValue(report, "BILL_ADDR", "LAST_NAME", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.Street = PullEntryValue(report, "BILL_ADDR", "STREET", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(report, "BILL_ADDR", "HOUSENR", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(report, "BILL_ADDR", "ZIP", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.City = PullEntryValue(report, "BILL_ADDR", "CITY", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.Phone = PullEntryValue(report, "BILL_ADDR", "PHONE", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(report, "BILL_ADDR", "PHONE2", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(report, "BILL_ADDR", "PHONE3", null, "");
                this.InvoiceContactPanel.Contact.ContactInformation.Email = PullEntryValue(report, "BILL_ADDR", "EMAIL", null, "");
                this.InvoiceContactPanel.Contact.Reference = PullEntryValue(report, "BILL_ADDR", "CONTACTNR", null, "");
                string insertchange = PullEntryValue(report, "BILL_ADDR", "INSERT_CHANGE", null, "");
                // An empty INSERT_CHANGE marks a read-only panel whose choice defaults to "U"; any
                // stored value makes the panel editable with that choice.
                this.InvoiceContactPanel.Editable = !string.IsNullOrEmpty(insertchange);
                this.InvoiceContactPanel.InsertUpdateChoice = this.InvoiceContactPanel.Editable ? insertchange : "U";
            }

            if (PullEntryValue(report, "CUST_ADDR", "LAST_NAME", null, null) != null)
            {
                this.CustomerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(report, "CUST_ADDR", "FIRST_NAME", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(report, "CUST_ADDR", "LAST_NAME", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.Street = PullEntryValue(report, "CUST_ADDR", "STREET", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(report, "CUST_ADDR", "HOUSENR", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(report, "CUST_ADDR", "ZIP", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.City = PullEntryValue(report, "CUST_ADDR", "CITY", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(report, "CUST_ADDR", "PHONE", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(report, "CUST_ADDR", "PHONE2", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(report, "CUST_ADDR", "PHONE3", null, "");
                this.CustomerContactPanel.Contact.ContactInformation.Email = PullEntryValue(report, "CUST_ADDR", "EMAIL", null, "");
                this.CustomerContactPanel.Contact.Reference = PullEntryValue(report, "CUST_ADDR", "CONTACTNR", null, "");
                string insertchange = PullEntryValue(report, "CUST_ADDR", "INSERT_CHANGE", null, "");
                this.CustomerContactPanel.Editable = !string.IsNullOrEmpty(insertchange);
                this.CustomerContactPanel.InsertUpdateChoice = this.CustomerContactPanel.Editable ? insertchange : "U";
            }

            // Matches SaveReportPage2, which writes OWNER_ADDR only under the same condition.
            if (this.IsShowOwner)
            {
                if (PullEntryValue(report, "OWNER_ADDR", "LAST_NAME", null, null) != null)
                {
                    this.OwnerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(report, "OWNER_ADDR", "FIRST_NAME", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(report, "OWNER_ADDR", "LAST_NAME", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.Street = PullEntryValue(report, "OWNER_ADDR", "STREET", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(report, "OWNER_ADDR", "HOUSENR", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(report, "OWNER_ADDR", "ZIP", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.City = PullEntryValue(report, "OWNER_ADDR", "CITY", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(report, "OWNER_ADDR", "PHONE", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(report, "OWNER_ADDR", "PHONE2", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(report, "OWNER_ADDR", "PHONE3", null, "");
                    this.OwnerContactPanel.Contact.ContactInformation.Email = PullEntryValue(report, "OWNER_ADDR", "EMAIL", null, "");
                    this.OwnerContactPanel.Contact.Reference = PullEntryValue(report, "OWNER_ADDR", "CONTACTNR", null, "");
                    string insertchange = PullEntryValue(report, "OWNER_ADDR", "INSERT_CHANGE", null, "");
                    this.OwnerContactPanel.Editable = !string.IsNullOrEmpty(insertchange);
                    this.OwnerContactPanel.InsertUpdateChoice = this.OwnerContactPanel.Editable ? insertchange : "U";
                }
            }
        }

        /// <summary>
        /// Restores the flat-rate selections, visits, work time and additional costs. A missing
        /// travel or work code falls back to the current selection, and WORK_TIME falls back to
        /// "0".
        /// </summary>
        private void ReadReportPage3(MReport report)
        {
            // The current selection is passed as the fallback, so a report without this entry
            // keeps what is already selected.
            this.TravelCost.InitSelectedEntry(PullEntryValue(report, "COSTS_CAT", "TRAVEL_TOTAL_CODE", null, this.TravelCost.SelectedEntry));
            this.WorkCost.InitSelectedEntry(PullEntryValue(report, "COSTS_CAT", "WORK_COST_CODE", null, this.WorkCost.SelectedEntry));

            // Visits are rebuilt from C_CH_TASK_VISITS entries, one visit per sequence number in
            // ascending order, with times stored as DateTime tick strings by SaveReportPage3.
            this.TaskVisits = report.Entries.Where(entry => entry.Category == C_CH_TASK_VISITS)
                                .GroupBy(entry => entry.Sequence)
                                .OrderBy(g => g.Key)
                                .Select(tv =>
                                {
                                    // A missing start entry, or one with a null value, marks a
                                    // no-work visit whose Start stays null.
                                    var start = tv.SingleOrDefault(f => f.Fieldname == F_CH_TV_START);
                                    // A missing END value parses "0" and becomes a DateTime of
                                    // zero ticks.
                                    bool isNoWork = start?.Fieldvalue == null;
                                    return new TaskVisit
                                   {
                                       User = tv.SingleOrDefault(f => f.Fieldname == F_CH_TV_USER)
                                       .Fieldvalue,
                                       Start = isNoWork ? null : new DateTime(long.Parse(start.Fieldvalue ?? "0")),
                                       End = new DateTime(long.Parse(tv.SingleOrDefault(f => f.Fieldname == F_CH_TV_END)
                                           .Fieldvalue ?? "0")),
                                       NoWork = isNoWork
                                    };
                                }).ToList();

            // LoadData from entry and population combos
            this.WorkTime = int.Parse(PullEntryValue(report, "-", "WORK_TIME", null, "0"), CultureInfo.InvariantCulture);

            // Each stored ADDITIONAL_COST_CODE, in sequence order, becomes its own wired combo
            // appended after the combos the list already holds.
            foreach (MReportEntry reportEntry in report.Entries.Where(r => r.Category == "COSTS_CAT" && r.Fieldname == "ADDITIONAL_COST_CODE").OrderBy(r => r.Sequence))
            {
                // Each loaded combo gets its own list from GetAdditionalFlatratesLov and starts
                // with the stored code selected.
                ComboInfo loadedCost = new ComboInfo
                {
                    ListLOV = this.GetAdditionalFlatratesLov(),
                    SelectedEntry = reportEntry.Fieldvalue
                };
                loadedCost.UpdateSelectedEntryEvent += this.OnAdditionalCostSelected;
                this.AdditionalCosts.Add(loadedCost);
            }
        }

        /// <summary>
        /// Rebuilds the material list from SPARE_PART rows: each MATERIALNR entry's sequence
        /// locates its sibling fields, and a row is kept only when the report goes to Completed or
        /// the material is found among the task's used materials or the stored ones.
        /// </summary>
        private void ReadReportPage4(MReport report)
        {
            // Boolean.Parse accepts "True" and "False" in any case, as written by SaveReportPage4;
            // the fallback "false" covers reports without the entry.
            this.MatListConfirmed = Boolean.Parse(PullEntryValue(report, "SPARE_PART", "MATERIALLIST_CONFIRMED", null, "false"));

            // The query is lazy and runs only when AddRange enumerates it; any parse failure in a
            // row, such as an empty QUANTITY, throws out of this method at that point.
            var consumedmaterials = report.Entries.Where(entry => entry.Category == "SPARE_PART" && entry.Fieldname == "MATERIALNR")
                                               .Select(entrySpareKey =>
                                               {
                                                   string entrySpareDiscount = PullEntryValue(report, "SPARE_PART", "DISCOUNT", entrySpareKey.Sequence, "");
                                                   string entrySparePriceNoDiscount = PullEntryValue(report, "SPARE_PART", "UNIT_PRICE_NO_DISCOUNT", entrySpareKey.Sequence, "");
                                                   string entrySparePrice = PullEntryValue(report, "SPARE_PART", "UNIT_PRICE", entrySpareKey.Sequence, "");
                                                   string entrySpareMatNumber = PullEntryValue(report, "SPARE_PART", "MATERIALNR", entrySpareKey.Sequence, "");
                                                   string entrySpareQuantity = PullEntryValue(report, "SPARE_PART", "QUANTITY", entrySpareKey.Sequence, "");
                                                   string entrySpareIsCurrentVisit = PullEntryValue(report, "SPARE_PART", "IN_LAST_VISIT", entrySpareKey.Sequence, "");
                                                   string entrySpareGuid = PullEntryValue(report, "SPARE_PART", "USED_GUID", entrySpareKey.Sequence, "");
                                                   string entrySpareDescription = PullEntryValue(report, "SPARE_PART", "MATERIALDESC", entrySpareKey.Sequence, "");

                                                   // An empty IN_LAST_VISIT reads as false, which
                                                   // avoids bool.Parse on an empty string.
                                                   bool isCurrentUsage = !string.IsNullOrEmpty(entrySpareIsCurrentVisit) && bool.Parse(entrySpareIsCurrentVisit);
                                                   // Quantity must be an integer in invariant format,
                                                   // matching SaveReportPage4.
                                                   int qty = int.Parse(entrySpareQuantity, CultureInfo.InvariantCulture);
                                                   // A stored DISCOUNT is turned into a percentage of
                                                   // the undiscounted price. Example: 30.00 of 100.00
                                                   // gives 30. A zero base price gives 0% instead of
                                                   // dividing by zero.
                                                   decimal discountPrice = decimal.Parse(entrySpareDiscount, CultureInfo.InvariantCulture);
                                                   decimal unitNetPriceNoDiscount = decimal.Parse(entrySparePriceNoDiscount, CultureInfo.InvariantCulture);
                                                   // The UNIT_PRICE value is parsed only so that a
                                                   // malformed value throws, and the result is not
                                                   // used.
                                                   _ = decimal.Parse(entrySparePrice, CultureInfo.InvariantCulture);
                                                   // Dummy materials are matched further down by both
                                                   // material key and Cat3 against the stored GUID,
                                                   // because several dummies can share one key; real
                                                   // materials are matched by key alone.
                                                   bool isDummy = EvveTraMaterialHelper.IsDummyMaterial(entrySpareMatNumber);

                                                   return new
                                                   {
                                                       entrySpareMatNumber,
                                                       entrySpareGuid,
                                                       isDummy,
                                                       materialInfo =
                                                           new SARMaterial
                                                           {
                                                               IsDummy = isDummy, // Could be a dummy
                                                               CurrentVisit = isCurrentUsage, // Current visit mark
                                                               MaterialKey = entrySpareMatNumber,
                                                               Description = entrySpareDescription,
                                                               Quantity = qty,
                                                               Guid = entrySpareGuid,
                                                               UnitNetPrice = unitNetPriceNoDiscount,
                                                               UnitDiscountPercentage =
                                                                   unitNetPriceNoDiscount == 0 ? decimal.Zero :
                                                                   (discountPrice / unitNetPriceNoDiscount) * 100,
                                                           }
                                                   };
                                               })
                                               .Select(a => new
                                               {
                                                   a.entrySpareMatNumber,
                                                   a.entrySpareGuid,
                                                   a.isDummy,
                                                   a.materialInfo,
                                                   usedMaterialInThisVisit = a.isDummy ? this.Task.UsedMaterials.Find(m => m.MaterialKey == a.entrySpareMatNumber && m.Cat3 == a.entrySpareGuid) : this.Task.UsedMaterials.Find(m => m.MaterialKey == a.entrySpareMatNumber),
                                                   usedMaterialsForTask = TaskMaterialsStorage.Instance.GetUsedMaterialsForTask(this.Task.Id)
                                               })
                                               .Select(a => new
                                               {
                                                   a.materialInfo,
                                                   a.usedMaterialInThisVisit,
                                                   usedMaterialPreviosVisit = a.isDummy ? a.usedMaterialsForTask.Find(m => m.MaterialMaster.MaterialKey == a.entrySpareMatNumber && m.Cat3 == a.entrySpareGuid) : a.usedMaterialsForTask.Find(m => m.MaterialMaster.MaterialKey == a.entrySpareMatNumber),
                                               })
                                               .Where(a => this.ReportTemplate.DestinationStatus == TaskStatus.Completed.ToInt() || a.usedMaterialInThisVisit != null || a.usedMaterialPreviosVisit != null)
                                               .Select(a => a.materialInfo);

            // Enumerating the query here is what builds the SARMaterial objects; they are added
            // after the materials the list already holds.
            this.TaskMaterialsList.AddRange(consumedmaterials);
            this.RealignMaterialsToStorageForConsumed(false);
            this.UpdateMaterialPricesFromPreventive(report);
        }

        /// <summary>
        /// Restores the billing code and technical texts, the compliance code, the VAT number and
        /// Peppol id, and the repair code split into its three parts.
        /// </summary>
        private void ReadReportPage5(MReport report)
        {
            this.BillingCodes.InitSelectedEntry(PullEntryValue(report, "-", "BILLING_CODE", null, ""));
            // Runs the billing-code rule for the loaded code; this can blank
            // AccountContractNumber, which ReadReportPage6 reads back only afterwards.
            this.LogicForNorvanixSpecificCode();
            this.CustomerDescription = PullEntryValue(report, "-", "CUSTOMER_DESCRIPTION", null, "");
            this.ProbableCause = PullEntryValue(report, "-", "PROBABLE_CAUSE", null, "");
            this.Solution = PullEntryValue(report, "-", "SOLUTION", null, "");
            this.Compliants.InitSelectedEntry(PullEntryValue(report, "-", "COMPLIANT_CODE", null, ""));
            this.UpdateCompliantValid();
            this.VatNr = PullEntryValue(report, "-", "SAR_VAT_NR", null, "");
            this.PeppolId = PullEntryValue(report, "-", "SAR_PEPPOLID", null, "");

            // Siria codes
            var taskRepairCodeEntry = PullEntryValue(report, "-", "REPAIR_CODE", null, "");
            // Only repair codes of length 9 or 7 are decomposed; any other length leaves the three
            // code combos as they are.
            if (taskRepairCodeEntry != null && (taskRepairCodeEntry.Length == 9 || taskRepairCodeEntry.Length == 7))
            {
                this.SiriasComponentCode.InitSelectedEntry(this.GetSiriasComponentCodeFromRepairCode(taskRepairCodeEntry));
                this.SiriasDefectCode.InitSelectedEntry(this.GetSiriasDefectCodeFromRepairCode(taskRepairCodeEntry));
                this.SiriasReclamationCode.InitSelectedEntry(this.GetSiriasReclamationCodeCodeFromRepairCode(taskRepairCodeEntry));
            }

            this.RepairText = PullEntryValue(report, "-", "REPAIR_TEXT", null, "");
        }

        /// <summary>
        /// Restores the summary prices, the account data, the discount reason, the maximum amount
        /// and the payment method.
        /// </summary>
        private void ReadReportPage6(MReport report)
        {
            // Update display data
            this.ReportPrices.TotalNetPrice = EvveTra.ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", "BRUTTO", null, ""));
            // These totals are display data; InitializeFromReport recomputes them after loading,
            // keeping the loaded additional discount.
            this.ReportPrices.TotalAdditionalDiscount = EvveTra.ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", "DISCOUNT", null, ""));
            this.ReportPrices.TotalMaterialDiscountNetto = EvveTra.ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", "MATERIAL_DISCOUNT", null, ""));
            this.ReportPrices.TotalWithDiscountAndNetto = EvveTra.ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", "EXCL", null, ""));
            this.ReportPrices.TotalWithDiscountAndGross = EvveTra.ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", "INCL", null, ""));
            this.ReportPrices.TotalVATValue = EvveTra.ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", VAT, null, ""));

            // The flat rate and contract number are read first because ChooseAccount is derived
            // from them.
            this.AccountFlatrates.InitSelectedEntry(PullEntryValue(report, "ACCOUNT", "CNTR_TYPE", null, ""));
            this.AccountContractNumber = PullEntryValue(report, "ACCOUNT", "CNTR_NR", null, "");

            // Evaluated after the account fields above are read, so it reflects the stored
            // account state.
            this.ChooseAccount = !string.IsNullOrEmpty(this.AccountFlatrates.SelectedEntry) || !string.IsNullOrEmpty(this.AccountContractNumber);

            // Read after ChooseAccount is set, since the ChooseAccount setter runs AccountCheck,
            // which empties Reasons when no account is chosen.
            this.Reasons.InitSelectedEntry(PullEntryValue(report, "COSTS_CAT", "DISCOUNT_REASON", null, ""));
            this.MaxAmount.InitSelectedEntry(PullEntryValue(report, "CASH_BOOK_CAT", "AMOUNT", null, ""));
            this.PaymentMethod.InitSelectedEntry(PullEntryValue(report, "CASH_BOOK_CAT", PAYMENT_METHOD, null, ""));
        }

        /// <summary>
        /// Reads the free-text notes; an absent entry leaves Notes empty.
        /// </summary>
        private void ReadReportPage7(MReport r)
        {
            this.Notes = PullEntryValue(r, "NOTICE_CAT", "NOTICE_TEXT", null, "");
        }

        /// <summary>
        /// Rewrites the report's entry list from scratch, page by page. A report without TaskReport
        /// is skipped; otherwise the entries are created or cleared first so no stale keys survive.
        /// </summary>
        protected override void SaveReport()
        {
            if (this.TaskReport == null)
            {
                return;
            }

            // A null list is replaced instead of cleared so the Push calls below always have a
            // list to add to.
            if (this.TaskReport.Entries == null)
            {
                this.TaskReport.Entries = new List<MReportEntry>();
            }
            else
            {
                this.TaskReport.Entries.Clear();
            }

            // Page order only affects the order of entries in the list; each reader locates values
            // by category, field and sequence.
            this.SaveReportPage1();
            this.SaveReportPage2();
            this.SaveReportPage3();
            this.SaveReportPage4();
            this.SaveReportPage5();
            this.SaveReportPage6();
            this.SaveReportPage7();

            // The version must always be the last field being saved
            PushEntryValue(this.TaskReport, "-", "MOT_VERSION", MApplication.Instance.Platform.ApplicationVersion);
        }

        /// <summary>
        /// Writes type, language, contract, appliance confirmation, the fixed-price marker unless
        /// the report is preventive, and the three PDF email fields.
        /// </summary>
        private void SaveReportPage1()
        {
            PushEntryValue(this.TaskReport, "SAR_CAT", REPORT_TYPE, this.ReportType.GetSelectedEntryCode());
            PushEntryValue(this.TaskReport, "-", "SAR_LANG", this.ReportLanguage.GetSelectedEntryCode());
            PushEntryValue(this.TaskReport, "-", "CONTRACT_NR", this.ContractNumber);
            PushEntryValue(this.TaskReport, "-", "CONTRACT_TYPE", this.ContractType);
            PushEntryValue(this.TaskReport, "-", "APPLIANCEINFOCONFIRMED", this.ApplianceInfoConfirmed.ToString());
            // Preventive reports never store the fixed-price marker.
            if (!this.IsPreventiveSAR)
            {
                PushEntryValue(this.TaskReport, "-", FIX_PRICE, this.IsFixPriceLogic);
            }

            // When emailing is hidden, sending is stored as false and the address as empty
            // whatever the form holds; in both cases IS_ALREADY_SENT_PDF_VIA_EMAIL is reset to
            // false.
            if (!this.ShowEmailingPDF)
            {
                PushEntryValue(this.TaskReport, "-", "SEND_PDF_VIA_EMAIL", false.ToString());
                PushEntryValue(this.TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", false.ToString());
                PushEntryValue(this.TaskReport, "-", "EMAIL_PDF_ADDRESS", "");
            }
            else
            {
                PushEntryValue(this.TaskReport, "-", "SEND_PDF_VIA_EMAIL", this.SendPdfViaEmail.ToString());
                PushEntryValue(this.TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", false.ToString());
                PushEntryValue(this.TaskReport, "-", "EMAIL_PDF_ADDRESS", this.CustomerContactPanel.Contact.ContactInformation.Email);
            }
        }

        /// <summary>
        /// Each address block is written only when its panel is shown, and ReadReportPage2 checks
        /// for LAST_NAME before reading a block back.
        /// </summary>
        private void SaveReportPage2()
        {
            if (this.IsShowInvoice)
            {
                PushEntryValue(this.TaskReport, "BILL_ADDR", "FIRST_NAME", this.InvoiceContactPanel.Contact.ContactInformation.FirstName);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "LAST_NAME", this.InvoiceContactPanel.Contact.ContactInformation.LastName);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "STREET", this.InvoiceContactPanel.Contact.ContactInformation.Street);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "HOUSENR", this.InvoiceContactPanel.Contact.ContactInformation.HouseNr);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "ZIP", this.InvoiceContactPanel.Contact.ContactInformation.Zipcode);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "CITY", this.InvoiceContactPanel.Contact.ContactInformation.City);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "PHONE", this.InvoiceContactPanel.Contact.ContactInformation.Phone);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "PHONE2", this.InvoiceContactPanel.Contact.ContactInformation.Phone2);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "PHONE3", this.InvoiceContactPanel.Contact.ContactInformation.Phone3);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "EMAIL", this.InvoiceContactPanel.Contact.ContactInformation.Email);
                PushEntryValue(this.TaskReport, "BILL_ADDR", "CONTACTNR", this.InvoiceContactPanel.Contact.Reference);
                // Read-only panels store an empty INSERT_CHANGE, which ReadReportPage2 turns back
                // into a read-only panel with choice "U".
                PushEntryValue(this.TaskReport, "BILL_ADDR", "INSERT_CHANGE", this.InvoiceContactPanel.Editable ? this.InvoiceContactPanel.InsertUpdateChoice : "");
            }

            if (this.IsShowCustomer)
            {
                PushEntryValue(this.TaskReport, "CUST_ADDR", "FIRST_NAME", this.CustomerContactPanel.Contact.ContactInformation.FirstName);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "LAST_NAME", this.CustomerContactPanel.Contact.ContactInformation.LastName);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "STREET", this.CustomerContactPanel.Contact.ContactInformation.Street);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "HOUSENR", this.CustomerContactPanel.Contact.ContactInformation.HouseNr);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "ZIP", this.CustomerContactPanel.Contact.ContactInformation.Zipcode);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "CITY", this.CustomerContactPanel.Contact.ContactInformation.City);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "PHONE", this.CustomerContactPanel.Contact.ContactInformation.Phone);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "PHONE2", this.CustomerContactPanel.Contact.ContactInformation.Phone2);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "PHONE3", this.CustomerContactPanel.Contact.ContactInformation.Phone3);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "EMAIL", this.CustomerContactPanel.Contact.ContactInformation.Email);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "CONTACTNR", this.CustomerContactPanel.Contact.Reference);
                PushEntryValue(this.TaskReport, "CUST_ADDR", "INSERT_CHANGE", this.CustomerContactPanel.Editable ? this.CustomerContactPanel.InsertUpdateChoice : "");
            }

            if (this.IsShowOwner)
            {
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "FIRST_NAME", this.OwnerContactPanel.Contact.ContactInformation.FirstName);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "LAST_NAME", this.OwnerContactPanel.Contact.ContactInformation.LastName);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "STREET", this.OwnerContactPanel.Contact.ContactInformation.Street);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "HOUSENR", this.OwnerContactPanel.Contact.ContactInformation.HouseNr);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "ZIP", this.OwnerContactPanel.Contact.ContactInformation.Zipcode);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "CITY", this.OwnerContactPanel.Contact.ContactInformation.City);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "PHONE", this.OwnerContactPanel.Contact.ContactInformation.Phone);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "PHONE2", this.OwnerContactPanel.Contact.ContactInformation.Phone2);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "PHONE3", this.OwnerContactPanel.Contact.ContactInformation.Phone3);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "EMAIL", this.OwnerContactPanel.Contact.ContactInformation.Email);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "CONTACTNR", this.OwnerContactPanel.Contact.Reference);
                PushEntryValue(this.TaskReport, "OWNER_ADDR", "INSERT_CHANGE", this.OwnerContactPanel.Editable ? this.OwnerContactPanel.InsertUpdateChoice : "");
            }
        }

        /// <summary>
        /// Writes the chosen travel and work codes and prices, the travel and work times, the
        /// additional cost total and codes, and the visits.
        /// </summary>
        private void SaveReportPage3()
        {
            // Both the code and its price text from Additionalinfo are stored, so the price stays
            // readable even if the LOV changes later.
            PushEntryValue(this.TaskReport, "COSTS_CAT", "TRAVEL_TOTAL_CODE", this.TravelCost.GetSelectedEntryCode());
            PushEntryValue(this.TaskReport, "COSTS_CAT", "TRAVEL_TOTAL_PRICE", this.TravelCost.GetSelectedEntryAdditionalInfo());
            PushEntryValue(this.TaskReport, "COSTS_CAT", "WORK_COST_CODE", this.WorkCost.GetSelectedEntryCode());
            PushEntryValue(this.TaskReport, "COSTS_CAT", "WORK_TOTAL_PRICE", this.WorkCost.GetSelectedEntryAdditionalInfo());
            // Travel time is taken from the task's time info, while work time comes from this view
            // model.
            PushEntryValue(this.TaskReport, "-", "TRAVEL_TIME", WCSeTask.TimeInfo.TravelTime.ToString(CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "-", "WORK_TIME", this.WorkTime.ToString(CultureInfo.InvariantCulture));
            // The rounded total of all additional cost prices; placeholder entries convert to 0
            // and do not affect the sum.
            var sum = this.AdditionalCosts.Sum(additionalCostCombo => Convert.ToDecimal(additionalCostCombo.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture));
            sum = ComputingUtility.DoApproximation(sum);
            PushEntryValue(this.TaskReport, "COSTS_CAT", AdditionalFlatrateLovGroup, sum.ToString(CultureInfo.InvariantCulture));
            // Only non-empty codes are written, with consecutive sequences starting at 0. Example:
            // combos holding "", "A1" and "B2" give A1 at 0 and B2 at 1, the order ReadReportPage3
            // restores.
            int idx = 0;
            foreach (ComboInfo additionalCostCombo in this.AdditionalCosts.Where(ac => !string.IsNullOrEmpty(ac.GetSelectedEntryCode())))
            {
                PushEntryValue(this.TaskReport, "COSTS_CAT", "ADDITIONAL_COST_CODE", additionalCostCombo.GetSelectedEntryCode(), idx);
                idx++;
            }

            // Visits
            idx = 0;
            // Each visit gets its own sequence number, which ReadReportPage3 uses to group the
            // user, start and end entries back together.
            foreach (TaskVisit visits in this.TaskVisits)
            {
                PushEntryValue(this.TaskReport, C_CH_TASK_VISITS, F_CH_TV_USER, visits.User, idx);
                // No-work visits store a null start, which ReadReportPage3 reads back as a no-work
                // visit with no Start.
                PushEntryValue(this.TaskReport, C_CH_TASK_VISITS, F_CH_TV_START, visits.NoWork ? null : visits.Start?.Ticks.ToString(), idx);
                PushEntryValue(this.TaskReport, C_CH_TASK_VISITS, F_CH_TV_END, visits.End.Ticks.ToString(), idx);
                ++idx;
            }
        }

        /// <summary>
        /// Writes one SPARE_PART group per material with positive quantity, using consecutive line
        /// ids, followed by the list confirmation flag.
        /// </summary>
        private void SaveReportPage4()
        {
            int lineId = 0;
            // Materials with zero quantity are not saved, so they are gone after a reload.
            foreach (SARMaterial taskMaterial in this.TaskMaterialsList.Where(mat => mat.Quantity > 0))
            {
                if (taskMaterial == null)
                {
                    throw new ArgumentException("Unexpected situation where Material is not recognized (it should never occur). Contact your Administrator");
                }

                PushEntryValue(this.TaskReport, "SPARE_PART", "USED_GUID", taskMaterial.Guid, lineId, true);
                PushEntryValue(this.TaskReport, "SPARE_PART", "MATERIALNR", taskMaterial.MaterialKey, lineId);
                PushEntryValue(this.TaskReport, "SPARE_PART", "QUANTITY", taskMaterial.Quantity.ToString(CultureInfo.InvariantCulture), lineId);
                // Prices are written with two decimals in the invariant culture; ReadReportPage4
                // turns DISCOUNT divided by UNIT_PRICE_NO_DISCOUNT back into a percentage.
                PushEntryValue(this.TaskReport, "SPARE_PART", "UNIT_PRICE_NO_DISCOUNT", taskMaterial.UnitNetPrice.ToString("0.00", CultureInfo.InvariantCulture), lineId);
                PushEntryValue(this.TaskReport, "SPARE_PART", "UNIT_PRICE", taskMaterial.UnitNetPriceDiscounted.ToString("0.00", CultureInfo.InvariantCulture), lineId);
                PushEntryValue(this.TaskReport, "SPARE_PART", "DISCOUNT", taskMaterial.UnitDiscountPrice.ToString("0.00", CultureInfo.InvariantCulture), lineId);
                PushEntryValue(this.TaskReport, "SPARE_PART", "IN_LAST_VISIT", taskMaterial.CurrentVisit.ToString(), lineId);
                PushEntryValue(this.TaskReport, "SPARE_PART", "MATERIALDESC", taskMaterial.Description.ToString(), lineId);

                lineId++;
            }

            // Written once, outside the per-material sequences.
            PushEntryValue(this.TaskReport, "SPARE_PART", "MATERIALLIST_CONFIRMED", this.MatListConfirmed.ToString());
        }

        /// <summary>
        /// Writes the billing code, the technical texts, compliance, the VAT number, the Peppol id
        /// and the composed repair code with its text.
        /// </summary>
        private void SaveReportPage5()
        {
            // Technichal section
            PushEntryValue(this.TaskReport, "-", "BILLING_CODE", this.BillingCodes.GetSelectedEntryCode());
            PushEntryValue(this.TaskReport, "-", "CUSTOMER_DESCRIPTION", this.CustomerDescription);
            PushEntryValue(this.TaskReport, "-", "PROBABLE_CAUSE", this.ProbableCause);
            PushEntryValue(this.TaskReport, "-", "SOLUTION", this.Solution);
            PushEntryValue(this.TaskReport, "-", "COMPLIANT_CODE", this.Compliants.GetSelectedEntryCode());
            PushEntryValue(this.TaskReport, "-", "SAR_VAT_NR", this.VatNr);
            PushEntryValue(this.TaskReport, "-", "SAR_PEPPOLID", this.PeppolId);

            // Siria Codes
            PushEntryValue(this.TaskReport, "-", "REPAIR_CODE", this.GetRepairCode());
            PushEntryValue(this.TaskReport, "-", "REPAIR_TEXT", this.RepairText);
        }

        /// <summary>
        /// Writes the summary prices, VAT rate and currency, the payment data, the discount reason
        /// and the account fields.
        /// </summary>
        private void SaveReportPage6()
        {
            // Prices
            PushEntryValue(this.TaskReport, "COSTS_CAT", "BRUTTO", System.Convert.ToString(this.ReportPrices.TotalNetPrice, CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "COSTS_CAT", "DISCOUNT", System.Convert.ToString(this.ReportPrices.TotalAdditionalDiscount, CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "COSTS_CAT", "MATERIAL_DISCOUNT", System.Convert.ToString(this.ReportPrices.TotalMaterialDiscountNetto, CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "COSTS_CAT", "EXCL", System.Convert.ToString(this.ReportPrices.TotalWithDiscountAndNetto, CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "COSTS_CAT", "INCL", System.Convert.ToString(this.ReportPrices.TotalWithDiscountAndGross, CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "COSTS_CAT", VAT, System.Convert.ToString(this.ReportPrices.TotalVATValue, CultureInfo.InvariantCulture));
            // The VAT percentage parsed in LoadLOVs is stored with the report.
            PushEntryValue(this.TaskReport, "COSTS_CAT", "TAX_RATE", System.Convert.ToString(this._vatPerc, CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "COSTS_CAT", "CURRENCY", base._sarCurrency);
            PushEntryValue(this.TaskReport, "COSTS_CAT", "MATERIALS_COST", System.Convert.ToString(this.ReportPrices.TotalMaterialsPriceNoDiscount, CultureInfo.InvariantCulture));

            // Payment
            PushEntryValue(this.TaskReport, "CASH_BOOK_CAT", PAYMENT_METHOD, this.PaymentMethod.GetSelectedEntryCode());
            // The cash-book amount is always the gross total after discounts, not a separately
            // entered value.
            PushEntryValue(this.TaskReport, "CASH_BOOK_CAT", "AMOUNT", System.Convert.ToString(this.ReportPrices.TotalWithDiscountAndGross, CultureInfo.InvariantCulture));
            PushEntryValue(this.TaskReport, "COSTS_CAT", "DISCOUNT_REASON", this.Reasons.GetSelectedEntryCode());

            // Account
            PushEntryValue(this.TaskReport, "ACCOUNT", "CNTR_TYPE", this.AccountFlatrates.GetSelectedEntryCode());
            // Written as "True" or "False"; ReadReportPage6 does not read this entry and derives
            // ChooseAccount from the flat rate and contract number instead.
            PushEntryValue(this.TaskReport, "ACCOUNT", "IS_ACCOUNT", this.ChooseAccount ? "True" : "False");
            PushEntryValue(this.TaskReport, "ACCOUNT", "CNTR_NR", this.AccountContractNumber);
        }

        private void SaveReportPage7()
        {
            PushEntryValue(this.TaskReport, "NOTICE_CAT", "NOTICE_TEXT", this.Notes);
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failing page, so the user sees one message at a
        /// time, in page order.
        /// </summary>
        protected override bool CheckReport()
        {
            return this.CheckReportPage1()
                && this.CheckReportPage2()
                && this.CheckReportPage3()
                && this.CheckReportPage4()
                && this.CheckReportPage5()
                && this.CheckReportPage6()
                && this.CheckReportPage7();
        }

        /// <summary>
        /// Checks the appliance data, the confirmation tick and the PDF email in a fixed order,
        /// showing the first failure only.
        /// </summary>
        private bool CheckReportPage1()
        {
            // check appliance info
            // model
            if (this.ApplianceModelNumberStatus.Equals("nok"))
            {
                // The status properties are compared with "nok"; any other status value passes
                // these checks.
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_APPL_MODEL_NUMBER", "Missing/Invalid mandatory field: Appliance Model Number (PAGE1)"), MessageType.Info);
                return false;
            }

            // serial
            if (this.ApplianceSerialNumberStatus.Equals("nok"))
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_APPL_SERIAL_NUMBER", "Missing/Invalid mandatory field: Appliance Serial Number (PAGE1)"), MessageType.Info);
                return false;
            }

            // purchase date
            if (this.AppliancePurchaseDateStatus.Equals("nok"))
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_APPL_PURCHASEDATE", "Missing/Invalid mandatory field: Appliance PurchaseDate (PAGE1)"), MessageType.Info);
                return false;
            }

            // Check if the information is not already overriden
            if (this.WCSeTask.AppliancePurchaseDate.HasValue)
            {
                // A stored purchase date earlier than 1 January 1900 is rejected with the same
                // message as a missing date.
                if (this.WCSeTask.AppliancePurchaseDate.Value.Before(new DateTime(1900, 1, 1)))
                {
                    MApplication.Instance.ShowMessage(
                      MApplication.Translate("Error", "Error"),
                      MApplication.Translate("SOR_CHECKREPORT_APPL_PURCHASEDATE", "Missing/Invalid mandatory field: Appliance PurchaseDate (PAGE1)"), MessageType.Info);
                    return false;
                }
            }

            // The task itself must carry a model and serial number, independent of the status
            // flags checked above.
            if (string.IsNullOrEmpty(this.WCSeTask.ApplianceModelNumber))
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_APPL_MODEL_NUMBER", "Missing/Invalid mandatory field: Appliance Model Number (PAGE1)"), MessageType.Info);
                return false;
            }

            if (string.IsNullOrEmpty(this.WCSeTask.ApplianceSerialNumber))
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_APPL_SERIAL_NUMBER", "Missing/Invalid mandatory field: Appliance Serial Number (PAGE1)"), MessageType.Info);
                return false;
            }

            if (this.ApplianceModelStatus == "nok")
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_APPL_MODEL_NUMBER", "Missing/Invalid mandatory field: Appliance Model Number (PAGE1)"), MessageType.Info);
                return false;
            }

            // info confirmed
            if (!this.ApplianceInfoConfirmed)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_APP_INFO_NOT_CHECKED", "Appliance info must be verified and confirmed (PAGE1)"), MessageType.Info);
                return false;
            }

            // If we don't have an email address, can't be sent
            if (this.SendPdfViaEmail && string.IsNullOrEmpty(this.CustomerContactPanel.Contact.ContactInformation.Email))
            {
                // An address is needed only when sending the PDF is selected.
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_CUSTOMER_EMAIL", "Missing/Invalid mandatory field: Customer email (PAGE1)"), MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each shown address panel must pass CheckContactValid, checked in the order owner,
        /// invoice, customer; hidden panels are not checked.
        /// </summary>
        private bool CheckReportPage2()
        {
            // Check mandatory fields for address panels
            if (this.IsShowOwner && (!this.CheckContactValid(this.OwnerContactPanel.Contact)))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SOR_CHECKREPORT_OWNERCONTACT", "Missing mandatory field: Owner Contact (PAGE2)"), MessageType.Info);
                return false;
            }

            if (this.IsShowInvoice && (!this.CheckContactValid(this.InvoiceContactPanel.Contact)))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SOR_CHECKREPORT_INVOICE_CONTACT", "Missing mandatory field: Invoice Contact (PAGE2)"), MessageType.Info);
                return false;
            }

            if (this.IsShowCustomer && (!this.CheckContactValid(this.CustomerContactPanel.Contact)))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SOR_CHECKREPORT_WORKUNIT_WRONG", "Missing mandatory field: Customer Contact (PAGE2)"), MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Page 3 has no mandatory fields and always passes.
        /// </summary>
        private bool CheckReportPage3()
        {
            return true;
        }

        /// <summary>
        /// Checks material price consistency, dummy materials of the current visit and the list
        /// confirmation.
        /// </summary>
        private bool CheckReportPage4()
        {
            foreach (var taskMaterial in this.TaskMaterialsList.Where(mat => mat.Quantity > 0))
            {
                // Fails only when both conditions hold: the discounted unit price is negative and
                // the discount exceeds the undiscounted price.
                if (taskMaterial.UnitNetPriceDiscounted < 0 && taskMaterial.UnitDiscountPrice > taskMaterial.UnitNetPrice)
                {
                    MApplication.Instance.ShowMessage(
                      MApplication.Translate("Error", "Error"),
                      MApplication.Translate("SOR_CHECKREPORT_MATPRICE_CONSISTENCY", "There is a consistency error in the price or discount for materials"), MessageType.Info);
                    return false;
                }
            }

            // Only materials marked as used in the current visit are checked for dummy details.
            foreach (var usedMaterial in this.TaskMaterialsList.Where(mat => mat.CurrentVisit))
            {
                if (usedMaterial.IsDummy)
                {
                    // material is dymmy
                    if (usedMaterial.Quantity > 0 && string.IsNullOrEmpty(usedMaterial.Description) || usedMaterial.UnitNetPrice < 0)
                    {
                        MApplication.Instance.ShowMessage(
                          MApplication.Translate("Error", "Error"),
                          MApplication.Translate("SOR_CHECKREPORT_DUMMY_MISSING_DESCRIPTION_OR_UNIPRICE", "Missing description or price for the material dummy"), MessageType.Info);
                        return false;
                    }
                }
            }

            // The material list must be confirmed even when it holds no materials.
            if (!this.MatListConfirmed)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_MATLIST_CONFIIRM", "Missing confirmation check for the material list consumption"), MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires a billing code, enforces the minimum net total for code "T", and then requires
        /// the technical texts, compliance and the three SIRIAS codes.
        /// </summary>
        private bool CheckReportPage5()
        {
            // -1 means no minimum check. Inside the "T" branch the value is first reset to null,
            // so a null left after the two report-type checks means no parameter applied.
            decimal? nullIfSarMinValueIsNotIntrested = -1;
            // A null code fails at once; the remaining checks assume a billing code is present.
            if (this.BillingCodes.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SOR_CHECKREPORT_BILLINGCODE", "Missing mandatory field: Billing code (PAGE5)"), MessageType.Info);
                return false;
            }

            // Try to decode the min value if SAR type is determinetd by billing code
            // This is usually is SAR for free, or cases when minimal amount has been consumed
            // Belgim uses parameter MIN_SAR_VALUE_BE, NL uses MIN_SAR_VALUE_NL
            // if this variable is null it means that we are not intrested to determine is SAR supposed not to have a minimal value (this is saftey switch)
            if (this.BillingCodes.GetSelectedEntryCode() == "T")
            {
                // Example: for an NL report with MIN_SAR_VALUE_NL "50.00", a net total of 40.00
                // fails and 50.00 passes; a report type that is neither NL nor BE leaves null and
                // shows the missing-parameter message.
                nullIfSarMinValueIsNotIntrested = null;
                if (this.Report.Type == EvveTra.Communication.Datatypes.Report.MWCReportConstant.SOR_NL)
                {
                    nullIfSarMinValueIsNotIntrested = decimal.Parse(ParametersStorage.Instance.Get("MIN_SAR_VALUE_NL"), CultureInfo.InvariantCulture);
                }

                if (this.Report.Type == EvveTra.Communication.Datatypes.Report.MWCReportConstant.SOR_BE)
                {
                    nullIfSarMinValueIsNotIntrested = decimal.Parse(ParametersStorage.Instance.Get("MIN_SAR_VALUE_BE"), CultureInfo.InvariantCulture);
                }

                if (nullIfSarMinValueIsNotIntrested == null)
                {
                    MApplication.Instance.ShowMessage(
                        MApplication.Translate("Error", "Error"),
                        MApplication.Translate("SOR_CHECKREPORT_MISSING_PARAM", "System is not provided on mandatory paramter MIN_SAR_VALUE_NL or MIN_SAR_VALUE_BE"), MessageType.Info);
                    return false;
                }

                // A parameter value of -1 turns the minimum check off for that country.
                if (nullIfSarMinValueIsNotIntrested != -1 && this.ReportPrices.TotalNetPrice < nullIfSarMinValueIsNotIntrested)
                {
                    MApplication.Instance.ShowMessage(
                      MApplication.Translate("Error", "Error"),
                      MApplication.Translate("SOR_CHECKREPORT_MINIMAL_SAR_VALUE", "Minimal SAR cost is violated"), MessageType.Info);
                    return false;
                }
            }

            // Technical tab info
            if (string.IsNullOrEmpty(this.CustomerDescription))
            {
                // Each technical text must be non-empty; whitespace alone passes.
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_CUSTOMERDESCRIPTION", "Missing mandatory field: Customer Description (PAGE5)"), MessageType.Info);
                return false;
            }

            if (string.IsNullOrEmpty(this.ProbableCause))
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_PROBABLECAUSE", "Missing mandatory field: Probable Cause (PAGE5)"), MessageType.Info);
                return false;
            }

            if (string.IsNullOrEmpty(this.Solution))
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_SOLUTION", "Missing mandatory field: Solution (PAGE5)"), MessageType.Info);
                return false;
            }

            // CompliantValid is kept current by UpdateCompliantValid whenever the Compliants
            // selection changes.
            if (!this.CompliantValid)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_COMPLIANT", "Missing mandatory field: Compliant (PAGE6)"), MessageType.Info);
                return false;
            }

            // Verify if siria fields if mandatory
            if (this.SiriasComponentCode.GetSelectedEntryCode() == null)
            {
                // All three SIRIAS codes must be selected, checked in the order component, defect,
                // reclamation.
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_SIRIASCOMPONENT", "Missing mandatory field: SIRIAS Component (PAGE5)"), MessageType.Info);
                return false;
            }

            if (this.SiriasDefectCode.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_SIRIAS_DEFECT", "Missing mandatory field: SIRIAS Defect (PAGE5)"), MessageType.Info);
                return false;
            }

            if (this.SiriasReclamationCode.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_SIRIAS_RECLAMATION", "Missing mandatory field: SIRIAS Reclamation (PAGE5)"), MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the discount reason, the maximum amount, the payment method and, when an account
        /// is involved, its flat rate and contract number.
        /// </summary>
        private bool CheckReportPage6()
        {
            if (!this.ReasonValid)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_REASON", "Missing mandatory field: Reason (PAGE6)"), MessageType.Info);
                return false;
            }

            if (!this.MaxAmountValid)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_MAX_AMOUNT", "Missing mandatory field: Max Amount (PAGE5)"), MessageType.Info);
                return false;
            }

            if (this.PaymentMethod.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(
                  MApplication.Translate("Error", "Error"),
                  MApplication.Translate("SOR_CHECKREPORT_PAYMENT_METHOD", "Missing mandatory field: Payment method (PAGE5)"), MessageType.Info);
                return false;
            }

            // With an account chosen, both the flat rate and the contract number are mandatory.
            if (this.ChooseAccount)
            {
                if (this.AccountFlatrates.GetSelectedEntryCode() == null)
                {
                    MApplication.Instance.ShowMessage(
                      MApplication.Translate("Error", "Error"),
                      MApplication.Translate("SOR_CHECKREPORT_ACCOUNT_FLATRATE", "Missing mandatory field: Account flatrate (PAGE5)"), MessageType.Info);
                    return false;
                }

                if (string.IsNullOrEmpty(this.AccountContractNumber))
                {
                    MApplication.Instance.ShowMessage(
                      MApplication.Translate("Error", "Error"),
                      MApplication.Translate("SOR_CHECKREPORT_CONTACTNUMBER", "Missing mandatory field: Contract Number (PAGE6)"), MessageType.Info);
                    return false;
                }
            }

            // Separate from the account check: a billing code starting with "TI" requires the
            // contract number even when no account is chosen.
            if (this.IsMandatoryContractNumberByBLogic && string.IsNullOrEmpty(this.AccountContractNumber))
            {
                MApplication.Instance.ShowMessage(
                      MApplication.Translate("Error", "Error"),
                      MApplication.Translate("SOR_CHECKREPORT_CONTACTNUMBER", "Missing mandatory field: Contract Number (PAGE6)"), MessageType.Info);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Page 7 has no mandatory fields and always passes.
        /// </summary>
        private bool CheckReportPage7()
        {
            return true;
        }

        /// <summary>
        /// Setters that will overload AppliancePurchaseDate logic with the logic needed for this report
        /// </summary>
        public new DateTime? AppliancePurchaseDate
        {
            // Reads straight from the task, so the value shown is always the one the task holds.
            get
            {
                return this.WCSeTask.AppliancePurchaseDate;
            }

            // Every assignment runs the full past-date check, because false is passed for the
            // ignore flag.
            set
            {
                this.SetAppliancePurchaseDate(value, false);
            }
        }

        /// <summary>
        /// After the base accepts the date, the billing codes are rebuilt because their
        /// availability depends on the purchase date; if the base rejects it, nothing is refreshed
        /// and false is returned.
        /// </summary>
        public override bool SetAppliancePurchaseDate(DateTime? purchaseDate, bool ignorePurchasDateInPastCheck = false)
        {
            if (!base.SetAppliancePurchaseDate(purchaseDate, ignorePurchasDateInPastCheck))
            {
                return false;
            }

            // Update Billing codes if that is case
            this.BillingCodes.ListLOV = this.GetBillingCodesLov();       // Refresh combo
            // Replacing ListLOV raises nothing by itself here, so both the combo and the date are
            // announced explicitly.
            this.OnPropertyChanged(nameof(this.BillingCodes));             // Notify UI about change
            this.OnPropertyChanged(nameof(this.AppliancePurchaseDate));    // Notify UI about change

            return true;
        }

        /// <summary>
        /// Computes all totals from the selected travel, work and additional flat rates and the
        /// materials, applies the additional discount, VAT and rounding, and then reconciles the
        /// discount with the rounded figures. It does nothing while suspended, in fixed-price mode
        /// or for prepaid orders.
        /// </summary>
        protected override void ComputePrices(bool resetDiscount = false)
        {
            // Check extra condition as we can be called from others
            if (this._isComputePricesDisabled || FIX_PRICE.Equals(this.IsFixPriceLogic))
            {
                return;
            }

            // Prepaid orders keep whatever totals they already have.
            if (this.IsPrepaidOrder)
            {
                return;
            }

            // Set before any property changes so that handlers they trigger, which call back into
            // ComputePrices, return at once.
            this._isComputePricesDisabled = true;

            // Property-change events are held back during the calculation and two summary
            // notifications are sent at the end.
            this.IsPropertyChangedDisabled = true;
            // Unselected combos point to placeholders priced "0.00", so they add nothing.
            decimal travelPrice = Convert.ToDecimal(this.TravelCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            decimal workPrice = Convert.ToDecimal(this.WorkCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            decimal additional = this.AdditionalCosts.Sum(additionalCostCombo => Convert.ToDecimal(additionalCostCombo.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture));

            // materials
            decimal totalMaterialsPriceWithDiscoount = 0;
            decimal totalMaterialsPrice = 0;
            // UnitDiscountPrice is the discount amount per unit and UnitNetPriceDiscounted the
            // price left after it. Example: 30 and 70 at quantity 2 give a discount total of 60
            // and a discounted total of 140.
            foreach (SARMaterial taskMaterial in this.TaskMaterialsList.Where(materialInfo => materialInfo.Quantity != 0))
            {
                totalMaterialsPriceWithDiscoount += taskMaterial.UnitDiscountPrice * taskMaterial.Quantity;
                totalMaterialsPrice += taskMaterial.UnitNetPriceDiscounted * taskMaterial.Quantity;
            }

            // The undiscounted materials total is discounted plus discount, 200 in the example
            // above; in fixed-price mode it is 0.
            this.ReportPrices.TotalMaterialsPriceNoDiscount = FIX_PRICE.Equals(this.IsFixPriceLogic) ? 0 : totalMaterialsPrice + totalMaterialsPriceWithDiscoount;

            EvviRel.AppBase.Log.Logger.info("- Materials DONE");

            // reset
            if (resetDiscount)
            {
                // Callers pass true after account or maximum-amount changes so a stale discount
                // does not carry over.
                this.ReportPrices.TotalAdditionalDiscount = 0;
            }

            // logic calculation
            this.ReportPrices.TotalNetPrice = this.ReportPrices.TotalMaterialsPriceNoDiscount + workPrice + travelPrice + additional;
            // The material discount is kept apart from the additional discount so both can be
            // shown and saved separately.
            this.ReportPrices.TotalMaterialDiscountNetto = totalMaterialsPriceWithDiscoount;

            // Gross before discounts, used as the starting point of the account flat-rate
            // calculation below.
            this.ReportPrices.TotalGrossPrice = ComputingUtility.GetGrossPrice(this.ReportPrices.TotalNetPrice, this._vatPerc);

            // The net after discounts is clamped at 0, so discounts larger than the net total do
            // not make it negative.
            this.ReportPrices.TotalWithDiscountAndNetto = Math.Max(this.ReportPrices.TotalNetPrice - (this.ReportPrices.TotalAdditionalDiscount + this.ReportPrices.TotalMaterialDiscountNetto), 0);
            // VAT is computed on the discounted net and rounded separately; the gross is that
            // rounded VAT plus the net.
            this.ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(this.ReportPrices.TotalWithDiscountAndNetto * this._vatPerc / 100M);
            this.ReportPrices.TotalWithDiscountAndGross = ComputingUtility.DoApproximation(this.ReportPrices.TotalVATValue + this.ReportPrices.TotalWithDiscountAndNetto);

            // With a non-zero account flat rate the gross total is forced to that rate. The gap is
            // turned back into net through VAT and, less the material discount, becomes the additional discount.
            // Example at 21% VAT: gross 242.00, account rate 121.00, no prior discounts, so the
            // additional discount is (242-121)*100/121 = 100.00 net and the net after discount is
            // 100.00.
            if (this._forceCostsToAccountOnly)
            {
                // Use AdditionalCosts to set new discount, so the total cost is equal to sum of AccountCosts
                decimal totalGrossAmount = decimal.Parse(this.AccountFlatrates.SelectedAdditionalInfo, CultureInfo.InvariantCulture);

                // zero in net, and set as additional discount
                decimal computedNetDifference = ((this.ReportPrices.TotalGrossPrice - totalGrossAmount) * 100 / (100 + this._vatPerc)) - this.ReportPrices.TotalMaterialDiscountNetto;
                // The same calculation then runs again with this discount, so the discounted gross
                // ends up close to the account amount.
                this.ReportPrices.TotalAdditionalDiscount = computedNetDifference;

                // Repeat calculations
                this.ReportPrices.TotalNetPrice = this.ReportPrices.TotalMaterialsPriceNoDiscount + workPrice + travelPrice + additional;
                this.ReportPrices.TotalMaterialDiscountNetto = totalMaterialsPriceWithDiscoount;

                this.ReportPrices.TotalGrossPrice = ComputingUtility.GetGrossPrice(this.ReportPrices.TotalNetPrice, this._vatPerc);

                this.ReportPrices.TotalWithDiscountAndNetto = Math.Max(this.ReportPrices.TotalNetPrice - (this.ReportPrices.TotalAdditionalDiscount + this.ReportPrices.TotalMaterialDiscountNetto), 0);
                this.ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(this.ReportPrices.TotalWithDiscountAndNetto * this._vatPerc / 100M);
                this.ReportPrices.TotalWithDiscountAndGross = ComputingUtility.DoApproximation(this.ReportPrices.TotalVATValue + this.ReportPrices.TotalWithDiscountAndNetto);
            }

            // final rounding
            this.ReportPrices.TotalNetPrice = ComputingUtility.DoApproximation(this.ReportPrices.TotalNetPrice);
            // All totals are rounded once more so the stored and displayed values are consistent.
            this.ReportPrices.TotalMaterialDiscountNetto = ComputingUtility.DoApproximation(this.ReportPrices.TotalMaterialDiscountNetto);
            this.ReportPrices.TotalGrossPrice = ComputingUtility.DoApproximation(this.ReportPrices.TotalGrossPrice);
            this.ReportPrices.TotalWithDiscountAndNetto = ComputingUtility.DoApproximation(this.ReportPrices.TotalWithDiscountAndNetto);
            this.ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(this.ReportPrices.TotalVATValue);
            this.ReportPrices.TotalWithDiscountAndGross = ComputingUtility.DoApproximation(this.ReportPrices.TotalWithDiscountAndGross);

            // The additional discount is recomputed from the rounded figures so that net minus
            // material discount minus additional discount equals the discounted net. Example: net
            // 100, material discount 20, requested discount 90 gives a clamped net of 0, so the
            // discount becomes 80.
            this.ReportPrices.TotalAdditionalDiscount = ComputingUtility.DoApproximation((this.ReportPrices.TotalNetPrice - (this.ReportPrices.TotalMaterialDiscountNetto + this.ReportPrices.TotalWithDiscountAndNetto)));

            EvviRel.AppBase.Log.Logger.info("- Summary costs DONE");

            // Notify UI about changes
            this.IsPropertyChangedDisabled = false;
            // Sent only after the flag is reset so the UI reads the finished figures.
            this.OnPropertyChanged(nameof(this.ReportPrices));
            this.OnPropertyChanged(nameof(this.AdditionalDiscount));
            // Cleared before UpdateReasonValid, which can cause further changes leading back to
            // ComputePrices.
            this._isComputePricesDisabled = false;

            // Gets executed outside to avoid loop conditions
            this.UpdateReasonValid();
        }

        /// <summary>
        /// Handles a total typed by the user: 10 means a net value and 30 a gross value. In
        /// fixed-price mode the totals are set directly; otherwise the typed total is turned into
        /// an additional discount and the full computation runs.
        /// </summary>
        protected override void ComputePrices(int specificChangeField, string value)
        {
            // A call arriving while another computation is running is dropped instead of queued.
            if (this._isComputePricesDisabled)
            {
                return; // Avoid unnececarry calculation when another part of the system already triggered excution
            }

            this._isComputePricesDisabled = true;

            // parse value
            decimal price = Convert.ToDecimal(value, CultureInfo.InvariantCulture);

            // In fixed-price mode the entered price becomes the whole total, and no material or
            // additional discount is applied.
            if (FIX_PRICE.Equals(this.IsFixPriceLogic))
            {
                price = Convert.ToDecimal(value, CultureInfo.InvariantCulture);

                // differences in basic calculation:
                // net = price
                // material discount  0
                // additional discount 0
                switch (specificChangeField)
                {
                    // Example at 21% VAT: a net of 100.00 gives VAT 21.00, a discounted net of
                    // 100.00 and a gross from GetGrossPrice; a negative entry zeroes the totals.
                    case 10: // net changed
                        if (price < 0)
                        {
                            this.ReportPrices.TotalNetPrice = 0;
                            this.ReportPrices.TotalVATValue = 0;
                            this.ReportPrices.TotalWithDiscountAndNetto = 0;
                            this.ReportPrices.TotalWithDiscountAndGross = 0;
                        }
                        else
                        {
                            this.ReportPrices.TotalNetPrice = price;
                            this.ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(price * this._vatPerc / 100M);
                            this.ReportPrices.TotalWithDiscountAndNetto = price;
                            this.ReportPrices.TotalWithDiscountAndGross = ComputingUtility.GetGrossPrice(price, this._vatPerc);
                        }

                        break;
                    // The gross entry is first converted back to net, so net, VAT and gross are
                    // all derived from the same net value.
                    case 30: // gross changed
                        // A negative net leaves the totals at 0 and the VAT value as it was.
                        if (ComputingUtility.GetNetPrice(price, this._vatPerc) < 0)
                        {
                            this.ReportPrices.TotalNetPrice = 0;
                            this.ReportPrices.TotalWithDiscountAndNetto = 0;
                            this.ReportPrices.TotalWithDiscountAndGross = 0;
                        }
                        else
                        {
                            decimal net = ComputingUtility.GetNetPrice(price, this._vatPerc);
                            this.ReportPrices.TotalNetPrice = net;
                            this.ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(net * this._vatPerc / 100M);
                            this.ReportPrices.TotalWithDiscountAndNetto = net;
                            this.ReportPrices.TotalWithDiscountAndGross = ComputingUtility.GetGrossPrice(net, this._vatPerc);
                        }

                        break;
                }

                // Notify UI about changes
                this._isComputePricesDisabled = false;
                this.OnPropertyChanged(nameof(this.ReportPrices));

                // Do not recalculate anything else
            }
            else
            {
                // Outside fixed-price mode, the entry is clamped between 0 and the undiscounted
                // net, and the additional discount is derived from it.
                switch (specificChangeField)
                {
                    // The discount is derived from the value already held in
                    // TotalWithDiscountAndNetto; price only decides which branch runs. Example:
                    // net 200, material discount 20 and discounted net 150 give an additional
                    // discount of 30.
                    case 10: // net changed
                        if (price < 0)
                        {
                            this.ReportPrices.TotalWithDiscountAndNetto = 0;
                        }
                        else if (price > this.ReportPrices.TotalNetPrice)
                        {
                            // total cannot be higher than netto
                            this.ReportPrices.TotalWithDiscountAndNetto = this.ReportPrices.TotalNetPrice;
                        }
                        else
                        {
                            // net changed, gross changed
                            this.ReportPrices.TotalAdditionalDiscount = this.ReportPrices.TotalNetPrice - this.ReportPrices.TotalMaterialDiscountNetto - this.ReportPrices.TotalWithDiscountAndNetto;
                        }

                        break;
                    case 30: // gross changed
                        // The gross entry is converted to net only to pick the branch; the
                        // discount is then derived from the net of the gross value already held.
                        decimal netFromGross = ComputingUtility.GetNetPrice(price, this._vatPerc);
                        if (netFromGross < 0)
                        {
                            this.ReportPrices.TotalWithDiscountAndNetto = 0;
                        }
                        else if (netFromGross > this.ReportPrices.TotalNetPrice)
                        {
                            // total cannot be higher than netto
                            this.ReportPrices.TotalWithDiscountAndNetto = this.ReportPrices.TotalNetPrice;
                        }
                        else
                        {
                            // net changed, gross changed
                            decimal tmp = ComputingUtility.GetNetPrice(this.ReportPrices.TotalWithDiscountAndGross, this._vatPerc);
                            this.ReportPrices.TotalAdditionalDiscount = this.ReportPrices.TotalNetPrice - this.ReportPrices.TotalMaterialDiscountNetto - tmp;
                        }

                        break;
                }

                // The flag is cleared first; otherwise the full computation called next would
                // return at once.
                this._isComputePricesDisabled = false;
                // The full computation runs without resetting the discount, so the discount set
                // above feeds into the totals.
                this.ComputePrices();
            }
        }

        /// <summary>
        /// Override is needed since NL report do not follow commpon logic
        /// </summary>
        public override void EvveTraPostInitialize()
        {
            // Don't miss important base initialization
            base.EvveTraPostInitialize();
            // Travel and work changes simply reprice the report.
            this.TravelCost.UpdateSelectedEntryEvent += _ =>
            {
                this.ComputePrices();
            };
            this.WorkCost.UpdateSelectedEntryEvent += _ =>
            {
                this.ComputePrices();
            };

            // Two handlers follow a billing code change, registered in this order:
            // UpdateBillingCode reprices the report and applies the contract rule, then
            // RecalculateBecauseGaranties adjusts discounts and flat rates.
            this.BillingCodes.UpdateSelectedEntryEvent += _ =>
            {
                this.UpdateBillingCode();
            };

            this.BillingCodes.UpdateSelectedEntryEvent += this.RecalculateBecauseGaranties;

            // Reason and compliance changes only refresh their validity flags.
            this.Reasons.UpdateSelectedEntryEvent += _ =>
            {
                this.UpdateReasonValid();
            };

            this.Compliants.UpdateSelectedEntryEvent += _ =>
            {
                this.UpdateCompliantValid();
            };

            // The first maximum-amount handler refreshes MaxAmountValid.
            this.MaxAmount.UpdateSelectedEntryEvent += _ =>
            {
                this.UpdateMaxAmountValid();
            };

            // The second one sets the gross total directly from the selected maximum amount's
            // Additionalinfo; when the selection has no such value, the prices are recomputed with
            // the discount reset.
            this.MaxAmount.UpdateSelectedEntryEvent += _ =>
            {
                if (this.MaxAmount.SelectedAdditionalInfo != null)
                {
                    // The value is parsed in the invariant culture, so the LOV must store it with
                    // a dot as decimal separator.
                    this.ReportPrices.TotalWithDiscountAndGross = decimal.Parse(this.MaxAmount.SelectedAdditionalInfo, CultureInfo.InvariantCulture);
                }
                else
                {
                    this.ComputePrices(true);
                }
            };

            // Changing the account flat rate rebuilds the invoice contact, the discounts and the
            // payment settings in AccountChange.
            this.AccountFlatrates.UpdateSelectedEntryEvent += this.AccountChange;

            // A payment method change clears the reason and contract number when no account is
            // chosen.
            this.PaymentMethod.UpdateSelectedEntryEvent += this.AccountCheck;
            // Called once by hand so the state matches the flat rate already selected, or the
            // empty one, before any user input.
            this.AccountChange(this.AccountFlatrates); // Force account initialization
        }

        /// <summary>
        /// Reprices the report, applies the contract-number rule, and in fixed-price mode warns
        /// that a final price may need to be entered.
        /// </summary>
        private void UpdateBillingCode()
        {
            this.ComputePrices();

            this.LogicForNorvanixSpecificCode();
            this.OnPropertyChanged(nameof(this.IsMandatoryContractNumberByBLogic));
            // The warning appears only when the report is in fixed-price mode and a billing code
            // is actually selected.
            if (this.IsFixPriceLogic == FIX_PRICE && this.BillingCodes.GetSelectedEntryCode() != null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("SOR_BX_BILLINGCODE_SELECTED", "This is a fix price document. PLease check if necessary to enter a final price (for example 179€) "), MessageType.Info);
            }
        }

        /// <summary>
        /// Builds every combo after the base lists and reads the VAT percentage; the LOV lookups
        /// follow MasterTypeLov, so the report template must already be known.
        /// </summary>
        protected override void LoadLOVs()
        {
            base.LoadLOVs();

            // Users of the organization "NL" get Dutch only; everyone else can choose Dutch or
            // French. The other entries of GetLanguageLOV are never offered.
            var allowedLanguages = MLApplication.MLInstance.ResourceModel.User.OrganizationExternalId == "NL"
                ? this.GetLanguageLOV().Where(x => x.Code == "NL").ToList() : this.GetLanguageLOV().Where(x => x.Code == "NL" || x.Code == "FR").ToList();

            this.ReportLanguage = new ComboInfo
            {
                ListLOV = allowedLanguages
            };

            this.TravelCost = new ComboInfo
            {
                ListLOV = this.GetTripTimeFlatratesLov()
            };

            this.WorkCost = new ComboInfo
            {
                ListLOV = this.GetWorkTimeFlatratesLov()
            };

            // The list is created before InitializeAdditionalConsts, which clears it and adds the
            // first empty combo.
            this.AdditionalCosts = new List<ComboInfo>();

            this.InitializeAdditionalConsts();

            this.BillingCodes = new ComboInfo
            {
                ListLOV = this.GetBillingCodesLov()
            };

            this.Compliants = new ComboInfo
            {
                ListLOV = this.GetCompliantLov()
            };

            this.Reasons = new ComboInfo
            {
                ListLOV = this.GetReasonsLov()
            };

            this.MaxAmount = new ComboInfo
            {
                ListLOV = this.GetMaxAmountLov()
            };

            this.AccountFlatrates = new ComboInfo
            {
                ListLOV = this.GetAccountFlatrateLov()
            };

            this.PreffiledNotes = new ComboInfo
            {
                ListLOV = this.GetPreffiledNotesLov()
            };

            // The VAT LOV must hold exactly one entry, whose Code is the rate, for example "21"
            // for 21%.
            List<MLOVEntry> vatList = MLApplication.MLInstance.LOVManager.GetLov(
                this.MasterTypeLov,
                VAT,
                new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            // Zero or several entries stop initialization with an IllegalStateException instead of
            // guessing a rate.
            if (vatList.Count != 1)
            {
                throw new IllegalStateException("Cannot find the VAT %.");
            }

            // Parsed in the invariant culture; every VAT and gross calculation and the TAX_RATE
            // entry use this value.
            this._vatPerc = decimal.Parse(vatList[0].Code, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Replaces every additional-cost combo with a single empty one; combos removed here keep
        /// whatever event subscriptions they had.
        /// </summary>
        private void InitializeAdditionalConsts()
        {
            this.AdditionalCosts.Clear(); // Clearing is old code. Strange, but I don't known the implications
            this.AdditionalCosts.Add(this.CreateAdditionalCost());
        }

        /// <summary>
        /// Applies the selected account flat rate: it loads the invoice contact, VAT number and
        /// Peppol id for the account, selects payment "A", applies the rules of the dedicated
        /// account codes and recomputes prices. Without a selection it falls back to the task's
        /// invoice contact and removes material discounts.
        /// </summary>
        private void AccountChange(ComboInfo self)
        {
            // Reset first, so only the default branch below can turn forced account pricing back
            // on.
            this._forceCostsToAccountOnly = false;
            bool recalculatePrices = false;
            // The query is lazy and is evaluated inside each loop, so it sees the quantities
            // current at that moment.
            IEnumerable<SARMaterial> materialList = this.TaskMaterialsList.Where(mat => mat.Quantity > 0); // No point include dummies they are replaced later

            if (!string.IsNullOrEmpty(this.AccountFlatrates.SelectedEntry))
            {
                // First throws if the selected code is missing from the list.
                MLOVEntry account = this.AccountFlatrates.ListLOV.First(x => x.Code == this.AccountFlatrates.SelectedEntry);
                EvveTra.Communication.Datatypes.Task.MWCTaskContact taskContact = LordaTiaApplication.LordaTiaInstance.GetBillingAddress(this.AccountFlatrates.SelectedEntry);
                // A null billing address means account data could not be fetched; the account
                // choice is switched off and nothing else is changed.
                if (taskContact == null)
                {
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SorNLReport_MissingMandatoryData", "Cannot retrieve Account Data (probably you are offline or the server is unreachable."), MessageType.Info);
                    this.ChooseAccount = false;
                    return;
                }

                // The invoice panel starts from the account's billing address; some branches below
                // replace it with the task's invoice contact.
                this.InvoiceContactPanel = new ContactPanel(taskContact);
                this.VatNr = taskContact.AccountVATNr;
                this.PeppolId = taskContact.AccountPeppolId;

                // Payment "A" is preselected for every account; the default branch changes it to
                // "C" when it forces the account amount.
                this.PaymentMethod.SelectedEntry = "A";

                // Each dedicated code has its own branch; all other codes are handled in default.
                switch (account.Code)
                {
                    // Gives every material with positive quantity a 30% discount and recomputes
                    // with the additional discount reset.
                    case ACCOUNT_BELGIUM_ZENVENOR:
                        // 30%
                        foreach (var taskMaterial in materialList)
                        {
                            taskMaterial.UnitDiscountPercentage = 30;
                        }

                        recalculatePrices = true;
                        break;
                    // Only shows a message asking to check the date; prices and discounts are left
                    // alone.
                    case ACCOUNT_2222222:
                        MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SorNLReport_Account2222222CheckDate", "Account selected need to check Date"), MessageType.Info);
                        break;
                    // Keeps the task's own invoice contact, or an empty one when the task has
                    // none, instead of the account's billing address.
                    case ACCOUNT_BELGIUM_602825:

                        // Belgium: invoice address changed at task level
                        MTaskContact wccTask = this.Task.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.Invoice);
                        this.InvoiceContactPanel = wccTask != null ? new ContactPanel(wccTask) : new ContactPanel(new MTaskContact());

                        break;
                    // Makes all materials free and uses the task's invoice contact.
                    case ACCOUNT_NETHERLAND_8888888:

                        // Netherland: Demo account
                        foreach (var taskMaterial in materialList)
                        {
                            taskMaterial.UnitDiscountPercentage = 100;
                        }

                        MTaskContact wccTask1 = this.Task.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.Invoice);
                        this.InvoiceContactPanel = wccTask1 != null ? new ContactPanel(wccTask1) : new ContactPanel(new MTaskContact());
                        break;
                    // Any other account forces its price only when Additionalinfo holds a non-zero
                    // amount; a zero amount changes nothing beyond the common steps above.
                    default:
                        // A comma is accepted as decimal separator, so "121,00" and "121.00" both
                        // parse as 121.
                        if (decimal.Parse(account.Additionalinfo.Replace(',', '.'), CultureInfo.InvariantCulture) != 0)
                        {
                            this._forceCostsToAccountOnly = true;
                            recalculatePrices = true;

                            // A reason is chosen because the forced discount is never zero, and
                            // UpdateReasonValid would otherwise mark the report invalid; payment
                            // switches to "C".
                            this.Reasons.SelectedEntry = "V"; // To avoid crash ...
                            this.PaymentMethod.SelectedEntry = "C";
                            MTaskContact wccTask2 = this.Task.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.Invoice);
                            this.InvoiceContactPanel = wccTask2 != null ? new ContactPanel(wccTask2) : new ContactPanel(new MTaskContact());
                        }

                        break;
                }
            }
            else
            {
                // Without an account, the invoice data comes back from the task's invoice contact,
                // or from an empty contact when there is none.
                MTaskContact wccTask = this.Task.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.Invoice);
                this.InvoiceContactPanel = wccTask != null ? new ContactPanel(wccTask) : new ContactPanel(new MTaskContact());
                // VAT number and Peppol id fall back to empty strings when the task has no invoice
                // contact.
                this.VatNr = wccTask != null ? (wccTask.ContactInformation as EvveTra.Communication.Datatypes.Task.MWCContactInformation).TaxNumber : "";
                this.PeppolId = wccTask != null ? (wccTask.ContactInformation as EvveTra.Communication.Datatypes.Task.MWCContactInformation).PeppolId : "";

                // HOTFIX; Not the best place to put this check,
                if (!FIX_PRICE.Equals(IsFixPriceLogic))
                {
                    foreach (var taskMaterial in materialList)
                    {
                        taskMaterial.UnitDiscountPercentage = 0;
                    }
                }

                // First throws if the reasons list is empty.
                this.Reasons.SelectedEntry = this.Reasons.ListLOV.First().Code; // Just set foirst item
            }

            // Validity is refreshed before repricing because the reason may have changed in either
            // branch.
            this.UpdateReasonValid();

            this.OnPropertyChanged(nameof(this.TaskMaterialsList));
            // The discount is reset only when a branch asked for a recalculation; otherwise the
            // user's discount is kept.
            this.ComputePrices(recalculatePrices);
        }

        /// <summary>
        /// The argument is ignored; when no account is chosen, the discount reason and the contract
        /// number are emptied.
        /// </summary>
        private void AccountCheck(ComboInfo self)
        {
            if (!this.ChooseAccount)
            {
                this.Reasons.SelectedEntry = string.Empty;
                this.ContractNumber = string.Empty;
            }
        }

        /// <summary>
        /// Valid means any non-empty compliance entry is selected.
        /// </summary>
        private void UpdateCompliantValid()
        {
            var validation = !string.IsNullOrEmpty(this.Compliants.SelectedEntry);
            this.CompliantValid = validation;
        }

        /// <summary>
        /// A reason is required exactly when there is a discount, where the discount is the
        /// additional discount plus the material discount.
        /// </summary>
        private void UpdateReasonValid()
        {
            decimal discount = this.ReportPrices.TotalAdditionalDiscount + this.ReportPrices.TotalMaterialDiscountNetto;
            bool hasReason = !string.IsNullOrEmpty(this.Reasons.SelectedEntry);

            // Example: no discount and no reason is valid, 15.00 with a reason is valid, and 15.00
            // without a reason or a reason without any discount is invalid.
            this.ReasonValid = (discount == 0 && !hasReason) || (discount != 0 && hasReason);

            this.UpdateMaxAmountValid();
        }

        /// <summary>
        /// Reasons "M" and "T" require a maximum amount; any other reason, or none, passes.
        /// </summary>
        private void UpdateMaxAmountValid()
        {
            var reason = this.Reasons.GetSelectedEntryCode();
            this.MaxAmountValid = ((!"M".Equals(reason) && !"T".Equals(reason)) || !string.IsNullOrEmpty(this.MaxAmount.GetSelectedEntryCode()));
        }

        private ComboInfo CreateAdditionalCost()
        {
            // The empty-string code selects the placeholder entry, so a new combo starts with no
            // cost and adds 0 to the sums.
            ComboInfo result = new ComboInfo { ListLOV = this.GetAdditionalFlatratesLov(), SelectedEntry = string.Empty };
            result.UpdateSelectedEntryEvent += this.OnAdditionalCostSelected;
            return result;
        }

        /// <summary>
        /// Keeps a blank combo at the top of the additional-cost list. Once the top combo holds a
        /// real choice, a new blank one is inserted above it, and the report is repriced every
        /// time.
        /// </summary>
        private void OnAdditionalCostSelected(ComboInfo self)
        {
            // If there is an empty one selected, it happens in the first time and when we enter a value
            if (!string.Empty.Equals(this.AdditionalCosts[0].SelectedEntry))
            {
                // The placeholder is removed from the list of the combo that fired, so that combo
                // no longer offers the empty choice.
                self.ListLOV.RemoveAt(0);

                // The new blank combo is inserted at index 0 already wired, ready for the next
                // cost.
                this.AdditionalCosts.Insert(0, this.CreateAdditionalCost());
                this.OnPropertyChanged(nameof(this.AdditionalCosts));
            }

            this.ComputePrices();
        }

        /// <summary>
        /// Unsubscribes before removing so the dropped combo no longer triggers a recomputation; an
        /// index outside the list throws.
        /// </summary>
        public void RemoveAdditionalCost(int index)
        {
            this.AdditionalCosts[index].UpdateSelectedEntryEvent -= this.OnAdditionalCostSelected;
            this.AdditionalCosts.RemoveAt(index);
            this.OnPropertyChanged(nameof(this.AdditionalCosts));
            this.ComputePrices();
        }

        public void AddSelectedNote()
        {
            // Appends the selected note's text plus a newline, so repeated picks build a list of
            // lines; a null Notes simply becomes the note text.
            this.Notes += string.Format("{0}\n", this.PreffiledNotes.GetSelectedEntryText());
        }

        /// <summary>
        /// Offers the report types, leaving out the fixed-price type when fixed prices are disabled
        /// for the country or the report is preventive.
        /// </summary>
        protected override List<MLOVEntry> GetReportTypeLOV()
        {
            MLApplication.MLInstance.LOVManager.GetLov(
                this.MasterTypeLov,
                REPORT_TYPE,
                new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));

            if (!this.IsFixPriceLogicEnabled || this.IsPreventiveSAR)
            {
                return MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, REPORT_TYPE).FindAll(le => !le.Code.Equals(FIX_PRICE_CODE));
            }

            return MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, REPORT_TYPE);
        }

        /// <summary>
        /// The four languages known to the form; LoadLOVs narrows them to Dutch, or to Dutch and
        /// French.
        /// </summary>
        private List<MLOVEntry> GetLanguageLOV()
        {
            return new List<MLOVEntry>()
            {
                new MLOVEntry { Code = "NL", Text = MApplication.Translate("Language_Netherland", "Netherland")},
                new MLOVEntry { Code = "DE", Text = MApplication.Translate("Language_German", "German")},
                new MLOVEntry { Code = "FR", Text = MApplication.Translate("Language_French", "French")},
                new MLOVEntry { Code = "EN", Text = MApplication.Translate("Language_English", "English")}
            };
        }

        private List<MLOVEntry> GetTripTimeFlatratesLov()
        {
            List<MLOVEntry> result = MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, TripTimeFlatrateLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            // A placeholder with null code and price "0.00" goes first, so an empty choice
            // converts to zero in the price sums.
            result.Insert(
                    0,
                    new MLOVEntry
                    {
                        Additionalinfo = "0.00",
                        Code = null,
                        Text = MApplication.Translate("SorNLReport_TravelCost_Empty", "Choose TravelCost")
                    });
            return result;
        }

        private List<MLOVEntry> GetWorkTimeFlatratesLov()
        {
            List<MLOVEntry> result = MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, WorkunitFlatrateLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            result.Insert(
                    0,
                    new MLOVEntry
                    {
                        Additionalinfo = "0.00",
                        Code = null,
                        Text = MApplication.Translate("SorNLReport_WorkCost_Empty", "Choose WorkCost")
                    });
            return result;
        }

        private List<MLOVEntry> GetAdditionalFlatratesLov()
        {
            List<MLOVEntry> result = MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, AdditionalFlatrateLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            // The placeholder's code is the empty string, the value CreateAdditionalCost selects
            // and that SaveReportPage3 and OnAdditionalCostSelected treat as no choice.
            result.Insert(
                    0,
                    new MLOVEntry
                    {
                        Code = string.Empty,
                        Text = MApplication.Translate("SorNLReport_AdditionalCost_Empty", "Choose Additional Cost")
                    });
            return result;
        }

        /// <summary>
        /// Filters billing codes by the age of the appliance. Each entry's Additionalinfo holds
        /// "left,right" in days after the purchase date, where a negative value disables that bound
        /// and entries without Additionalinfo are never offered.
        /// </summary>
        private List<MLOVEntry> GetBillingCodesLov()
        {
            List<MLOVEntry> items = MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, FcCodeLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            var allowedLovItems = new List<MLOVEntry>();

            // TS12
            // Do special Filter
            // SAR Billing codes are shown conditionally
            // For left or right we use appliance purchase date
            // If PurchaseDate is set billing code will be determined with a simple logic

            if (this.WCSeTask.AppliancePurchaseDate != null)
            {
                // To try to parse it
                DateTime purchaseDate = this.WCSeTask.AppliancePurchaseDate.Value;

                // Main logic loop, find billing codes applicable
                foreach (MLOVEntry item in items)
                {
                    // If purcahse date is missing just use first string ignoring
                    if (string.IsNullOrEmpty(item.Additionalinfo))
                    {
                        continue;
                    }

                    // Lets break 2 segments X,Y
                    string[] range = item.Additionalinfo.Split(','); // First is X second is Y
                    // Both parts must be integers and at least one comma must be present.
                    int left = int.Parse(range[0].Trim());
                    int right = int.Parse(range[1].Trim());

                    // Date arithmetic beyond the DateTime range throws; the error is logged and
                    // the entry left out.
                    try
                    {
                        // With a non-negative left bound, the task must be created after purchase
                        // date plus left days. Example: "0,730" with a task created 60 days after
                        // purchase passes here, because day 0 is earlier.
                        if (left >= 0)
                        {
                            // recalculate expression
                            DateTime limit = purchaseDate.AddDays(left);

                            // if todays data is more far of purchase date then add
                            if (!(limit < this.WCSeTask.CreateDt))
                            {
                                // Means negative, out of range
                                continue;
                            }
                        }

                        // With a non-negative right bound, the task must be created before
                        // purchase date plus right days; in the same example, day 730 is later
                        // than day 60, so the entry is offered.
                        if (right >= 0)
                        {
                            // Lets do same calculations
                            DateTime limit = purchaseDate.AddDays(right);

                            // if todays data is more far of purchase date then add
                            if (!(limit > this.WCSeTask.CreateDt))
                            {
                                // Means negative, out of range
                                continue;
                            }
                        }

                        // We ended using additional item
                        allowedLovItems.Add(item);
                    }
                    catch (Exception ex)
                    {
                        // Means we received right and not left and logic is not computable
                        EvviRel.AppBase.Log.Logger.error(ex.Message);
                    }
                }
            }
            else
            {
                // There is no point to search left and right logic, simply force user to enter SAR since it is a waranty claim, so no SAR
                foreach (MLOVEntry item in items)
                {
                    // If purcahse date is missing just use first string ignoring
                    if (string.IsNullOrEmpty(item.Additionalinfo))
                    {
                        continue;
                    }

                    // Lets break 2 segments X,Y
                    string[] range = item.Additionalinfo.Split(','); // First is X second is Y
                    int left = int.Parse(range[0].Trim());
                    int right = int.Parse(range[1].Trim());
                    // Without a purchase date, only entries whose two bounds are both negative are
                    // offered.
                    if (left < 0 && right < 0)
                    {
                        allowedLovItems.Add(item);
                    }
                }
            }

            // May be empty, which leaves the combo without choices and makes CheckReportPage5 fail
            // on the billing code.
            return allowedLovItems;
        }

        /// <summary>
        /// The compliance list uses the same fixed type and group for both countries.
        /// </summary>
        private List<MLOVEntry> GetCompliantLov()
        {
            return MLApplication.MLInstance.LOVManager.GetLov("COMPLIANCE_VALUE", "COMPLIANCE_VALUE", new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
        }

        private List<MLOVEntry> GetReasonsLov()
        {
            return MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, ReportCodeLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
        }

        private List<MLOVEntry> GetMaxAmountLov()
        {
            return MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, MaxAmountLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
        }

        private List<MLOVEntry> GetAccountFlatrateLov()
        {
            return MLApplication.MLInstance.LOVManager.GetLov(this.MasterTypeLov, AccountFlatrateLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
        }

        private List<MLOVEntry> GetPreffiledNotesLov()
        {
            // Prefilled notes come from SarMasterType rather than MasterTypeLov and are sorted by
            // their text.
            return MLApplication.MLInstance.LOVManager.GetLov(SarMasterType, NoticesLovGroup, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null)).OrderBy(x => x.Text).ToList();
        }
    }
}
