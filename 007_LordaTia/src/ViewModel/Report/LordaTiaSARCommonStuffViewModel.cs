/*
 * Forms the shared base of the SAR report screens. It holds the pricing object, the three Sirias
 * code combos, the report type, the payment method, the e-mail options and the material list.
 * Pricing and purchase-date handling are left to subclasses. Edits to three totals on ReportPrices
 * reach ComputePrices through the constructor's handler, tagged with a field code.
 * FillDefaultReportEntries runs the start-up sequence: build visits, set the purchase date, load
 * materials from the task and from storage, take discounts from the given report, then recompute
 * prices. Deactivated writes WCSeTask back to the task model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.ViewModel.Report;
using MOT.ViewModel.Utility;
using Newtonsoft.Json;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Helpers;
using EvveTra.Storage;
using EvveTra.ViewModel.Utility;
using LordaTia.Model;


namespace LordaTia.ViewModel.Report
{
    public abstract class LordaTiaSARCommonStuffViewModel : EvveTraBaseTaskReportViewModel
    {
        public const string REPORT_TYPE = "REPORT_TYPE";
        public const string SIRIAS_COMPONENT = "SIRIAS_COMPONENT_CODE";
        public const string SIRIAS_RECLAMATION = "SIRIAS_RECLAMATION";
        public const string SIRIAS_DEFECT = "SIRIAS_DEFECT_CONDITION";
        public const string PAYMENT_METHOD = "PAYMENT_METHOD";
        public const string VAT = "TAX";

        /// <summary>
        /// Field codes that the ReportPrices handler passes as specificChangeField, telling
        /// ComputePrices which total was edited.
        /// </summary>
        protected const int TOTAL_WITH_DISCOUNT_NETTO = 10;
        protected const int TOTAL_VARIABLE_NETTO = 20;
        protected const int TOTAL_WITH_DISCOUNT_GROSS = 30;

        protected string _sarCurrency;
        protected string _sarCurrencySimbol;
        protected decimal _vatPerc;

        private EvveTraApplianceInfoData _applianceInfoData;
        protected WCReportPricing _reportPrices;

        private WCFilteredComboInfo _siriasComponentCode;
        private WCFilteredComboInfo _siriasDefectCode;
        private WCFilteredComboInfo _siriasReclamationCode;
        private string _repairText;
        private ComboInfo _reportType;
        private ComboInfo _paymentMethod;
        private bool _sendPdfViaEmail;
        private string _sendPdfViaEmailAddress;
        private bool _isPreventiveSar;

        protected LordaTiaSARCommonStuffViewModel(ReportContext context) : base(context)
        {
            _applianceInfoData = new EvveTraApplianceInfoData();
            ReportPrices = new WCReportPricing();
            // The handler is attached only to the instance created here, so assigning a new object
            // through the ReportPrices setter leaves that object without it.
            ReportPrices.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                // Values are converted with the invariant culture, so 12.5 reaches ComputePrices
                // as "12.5" on any device locale.
                if (args.PropertyName == nameof(WCReportPricing.TotalWithDiscountAndGross))
                {
                    ComputePrices(TOTAL_WITH_DISCOUNT_GROSS, Convert.ToString(ReportPrices.TotalWithDiscountAndGross, CultureInfo.InvariantCulture));
                }
                if (args.PropertyName == nameof(WCReportPricing.TotalWithDiscountAndNetto))
                {
                    ComputePrices(TOTAL_WITH_DISCOUNT_NETTO, Convert.ToString(ReportPrices.TotalWithDiscountAndNetto, CultureInfo.InvariantCulture));
                }
                if (args.PropertyName == nameof(WCReportPricing.TotalVariableNetPrice))
                {
                    ComputePrices(TOTAL_VARIABLE_NETTO, Convert.ToString(ReportPrices.TotalVariableNetPrice, CultureInfo.InvariantCulture));
                }
            };
            // The list starts empty so that the first RealignMaterialsToStorageForConsumed call
            // can run Find on it without a null check.
            TaskMaterialsList = new List<LordaTiaSARViewModel.SARMaterial>();
        }

        public virtual bool IsFixPriceLogicEnabled
        {
            // Throws unless a subclass overrides it, and PresetReportType reads it, so any
            // subclass calling that preset must override this property.
            get => throw new NotImplementedException();
        }

        protected virtual void PresetReportType()
        {
            // Fix-price logic or a prepaid order selects "FX"; in every other case the selection
            // is cleared to an empty string.
            ReportType.SelectedEntry = IsFixPriceLogicEnabled || IsPrepaidOrder ? "FX" : String.Empty;
        }

        protected virtual void PresetPaymentMethod()
        {
            // Only prepaid orders get "P"; for other orders the current selection is left
            // untouched.
            if (IsPrepaidOrder)
            {
                PaymentMethod.SelectedEntry = "P";
            }
        }

        public string SarCurrencySimbol
        {
            get => _sarCurrencySimbol;
            // The setter discards its value, so the symbol changes only through the protected
            // field.
            set
            {
            }
        }

        // old styled repair code :   CCCC-XX-X [iso = 9 ]
        // new styled repair code :  CCCCXXX     [9 - 2 = 7]
        protected string GetSiriasComponentCodeFromRepairCode(string repairCode)
        {
            // Only the presence of a dash and the length are checked, not where the dashes sit:
            // dashed codes must have 9 characters, undashed ones 7, and any other length throws.
            // "ABCD-EF-G" and "ABCDEFG" both yield "ABCD".
            if (repairCode.Contains("-") && repairCode.Length != 9)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            else if (!repairCode.Contains("-") && repairCode.Length != 7)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            return repairCode.Substring(0, 4);
        }

        protected string GetSiriasDefectCodeFromRepairCode(string repairCode)
        {
            if (repairCode.Contains("-") && repairCode.Length != 9)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            else if (!repairCode.Contains("-") && repairCode.Length != 7)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            // After validation, a length other than 9 means the undashed form, so the defect sits
            // at offset 4 ("ABCDEFG" gives "EF"); the dashed form has it at offset 5.
            if (repairCode.Length != 9)
            {
                return repairCode.Substring(4, 2);
            }
            return repairCode.Substring(5, 2);
        }

        protected string GetSiriasReclamationCodeCodeFromRepairCode(string repairCode)
        {
            if (repairCode.Contains("-") && repairCode.Length != 9)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            else if (!repairCode.Contains("-") && repairCode.Length != 7)
            {
                throw new ArgumentException("received wrong RepairCode");
            }
            // Takes the rest of the string from offset 6 (undashed) or 8 (dashed); both
            // "ABCD-EF-G" and "ABCDEFG" give "G".
            if (repairCode.Length != 9)
            {
                return repairCode.Substring(6);
            }
            return repairCode.Substring(8);
        }

        protected string GetRepairCode()
        {
            // Always builds the dashed form. Selected codes "ABCD", "EF" and "G" give "ABCD-EF-G",
            // which the three parsers above split back only when the parts keep those 4, 2 and 1
            // character widths.
            return String.Format("{0}-{1}-{2}", SiriasComponentCode.GetSelectedEntryCode(), SiriasDefectCode.GetSelectedEntryCode(), SiriasReclamationCode.GetSelectedEntryCode());
        }


        public List<LordaTiaSARViewModel.TaskVisit> TaskVisits { get; set; }

        public virtual bool IsPrepaidOrder => WCSeTask.Prepaid;

        public override void Deactivated(EvviRel.AppBase.X.XScreen screen)
        {
            base.Deactivated(screen);
            // Runs after base deactivation so that changes made on this screen are pushed to the
            // task model when it is left.
            MOT.MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(WCSeTask);
        }

        public EvveTraApplianceInfoData ApplianceInfoData
        {
            get => _applianceInfoData;
            protected set => SetProperty(ref _applianceInfoData, value);
        }

        public WCReportPricing ReportPrices
        {
            get { return _reportPrices; }
            set { SetProperty(ref _reportPrices, value); }
        }

        public WCFilteredComboInfo SiriasComponentCode
        {
            get { return _siriasComponentCode; }
            set { SetProperty(ref _siriasComponentCode, value); }
        }

        public WCFilteredComboInfo SiriasDefectCode
        {
            get => _siriasDefectCode;
            set => SetProperty(ref _siriasDefectCode, value);
        }

        public WCFilteredComboInfo SiriasReclamationCode
        {
            get => _siriasReclamationCode;
            set => SetProperty(ref _siriasReclamationCode, value);
        }

        public string RepairText
        {
            get => _repairText;
            set => SetProperty(ref _repairText, value);
        }

        public ComboInfo ReportType
        {
            get => _reportType;
            set => SetProperty(ref _reportType, value);
        }

        public ComboInfo PaymentMethod
        {
            get => _paymentMethod;
            set => SetProperty(ref _paymentMethod, value);
        }


        public virtual string MasterTypeLov
        {
            // Throws unless overridden.
            get => throw new NotImplementedException();
        }

        /// <summary>
        /// Country appended to the report's configuration parameters; the country screens name their own.
        /// </summary>
        public virtual string Country => global::MOT.MLApplication.MLInstance.Preferences.WorkingCountry;


        /// <summary>
        /// One overload recomputes everything, optionally resetting discounts; the other reacts to
        /// a single edited total identified by a field code.
        /// </summary>
        protected abstract void ComputePrices(Boolean resetDiscount = false);
        protected abstract void ComputePrices(int specificChangeField, string value);

        /// <summary>
        /// The grant check defaults to false, so the e-mail option stays hidden when the grant is
        /// absent.
        /// </summary>
        public bool ShowEmailingPDF => WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_SAR_PDF_VIA_EMAIL", false);

        public bool SendPdfViaEmail
        {
            get => _sendPdfViaEmail;
            set => SetProperty(ref _sendPdfViaEmail, value);
        }

        public string SendPdfViaEmailAddress
        {
            get => _sendPdfViaEmailAddress;
            set => SetProperty(ref _sendPdfViaEmailAddress, value);
        }

        /// <summary>
        /// Set the appliance purchase date checking the purchase date against the server date
        /// </summary>
        /// <param name="purchaseDate"></param>
        public abstract bool SetAppliancePurchaseDate(DateTime? purchaseDate, bool ignorePurchasDateInPastCheck);

        public bool IsPreventiveSAR
        {
            get => _isPreventiveSar;
            set => SetProperty(ref _isPreventiveSar, value);
        }

        public EvviRel.AppBase.Gui.Command.RelayCommand AddMaterialCommand { get; protected set; }

        public List<LordaTiaSARViewModel.SARMaterial> TaskMaterialsList { get; set; }

        protected void RealignMaterialsToStorageForConsumed(bool initializing = false)
        {
            // A preventive SAR keeps its list on later calls; only the initializing call rebuilds
            // it.
            if (IsPreventiveSAR && !initializing)
            {
                return;
            }
            // Task must be an MWCTask; otherwise task is null and the next line throws.
            var task = Task as MWCTask;
            // LEGGO DALLA TASK
            var fromReport = task.UsedMaterials.Select(tum => new LordaTiaSARViewModel.SARMaterial(tum) { CurrentVisit = false, UnitDiscountPercentage = decimal.Zero });
            // LEGGO DALLO STORAGE (UNICA FONTE PER I DUMMY)
            var fromStorage = TaskMaterialsStorage.Instance.GetUsedMaterials(task.Id).Select(um => new LordaTiaSARViewModel.SARMaterial(um) { CurrentVisit = true, UnitDiscountPercentage = decimal.Zero }).ToList();
            // Discounts typed in the previous list are carried over to the fresh storage entries.
            // Dummy materials also match on Guid, because several may share one key. Find returns
            // the first match, which can be a task-side entry with the same key and a zero
            // discount.
            foreach (var mat in fromStorage)
            {
                LordaTiaSARViewModel.SARMaterial old = null;
                if (EvveTraMaterialHelper.IsDummyMaterial(mat.MaterialKey))
                {
                    old = TaskMaterialsList.Find(m => m.MaterialKey == mat.MaterialKey && m.Guid == mat.Guid);
                }
                else
                {
                    old = TaskMaterialsList.Find(m => m.MaterialKey == mat.MaterialKey);
                }

                if (old != null)
                {
                    mat.UnitDiscountPercentage = old.UnitDiscountPercentage;
                }
            }
            // fromReport is evaluated only here, so the task-side entries are created anew and
            // always have a zero discount; they come first and the storage entries follow.
            TaskMaterialsList = fromReport.Concat(fromStorage)
                    .ToList();
        }


        protected virtual List<MLOVEntry> GetReportTypeLOV()
        {
            // The default offers no report types; subclasses supply their own list.
            return new List<MLOVEntry>();
        }

        protected void UpdateMaterialPricesFromPreventive(MOT.Communication.Datatypes.Report.MReport r)
        {
            // Keeps only the spare-part rows that identify a material, either by number or by used
            // GUID; their Sequence links them to the matching DISCOUNT row.
            var mPreventiveEntriesOnMatOnly = r.Entries
                .Where(entry => entry.Category == "SPARE_PART" 
                            && (entry.Fieldname == "MATERIALNR" || entry.Fieldname == "USED_GUID"))
                .ToList();

            foreach (var material in TaskMaterialsList)
            {                
                var isDummyMaterial = EvveTraMaterialHelper.IsDummyMaterial(material.MaterialKey);
                // Dummy materials are matched by Guid and all others by material key. Materials
                // with no match keep their current percentage.
                var matInPreventive = isDummyMaterial ? mPreventiveEntriesOnMatOnly.FirstOrDefault(e => e.Fieldvalue == material.Guid)
                                                      : mPreventiveEntriesOnMatOnly.FirstOrDefault(e => e.Fieldvalue == material.MaterialKey);
                


                if (matInPreventive != null)
                {
                    // SingleOrDefault throws if one sequence has more than one DISCOUNT row.
                    var discount = r.Entries.SingleOrDefault(entry => entry.Category == "SPARE_PART"
                                                                        && entry.Fieldname == "DISCOUNT"
                                                                        && entry.Sequence == matInPreventive.Sequence);
                    


                    // The report stores an amount, which is turned into a percentage of the unit
                    // net price. Example: "5" on a net price of 20 gives 5 / 20 × 100 = 25. A zero
                    // net price or a missing row gives 0.
                    material.UnitDiscountPercentage = material.UnitNetPrice == decimal.Zero || discount == null ? decimal.Zero : decimal.Parse(discount.Fieldvalue, CultureInfo.InvariantCulture) / material.UnitNetPrice * 100;
                }
            }
        }


        protected override void FillDefaultReportEntries(MOT.Communication.Datatypes.Report.MReport report)
        {
            // A visit without StartWork starts at the task's work start, and an open visit ends
            // now. It counts as NoWork when the technician entered and left the field but never
            // started work.
            TaskVisits = Task.TaskVisits.Select(tv => new LordaTiaSARViewModel.TaskVisit() { User = tv.User,
                                                                        Start = tv.StartWork ?? Task.TimeInfo.WorkStarted,
                                                                        End = tv.LeaveField ?? DateTime.Now,
                                                                        NoWork = tv.EnterField != null && tv.LeaveField != null &&  tv.StartWork == null }).ToList();
            
            // Below status 180 the current technician's visit is still running and is added as
            // well.
            if (Task.Status < 180)
            {
                // This visit leaves NoWork false and carries the logged-in resource's full name.
                TaskVisits.Add(new LordaTiaSARViewModel.TaskVisit()
                {
                    User = MOT.MLApplication.MLInstance.ResourceModel.FullName,
                    Start = Task.TimeInfo.WorkStarted,
                    End = DateTime.Now
                });
            }
            // The order matters: the purchase date is set with the past-date check active (its
            // result is not used). Materials are then loaded with initializing true, so a
            // preventive SAR also gets its list. Discounts are applied once that list exists, and
            // prices are computed last without resetting those discounts.
            SetAppliancePurchaseDate(WCSeTask.AppliancePurchaseDate, false);
            RealignMaterialsToStorageForConsumed(true);
            UpdateMaterialPricesFromPreventive(report);
            ComputePrices(false);
        }
    }
}
