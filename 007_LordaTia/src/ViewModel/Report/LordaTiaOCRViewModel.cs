/*
 * Holds the view-model state behind an OCR task report. The constructor builds owner, invoice and
 * customer contact panels from the task's contacts and subscribes to task storage events. On a
 * storage event it re-reads the task, updates the appliance "ok"/"nok" statuses, and keeps
 * ApplianceInfoConfirmed true only while the appliance values match those seen at the previous
 * event. When a report is loaded, its BILL_ADDR and CUST_ADDR entries overwrite the invoice and
 * customer panels. SaveReport writes them back, together with the email-PDF choices, the signature
 * time and the app version. Changing the purchase date updates the task locally and then sends an
 * asynchronous change request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using MOT.ViewModel.Report;
using MOT.ViewModel.Utility;
using EvveTra;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;
using LordaTia.Model;
using LordaTia.Manager;
using LordaTia.ViewModel.Task;

namespace LordaTia.ViewModel.Report
{
    public class LordaTiaOCRViewModel : EvveTraBaseTaskReportViewModel
    {
        #region Static Members
        public new const string Stackmark = "LordaTiaOCRViewModel";
        #endregion

        #region member variables
        private EvveTraApplianceInfoData _applianceInfoData;
        /// <summary>
        /// The four _old* fields hold the appliance values seen at the last storage event, and are
        /// compared before being replaced. They start as null and DateTime.MinValue. So on the
        /// first event, confirmation survives only if the task's values are also null and it has no
        /// purchase date.
        /// </summary>
        private string _oldModelNumber;
        private string _oldSerialNumber;
        private DateTime _oldPurchaseDate;
        private string _oldIndustrialCode;
        #endregion

        #region properties
        public EvveTraApplianceInfoData ApplianceInfoData
        {
            get { return _applianceInfoData; }
            private set { SetProperty(ref _applianceInfoData, value); }
        }

        /// <summary>
        /// Re-read from the user grants on every access; without the grant it is false.
        /// </summary>
        public bool ShowEmailingPDF { get { return WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_SAR_PDF_VIA_EMAIL", false); } }
        /// <summary>
        /// True only when the grant is present and the customer panel has a non-empty email. It
        /// needs CustomerContactPanel to be set, which InitValues ensures.
        /// </summary>
        public bool SendPdfViaEmail { get { return ShowEmailingPDF && !CustomerContactPanel.Contact.ContactInformation.Email.IsNullOrEmpty(); } }

        protected override string GetBaseSignAdvice()
        {
            // The English text is the fallback used when the "OCR_Advice" key has no translation.
            return MApplication.Translate("OCR_Advice", "With my signature I confirm the correctness of the data and agree to the possible costs and the terms and conditions.");
        }

        public RelayCommand ChangeModelSerialCommand { get; private set; }
        #endregion

        #region construction / destruction
        /// <summary>
        /// Appliance info starts out confirmed, and only storage events can clear it. InitValues is
        /// virtual and runs inside this constructor, so an override runs before the subclass's own
        /// constructor body.
        /// </summary>
        public LordaTiaOCRViewModel(ReportContext context)
            : base(context)
        {
            _applianceInfoData = new EvveTraApplianceInfoData();
            _applianceInfoData.ApplianceInfoConfirmed = true;
            ChangeModelSerialCommand = new RelayCommand(OnChangeModelSerial);
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageEventNotification;
            InitValues();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Without this unsubscribe, the task model would keep this instance alive and keep
            // calling it after disposal.
            MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnStorageEventNotification;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Statuses are first computed here, after base initialization, because they read from
            // WCSeTask.
            UpdateApplianceMasterStatus();
        }
        #endregion

        #region init / loading

        protected virtual void InitValues()
        {
            // SingleOrDefault throws if the task has more than one contact of the same type. A
            // missing contact yields a panel over an empty MTaskContact, so each of the three
            // panels is non-null.
            MTaskContact ownerContact = Task.Contacts.SingleOrDefault(c => c.ContactType == 40);
            OwnerContactPanel = ownerContact != null ? new ContactPanel(ownerContact) : new ContactPanel(new MTaskContact { });

            MTaskContact invoiceContact = Task.Contacts.SingleOrDefault(c => c.ContactType == 30);
            InvoiceContactPanel = invoiceContact != null ? new ContactPanel(invoiceContact) : new ContactPanel(new MTaskContact { });

            MTaskContact customerContact = Task.Contacts.SingleOrDefault(c => c.ContactType == 20);
            CustomerContactPanel = customerContact != null ? new ContactPanel(customerContact) : new ContactPanel(new MTaskContact { });
        }

        /// <summary>
        /// Page 1 reading does nothing, so loading a report only overwrites the invoice and
        /// customer panels set up by InitValues.
        /// </summary>
        protected override void InitializeFromReport(MReport report)
        {
            ReadReportPage1(report);
            ReadReportContact(report);
        }

        private void ReadReportPage1(MReport r)
        {
        }

        private void ReadReportContact(MReport r)
        {
            // An empty or missing INSERT_CHANGE makes the panel read-only with choice "U"; for
            // example, a stored "I" gives an editable panel with choice "I". SaveReportContactData
            // writes "" for read-only panels, so a reload keeps them read-only.
            string billingInsUpdate = PullEntryValue(r, "BILL_ADDR", "INSERT_CHANGE");
            InvoiceContactPanel.Editable = !string.IsNullOrEmpty(billingInsUpdate);
            InvoiceContactPanel.InsertUpdateChoice = InvoiceContactPanel.Editable ? billingInsUpdate : "U";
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

            string customerInsUpdate = PullEntryValue(r, "CUST_ADDR", "INSERT_CHANGE");
            CustomerContactPanel.Editable = !string.IsNullOrEmpty(customerInsUpdate);
            CustomerContactPanel.InsertUpdateChoice = CustomerContactPanel.Editable ? customerInsUpdate : "U";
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
        }

        public override string GetStackmark()
        {
            return Stackmark;
        }

        /// <summary>
        /// No defaults are added for this report type.
        /// </summary>
        protected override void FillDefaultReportEntries(MReport report)
        {
        }

        #endregion

        #region WCSmodel
        private void OnStorageEventNotification(object sender, TaskStorageEvent e)
        {
            // Events are ignored until a task is bound, and also when the lookup finds no
            // MWCTaskSe with that id.
            if (WCSeTask != null)
            {
                var m = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(WCSeTask.Id) as MWCTaskSe;

                if (m != null)
                {
                    var data = ApplianceInfoData;
                    // The flag can only go from true to false here: once any field differs, later
                    // events cannot restore it. A null purchase date is compared as
                    // DateTime.MinValue, matching how the old value is stored below.
                    data.ApplianceInfoConfirmed = data.ApplianceInfoConfirmed
                        && _oldSerialNumber == m.ApplianceSerialNumber
                        && _oldPurchaseDate == (m.AppliancePurchaseDate.HasValue ? m.AppliancePurchaseDate.GetValueOrDefault() : DateTime.MinValue)
                        && _oldModelNumber == m.ApplianceModelNumber
                        && _oldIndustrialCode == m.ApplianceIndustrialCode;
                    // The refreshed task replaces the entity in the context before statuses are
                    // recomputed, so UpdateApplianceMasterStatus reads the new values.
                    Context.SetEntity(m);
                    MApplication.Instance.PostponeExecuteInUI(() => OnPropertyChanged("WCSeTask"));

                    UpdateApplianceMasterStatus();
                    // Old values are updated only after the comparison above, so the next event
                    // compares against this one.
                    _oldSerialNumber = m.ApplianceSerialNumber;
                    _oldPurchaseDate = m.AppliancePurchaseDate.HasValue ? m.AppliancePurchaseDate.GetValueOrDefault() : DateTime.MinValue;
                    _oldModelNumber = m.ApplianceModelNumber;
                    _oldIndustrialCode = m.ApplianceIndustrialCode;
                }
            }
        }
        /// <summary>
        /// Both flags are fixed at true for this report.
        /// </summary>
        public bool IsModel12NCMandatory { get { return true; } }
        public bool IsSerialNumberMandatory { get { return true; } }

        /// <summary>
        /// Unless ignorePurchasDateInPastCheck is set, a date After the start of today is refused
        /// with a message and nothing changes; for example, yesterday passes and tomorrow is
        /// refused. A null date is always accepted and clears the purchase date.
        /// </summary>
        public virtual bool SetAppliancePurchaseDate(DateTime? purchaseDate, bool ignorePurchasDateInPastCheck)
        {
            var now = DateTime.Now;
            if (purchaseDate != null && !ignorePurchasDateInPastCheck && purchaseDate.Value.After(now.RoundToBeginOfDay()))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SAR_PurchasedateNotInPast", "The purchasedate msut be in the past"),
                    MessageType.Info);
                return false;
            }
            // The task is updated and stored locally before the request is built, so the request
            // carries the new date plus the current model, serial and industrial code.
            WCSeTask.AppliancePurchaseDate = purchaseDate;
            MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(WCSeTask, null, false);

            OnPropertyChanged("WCSeTask");
            var request = new MChangeApplianceInfoRequest
            {
                ModelNr = WCSeTask.ApplianceModelNumber,
                SerialNr = WCSeTask.ApplianceSerialNumber,
                IndustrialCode = WCSeTask.ApplianceIndustrialCode,
                PurchaseDate = WCSeTask.AppliancePurchaseDate,
                TaskId = WCSeTask.Id
            };
            var asyncHandler = new LordaTiaChangeApplianceInfoAsyncHandler() { taskId = WCSeTask.Id };
            // The call is asynchronous. True is returned once the request is sent, not when the
            // server accepts it.
            MonoServiceEvveTra.EvveTraInstance.ChangeApplianceModelAndSerial(asyncHandler, request);

            return true;
        }

        private void OnChangeModelSerial(object userData)
        {
            // The completion callback refreshes this report after the model/serial dialog
            // finishes.
            var vm = new LordaTiaChangeModelAndSerialViewModel(WCSeTask, null, () => OnChangeModelSerialCompleteDoRefresh());

            var handler = new WebViewHandler(vm);
            // The dialog is an HTML web view page bound to the new view model through a
            // WebViewHandler.
            XDialog dialog = new XDialog(
                MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/ChangeApplianceModelAndSerial.html", vm, handler), vm);

            XApplication.Instance.NavigateToDialog(dialog, vm);
        }

        /// <summary>
        /// Hook for subclasses: by default the serial number is checked without purchase or
        /// creation dates.
        /// </summary>
        protected virtual bool sarNeedCheckSerialNrAgainstDates()
        {
            return false;
        }

        /// <summary>
        /// Hook for subclasses: by default the purchase date is checked against the creation date.
        /// </summary>
        protected virtual bool isPurchaseDateCheckNeeded()
        {
            return true;
        }

        /// <summary>
        /// Each status is the string "ok" or "nok" from an ApplianceMasterUtility check on the
        /// current WCSeTask values. A single PropertyChanged for ApplianceInfoData is posted to the
        /// UI after all five are set.
        /// </summary>
        private void UpdateApplianceMasterStatus()
        {
            bool sarNeedChkSerAgDt = sarNeedCheckSerialNrAgainstDates();

            ApplianceInfoData.ApplianceModelStatus = ApplianceMasterUtility.CheckModel(WCSeTask.ApplianceCommercialCode, true) ? "ok" : "nok";
            ApplianceInfoData.ApplianceModelNumberStatus = ApplianceMasterUtility.CheckModelNumber(WCSeTask.ApplianceModelNumber, true) ? "ok" : "nok";
            // Dates are passed only when sarNeedCheckSerialNrAgainstDates returns true; otherwise
            // both are null.
            ApplianceInfoData.ApplianceSerialNumberStatus =
                ApplianceMasterUtility.CheckSerialNumber(WCSeTask.ApplianceSerialNumber, sarNeedChkSerAgDt ? WCSeTask.AppliancePurchaseDate : null, sarNeedChkSerAgDt ? WCSeTask.CreateDt : null, true) ? "ok" : "nok";
            // Reads as "ok" whenever isPurchaseDateCheckNeeded returns false, whatever the date.
            ApplianceInfoData.AppliancePurchaseDateStatus = (isPurchaseDateCheckNeeded() && !ApplianceMasterUtility.CheckPurchaseDateWrtSerialNumber(WCSeTask.AppliancePurchaseDate, WCSeTask.CreateDt)) ? "nok" : "ok";
            ApplianceInfoData.ApplianceIndustrialCodeStatus = ApplianceMasterUtility.CheckIndustrialCode(WCSeTask.ApplianceIndustrialCode) ? "ok" : "nok";
            MApplication.Instance.PostponeExecuteInUI(() => OnPropertyChanged("ApplianceInfoData"));
        }

        #endregion

        public void SetCustomerContactEmail(string email)
        {
            CustomerContactPanel.Contact.ContactInformation.Email = email;
        }

        protected override void SaveReport()
        {
            // With no task report there is nothing to write, and the method returns silently.
            if (TaskReport == null)
            {
                return;
            }

            // Existing entries are cleared, so each save rewrites the full set rather than
            // appending duplicates.
            if (TaskReport.Entries == null)
            {
                TaskReport.Entries = new List<MReportEntry>();
            }
            else
            {
                TaskReport.Entries.Clear();
            }

            SaveReportPage1();
            SaveReportContactData();

            // The timestamp is written as day.month.year hours.minutes, with dots as separators.
            string signatureConfirmTime = Report.SignatureConfirmationTime.ToString("dd.MM.yyyy HH.mm");
            PushEntryValue(TaskReport, "-", "SIGNATURE_TIMESTAMP", signatureConfirmTime);
            PushEntryValue(TaskReport, "-", "MOT_VERSION", MApplication.Instance.Platform.ApplicationVersion);
        }

        private void SaveReportPage1()
        {
            // Without a vanstock the entry is written with a null value.
            PushEntryValue(TaskReport, "-", "USED_VANSTOCK", VanstockManager.Instance.Vanstock == null ? null : VanstockManager.Instance.Vanstock.LicensePlateNr);
            PushEntryValue(TaskReport, "-", "APPLIANCEINFOCONFIRMED", (ApplianceInfoData.ApplianceInfoConfirmed).ToString());

            // Without the email grant, the three email entries are still written, as False, False
            // and an empty address. With the grant, SEND_PDF_VIA_EMAIL follows SendPdfViaEmail.
            // IS_ALREADY_SENT_PDF_VIA_EMAIL is written as False in both branches.
            if (!ShowEmailingPDF)
            {
                PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", bool.FalseString);
                PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", bool.FalseString);
                PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", "");
            }
            else
            {
                PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", SendPdfViaEmail.ToString());
                PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", bool.FalseString);
                PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", CustomerContactPanel.Contact.ContactInformation.Email);
            }
        }

        private void SaveReportContactData()
        {
            // Invoice address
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
            // A read-only panel saves "" so that ReadReportContact reopens it read-only.
            PushEntryValue(TaskReport, "BILL_ADDR", "INSERT_CHANGE", InvoiceContactPanel.Editable ? InvoiceContactPanel.InsertUpdateChoice : "");

            // Customer address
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

        #region check functions
        /// <summary>
        /// The report check only runs page 1, and page 1 currently always passes.
        /// </summary>
        protected override bool CheckReport()
        {
            return CheckReportPage1();
        }

        private bool CheckReportPage1()
        {
            return true;
        }
        #endregion
    }
}
