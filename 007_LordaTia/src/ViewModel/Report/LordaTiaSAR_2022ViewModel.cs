/*
 * Builds and maintains the state of a service report for a task. The constructor sets
 * IsPreventiveSAR from the template statuses, loads the lists of values and starting values, and
 * then presets the report type and payment method. FillDefaultReportEntries builds the visit rows
 * from the task, adds a row for the running visit, and then realigns materials and recomputes
 * prices. SetAppliancePurchaseDate checks a new purchase date, stores it on the task and sends the
 * appliance data to the service. Initialize runs the base setup, then the appliance checks, then
 * the EvveTraPostInitialize hook for subclasses.
 */
using System;
using System.Linq;
using System.Globalization;
using EvviRel.AppBase;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Report;
using MOT.Managers;
using MOT.Model;
using MOT.Storage;
using MOT.ViewModel;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using MOT.ViewModel.Utility;
using LordaTia.Manager;
using static MOT.MLApplication;


namespace LordaTia.ViewModel.Report
{
    public abstract class LordaTiaSAR_2022ViewModel : LordaTiaSARCommonStuffViewModel
    {
        protected LordaTiaSAR_2022ViewModel(ReportContext context) : base(context)
        {
            // IsPreventiveSAR is true only when both the source and the destination status equal
            // Completed; any other pair, such as a Completed source with an open destination,
            // gives false.
            if (ReportTemplate.SourceStatus == TaskStatus.Completed.ToInt() &&
                    ReportTemplate.DestinationStatus == TaskStatus.Completed.ToInt())
            {
                IsPreventiveSAR = true;
            }
            else
            {
                IsPreventiveSAR = false;
            }
            // LoadLOVs must run first because it creates the PaymentMethod and ReportType combos
            // that the next calls write into. It throws when the VAT list does not hold exactly
            // one entry, which aborts construction.
            LoadLOVs();
            InitValues();
            _fillPaymentMethodField();
            // Do not move up alphabetically.
            // Materials needed before we preset the report type and payment #842514
            PresetReportType();
            PresetPaymentMethod();
        }
        protected override void FillDefaultReportEntries(MReport report)
        {
            // One row per task visit. Start falls back to the task's work start when the visit has
            // no StartWork, and End falls back to now when the visit has no LeaveField. NoWork
            // marks a visit that entered and left the field without a StartWork.
            TaskVisits = Task.TaskVisits.Select(tv => new LordaTiaSARViewModel.TaskVisit
                {
                    User = tv.User,
                    Start = tv.StartWork.HasValue ? tv.StartWork : Task.TimeInfo.WorkStarted,
                    End = tv.LeaveField.HasValue ? tv.LeaveField.Value : DateTime.Now,
                    NoWork = tv.EnterField != null && tv.LeaveField != null && tv.StartWork == null
                }).ToList();

            // While the task status is below Closed, an extra row is added for the current
            // resource's user, running from the task's work start to now.
            if (Task.Status < (int)TaskStatus.Closed)
                TaskVisits.Add(new LordaTiaSARViewModel.TaskVisit
                    {
                        User = MLInstance.ResourceModel.FullName,
                        Start = Task.TimeInfo.WorkStarted,
                        End = DateTime.Now
                    });

            SetAppliancePurchaseDate(WCSeTask.AppliancePurchaseDate);


            // Materials are realigned and their prices updated before ComputePrices runs, so the
            // totals use the updated prices.
            RealignMaterialsToStorageForConsumed(true);

            UpdateMaterialPricesFromPreventive(report);

            ComputePrices(false);
        }
        /// <summary>
        /// Rejects a date later than the start of today unless the check is skipped. At any time of
        /// day, a purchase date of today at 10:00 is after today at 00:00 and is refused, while
        /// today at 00:00 passes. A null date always passes. When the date is refused, the method
        /// shows an error, returns false and changes nothing.
        /// </summary>
        public override bool SetAppliancePurchaseDate(DateTime? purchaseDate, bool ignorePurchasDateInPastCheck = false)
        {
            DateTime now = DateTime.Now;
            if (purchaseDate != null && !ignorePurchasDateInPastCheck && DateTimeUtils.After((DateTime)purchaseDate, DateTimeUtils.RoundToBeginOfDay(now)))
            {
                MApplication.Instance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    MApplication.Translate("SAR_PurchasedateNotInPast", "The purchasedate msut be in the past"),
                    MessageType.Error);
                return false;
            }
            // Update the task
            WCSeTask.AppliancePurchaseDate = purchaseDate;
            // A new purchase date clears the appliance info confirmation before the task is saved
            // locally and observers are notified.
            ApplianceInfoData.ApplianceInfoConfirmed = false;
            MLInstance.MOTModel.TaskModel.UpdateTask(WCSeTask, null, false);
            OnPropertyChanged("WCSeTask");

            // we need to do it also in the device db
            var req = new EvveTra.Communication.Datatypes.Task.MChangeApplianceInfoRequest
            {
                ModelNr = WCSeTask.ApplianceModelNumber,
                SerialNr = WCSeTask.ApplianceSerialNumber,
                IndustrialCode = WCSeTask.ApplianceIndustrialCode,
                PurchaseDate = WCSeTask.AppliancePurchaseDate,
                TaskId = WCSeTask.Id
            };
            // The handler is given the task id so the response can be matched to this task.
            var changeHandler = new LordaTia.ViewModel.Task.LordaTiaChangeApplianceInfoAsyncHandler();
            changeHandler.taskId = this.WCSeTask.Id;

            // The request carries the model, serial and industrial codes together with the new
            // date. True is returned as soon as the call is issued, and the outcome goes to
            // changeHandler.
            EvveTra.Communication.MonoServiceEvveTra.EvveTraInstance.ChangeApplianceModelAndSerial(changeHandler, req);
            return true;

        }

        /// <summary>
        /// Loads the lists of values used by the report.
        /// </summary>
        protected virtual void LoadLOVs()
        {
            SiriasComponentCode = new EvveTra.ViewModel.Utility.WCFilteredComboInfo();
            SiriasComponentCode.FilterSearchInCode = true;

            SiriasDefectCode = new EvveTra.ViewModel.Utility.WCFilteredComboInfo();
            SiriasDefectCode.FilterSearchInCode = true;

            SiriasReclamationCode = new EvveTra.ViewModel.Utility.WCFilteredComboInfo();
            SiriasReclamationCode.FilterSearchInCode = true;

            ReportType = new ComboInfo();
            PaymentMethod = new ComboInfo();

            // Every list is read under MasterTypeLov, which subclasses override, so the same keys
            // and parameters give a different list for each master type.
            SiriasComponentCode.ListLOV = MLInstance.LOVManager.GetLov(
                MasterTypeLov,
                SIRIAS_COMPONENT, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            SiriasDefectCode.ListLOV = MLInstance.LOVManager.GetLov(
                MasterTypeLov,
                SIRIAS_DEFECT, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            SiriasReclamationCode.ListLOV = MLInstance.LOVManager.GetLov(
                MasterTypeLov,
                SIRIAS_RECLAMATION, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));

            ReportType.ListLOV = GetReportTypeLOV();

            _fillPaymentMethodField();
            var vatPercList = MLInstance.LOVManager.GetLov(
                MasterTypeLov,
                VAT, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            // Exactly one VAT entry is required. Its Code is parsed with the invariant culture, so
            // "20.5" reads as 20.5 on any device locale, and a non-numeric code makes
            // decimal.Parse throw.
            if (vatPercList.Count != 1)
            {
                throw new IllegalStateException("Cannot find the VAT %.");
            }
            _vatPerc = decimal.Parse(vatPercList[0].Code, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fill payment method field depending on the prepaid flag of the task.
        /// </summary>
        protected virtual void _fillPaymentMethodField()
        {
            // A prepaid task keeps only the entry with code "P"; a task that is not prepaid keeps
            // every entry except "P".
            PaymentMethod.ListLOV = MLInstance.LOVManager.GetLov(
                MasterTypeLov,
                PAYMENT_METHOD, new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null)).Where(entry =>
                    (!WCSeTask.Prepaid && entry.Code != "P") || (WCSeTask.Prepaid && entry.Code == "P")
                ).ToList();
        }

        /// <summary>
        /// Initialize values of some fields.
        /// </summary>
        protected virtual void InitValues()
        {
            SendPdfViaEmail = true;

            // Totals start at zero until ComputePrices fills them.
            ReportPrices.TotalNetPrice = 0;
            ReportPrices.TotalMaterialDiscountNetto = 0;
            ReportPrices.TotalAdditionalDiscount = 0;
            ReportPrices.TotalDiscount = 0;
            ReportPrices.TotalVATValue = 0;
            ReportPrices.TotalWithDiscountAndGross = 0;
            ReportPrices.TotalWithDiscountAndNetto = 0;

            // SingleOrDefault throws if the task holds two contacts of one type. A missing contact
            // gets a panel over an empty MTaskContact, so the three panels are never null.
            var ownerContact = Task.Contacts.SingleOrDefault(c => c.ContactType == (int)TaskContactType.Owner);
            OwnerContactPanel = ownerContact != null ? new ContactPanel(ownerContact) : new ContactPanel(new MTaskContact());

            var invoiceContact = Task.Contacts.SingleOrDefault(c => c.ContactType == (int)TaskContactType.Invoice);
            InvoiceContactPanel = invoiceContact != null ? new ContactPanel(invoiceContact) : new ContactPanel(new MTaskContact());

            var customerContact = Task.Contacts.SingleOrDefault(c => c.ContactType == (int)TaskContactType.Customer);
            CustomerContactPanel = customerContact != null ? new ContactPanel(customerContact) : new ContactPanel(new MTaskContact());
        }

        private void UpdateApplianceMasterStatus()
        {
            // Each status becomes "ok" or "nok". The serial number is checked against the purchase
            // and creation dates only when sarNeedCheckSerialNrAgainstDates returns true;
            // otherwise nulls are passed.
            bool isCheckSerialNrAgainstDateRequired = sarNeedCheckSerialNrAgainstDates();
            ApplianceInfoData.ApplianceModelStatus = ApplianceMasterUtility.CheckModel(WCSeTask.ApplianceCommercialCode, true) ? "ok" : "nok";
            ApplianceInfoData.ApplianceModelNumberStatus = ApplianceMasterUtility.CheckModelNumber(WCSeTask.ApplianceModelNumber, true) ? "ok" : "nok";
            ApplianceInfoData.ApplianceSerialNumberStatus = ApplianceMasterUtility.CheckSerialNumber(WCSeTask.ApplianceSerialNumber, isCheckSerialNrAgainstDateRequired ? WCSeTask.AppliancePurchaseDate : null, isCheckSerialNrAgainstDateRequired ? WCSeTask.CreateDt : null, true) ? "ok" : "nok";
            // When isPurchaseDateCheckNeeded returns false, the purchase date status is "ok"
            // without any check.
            ApplianceInfoData.AppliancePurchaseDateStatus = !isPurchaseDateCheckNeeded() || ApplianceMasterUtility.CheckPurchaseDateWrtSerialNumber(WCSeTask.AppliancePurchaseDate, WCSeTask.CreateDt) ? "ok" : "nok";
            ApplianceInfoData.ApplianceIndustrialCodeStatus = ApplianceMasterUtility.CheckIndustrialCode(WCSeTask.ApplianceIndustrialCode) ? "ok" : "nok";
        }

        /// <summary>
        /// By default the purchase date is checked; subclasses can override this to skip it.
        /// </summary>
        protected virtual bool isPurchaseDateCheckNeeded()
        {
            return true;
        }

        /// <summary>
        /// By default the serial number is not checked against dates; subclasses can override this
        /// to turn the check on.
        /// </summary>
        protected virtual bool sarNeedCheckSerialNrAgainstDates()
        {
            return false;
        }
        public override void Initialize()
        {
            base.Initialize();
            // The appliance status uses the task data that base.Initialize has prepared.
            // Subclasses hook in after it through EvveTraPostInitialize.
            UpdateApplianceMasterStatus();
            EvveTraPostInitialize();
        }

        /// <summary>
        /// This is an empty hook that runs last in Initialize, after the appliance statuses are
        /// set.
        /// </summary>
        public virtual void EvveTraPostInitialize()
        {
        }
    }
}
