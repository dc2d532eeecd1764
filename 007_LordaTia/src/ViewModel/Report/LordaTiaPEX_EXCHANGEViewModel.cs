/*
 * Backs an editable exchange report for a task. It loads the report's stored key/value entries
 * into bindable properties and contact panels, lets the user edit them, validates the result and
 * writes it back. Entries are grouped under the section keys PEX_REPORT, BILL_ADDR, CUST_ADDR and
 * OWNER_ADDR. Each read page has a matching save page that uses the same keys, so a value survives
 * a load and a save unchanged. Three combo boxes get their choice lists from the LOV manager,
 * keyed by the master type from GetMasterTypeByCountry, which a subclass can override. Choosing an
 * exchange reason can make the first missing-spare 12NC mandatory, and CheckReport enforces that
 * flag along with the other required fields.
 */
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using MOT.ViewModel.Report;
using MOT.ViewModel.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase;
using System.Windows;

namespace LordaTia.ViewModel.Report
{
    /// <summary>
    /// The view model is organised by page. Each page has its own Read, Save and Check method, and
    /// InitializeFromReport, SaveReport and CheckReport each call their set in page order 1 to 5,
    /// except that page 2 has no real check.
    /// </summary>
    public class LordaTiaPEX_EXCHANGEViewModel : EvveTraBaseTaskReportViewModel
    {
        /// <summary>
        /// Identifier returned by GetStackmark, unless a subclass overrides that method.
        /// </summary>
        public const string Stackmark = "LordaTiaPEX_EXCHANGEViewModel";
        /// <summary>
        /// Default master type for the LOV lookups. It is also the only master type under which
        /// exchange reason code 003 makes the first spare 12NC mandatory.
        /// </summary>
        public const string PEX_ALL_NAME = "PEX_EXCHANGE_REPORT";

        /// <summary>
        /// The getter always returns false, whatever the constructor assigns. Every IsShowOwner
        /// branch in this class (reading, saving and checking OWNER_ADDR) is therefore skipped. A
        /// subclass must override this getter again to bring the owner section back.
        /// </summary>
        public override Boolean IsShowOwner   { get { return false; } }   // Override property of base

        #region [Page1] Description
        /// <summary>
        /// LOV name used to load the return way choices. It has the same text as the entry key that
        /// SaveReportPage1 and ReadReportPage1 use for the selected code.
        /// </summary>
        private const String RETURN_WAY = "RETURN_WAY";
        private String _authorizedBy;
        public String AuthorizedBy
        {
            get { return _authorizedBy; }
            set { SetProperty(ref _authorizedBy, value); }
        }

        /// <summary>
        /// Combo created in LoadLOVs. Its selected code is saved as RETURN_WAY and its display text
        /// as RETURN_WAY_DESC, but only the code is read back when the report is loaded.
        /// </summary>
        private ComboInfo _returnWay;
        public ComboInfo ReturnWay
        {
            get { return _returnWay; }
            set { SetProperty(ref _returnWay, value); }
        }

        private String _applianceDealer;
        public String ApplianceDealer
        {
            get { return _applianceDealer; }
            set { SetProperty(ref _applianceDealer, value); }
        }

        private String _applianceDealerZip;
        public String ApplianceDealerZip
        {
            get { return _applianceDealerZip; }
            set { SetProperty(ref _applianceDealerZip, value); }
        }

        private String _applianceDealerCity;
        public String ApplianceDealerCity
        {
            get { return _applianceDealerCity; }
            set { SetProperty(ref _applianceDealerCity, value); }
        }

        #endregion

        #region [Page 2] New Appliance
        // NEW_APPLIANCE_12NC
        private String _newAppliance12NC;
        public String NewAppliance12NC
        {
            get { return _newAppliance12NC; }
            set { SetProperty(ref _newAppliance12NC, value); }
        }
        // NEW_APPLIANCE_COMMCODE
        private String _newApplianceCommercialCode;
        public String NewApplianceCommercialCode
        {
            get { return _newApplianceCommercialCode; }
            set { SetProperty(ref _newApplianceCommercialCode, value); }
        }
        // NEW_APPLIANCE_COLOR
        private String _newApplianceColor;
        public String NewApplianceColor
        {
            get { return _newApplianceColor; }
            set { SetProperty(ref _newApplianceColor, value); }
        }
        // NEW_APPLIANCE_SERIALNR
        private String _newApplianceSerialNr;
        public String NewApplianceSerialNr
        {
            get { return _newApplianceSerialNr; }
            set { SetProperty(ref _newApplianceSerialNr, value); }
        }
        // DELIVERY
        private const String DELIVERY = "DELIVERY_TYPE"; 
        /// <summary>
        /// Combo for the DELIVERY_TYPE list. It is saved as a DELIVERY_TYPE code plus
        /// DELIVERY_TYPE_DESC text, and only the code is read back.
        /// </summary>
        private ComboInfo _delivery;
        public ComboInfo Delivery
        {
            get { return _delivery; }
            set { SetProperty(ref _delivery, value); }
        }
        // NEW_APPLIANCE_SURCHARGE
        private Decimal _newApplianceSurcharge;
        /// <summary>
        /// Held as a decimal and stored as invariant-culture text, so 12.5 is written as "12.5"
        /// whatever the device locale. A missing or empty entry reads back as 0.
        /// </summary>
        public Decimal NewApplianceSurcharge
        {
            get { return _newApplianceSurcharge; }
            set { SetProperty(ref _newApplianceSurcharge, value); }
        }
        #endregion
        #region [Page 3] Defect Information
        // EXCHANGE_REASON
        private const String EXCHANGE_REASON = "EXCHANGE_REASON";
        /// <summary>
        /// LoadLOVs wires this combo's UpdateSelectedEntryEvent to ChangeExchangeReason, which
        /// keeps IsFirst12NCMandatory in step with the selection. CheckReportPage3 requires a
        /// selected code.
        /// </summary>
        private ComboInfo _exchangeReason;
        public ComboInfo ExchangeReason
        {
            get { return _exchangeReason; }
            set { SetProperty(ref _exchangeReason, value); }
        }

        /// <summary>
        /// Mandatory: CheckReportPage3 rejects a null or empty value and stops the whole check
        /// there.
        /// </summary>
        private String _defectOnPart;
        public String DefectOnPart
        {
            get { return _defectOnPart; }
            set { SetProperty(ref _defectOnPart, value); }
        }

        private String _defectOnAppliance;
        public String DefectOnAppliance
        {
            get { return _defectOnAppliance; }
            set { SetProperty(ref _defectOnAppliance, value); }
        }

        private String _remarks;
        public String Remarks
        {
            get { return _remarks; }
            set { SetProperty(ref _remarks, value); }
        }
        #endregion
        #region [Page 5] Missing Accessories
        /// <summary>
        /// In this class it is set only by ChangeExchangeReason and read by CheckReportPage5. It
        /// starts false, so the first spare 12NC stays optional until a matching exchange reason is
        /// selected.
        /// </summary>
        private Boolean _isFirst12NCMandatory;
        public Boolean IsFirst12NCMandatory
        {
            get { return _isFirst12NCMandatory; }
            set { SetProperty(ref _isFirst12NCMandatory, value); }
        }
        // MISSING_SPARE_1_12NC
        private String _firstSpare12NC;
        public String FirstSpare12NC
        {
            get { return _firstSpare12NC; }
            set { SetProperty(ref _firstSpare12NC, value); }
        }
        // MISSING_SPARE_1_DESC
        private String _firstSpareDesc;
        public String FirstSpareDesc
        {
            get { return _firstSpareDesc; }
            set { SetProperty(ref _firstSpareDesc, value); }
        }
        // MISSING_SPARE_2_12NC
        private String _secondSpare12NC;
        public String SecondSpare12NC
        {
            get { return _secondSpare12NC; }
            set { SetProperty(ref _secondSpare12NC, value); }
        }
        // MISSING_SPARE_2_DESC
        private String _secondSpareDesc;
        public String SecondSpareDesc
        {
            get { return _secondSpareDesc; }
            set { SetProperty(ref _secondSpareDesc, value); }
        }
        // MISSING_SPARE_3_12NC
        private String _thirdSpare12NC;
        public String ThirdSpare12NC
        {
            get { return _thirdSpare12NC; }
            set { SetProperty(ref _thirdSpare12NC, value); }
        }
        // MISSING_SPARE_3_DESC
        private String _thirdSpareDesc;
        public String ThirdSpareDesc
        {
            get { return _thirdSpareDesc; }
            set { SetProperty(ref _thirdSpareDesc, value); }
        }
        /// <summary>
        /// Compared by ChangeExchangeReason with the selected exchange reason code, only when the
        /// master type is PEX_ALL_NAME.
        /// </summary>
        public String PEX_MAKE_FIRST12NC_MANDATORY = "003";
        #endregion

        #region [General] Initialize
        
        /// <summary>
        /// LoadLOVs runs first so the three combos exist before anything reads them. It calls the
        /// virtual GetMasterTypeByCountry, and in C# an override of that method runs here before
        /// any derived constructor body. An override must therefore not depend on fields that a
        /// derived constructor sets.
        /// </summary>
        public LordaTiaPEX_EXCHANGEViewModel(ReportContext context)
            : base(context)
        {
            LoadLOVs();

            IsShowOwner = false;   // PEX_EXCHANGE does NOT have OWNER tab 
            // These flags switch on the customer and invoice branches in ReadReportPage4,
            // SaveReportPage4 and CheckReportPage4.
            IsShowCustomer = true;
            IsShowInvoice = true;

            // SingleOrDefault throws if the task holds more than one contact of the same type. If
            // there is none, the panel wraps a new empty MTaskContact, so later code can always
            // dereference Contact. The same holds for the invoice and customer panels below.
            MTaskContact ownerContact = Task.Contacts.SingleOrDefault(c => (c.ContactType == (Int16)TaskContactType.Owner));
            OwnerContactPanel = ownerContact != null ? new ContactPanel(ownerContact) : new ContactPanel(new MTaskContact());

            MTaskContact invoiceContact = Task.Contacts.SingleOrDefault(c => (c.ContactType == (Int16)TaskContactType.Invoice));
            InvoiceContactPanel = invoiceContact != null ? new ContactPanel(invoiceContact) : new ContactPanel(new MTaskContact());

            MTaskContact customerContact = Task.Contacts.SingleOrDefault(c => (c.ContactType == (Int16)TaskContactType.Customer));
            CustomerContactPanel = customerContact != null ? new ContactPanel(customerContact) : new ContactPanel(new MTaskContact());
        }

        /// <summary>
        /// LOV Initialization
        /// </summary>
        private void LoadLOVs()
        {
            // The combos must be created before their ListLOV is assigned and before the event is
            // subscribed, or those lines would dereference null.
            ReturnWay = new ComboInfo();
            Delivery = new ComboInfo();
            ExchangeReason = new ComboInfo();

            // All three lookups use the same master type, so one override of
            // GetMasterTypeByCountry switches every list together.
            ReturnWay.ListLOV = MOT.MLApplication.MLInstance.LOVManager.GetLov(GetMasterTypeByCountry(), RETURN_WAY);
            Delivery.ListLOV = MOT.MLApplication.MLInstance.LOVManager.GetLov(GetMasterTypeByCountry(), DELIVERY);
            ExchangeReason.ListLOV = MOT.MLApplication.MLInstance.LOVManager.GetLov(GetMasterTypeByCountry(), EXCHANGE_REASON);
            // The handler is subscribed once per instance. It reads the selection from
            // ExchangeReason itself and ignores the combo passed in.
            ExchangeReason.UpdateSelectedEntryEvent += ChangeExchangeReason;
        }


        /// <summary>
        /// Recomputes the flag from scratch on every selection. Under PEX_ALL_NAME, code 003 sets
        /// it; under PEX_FR_EXCHANGE_REPORT, code 114 sets it. Any other pairing clears it,
        /// including no selection, where the code does not match. For example, under PEX_ALL_NAME
        /// selecting 114 leaves the flag false.
        /// </summary>
        private void ChangeExchangeReason(ComboInfo self)
        {
            // If the selected exchange reason requires it, "First Spare 12NC" becomes mandatory.
            String selectedEntryCode = ExchangeReason.GetSelectedEntryCode();
            if (GetMasterTypeByCountry() == PEX_ALL_NAME && selectedEntryCode == PEX_MAKE_FIRST12NC_MANDATORY)
            {
                this.IsFirst12NCMandatory = true;
            }
            else if (GetMasterTypeByCountry() == "PEX_FR_EXCHANGE_REPORT" && selectedEntryCode == "114")
            {
                this.IsFirst12NCMandatory = true;
            }
            else
            {
                this.IsFirst12NCMandatory = false;
            }
            
        }
        /// <summary>
        /// Master type used for both the LOV lookups and the mandatory-12NC rule. This class always
        /// returns PEX_ALL_NAME, and an override changes lists and rule together.
        /// </summary>
        protected virtual String GetMasterTypeByCountry()
        {
            return PEX_ALL_NAME;
        }
        #endregion

        #region [General] CRUD
        public override string GetStackmark()
        {
            return Stackmark;
        }

        /// <summary>
        /// The only default set here preselects return way code 004. Every other field keeps its
        /// initial value.
        /// </summary>
        protected override void FillDefaultReportEntries(MReport report)
        {
            ReturnWay.InitSelectedEntry("004");
        }

        /// <summary>
        /// The pages are read in the same order that SaveReport writes them. Page 4 fills the
        /// contact panels the constructor already built, so it needs those panels to exist.
        /// </summary>
        protected override void InitializeFromReport(MReport report)
        {
            this.ReadReportPage1(report);       // [PEX_EXCHANGE_REPORT] 1. Description
            this.ReadReportPage2(report);       // [PEX_EXCHANGE_REPORT] 2. New Appliance
            this.ReadReportPage3(report);       // [PEX_EXCHANGE_REPORT] 3. Defect Information
            this.ReadReportPage4(report);       // [PEX_EXCHANGE_REPORT] 4. Contact Information
            this.ReadReportPage5(report);       // [PEX_EXCHANGE_REPORT] 5. Missing Accessories
            // [END]
        }

        private void ReadReportPage1(MReport r)
        {
            this.AuthorizedBy = PullEntryValue(r, "PEX_REPORT", "AUTHORIZED_BY");
            this.ApplianceDealer = PullEntryValue(r, "PEX_REPORT", "OLD_APPLIANCE_DEALER");
            this.ApplianceDealerCity = PullEntryValue(r, "PEX_REPORT", "OLD_APPLIANCE_DEALER_CITY");
            this.ApplianceDealerZip = PullEntryValue(r, "PEX_REPORT", "OLD_APPLIANCE_DEALER_ZIP");
            // InitSelectedEntry receives the stored code, so the list has to be loaded beforehand,
            // which LoadLOVs in the constructor ensures.
            this.ReturnWay.InitSelectedEntry(PullEntryValue(r, "PEX_REPORT", "RETURN_WAY"));

        }
        private void ReadReportPage2(MReport r)
        {
            this.NewAppliance12NC = PullEntryValue(r, "PEX_REPORT", "NEW_APPLIANCE_12NC");
            this.NewApplianceCommercialCode = PullEntryValue(r, "PEX_REPORT", "NEW_APPLIANCE_COMMCODE");
            this.NewApplianceColor = PullEntryValue(r, "PEX_REPORT", "NEW_APPLIANCE_COLOR");
            String surcharge = PullEntryValue(r, "PEX_REPORT", "NEW_APPLIANCE_SURCHARGE");
            // An absent or empty entry gives 0. Otherwise the text is parsed with the invariant
            // culture to match what SaveReportPage2 writes, so "15.75" becomes 15.75 on any
            // locale. A non-numeric value makes Convert.ToDecimal throw a FormatException, which
            // is not caught here.
            NewApplianceSurcharge = String.IsNullOrEmpty(surcharge) ? 0m : Convert.ToDecimal(surcharge,
                CultureInfo.InvariantCulture);
            this.NewApplianceSerialNr = PullEntryValue(r, "PEX_REPORT", "NEW_APPLIANCE_SERIALNR");
            this.Delivery.InitSelectedEntry(PullEntryValue(r, "PEX_REPORT", "DELIVERY_TYPE"));
        }
        private void ReadReportPage3(MReport r)
        {
            this.DefectOnPart = PullEntryValue(r, "PEX_REPORT", "DEFECT_ON_PARTS");
            this.DefectOnAppliance = PullEntryValue(r, "PEX_REPORT", "DEFECT_ON_APPLIANCE");
            this.Remarks = PullEntryValue(r, "PEX_REPORT", "REMARKS");
            // The exchange reason is restored last on this page. IsFirst12NCMandatory changes only
            // if the combo raises UpdateSelectedEntryEvent, which this method does not do itself.
            this.ExchangeReason.InitSelectedEntry(PullEntryValue(r, "PEX_REPORT", "EXCHANGE_REASON"));
        }
        /// <summary>
        /// Each address block is copied into its panel only when its section has a LAST_NAME entry,
        /// tested by comparing the five-argument PullEntryValue result with null. Otherwise the
        /// panel keeps the contact the constructor took from the task.
        /// </summary>
        private void ReadReportPage4(MReport r)
        {
            // BILL_ADDR
            if (PullEntryValue(r, "BILL_ADDR", "LAST_NAME", null, null) != null)
            {
                InvoiceContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(r, "BILL_ADDR", "FIRST_NAME");
                InvoiceContactPanel.Contact.ContactInformation.LastName = PullEntryValue(r, "BILL_ADDR", "LAST_NAME");
                InvoiceContactPanel.Contact.ContactInformation.Street = PullEntryValue(r, "BILL_ADDR", "STREET");
                InvoiceContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(r, "BILL_ADDR", "HOUSENR");
                InvoiceContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(r, "BILL_ADDR", "ZIP");
                InvoiceContactPanel.Contact.ContactInformation.City = PullEntryValue(r, "BILL_ADDR", "CITY");
                InvoiceContactPanel.Contact.ContactInformation.Phone = PullEntryValue(r, "BILL_ADDR", "PHONE");
                InvoiceContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(r, "BILL_ADDR", "PHONE2");
                InvoiceContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(r, "BILL_ADDR", "PHONE3");
                InvoiceContactPanel.Contact.ContactInformation.Email = PullEntryValue(r, "BILL_ADDR", "EMAIL");
                InvoiceContactPanel.Contact.Reference = PullEntryValue(r, "BILL_ADDR", "CONTACTNR");
                String InsertUpdate = PullEntryValue(r, "BILL_ADDR", "INSERT_CHANGE");
                // INSERT_CHANGE carries the panel state across save and load. An empty string,
                // which SaveReportPage4 writes for a read-only panel, makes the panel read-only
                // with choice "U". Any other value, null included, makes the panel editable and
                // becomes its choice.
                InvoiceContactPanel.Editable = (InsertUpdate != "");
                InvoiceContactPanel.InsertUpdateChoice = (InvoiceContactPanel.Editable ? InsertUpdate : "U");
            }

            // CUST_ADDR
            if (PullEntryValue(r, "CUST_ADDR", "LAST_NAME", null, null) != null)
            {
                CustomerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(r, "CUST_ADDR", "FIRST_NAME");
                CustomerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(r, "CUST_ADDR", "LAST_NAME");
                CustomerContactPanel.Contact.ContactInformation.Street = PullEntryValue(r, "CUST_ADDR", "STREET");
                CustomerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(r, "CUST_ADDR", "HOUSENR");
                CustomerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(r, "CUST_ADDR", "ZIP");
                CustomerContactPanel.Contact.ContactInformation.City = PullEntryValue(r, "CUST_ADDR", "CITY");
                CustomerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(r, "CUST_ADDR", "PHONE");
                CustomerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(r, "CUST_ADDR", "PHONE2");
                CustomerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(r, "CUST_ADDR", "PHONE3");
                CustomerContactPanel.Contact.ContactInformation.Email = PullEntryValue(r, "CUST_ADDR", "EMAIL");
                CustomerContactPanel.Contact.Reference = PullEntryValue(r, "CUST_ADDR", "CONTACTNR");
                String InsertUpdate = PullEntryValue(r, "CUST_ADDR", "INSERT_CHANGE");
                // Same INSERT_CHANGE mapping as for the billing address.
                CustomerContactPanel.Editable = (InsertUpdate != "");
                CustomerContactPanel.InsertUpdateChoice = (CustomerContactPanel.Editable ? InsertUpdate : "U");
            }

            // OWNER_ADDR
            if (IsShowOwner)
            {
                // Reached only when an override of IsShowOwner returns true. The mapping is the
                // same as in the other two blocks.
                if (PullEntryValue(r, "OWNER_ADDR", "LAST_NAME", null, null) != null)
                {
                    OwnerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(r, "OWNER_ADDR", "FIRST_NAME");
                    OwnerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(r, "OWNER_ADDR", "LAST_NAME");
                    OwnerContactPanel.Contact.ContactInformation.Street = PullEntryValue(r, "OWNER_ADDR", "STREET");
                    OwnerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(r, "OWNER_ADDR", "HOUSENR");
                    OwnerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(r, "OWNER_ADDR", "ZIP");
                    OwnerContactPanel.Contact.ContactInformation.City = PullEntryValue(r, "OWNER_ADDR", "CITY");
                    OwnerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(r, "OWNER_ADDR", "PHONE");
                    OwnerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(r, "OWNER_ADDR", "PHONE2");
                    OwnerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(r, "OWNER_ADDR", "PHONE3");
                    OwnerContactPanel.Contact.ContactInformation.Email = PullEntryValue(r, "OWNER_ADDR", "EMAIL");
                    OwnerContactPanel.Contact.Reference = PullEntryValue(r, "OWNER_ADDR", "CONTACTNR");
                    String InsertUpdate = PullEntryValue(r, "OWNER_ADDR", "INSERT_CHANGE");
                    OwnerContactPanel.Editable = (InsertUpdate != "");
                    OwnerContactPanel.InsertUpdateChoice = (OwnerContactPanel.Editable ? InsertUpdate : "U");
                }
            }
        }

        private void ReadReportPage5(MReport r)
        {
            // Up to three missing spares are stored, each as a 12NC and a description. Only the
            // first 12NC can be required, and CheckReportPage5 enforces that.
            this.FirstSpare12NC = PullEntryValue(r, "PEX_REPORT", "MISSING_SPARE_1_12NC");
            this.FirstSpareDesc = PullEntryValue(r, "PEX_REPORT", "MISSING_SPARE_1_DESC");
            this.SecondSpare12NC = PullEntryValue(r, "PEX_REPORT", "MISSING_SPARE_2_12NC");
            this.SecondSpareDesc = PullEntryValue(r, "PEX_REPORT", "MISSING_SPARE_2_DESC");
            this.ThirdSpare12NC = PullEntryValue(r, "PEX_REPORT", "MISSING_SPARE_3_12NC");
            this.ThirdSpareDesc = PullEntryValue(r, "PEX_REPORT", "MISSING_SPARE_3_DESC");
        }

        /// <summary>
        /// Rebuilds TaskReport.Entries from the current properties. With no report, nothing is
        /// saved. A missing list is created and an existing list is emptied, so the result holds
        /// exactly what the five page writers push, and nothing from an earlier save remains.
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
            this.SaveReportPage1();       // [PEX_EXCHANGE_REPORT] 1. Description
            this.SaveReportPage2();       // [PEX_EXCHANGE_REPORT] 2. New Appliance
            this.SaveReportPage3();       // [PEX_EXCHANGE_REPORT] 3. Defect Information
            this.SaveReportPage4();       // [PEX_EXCHANGE_REPORT] 4. Contact Information
            this.SaveReportPage5();       // [PEX_EXCHANGE_REPORT] 5. Missing Accessories
            // [END]
        }

        private void SaveReportPage1()
        {
            this.PushEntryValue(TaskReport, "PEX_REPORT", "AUTHORIZED_BY", AuthorizedBy);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "OLD_APPLIANCE_DEALER", ApplianceDealer);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "OLD_APPLIANCE_DEALER_CITY", ApplianceDealerCity);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "OLD_APPLIANCE_DEALER_ZIP", ApplianceDealerZip);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "RETURN_WAY", ReturnWay.GetSelectedEntryCode());
            // Both the code and the display text are stored, but ReadReportPage1 reads back only
            // the code.
            this.PushEntryValue(TaskReport, "PEX_REPORT", "RETURN_WAY_DESC", ReturnWay.GetSelectedEntryText());
        }
        private void SaveReportPage2()
        {
            this.PushEntryValue(TaskReport, "PEX_REPORT", "NEW_APPLIANCE_12NC", NewAppliance12NC);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "NEW_APPLIANCE_COMMCODE", NewApplianceCommercialCode);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "NEW_APPLIANCE_COLOR", NewApplianceColor);
            // Written with the invariant culture so that ReadReportPage2 can parse the value back
            // whatever the device locale.
            this.PushEntryValue(TaskReport, "PEX_REPORT", "NEW_APPLIANCE_SURCHARGE",
                NewApplianceSurcharge.ToString(CultureInfo.InvariantCulture));
            this.PushEntryValue(TaskReport, "PEX_REPORT", "NEW_APPLIANCE_SERIALNR", NewApplianceSerialNr);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "DELIVERY_TYPE", Delivery.GetSelectedEntryCode());
            this.PushEntryValue(TaskReport, "PEX_REPORT", "DELIVERY_TYPE_DESC", Delivery.GetSelectedEntryText());
        }
        private void SaveReportPage3()
        {
            this.PushEntryValue(TaskReport, "PEX_REPORT", "DEFECT_ON_PARTS", DefectOnPart);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "DEFECT_ON_APPLIANCE", DefectOnAppliance);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "REMARKS", Remarks);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "EXCHANGE_REASON", ExchangeReason.GetSelectedEntryCode());
            this.PushEntryValue(TaskReport, "PEX_REPORT", "EXCHANGE_REASON_DESC", ExchangeReason.GetSelectedEntryText());
        }
        /// <summary>
        /// A section is written only when its flag is on, which in this class means BILL_ADDR and
        /// CUST_ADDR. Because SaveReport cleared the list first, any OWNER_ADDR entries stored
        /// earlier are dropped.
        /// </summary>
        private void SaveReportPage4()
        {
            if (IsShowInvoice)
            {
                this.PushEntryValue(TaskReport, "BILL_ADDR", "FIRST_NAME", this.InvoiceContactPanel.Contact.ContactInformation.FirstName);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "LAST_NAME", this.InvoiceContactPanel.Contact.ContactInformation.LastName);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "STREET", this.InvoiceContactPanel.Contact.ContactInformation.Street);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "HOUSENR", this.InvoiceContactPanel.Contact.ContactInformation.HouseNr);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "ZIP", this.InvoiceContactPanel.Contact.ContactInformation.Zipcode);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "CITY", this.InvoiceContactPanel.Contact.ContactInformation.City);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "PHONE", this.InvoiceContactPanel.Contact.ContactInformation.Phone);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "PHONE2", this.InvoiceContactPanel.Contact.ContactInformation.Phone2);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "PHONE3", this.InvoiceContactPanel.Contact.ContactInformation.Phone3);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "EMAIL", this.InvoiceContactPanel.Contact.ContactInformation.Email);
                this.PushEntryValue(TaskReport, "BILL_ADDR", "CONTACTNR", this.InvoiceContactPanel.Contact.Reference);
                // A read-only panel stores an empty INSERT_CHANGE, which ReadReportPage4 turns
                // back into a read-only panel with choice "U".
                this.PushEntryValue(TaskReport, "BILL_ADDR", "INSERT_CHANGE", (this.InvoiceContactPanel.Editable ? this.InvoiceContactPanel.InsertUpdateChoice : ""));
            }

            if (IsShowCustomer)
            {
                this.PushEntryValue(TaskReport, "CUST_ADDR", "FIRST_NAME", this.CustomerContactPanel.Contact.ContactInformation.FirstName);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "LAST_NAME", this.CustomerContactPanel.Contact.ContactInformation.LastName);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "STREET", this.CustomerContactPanel.Contact.ContactInformation.Street);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "HOUSENR", this.CustomerContactPanel.Contact.ContactInformation.HouseNr);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "ZIP", this.CustomerContactPanel.Contact.ContactInformation.Zipcode);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "CITY", this.CustomerContactPanel.Contact.ContactInformation.City);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "PHONE", this.CustomerContactPanel.Contact.ContactInformation.Phone);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "PHONE2", this.CustomerContactPanel.Contact.ContactInformation.Phone2);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "PHONE3", this.CustomerContactPanel.Contact.ContactInformation.Phone3);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "EMAIL", this.CustomerContactPanel.Contact.ContactInformation.Email);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "CONTACTNR", this.CustomerContactPanel.Contact.Reference);
                this.PushEntryValue(TaskReport, "CUST_ADDR", "INSERT_CHANGE", (this.CustomerContactPanel.Editable ? this.CustomerContactPanel.InsertUpdateChoice : "" ));
            }

            if (IsShowOwner)
            {
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "FIRST_NAME", this.OwnerContactPanel.Contact.ContactInformation.FirstName);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "LAST_NAME", this.OwnerContactPanel.Contact.ContactInformation.LastName);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "STREET", this.OwnerContactPanel.Contact.ContactInformation.Street);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "HOUSENR", this.OwnerContactPanel.Contact.ContactInformation.HouseNr);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "ZIP", this.OwnerContactPanel.Contact.ContactInformation.Zipcode);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "CITY", this.OwnerContactPanel.Contact.ContactInformation.City);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "PHONE", this.OwnerContactPanel.Contact.ContactInformation.Phone);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "PHONE2", this.OwnerContactPanel.Contact.ContactInformation.Phone2);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "PHONE3", this.OwnerContactPanel.Contact.ContactInformation.Phone3);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "EMAIL", this.OwnerContactPanel.Contact.ContactInformation.Email);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "CONTACTNR", this.OwnerContactPanel.Contact.Reference);
                this.PushEntryValue(TaskReport, "OWNER_ADDR", "INSERT_CHANGE", (this.OwnerContactPanel.Editable ? this.OwnerContactPanel.InsertUpdateChoice : ""));
            }
        }
        private void SaveReportPage5()
        {
            this.PushEntryValue(TaskReport, "PEX_REPORT", "MISSING_SPARE_1_12NC", FirstSpare12NC);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "MISSING_SPARE_1_DESC", FirstSpareDesc);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "MISSING_SPARE_2_12NC", SecondSpare12NC);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "MISSING_SPARE_2_DESC", SecondSpareDesc);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "MISSING_SPARE_3_12NC", ThirdSpare12NC);
            this.PushEntryValue(TaskReport, "PEX_REPORT", "MISSING_SPARE_3_DESC", ThirdSpareDesc);
        }

        #endregion

        #region [Check] Validations
        /// <summary>
        /// The &amp;&amp; chain stops at the first failing page. The user therefore sees one error
        /// message at a time, in page order, and later pages are not checked.
        /// </summary>
        protected override bool CheckReport()
        {
            return CheckReportPage1()
                && CheckReportPage2()
                && CheckReportPage3()
                && CheckReportPage4()
                && CheckReportPage5();
        }

        private bool CheckReportPage1() 
        {
            // AuthorizedBy is the only required field on page 1; null or empty fails.
            if (String.IsNullOrEmpty(AuthorizedBy))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("PEX_CHECKREPORT", "Missing mandatory field: ") + "AuthorizedBy",
                    MessageType.Error);
                return false;
            }
            return true;
        }

        private bool CheckReportPage2() => true; // all fields are optional 

        private bool CheckReportPage3()
        {
            // A selection is recognised only by a non-null code. DefectOnPart is checked next and
            // must be non-empty.
            if (ExchangeReason.GetSelectedEntryCode() == null)
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("PEX_CHECKREPORT", "Missing mandatory field: ") + "Exchange Reason",
                    MessageType.Error);
                return false;
            }
            if (String.IsNullOrEmpty(DefectOnPart))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("PEX_CHECKREPORT", "Missing mandatory field: ") + "Defect On Part",
                    MessageType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the owner, invoice and customer contacts in that order, each only when its
        /// section is shown. CheckContactValid decides what counts as a valid contact.
        /// </summary>
        private bool CheckReportPage4() 
        {
            if (IsShowOwner && !CheckContactValid(this.OwnerContactPanel.Contact))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("PEX_CHECKREPORT", "Missing mandatory field: ") + "Owner Contact",
                    MessageType.Error);
                return false;
            }
            if (IsShowInvoice && !CheckContactValid(this.InvoiceContactPanel.Contact))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("PEX_CHECKREPORT", "Missing mandatory field: ") + "Invoice Contact",
                    MessageType.Error);
                return false;
            }
            if (IsShowCustomer && !CheckContactValid(this.CustomerContactPanel.Contact))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("PEX_CHECKREPORT", "Missing mandatory field: ") + "Customer Contact",
                    MessageType.Error);
                return false;
            }
            return true;
        }

        private bool CheckReportPage5()
        {
            // Relies on IsFirst12NCMandatory already matching the current exchange reason. The
            // error message appends the selected reason's display text. The other spare fields are
            // never checked.
            if (IsFirst12NCMandatory && String.IsNullOrEmpty(this.FirstSpare12NC))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("PEX_CHECKREPORT_EXCHANGEREASON", "Missing mandatory field: ") + "FirstSpare12NC because you selected " + ExchangeReason.GetSelectedEntryText(), 
                    MessageType.Error);
                return false;
            }
            return true;
        }
        #endregion        
    }
}
