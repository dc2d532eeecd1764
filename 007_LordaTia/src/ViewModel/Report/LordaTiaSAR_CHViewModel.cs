/*
 * Backs the CH service report screen. It loads its pick lists from the LOV manager under the
 * SAR_CH master type, and it either fills defaults for a new report or restores every field from a
 * stored report's category, field and sequence entries. It keeps a running price total, checks the
 * report page by page and writes it back as entries. Each price-relevant selection or setter leads
 * into ComputePrices, which adds support, extra, measurement, additional and material costs into a
 * gross total and derives net and VAT. OnInvoiceCodeChanged sets two shared flags that the cost
 * getters read to zero either the whole total or only spare parts. Loading reads pages 1 to 6 and
 * then recomputes; saving clears all entries, pushes pages 1 to 6, and then writes the derived
 * total, travel and work lines.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using MOT.ViewModel.Utility;
using MOT.Storage;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using MOT.ViewModel;
using EvveTra;
using EvveTra.Communication.Datatypes;
using EvveTra.Helpers;
using MOT;
using LordaTia.ViewModel.Task;
using LordaTia.Storage;
using Newtonsoft.Json;

namespace LordaTia.ViewModel.Report
{
  /// <summary>
  /// View model for the CH report. Fix-price handling, contact panels, materials, Sirias codes and
  /// ReportPrices come from LordaTiaSARViewModel; this class adds CH pick lists, pricing rules and
  /// the mapping of each field to a report entry.
  /// </summary>
  public class LordaTiaSAR_CHViewModel : LordaTiaSARViewModel
  {
    /// <summary>
    /// Master type passed with every list name below to MLApplication.MLInstance.LOVManager.GetLov,
    /// both in LoadLOVs and in the later refreshes of the invoice code and additional cost lists.
    /// </summary>
    public static readonly String LovMasterType = "SAR_CH";
    /// <summary>
    /// Measurement entry code preselected, instead of the "-" entry, when the task reports that a
    /// measurement already exists and that it is to be charged. It is compared against
    /// MLOVEntry.Code.
    /// </summary>
    private const string DefaultMeasurementLovEntryCode = "781911301361";
    public static readonly String ReportTypeLov = "REPORT_TYPE";
    /// <summary>
    /// Each of the following list names selects one list under LovMasterType in LoadLOVs; the
    /// property it feeds is named at the matching assignment there.
    /// </summary>
    public static readonly String TtfrLov = "TTFR";
    public static readonly String TripExpenceLov = "SAR_LI_CODE";
    public static readonly String WtfrLov = "WTFR";
    public static readonly String PicketLov = "SAR_PERC_EXT_WORK";
    public static readonly String VmeacfrLov = "MCFR";
    public static readonly String VaddcfrLov = "ACFR";
    public static readonly String MoreCostsLov = "MORECOSTSSAR_LOV";
    public static readonly String CaptionNoticesLov = "SAR_NOTICES";
    public static readonly String InvoiceCodeLov = "SAR_FC_CODE";
    public static readonly String DamageCodeLov = "SAR_PD_CODE";
    public static readonly String Work1CodeLov = "SAR_JOB_CODE1";
    public static readonly String Work2CodeLov = "SAR_JOB_CODE2";

    /// <summary>
    /// Lets the base class look up its own lists under the same master type as this class.
    /// </summary>
    public override String MasterTypeLov
    {
      get { return LordaTiaSAR_CHViewModel.LovMasterType; }
    }

    public override string Country
    {
      get { return "CH"; }
    }

    /// <summary>
    /// Set from the task time info for new reports and from the TRAVEL TIME entry on load; it is
    /// saved but enters no price computation in this class.
    /// </summary>
    private int _tripTime;
    /// <summary>
    /// Work time in minutes: summed from the task visits, rounded by parameters in
    /// FillDefaultReportEntries, and divided by 60 in GetWorkCost.
    /// </summary>
    private int _workTime;
    private decimal _additionalCostValue;
    private string _additionalCostDescription;
    /// <summary>
    /// Quantity given to the next entry added by AddMoreAdditionalCost; changing it alone does not
    /// recompute prices.
    /// </summary>
    private int _additionalCostQuantity;
    /// <summary>
    /// Created once and only cleared and refilled, so views bound to MoreAdditionalCosts keep
    /// seeing the same collection instance.
    /// </summary>
    private readonly ObservableRangeCollection<SingleMoreAdditionalCost> _moreAdditionalCosts = new ObservableRangeCollection<SingleMoreAdditionalCost>();
    private string _notes;
    private string _referenceNumber;
    private string _extraAdditionalText;
    private string _extraWorkReport;
    private string _extraSymptoms;
    private string _contractNumber;
    /// <summary>
    /// Guard against nested price computation: both ComputePrices overloads return at once while it
    /// is true and reset it when they finish.
    /// </summary>
    private bool _isComputePricesDisabled = false;
    private ComboInfo _fixPriceAmount;
    /// <summary>
    /// Set by OnInvoiceCodeChanged. When true, travel, work, extra, measurement and additional
    /// costs all read as zero, and ComputePrices keeps only AdditionalCostValue.
    /// </summary>
    private bool _forceTotalCostToZero;
    /// <summary>
    /// Set by OnInvoiceCodeChanged. When true, GetMaterialCost returns zero without summing the
    /// materials list.
    /// </summary>
    private bool _forceSparePartCostsToZero;
    /// <summary>
    /// Identifier returned by GetStackmark.
    /// </summary>
    public const string Stackmark = "LordaTiaSAR_CHViewModel";
    
    public LordaTiaSAR_CHViewModel(ReportContext context)
      : base(context)
    {
      // Opens the model and serial number dialog through OnChangeModelSerial.
      ChangeModelSerialCommand = new RelayCommand(OnChangeModelSerial);
      // Starts at 1, so adding an additional cost without touching the quantity adds one unit.
      _additionalCostQuantity = 1;
      _additionalCostValue = decimal.Zero;
      // _sarCurrency is a base field; SaveReportPage3 writes it as the CURRENCY entry.
      _sarCurrency = "CHF";
      AddedWorkCodes = new ObservableRangeCollection<MLOVEntry>();

      //init selected entry for read only comboboxes (lists really are unmodifiable)
      Work1Codes.SelectedEntry = Work1Codes.ListLOV.First().Code;
      // First() throws on an empty list. This relies on LoadLOVs having already filled Work1Codes
      // and Work2Codes, because this class assigns them nowhere else.
      Work2Codes.SelectedEntry = Work2Codes.ListLOV.First().Code;

      // HTML page used for the report summary view.
      SummaryView = "task/report/SorCHReportSummary.html";
    }

    /// <summary>
    /// Switches every cost input to its zero-valued entry, so that in fix-price mode nothing except
    /// the fixed amount feeds the total.
    /// </summary>
    protected override void ActivatePrefillingFixPrice()
    {
      base.ActivatePrefillingFixPrice();
      // Convert.ToDecimal turns a null Additionalinfo into 0, and the "No flat rate" entry
      // inserted in LoadLOVs carries "0.00". So a match exists, and because that entry's Code is
      // null the selection becomes null. Without any zero entry, First throws.
      TravelTimeFlatRates.SelectedEntry = TravelTimeFlatRates.ListLOV.First(x => Convert.ToDecimal(x.Additionalinfo, CultureInfo.InvariantCulture) == decimal.Zero).Code;
      TripExpences.SelectedEntry = TripExpences.ListLOV.First().Code;
      WorkTimeFlatRates.SelectedEntry = WorkTimeFlatRates.ListLOV.First(x => Convert.ToDecimal(x.Additionalinfo, CultureInfo.InvariantCulture) == decimal.Zero).Code;

      // Picket codes are read as integer percentages here and in GetTotalSupportCost. Every code
      // up to the "0" entry must parse as an integer, or Convert.ToInt32 throws before a match is
      // found.
      PicketRates.SelectedEntry = PicketRates.ListLOV.First(x => Convert.ToInt32(x.Code, CultureInfo.InvariantCulture) == 0).Code;

      AdditionalCostValue = decimal.Zero;
      AdditionalCostDescription = string.Empty;

      // A measurement already on the task that is to be charged selects
      // DefaultMeasurementLovEntryCode; otherwise the "-" entry is chosen. Whichever entry is
      // chosen must exist, because .Code is read from the FirstOrDefault result without a null
      // check.
      MeasurementRates.SelectedEntry = ((WCSeTask.MeasurementAlreadyExists && WCSeTask.ChargeMeasurementCost) ? MeasurementRates.ListLOV.FirstOrDefault(entry => entry.Code == DefaultMeasurementLovEntryCode) : MeasurementRates.ListLOV.FirstOrDefault(entry => entry.Code == "-")).Code;

      ExtraRates.SelectedEntry = ExtraRates.ListLOV.First(x => Convert.ToDecimal(x.Additionalinfo, CultureInfo.InvariantCulture) == decimal.Zero).Code;
      // Dropping all additional costs and then rebuilding the dropdown puts every additional cost
      // code back on offer.
      MoreAdditionalCosts.Clear();

      UpdateMoreAdditionalRates();

      ComputePrices();
    }

    /// <summary>
    /// Restores the same defaults that FillDefaultReportEntries uses for a new report and clears
    /// the fixed amount. Each FirstOrDefault result is dereferenced, so the "220", "1.00" and "120"
    /// entries must exist in their lists.
    /// </summary>
    protected override void DeactivatePrefillingFixPrice()
    {
      base.DeactivatePrefillingFixPrice();
      TravelTimeFlatRates.SelectedEntry = TravelTimeFlatRates.ListLOV.FirstOrDefault(x => x.Code == "220").Code;
      // Matched by display text rather than code, because GetTravelCost multiplies by the parsed
      // Text of this list's entry.
      TripExpences.SelectedEntry = TripExpences.ListLOV.FirstOrDefault(x => x.Text == "1.00").Code;
      WorkTimeFlatRates.SelectedEntry = WorkTimeFlatRates.ListLOV.FirstOrDefault(x => x.Code == "120").Code;
      PicketRates.SelectedEntry = PicketRates.ListLOV.FirstOrDefault().Code;
      ExtraRates.SelectedEntry = "A";
      FixPriceAmount.SelectedEntry = string.Empty;
    }

    protected override void PresetReportType()
    {
      // Prepaid orders open as fix price; all others open as report type "I".
      ReportType.SelectedEntry = IsPrepaidOrder ? FIX_PRICE_CODE : "I";
    }

    /// <summary>
    /// Builds every combo of the report. Each price-relevant combo subscribes to ComputePrices, so
    /// any selection change recomputes the total. Invoice codes and the fixed amount get dedicated
    /// handlers.
    /// </summary>
    protected override void LoadLOVs()
    {
      base.LoadLOVs();

      // Language list built locally with a placeholder first and four fixed codes; the chosen code
      // is stored as SAR_LANG, and CheckPage1 rejects an empty selection.
      Languages = new ComboInfo
      {
        ListLOV =
        {
          new DefaultMLOVEntry(MApplication.Translate("SorCHReport_SelectLanguage", "Select a language")),
          new MLOVEntry {Code = "de", Text = MApplication.Translate("Language_German", "German")},
          new MLOVEntry {Code = "fr", Text = MApplication.Translate("Language_French", "French")},
          new MLOVEntry {Code = "it", Text = MApplication.Translate("Language_Italian", "Italian")},
          new MLOVEntry {Code = "en", Text = MApplication.Translate("Language_English", "English")}
        }
      };

      TravelTimeFlatRates = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, TtfrLov)
      };


      // Entry with a null code and "0.00" info at index 0. It gives the zero lookups in
      // ActivatePrefillingFixPrice a match, and through GetTravelCost it makes travel cost 0.
      TravelTimeFlatRates.ListLOV.Insert(0, new MLOVEntry { Additionalinfo = "0.00", Code = null, Text = MApplication.Translate("SorCHReport_NoFlatRate", "No flat rate") });
      TravelTimeFlatRates.UpdateSelectedEntryEvent += delegate { ComputePrices(); };

      TripExpences = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, TripExpenceLov)
      };
      // Selections on this list recompute prices, because GetTravelCost parses the selected
      // entry's Text.
      TripExpences.UpdateSelectedEntryEvent += delegate { ComputePrices(); };

      WorkTimeFlatRates = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, WtfrLov)
      };

      // Same zero entry as for travel, so a work time of any length costs 0 when "No flat rate" is
      // chosen.
      WorkTimeFlatRates.ListLOV.Insert(0, new MLOVEntry { Additionalinfo = "0.00", Code = null, Text = MApplication.Translate("SorCHReport_NoFlatRate", "No flat rate") });
      WorkTimeFlatRates.UpdateSelectedEntryEvent += delegate { ComputePrices(); };

      PicketRates = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, PicketLov)
      };

      // The selected code is the surcharge percentage used by GetTotalSupportCost and SaveReport.
      PicketRates.UpdateSelectedEntryEvent += delegate { ComputePrices(); };

      MeasurementRates = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, VmeacfrLov)
      };

      MeasurementRates.UpdateSelectedEntryEvent += delegate { ComputePrices(); };

      ExtraRates = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, VaddcfrLov)
      };

      ExtraRates.UpdateSelectedEntryEvent += delegate { ComputePrices(); };

      MoreAdditionalRates = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, MoreCostsLov)
      };

      // This placeholder lasts only until UpdateMoreAdditionalRates replaces ListLOV with a
      // freshly filtered list that has its own placeholder.
      MoreAdditionalRates.ListLOV.Insert(0, new MLOVEntry { Additionalinfo = "0.00", Code = null, Text = MApplication.Translate("SorCHReport_NoFlatRate", "No flat rate") });
      MoreAdditionalRates.UpdateSelectedEntryEvent += delegate { ComputePrices(); };

      // No change handler here: AddSelectedNote reads the selection only when the user appends it
      // to Notes.
      PreffiledNotes = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, CaptionNoticesLov)
      };

      // Filtered by purchase date in GetInvoiceCodesLov and rebuilt whenever
      // SetAppliancePurchaseDate accepts a new date.
      InvoiceCodes = new ComboInfo { ListLOV = GetInvoiceCodesLov() };
      // Recalculates the force-to-zero flags before recomputing prices.
      InvoiceCodes.UpdateSelectedEntryEvent += OnInvoiceCodeChanged;

      DamageCodes = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, DamageCodeLov)
      };

      // Work code lists carry no price handler: codes move into AddedWorkCodes only through
      // AddWorkCode.
      Work1Codes = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, Work1CodeLov)
      };

      Work2Codes = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, Work2CodeLov)
      };

      FixPriceAmount = new ComboInfo
      {
        ListLOV = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, FIXPRICE_AMOUNT)
      };

      // A selected fixed amount is turned into report totals by OnFixPriceAmountSelection.
      FixPriceAmount.UpdateSelectedEntryEvent += OnFixPriceAmountSelection;
    } // LoadLOVs

    /// <summary>
    /// Handles a new fixed amount selection and passes the amount on as a net price.
    /// </summary>
    private void OnFixPriceAmountSelection(ComboInfo self)
    {
      // The fixed amount applies only when fix-price logic is switched on and the order is not
      // prepaid.
      if (!IsFixPriceLogicEnabled || IsPrepaidOrder)
      {
        return;
      }

      // Resolves the selected code to that entry's Additionalinfo amount, falling back to "0.00"
      // when nothing is selected or the code is not in the list. For example, a code whose info is
      // "150.00" passes on "150.00".
      var userFixPriceAmount = string.IsNullOrEmpty(FixPriceAmount.SelectedEntry) ? "0.00" : (FixPriceAmount.ListLOV.Find(x => x.Code == FixPriceAmount.SelectedEntry) == null ? "0.00" : FixPriceAmount.ListLOV.Find(x => x.Code == FixPriceAmount.SelectedEntry).Additionalinfo);

      // In fix-price mode, field 10 makes ComputePrices take the value as net: 150.00 becomes the
      // net total, and gross and VAT are derived from _vatPerc.
      ComputePrices(specificChangeField: 10, value: userFixPriceAmount);
    }

    protected override List<MLOVEntry> GetReportTypeLOV()
    {
      // With fix-price logic off, the FIX_PRICE_CODE entry is hidden; every entry's Code must be
      // non-null for Equals to be called on it.
      if (!IsFixPriceLogicEnabled)
      {
        return MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, ReportTypeLov).FindAll(le => !le.Code.Equals(FIX_PRICE_CODE));
      }

      return MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, ReportTypeLov);
    }

    protected override void InitValues()
    {
      base.InitValues();
      // Email sending starts off; FillDefaultReportEntries and ReadReportPage1 may switch it on
      // later.
      this.SendPdfViaEmail = false;
    }

    public override Boolean SetAppliancePurchaseDate(DateTime? purchaseDate, Boolean ignorePurchasDateInPastCheck = false)
    {
      // A date rejected by the base class leaves the invoice codes untouched and reports failure.
      if (!base.SetAppliancePurchaseDate(purchaseDate, ignorePurchasDateInPastCheck))
      {
        return false;
      }
      base.SetAppliancePurchaseDate(purchaseDate, ignorePurchasDateInPastCheck);

      // Warranty codes depend on the purchase date, so the list is rebuilt, and the change is
      // announced so the view rebinds.
      InvoiceCodes.ListLOV = GetInvoiceCodesLov();
      this.OnPropertyChanged("InvoiceCodes");
      return true;
    }

    /// <summary>
    /// Returns the invoice codes allowed for the task's purchase and creation dates; with either
    /// date missing, all codes are offered.
    /// </summary>
    private List<MLOVEntry> GetInvoiceCodesLov()
    {
      List<MLOVEntry> allInvoiceCodes = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, InvoiceCodeLov);
      List<MLOVEntry> lovList = new List<MLOVEntry>();

      //--- start ---
      DateTime? purchaseDate = this.WCSeTask.AppliancePurchaseDate;
      DateTime? createDt = this.WCSeTask.CreateDt;

      if (purchaseDate.HasValue && createDt.HasValue)
      {
        // The absolute day count makes the order of the two dates irrelevant; the thresholds below
        // count a year as 365 days.
        double diffDays = Math.Abs((purchaseDate - createDt.Value).Value.TotalDays);
        //remove the option "Warranty, 12 months" if purchaseDate > 1 year
        //remove the option "Warranty, 24 months" if purchaseDate > 2 year
        lovList.AddRange(allInvoiceCodes.Where(elem => (elem.Code != "T12" && elem.Code != "T22" && elem.Code != "T24" && elem.Code != "T44") || ((diffDays <= 2 * 365) && (elem.Code == "T24" || elem.Code == "T44")) || (diffDays <= 1 * 365)));
      }
      else
      {
        // Without both dates, no warranty code can be judged, so nothing is removed.
        lovList.AddRange(allInvoiceCodes);
      }
      //--- end ---

      return lovList;
    }

    /// <summary>
    /// Maps the selected invoice code onto the two cost flags, then refreshes the dependent checks
    /// and the total. Both flags are reset first, so a code not listed below, or no selection,
    /// zeroes the whole total.
    /// </summary>
    protected virtual void OnInvoiceCodeChanged(ComboInfo self)
    {
        // Default: the whole total is forced to zero and spare parts are not. Example: "09" ends
        // with total not forced and spare parts forced, so labour counts while materials drop out.
        _forceTotalCostToZero = true;
        _forceSparePartCostsToZero = false;

        switch (InvoiceCodes.GetSelectedEntryCode()?.Trim())
        {
            // Only "01" (and "09" below) lets the normal cost lines count.
            case "01":
                _forceTotalCostToZero = false;
                break;
            case "02":
                _forceSparePartCostsToZero = true;
                break;
            case "03":
                {
                    // Compares the current clock time with the contract window. Here an invalid
                    // date only shows a message; CheckPage5 later rejects the report for it.
                    DateTime createDate = DateTime.Now;

                    if (createDate < WCSeTask.ContractData.ContractStartDate || createDate > WCSeTask.ContractData.ContractEndDate)
                    {
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SorCHReport_InvalidContractDate", "Contract type not valid"));
                    }
                }
                break;
            case "09":
                _forceTotalCostToZero = false;
                _forceSparePartCostsToZero = true;
                break;
            case "10":
                _forceSparePartCostsToZero = true;
                break;
            case "T12":
            case "T82":
            case "T22":
            case "T14":
            case "T24":
            case "T44":
            case "T20":
            case "T23":
            case "T83":
            case "T25":
                _forceSparePartCostsToZero = true;
                break;
        }

        // Both validity properties read InvoiceCodes.SelectedEntry, so bound views must re-query
        // them after the code changes.
        OnPropertyChanged(nameof(IsContractNumberValid));
        OnPropertyChanged(nameof(IsPurchaseDateValid));
        ComputePrices();
    }

    /// <summary>
    /// Opens the web view dialog for changing the appliance model and serial number, passing
    /// OnChangeModelSerialCompleteDoRefresh as its completion callback.
    /// </summary>
    private void OnChangeModelSerial(object userData)
    {
      var changeViewModel = new LordaTiaChangeModelAndSerialViewModel(WCSeTask, null, OnChangeModelSerialCompleteDoRefresh);
      var webViewHandler = new WebViewHandler(changeViewModel);
      var dialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/ChangeApplianceModelAndSerial.html", changeViewModel, webViewHandler), changeViewModel);
      XApplication.Instance.NavigateToDialog(dialog, changeViewModel);
    }

    public override string GetStackmark()
    {
      return LordaTiaSAR_CHViewModel.Stackmark;
    }

    /// <summary>
    /// Sets defaults for a new report from the task: email choice, travel time, rounded work time,
    /// standard rate selections, invoice and damage codes and the contract number.
    /// </summary>
    protected override void FillDefaultReportEntries(MReport report)
    {
      base.FillDefaultReportEntries(report);
      
      // Emailing starts switched on only when the feature is shown and the invoice contact already
      // has an email address.
      SendPdfViaEmail = ShowEmailingPDF &&
                        !string.IsNullOrEmpty(this.InvoiceContactPanel.Contact.ContactInformation.Email);

      TripTime = Task.TimeInfo.TravelTime;

      // Sums the minutes of every visit not flagged NoWork. A visit without a start counts as 0,
      // and the cast to int drops any fractional minute. Each assignment to WorkTime also runs
      // ComputePrices.
      WorkTime = (int)TaskVisits.Where(tv => !tv.NoWork).Select(
        tv =>
        tv.Start == null
          ? null
          : (tv.End - tv.Start)).Sum(
            ts => ts == null ? 0d : ts.Value.TotalMinutes);

      // Convert.ToInt32 returns 0 for a null string, so a missing parameter becomes 0 here and is
      // clamped below.
      int minWorkingTimeMinutes = Convert.ToInt32(ParametersStorage.Instance.Get("MIN_WORKING_TIME"));
      int workingTimeSliceMinutes = Convert.ToInt32(ParametersStorage.Instance.Get("WORKING_TIME_SLICE"));

      int minWorkingTimeMinutes2 = Convert.ToInt32(minWorkingTimeMinutes, CultureInfo.InvariantCulture);
      int workingTimeSliceMinutes2 = Convert.ToInt32(workingTimeSliceMinutes, CultureInfo.InvariantCulture);

      // A minimum of 0 or less means no minimum; a slice of 0 or less becomes 1, which leaves the
      // time unchanged and avoids dividing by zero.
      minWorkingTimeMinutes2 = minWorkingTimeMinutes2 <= 0 ? 0 : minWorkingTimeMinutes2;
      workingTimeSliceMinutes2 = workingTimeSliceMinutes2 <= 0 ? 1 : workingTimeSliceMinutes2;

      WorkTime = WorkTime < minWorkingTimeMinutes2 ? minWorkingTimeMinutes2 : WorkTime;
      // Integer ceiling to the next multiple of the slice. Example: 37 minutes with minimum 30 and
      // slice 15 gives (37+14)/15 = 3, so 45; 10 minutes is raised to 30 first and stays 30.
      WorkTime = ((WorkTime + workingTimeSliceMinutes2 - 1) / workingTimeSliceMinutes2) * workingTimeSliceMinutes2; //Aufgerundeter Arbeitszeit

      String worktimeIncrenment = ParametersStorage.Instance.Get("INCREASE_WORKTIME");
      String roundingWorktime = ParametersStorage.Instance.Get("ROUND_WORKTIME");

      // Applied only when both parameters exist: the time is floored to a multiple of
      // ROUND_WORKTIME and INCREASE_WORKTIME is added. Example: 45 with 30 and 10 gives 30 + 10 =
      // 40.
      if (worktimeIncrenment != null && roundingWorktime != null)
      {
          int worktimeIncrenment2 = Convert.ToInt32(worktimeIncrenment, CultureInfo.InvariantCulture);
          int roundingWorktime2 = Convert.ToInt32(roundingWorktime, CultureInfo.InvariantCulture);
          WorkTime = (WorkTime / roundingWorktime2) * roundingWorktime2 + worktimeIncrenment2;
      }

      // Same standard rate selections as DeactivatePrefillingFixPrice; each looked-up entry must
      // exist, because .Code is read without a null check.
      TripExpences.SelectedEntry = TripExpences.ListLOV.FirstOrDefault(x => x.Text == "1.00").Code;
      TravelTimeFlatRates.SelectedEntry = TravelTimeFlatRates.ListLOV.FirstOrDefault(x => x.Code == "220").Code;
      WorkTimeFlatRates.SelectedEntry = WorkTimeFlatRates.ListLOV.FirstOrDefault(x => x.Code == "120").Code;
      PicketRates.SelectedEntry = PicketRates.ListLOV.FirstOrDefault().Code;

      // The null-conditional leaves the invoice code unset when the list, possibly already
      // filtered by purchase date, has no "01".
      InvoiceCodes.SelectedEntry = InvoiceCodes.ListLOV.FirstOrDefault(x => x.Code == "01")?.Code;

      DamageCodes.SelectedEntry = DamageCodes.ListLOV.FirstOrDefault().Code;

      // Same measurement choice as in ActivatePrefillingFixPrice.
      MeasurementRates.SelectedEntry = ((WCSeTask.MeasurementAlreadyExists && WCSeTask.ChargeMeasurementCost) ? MeasurementRates.ListLOV.FirstOrDefault(entry => entry.Code == DefaultMeasurementLovEntryCode) : MeasurementRates.ListLOV.FirstOrDefault(entry => entry.Code == "-")).Code;
      ExtraRates.SelectedEntry = "A";

      if (!IsFixPriceLogicEnabled)
      {
        // Without fix-price logic, the report type is always "I".
        ReportType.SelectedEntry = "I";
      }

      this.ContractNumber = this.WCSeTask.ContractData.ContractNumber;
    } // FillDefaultReportEntries

    /// <summary>
    /// Restores the view model from a stored report. Page 5 sets the invoice flags before the final
    /// ComputePrices. Stored totals from page 1 survive only when ComputePrices returns early, in
    /// fix-price mode or for prepaid orders.
    /// </summary>
    protected override void InitializeFromReport(MReport report)
    {
      ReadReportPage1(report);
      ReadReportPage2(report);
      ReadReportPage3(report);
      ReadReportPage4(report);
      ReadReportPage5(report);
      ReadReportPage6(report);

      ComputePrices();
    }

    private void ReadReportPage1(MReport report)
    {
      // Category "-" is the one used for uncategorised fields both here and in SaveReport, so keys
      // must match exactly between the read and write sides.
      Languages.InitSelectedEntry(PullEntryValue(report, "-", "SAR_LANG"));

      ReportType.InitSelectedEntry(PullEntryValue(report, "SAR_CAT", REPORT_TYPE));

      FixPriceAmount.InitSelectedEntry(PullEntryValue(report, "SAR_CAT", FIXPRICE_AMOUNT));
      
      // Stored totals are loaded as they were saved; InitializeFromReport recomputes them
      // afterwards unless price computation is suspended.
      ReportPrices.TotalWithDiscountAndNetto = ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", "EXCL"));
      ReportPrices.TotalWithDiscountAndGross = ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", "INCL"));
      ReportPrices.TotalVATValue = ComputingUtility.reportConvertDecimalValue(PullEntryValue(report, "COSTS_CAT", VAT));

      // Case-insensitive comparison against "True" accepts the bool.ToString() output written by
      // SaveReportPage1.
      SendPdfViaEmail = string.Equals(PullEntryValue(report, "-", "SEND_PDF_VIA_EMAIL"), Boolean.TrueString,
                                      StringComparison.CurrentCultureIgnoreCase);

      PaymentMethod.InitSelectedEntry(PullEntryValue(report, "CASH_BOOK_CAT", PAYMENT_METHOD, 0));
    }

    /// <summary>
    /// Restores the invoice, customer and owner contacts. A block is read only when its LAST_NAME
    /// entry exists, so a contact that was never saved keeps its current panel data.
    /// </summary>
    private void ReadReportPage2(MReport report)
    {
      if (PullEntryValue(report, "BILL_ADDR", "LAST_NAME", null, null) != null)
      {
        // A non-empty INSERT_CHANGE marks the panel editable and is itself the insert/update
        // choice. SaveReportPage2 writes "" for non-editable panels, which reads back here as "U".
        InvoiceContactPanel.Editable = !string.IsNullOrEmpty(PullEntryValue(report, "BILL_ADDR", "INSERT_CHANGE"));
        InvoiceContactPanel.InsertUpdateChoice = (InvoiceContactPanel.Editable) ? PullEntryValue(report, "BILL_ADDR", "INSERT_CHANGE") : "U";

        InvoiceContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(report, "BILL_ADDR", "FIRST_NAME");
        InvoiceContactPanel.Contact.ContactInformation.LastName = PullEntryValue(report, "BILL_ADDR", "LAST_NAME");
        InvoiceContactPanel.Contact.ContactInformation.Street = PullEntryValue(report, "BILL_ADDR", "STREET");
        InvoiceContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(report, "BILL_ADDR", "HOUSENR");
        InvoiceContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(report, "BILL_ADDR", "ZIP");
        InvoiceContactPanel.Contact.ContactInformation.City = PullEntryValue(report, "BILL_ADDR", "CITY");
        InvoiceContactPanel.Contact.ContactInformation.Phone = PullEntryValue(report, "BILL_ADDR", "PHONE");
        InvoiceContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(report, "BILL_ADDR", "PHONE2");
        InvoiceContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(report, "BILL_ADDR", "PHONE3");
        InvoiceContactPanel.Contact.ContactInformation.Email = PullEntryValue(report, "BILL_ADDR", "EMAIL");
        InvoiceContactPanel.Contact.Reference = PullEntryValue(report, "BILL_ADDR", "CONTACTNR");
      }

      if (PullEntryValue(report, "CUST_ADDR", "LAST_NAME", null, null) != null)
      {
        CustomerContactPanel.Editable = !string.IsNullOrEmpty(PullEntryValue(report, "CUST_ADDR", "INSERT_CHANGE"));
        CustomerContactPanel.InsertUpdateChoice = (CustomerContactPanel.Editable) ? PullEntryValue(report, "CUST_ADDR", "INSERT_CHANGE") : "U";

        CustomerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(report, "CUST_ADDR", "FIRST_NAME");
        CustomerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(report, "CUST_ADDR", "LAST_NAME");
        CustomerContactPanel.Contact.ContactInformation.Street = PullEntryValue(report, "CUST_ADDR", "STREET");
        CustomerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(report, "CUST_ADDR", "HOUSENR");
        CustomerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(report, "CUST_ADDR", "ZIP");
        CustomerContactPanel.Contact.ContactInformation.City = PullEntryValue(report, "CUST_ADDR", "CITY");
        CustomerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(report, "CUST_ADDR", "PHONE");
        CustomerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(report, "CUST_ADDR", "PHONE2");
        CustomerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(report, "CUST_ADDR", "PHONE3");
        CustomerContactPanel.Contact.ContactInformation.Email = PullEntryValue(report, "CUST_ADDR", "EMAIL");
        CustomerContactPanel.Contact.Reference = PullEntryValue(report, "CUST_ADDR", "CONTACTNR");
      }

      // The owner is restored only when the owner section is shown, matching SaveReportPage2,
      // which writes it under the same condition.
      if (IsShowOwner && (PullEntryValue(report, "OWNER_ADDR", "LAST_NAME", null, null) != null))
      {
        OwnerContactPanel.Editable = !string.IsNullOrEmpty(PullEntryValue(report, "OWNER_ADDR", "INSERT_CHANGE"));
        OwnerContactPanel.InsertUpdateChoice = (OwnerContactPanel.Editable) ? PullEntryValue(report, "OWNER_ADDR", "INSERT_CHANGE") : "U";

        OwnerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(report, "OWNER_ADDR", "FIRST_NAME");
        OwnerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(report, "OWNER_ADDR", "LAST_NAME");
        OwnerContactPanel.Contact.ContactInformation.Street = PullEntryValue(report, "OWNER_ADDR", "STREET");
        OwnerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(report, "OWNER_ADDR", "HOUSENR");
        OwnerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(report, "OWNER_ADDR", "ZIP");
        OwnerContactPanel.Contact.ContactInformation.City = PullEntryValue(report, "OWNER_ADDR", "CITY");
        OwnerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(report, "OWNER_ADDR", "PHONE");
        OwnerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(report, "OWNER_ADDR", "PHONE2");
        OwnerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(report, "OWNER_ADDR", "PHONE3");
        OwnerContactPanel.Contact.ContactInformation.Email = PullEntryValue(report, "OWNER_ADDR", "EMAIL");
        OwnerContactPanel.Contact.Reference = PullEntryValue(report, "OWNER_ADDR", "CONTACTNR");
      }
    } // ReadReportPage2

    /// <summary>
    /// Restores travel, work, picket, additional, measurement and extra selections, the task visits
    /// and the chosen additional costs.
    /// </summary>
    private void ReadReportPage3(MReport report)
    {
      // "TRAVEL TIME" with a space is the key SaveReportPage3 writes. The "0" fallback keeps
      // Convert.ToInt32 from seeing a missing value.
      TripTime = Convert.ToInt32(PullEntryValue(report, "-", "TRAVEL TIME", null, "0"), CultureInfo.InvariantCulture);
      TravelTimeFlatRates.InitSelectedEntry(PullEntryValue(report, "-", "TRIP_FRCODE"));
      TripExpences.InitSelectedEntry(PullEntryValue(report, "-", "TRIPEXP_CODE"));

      // Work minutes come from WORK_UNITS_PRECISE; SaveReportPage3 writes the same number to both
      // WORK_UNITS and WORK_UNITS_PRECISE.
      WorkTime = Convert.ToInt32(PullEntryValue(report, "COSTS_CAT", "WORK_UNITS_PRECISE", null, "0"), CultureInfo.InvariantCulture);
      WorkTimeFlatRates.InitSelectedEntry(PullEntryValue(report, "COSTS_CAT", "WORK_COST_CODE"));
      PicketRates.InitSelectedEntry(PullEntryValue(report, "-", "PIQUET_FRCODE"));

      AdditionalCostValue = Convert.ToDecimal(PullEntryValue(report, "-", "SPECCOST_COST", null, "0.0"), CultureInfo.InvariantCulture);
      AdditionalCostDescription = PullEntryValue(report, "-", "SPECCOST_DESC");

      MeasurementRates.InitSelectedEntry(PullEntryValue(report, "MEASURECOST_CAT", "MEASURECOST_FRCODE", 0));
      ExtraRates.InitSelectedEntry(PullEntryValue(report, "ADDCOST_CAT", "ADDCOST_FRCODE", 0));

      // Rebuilds one TaskVisit per entry sequence, in sequence order. Each group may hold at most
      // one entry per field name, and it needs a user entry, because SingleOrDefault throws on
      // duplicates and Fieldvalue is read from its result.
      TaskVisits = report.Entries.Where(entry => entry.Category == C_CH_TASK_VISITS).GroupBy(entry => entry.Sequence)
        .OrderBy(g => g.Key).Select(tv =>
        {
          MReportEntry startEntry = tv.SingleOrDefault(f => f.Fieldname == F_CH_TV_START);
          // SaveReportPage3 writes a null start for no-work visits, so a missing start value
          // restores NoWork as true.
          bool noWork = startEntry?.Fieldvalue == null;
          return new TaskVisit
          {
            User = tv.SingleOrDefault(f => f.Fieldname == F_CH_TV_USER).Fieldvalue,
            Start = noWork ? null : new DateTime(Int64.Parse(startEntry.Fieldvalue)),
            End = new DateTime(Int64.Parse(tv.SingleOrDefault(f => f.Fieldname == F_CH_TV_END).Fieldvalue ?? "0")),
            NoWork = noWork
          };
        }).ToList();

      var moreEntries = new List<SingleMoreAdditionalCost>();

      // Each sequence group holds one additional cost. A group is kept only if it has both
      // MATERIALNR and QUANTITY and its code still exists in the current additional cost list.
      foreach (var moreEntry in report.Entries.Where(entry => entry.Category == "SAR_MORECOSTSSAR_CAT").GroupBy(entry => entry.Sequence).OrderBy(g => g.Key))
      {
        MReportEntry matNr = moreEntry.SingleOrDefault(entry => "MATERIALNR".Equals(entry.Fieldname));
        if (matNr != null)
        {
          MReportEntry qtty = moreEntry.SingleOrDefault(entry => "QUANTITY".Equals(entry.Fieldname));
          if (qtty != null)
          {
            // The unit price comes from the current list entry's Additionalinfo, not from the
            // UNIT_PRICE written at save time, so price changes in the list apply to restored
            // reports.
            MLOVEntry fromLov = this.MoreAdditionalRates.ListLOV.SingleOrDefault(l => l.Code == matNr.Fieldvalue);
            if (fromLov != null)
            {
              var moreEntry2 = new SingleMoreAdditionalCost
              {
                LovEntry = fromLov,
                Quantity = Convert.ToInt32(qtty.Fieldvalue)
              };
              moreEntries.Add(moreEntry2);
            }
          }
        }
      }

      // Refilled in place so bindings keep the same collection; the rebuild then removes these
      // codes from the dropdown.
      this.MoreAdditionalCosts.Clear();
      this.MoreAdditionalCosts.AddRange(moreEntries);
      UpdateMoreAdditionalRates();
    } // ReadReportPage3

    /// <summary>
    /// Restores spare parts from the report. One material is built per MATERIALNR entry, and its
    /// other fields are pulled by the same sequence.
    /// </summary>
    private void ReadReportPage4(MReport report)
    {
      var materialsEntries = report.Entries.Where(
          entry => entry.Category == "SPARE_PART" && entry.Fieldname == "MATERIALNR").Select(entrySpareKey =>
          {
            string entrySpareDiscount = PullEntryValue(report, "SPARE_PART", "DISCOUNT", entrySpareKey.Sequence);
            string entrySparePriceNoDiscount = PullEntryValue(report, "SPARE_PART", "UNIT_PRICE_NO_DISCOUNT", entrySpareKey.Sequence);
            string entrySpareMatNumber = PullEntryValue(report, "SPARE_PART", "MATERIALNR", entrySpareKey.Sequence);
            string entrySpareQuantity = PullEntryValue(report, "SPARE_PART", "QUANTITY", entrySpareKey.Sequence);
            string entrySpareIsCurrentVisit = PullEntryValue(report, "SPARE_PART", "IN_LAST_VISIT", entrySpareKey.Sequence);
            string entrySpareGuid = PullEntryValue(report, "SPARE_PART", "USED_GUID", entrySpareKey.Sequence);
            string entrySpareDescription = PullEntryValue(report, "SPARE_PART", "MATERIALDESC", entrySpareKey.Sequence);

            // A missing or empty IN_LAST_VISIT counts as false; QUANTITY, UNIT_PRICE_NO_DISCOUNT
            // and DISCOUNT must be present and invariant-formatted, or Parse throws.
            bool isCurrentUsage = !string.IsNullOrEmpty(entrySpareIsCurrentVisit) && bool.Parse(entrySpareIsCurrentVisit);
            int quantity = Int32.Parse(entrySpareQuantity, CultureInfo.InvariantCulture);
            decimal unitNetPriceNoDiscount = Decimal.Parse(entrySparePriceNoDiscount, CultureInfo.InvariantCulture);
            decimal discountPrice = Decimal.Parse(entrySpareDiscount, CultureInfo.InvariantCulture);
            bool isDummy = EvveTraMaterialHelper.IsDummyMaterial(entrySpareMatNumber);

            var material = new SARMaterial
            {
              IsDummy = isDummy,
              CurrentVisit = isCurrentUsage,
              MaterialKey = entrySpareMatNumber,
              Description = entrySpareDescription,
              Quantity = quantity,
              Guid = entrySpareGuid,
              UnitNetPrice = unitNetPriceNoDiscount,
              UnitDiscountPercentage = unitNetPriceNoDiscount == 0
                ? 0
                : discountPrice / unitNetPriceNoDiscount * 100
            };

            // Dummy materials are matched by key plus guid (stored in Cat3), so several dummies
            // with one key are told apart; real materials are matched by key alone.
            MTaskUsedMaterial usedMaterialInThisVisit = isDummy
              ? Task.UsedMaterials.Find(m => m.MaterialKey == entrySpareMatNumber && m.Cat3 == entrySpareGuid)
              : Task.UsedMaterials.Find(m => m.MaterialKey == entrySpareMatNumber);

            // Materials already stored for the task from earlier visits are matched the same way.
            List<UsedMaterial> usedMaterialsForTask = TaskMaterialsStorage.Instance.GetUsedMaterialsForTask(Task.Id);
            UsedMaterial usedMaterialPreviosVisit = isDummy
              ? usedMaterialsForTask.Find(m => m.MaterialMaster.MaterialKey == entrySpareMatNumber && m.Cat3 == entrySpareGuid)
              : usedMaterialsForTask.Find(m => m.MaterialMaster.MaterialKey == entrySpareMatNumber);

            return new { material, usedMaterialInThisVisit, usedMaterialPreviosVisit };
          }).Where(
            a => ReportTemplate.DestinationStatus == TaskStatus.Completed.ToInt() || a.usedMaterialInThisVisit != null || a.usedMaterialPreviosVisit != null).Select(a => a.material);

      TaskMaterialsList.AddRange(materialsEntries);
      RealignMaterialsToStorageForConsumed();
    }

    /// <summary>
    /// Restores free texts, invoice, contract and damage codes, the confirmation flag, the added
    /// work codes, the repair code split into Sirias codes, and the repair text.
    /// </summary>
    private void ReadReportPage5(MReport report)
    {
      ExtraAdditionalText = PullEntryValue(TaskReport, "-", "EXTRA_TEXT");
      ExtraWorkReport = PullEntryValue(TaskReport, "-", "WORK_REPORT");
      ExtraSymptoms = PullEntryValue(TaskReport, "-", "PROBLEM_DESC");
      InvoiceCodes.InitSelectedEntry(PullEntryValue(TaskReport, "-", "FC_CODE"));
      ContractNumber = PullEntryValue(TaskReport, "-", "CONTRACT_NR");
      DamageCodes.InitSelectedEntry(PullEntryValue(TaskReport, "-", "SAR_PD_CODE"));

      ApplianceInfoConfirmed = string.Equals(PullEntryValue(report, "-", "APPLIANCEINFOCONFIRMED"), Boolean.TrueString, StringComparison.CurrentCultureIgnoreCase);

      // Stored job codes are looked up in both work lists together. A code must appear once across
      // the two lists, or SingleOrDefault throws; unknown codes are dropped.
      MLOVEntry[] workCodes = Work1Codes.ListLOV.Concat(Work2Codes.ListLOV).ToArray();
      var addedwork = report.Entries.Where(entry => entry.Category == "JOBCODE_CAT" && entry.Fieldname == "JOBCODE").OrderBy(
        entry => entry.Sequence).Select(entry => workCodes.SingleOrDefault(l => l.Code == entry.Fieldvalue)).Where(lov => lov != null);

      AddedWorkCodes.Clear();
      AddedWorkCodes.AddRange(addedwork);

      var repairCode = PullEntryValue(report, "-", "REPAIR_CODE");
      
      if (repairCode != null)
      {
        // Only repair codes of length 9 or 7 are split into component, defect and reclamation
        // selections; any other value leaves those selections as they are.
        if (repairCode.Length == 9 || repairCode.Length == 7)
        {
          SiriasComponentCode.InitSelectedEntry(GetSiriasComponentCodeFromRepairCode(repairCode));
          SiriasDefectCode.InitSelectedEntry(GetSiriasDefectCodeFromRepairCode(repairCode));
          SiriasReclamationCode.InitSelectedEntry(GetSiriasReclamationCodeCodeFromRepairCode(repairCode));
        }
      }

      RepairText = PullEntryValue(report, "-", "REPAIR_TEXT");

      // Called explicitly so the cost flags and validity notifications match the restored invoice
      // code. For "03" outside the contract window, the warning also appears during loading.
      OnInvoiceCodeChanged(InvoiceCodes);
    }

    private void ReadReportPage6(MReport report)
    {
      Notes = PullEntryValue(report, "NOTICE_CAT", "NOTICE_TEXT");
      ReferenceNumber = PullEntryValue(report, "-", "AUTHORIZATION_NR");
    }

    /// <summary>
    /// Rewrites the report from scratch. With no TaskReport nothing is saved, and any existing
    /// entries are cleared, so fields not pushed in this call are lost.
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

      PushEntryValue(TaskReport, "-", "MOT_VERSION", MApplication.Instance.Platform.ApplicationVersion);

      SaveReportPage1();
      SaveReportPage2();
      SaveReportPage3();
      SaveReportPage4();
      SaveReportPage5();
      SaveReportPage6();

      // TOTAL_PRICE is the approximated gross total from ReportPrices, whichever way it was
      // computed.
      var total = ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndGross);
      PushEntryValue(TaskReport, "COSTS_CAT", "TOTAL_PRICE",
                     total.ToString(CultureInfo.InvariantCulture));

      // The picket code becomes a fraction: code "25" gives 0.25. A null code converts to 0, while
      // a non-numeric code makes Convert.ToInt32 throw.
      decimal picket = ((decimal)Convert.ToInt32(PicketRates.SelectedEntry)) / 100;

      SaveTravelCosts(picket);
      SaveWorkCosts(picket);
    } // SaveReport

    /// <summary>
    /// Writes the travel total with picket surcharge, plus the discount and surcharge lines derived
    /// from it.
    /// </summary>
    private void SaveTravelCosts(decimal picket)
    {
      decimal value = GetTravelCost();
      decimal total = ComputingUtility.DoApproximation(value * (decimal.One + picket));

      PushEntryValue(TaskReport, "COSTS_CAT", "TRAVEL_TOTAL_PRICE",
                     total.ToString(CultureInfo.InvariantCulture));

      decimal min;
      decimal.TryParse(TravelTimeFlatRates.GetSelectedEntryAdditionalInfo(), NumberStyles.Currency, CultureInfo.InvariantCulture, out min);

      // min is the same flat rate info that GetTravelCost multiplies by the per-km text, so the
      // discount is min × (1 − perKm). Example: 50 and 0.8 give value 40 and discount 10; with
      // "1.00" the discount is 0.
      decimal discount = ComputingUtility.DoApproximation(Math.Max(decimal.Zero, min - value));

      PushEntryValue(TaskReport, "COSTS_CAT", "TRAVEL_DISCOUNT",
                     discount.ToString(CultureInfo.InvariantCulture));

      // The surcharge is the picket share: value 40 with picket 0.25 gives total 50 and surcharge
      // 10.
      decimal extraCharge = ComputingUtility.DoApproximation(Math.Max(decimal.Zero, total - value));

      PushEntryValue(TaskReport, "COSTS_CAT", "TRAVEL_SURCHARGE",
                     extraCharge.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Writes the work total with picket surcharge, the base work price, a fixed zero discount and
    /// the surcharge. Example: 90 minutes at 100 gives 150, picket 0.25 gives 187.5, and the
    /// surcharge is 37.5.
    /// </summary>
    private void SaveWorkCosts(decimal picket)
    {
      decimal value = GetWorkCost();
      decimal total = ComputingUtility.DoApproximation(value * (decimal.One + picket));

      PushEntryValue(TaskReport, "COSTS_CAT", "WORK_TOTAL_PRICE",
                     total.ToString(CultureInfo.InvariantCulture));

      PushEntryValue(TaskReport, "COSTS_CAT", "WORK_PRICE",
                     ComputingUtility.DoApproximation(value).
                       ToString(CultureInfo.InvariantCulture));

      PushEntryValue(TaskReport, "COSTS_CAT", "WORK_DISCOUNT",
                     "0.00");

      decimal extraCharge = ComputingUtility.DoApproximation(Math.Max(decimal.Zero, total - value));

      PushEntryValue(TaskReport, "COSTS_CAT", "WORK_SURCHARGE",
                     extraCharge.ToString(CultureInfo.InvariantCulture));
    }

    private void SaveReportPage1()
    {
      // The license plate of the current van stock, or null when there is none.
      PushEntryValue(TaskReport, "-", "USED_VANSTOCK", VanstockManager.Instance.Vanstock == null ? null : VanstockManager.Instance.Vanstock.LicensePlateNr);
      PushEntryValue(TaskReport, "-", "SAR_LANG", Languages.GetSelectedEntryCode());
      PushEntryValue(TaskReport, "SAR_CAT", REPORT_TYPE, ReportType.GetSelectedEntryCode());
      // "none" is written when no fixed amount is selected, so the entry is never null.
      PushEntryValue(TaskReport, "SAR_CAT", FIXPRICE_AMOUNT, FixPriceAmount.GetSelectedEntryCode() ?? "none");
      
      PushEntryValue(TaskReport, "COSTS_CAT", "EXCL",
                     Convert.ToString(ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndNetto), CultureInfo.InvariantCulture));

      PushEntryValue(TaskReport, "COSTS_CAT", "INCL",
                     Convert.ToString(ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndGross), CultureInfo.InvariantCulture));

      // VAT is stored as computed; both ComputePrices overloads approximate it already.
      PushEntryValue(TaskReport, "COSTS_CAT", VAT, Convert.ToString(ReportPrices.TotalVATValue, CultureInfo.InvariantCulture));

      if (!IsPreventiveSAR)
      {
        // The fix-price flag is written only for non-preventive reports.
        PushEntryValue(TaskReport, "-", FIX_PRICE, IsFixPriceLogic);
      }

      // When emailing is hidden, the email fields are still written, as false and empty, so the
      // entries exist in both cases. IS_ALREADY_SENT_PDF_VIA_EMAIL is reset to False on every
      // save.
      if (!ShowEmailingPDF)
      {
        PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", Boolean.FalseString);
        PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", Boolean.FalseString);
        PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", String.Empty);
      }
      else
      {
        PushEntryValue(TaskReport, "-", "SEND_PDF_VIA_EMAIL", (SendPdfViaEmail).ToString());
        PushEntryValue(TaskReport, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", Boolean.FalseString);
        PushEntryValue(TaskReport, "-", "EMAIL_PDF_ADDRESS", InvoiceContactPanel.Contact.ContactInformation.Email);
      }
      
      PushEntryValue(TaskReport, "CASH_BOOK_CAT", PAYMENT_METHOD, PaymentMethod.GetSelectedEntryCode(), 0);
    }

    /// <summary>
    /// Writes each contact block only when its section is shown. INSERT_CHANGE is "" for a
    /// non-editable panel, which ReadReportPage2 reads back as choice "U".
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
    /// Writes travel, work, picket, additional, measurement and extra costs, the chosen additional
    /// costs, the tax rate and the task visits.
    /// </summary>
    protected virtual void SaveReportPage3()
    {
      PushEntryValue(TaskReport, "-", "CURRENCY", _sarCurrency);
      PushEntryValue(TaskReport, "-", "TRAVEL TIME", TripTime.ToString(CultureInfo.InvariantCulture));
      PushEntryValue(TaskReport, "-", "TRIP_FRCODE", TravelTimeFlatRates.SelectedEntry);
      PushEntryValue(TaskReport, "-", "TRIPEXP_CODE", TripExpences.SelectedEntry);
      // TRIPEXP_AMOUNT is the computed travel cost before the picket surcharge.
      PushEntryValue(TaskReport, "-", "TRIPEXP_AMOUNT", ComputingUtility.DoApproximation(TravelCost).ToString(CultureInfo.InvariantCulture));
      PushEntryValue(TaskReport, "COSTS_CAT", "WORK_UNITS", WorkTime.ToString(CultureInfo.InvariantCulture));
      PushEntryValue(TaskReport, "COSTS_CAT", "WORK_UNITS_PRECISE", WorkTime.ToString(CultureInfo.InvariantCulture));
      PushEntryValue(TaskReport, "COSTS_CAT", "WORK_COST_CODE", WorkTimeFlatRates.SelectedEntry);
      PushEntryValue(TaskReport, "-", "PIQUET_FRCODE", PicketRates.SelectedEntry);
      PushEntryValue(TaskReport, "-", "SPECCOST_COST", AdditionalCostValue.ToString("0.00", CultureInfo.InvariantCulture));
      PushEntryValue(TaskReport, "-", "SPECCOST_DESC", AdditionalCostDescription);
      // Measurement and extra costs each use their own category with sequence 0; ReadReportPage3
      // reads them back at the same sequence.
      PushEntryValue(TaskReport, "MEASURECOST_CAT", "MEASURECOST_FRCODE", MeasurementRates.SelectedEntry, 0);
      PushEntryValue(TaskReport, "MEASURECOST_CAT", "MEASURECOST_FRAMOUNT", MeasurementRates.GetSelectedEntryAdditionalInfo(), 0);
      PushEntryValue(TaskReport, "ADDCOST_CAT", "ADDCOST_FRCODE", ExtraRates.SelectedEntry, 0);
      PushEntryValue(TaskReport, "ADDCOST_CAT", "SAR_ADDCOST_FR_AMOUNT", ExtraRates.GetSelectedEntryAdditionalInfo(), 0);

      var pos = 0;
      // Each additional cost gets the next sequence, with code, quantity and the unit price taken
      // from its list entry.
      foreach (var more in MoreAdditionalCosts)
      {
        PushEntryValue(TaskReport, "SAR_MORECOSTSSAR_CAT", "MATERIALNR", more.LovEntry.Code, pos);
        PushEntryValue(TaskReport, "SAR_MORECOSTSSAR_CAT", "QUANTITY", more.Quantity.ToString(CultureInfo.InvariantCulture), pos);
        PushEntryValue(TaskReport, "SAR_MORECOSTSSAR_CAT", "UNIT_PRICE", more.LovEntry.Additionalinfo, pos);
        pos++;
      }

      PushEntryValue(TaskReport, "COSTS_CAT", "TAX_RATE", Convert.ToString(_vatPerc, CultureInfo.InvariantCulture));
      
      pos = 0;
      // Visit times are stored as tick strings; a no-work visit gets a null start, which
      // ReadReportPage3 turns back into NoWork.
      foreach (var visit in TaskVisits)
      {
        PushEntryValue(TaskReport, LordaTiaSAR_CHViewModel.C_CH_TASK_VISITS, LordaTiaSAR_CHViewModel.F_CH_TV_USER, visit.User, pos);
        PushEntryValue(TaskReport, LordaTiaSAR_CHViewModel.C_CH_TASK_VISITS, LordaTiaSAR_CHViewModel.F_CH_TV_START,
                       (!visit.NoWork ? visit.Start?.Ticks.ToString() : null), pos);
        PushEntryValue(TaskReport, LordaTiaSAR_CHViewModel.C_CH_TASK_VISITS, LordaTiaSAR_CHViewModel.F_CH_TV_END, visit.End.Ticks.ToString(), pos);
        pos++;
      }
    }

    /// <summary>
    /// Writes only materials with a positive quantity, numbered densely from 0, so sequences after
    /// a save need not match the ones that were loaded.
    /// </summary>
    private void SaveReportPage4()
    {
      int pos = 0;
      foreach (var matItem in TaskMaterialsList.Where(material => material.Quantity > 0))
      {
        PushEntryValue(TaskReport, "SPARE_PART", "USED_GUID", matItem.Guid, pos, true);
        PushEntryValue(TaskReport, "SPARE_PART", "MATERIALNR", matItem.MaterialKey, pos);
        PushEntryValue(TaskReport, "SPARE_PART", "QUANTITY", matItem.Quantity.ToString(CultureInfo.InvariantCulture), pos);
        PushEntryValue(TaskReport, "SPARE_PART", "UNIT_PRICE_NO_DISCOUNT", matItem.UnitNetPrice.ToString("0.00", CultureInfo.InvariantCulture), pos);
        PushEntryValue(TaskReport, "SPARE_PART", "UNIT_PRICE", matItem.UnitNetPriceDiscounted.ToString("0.00", CultureInfo.InvariantCulture), pos);
        // DISCOUNT stores the discount amount per unit, which ReadReportPage4 turns back into a
        // percentage of UNIT_PRICE_NO_DISCOUNT.
        PushEntryValue(TaskReport, "SPARE_PART", "DISCOUNT", matItem.UnitDiscountPrice.ToString("0.00", CultureInfo.InvariantCulture), pos);
        PushEntryValue(TaskReport, "SPARE_PART", "IN_LAST_VISIT", matItem.CurrentVisit.ToString(), pos);
        PushEntryValue(TaskReport, "SPARE_PART", "MATERIALDESC", matItem.Description.ToString(), pos);
        pos++;
      }
    }

    protected virtual void SaveReportPage5()
    {
      PushEntryValue(TaskReport, "-", "EXTRA_TEXT", ExtraAdditionalText);
      PushEntryValue(TaskReport, "-", "WORK_REPORT", ExtraWorkReport);
      PushEntryValue(TaskReport, "-", "PROBLEM_DESC", ExtraSymptoms);
      PushEntryValue(TaskReport, "-", "FC_CODE", InvoiceCodes.SelectedEntry);
      PushEntryValue(TaskReport, "-", "CONTRACT_NR", ContractNumber);
      PushEntryValue(TaskReport, "-", "SAR_PD_CODE", DamageCodes.SelectedEntry);

      PushEntryValue(TaskReport, "-", "APPLIANCEINFOCONFIRMED", this.ApplianceInfoConfirmed.ToString());

      // Each added work code becomes one JOBCODE entry at the next sequence, in collection order.
      int pos = 0;
      foreach (var wc in AddedWorkCodes.Select(l => l.Code))
      {
        PushEntryValue(TaskReport, "JOBCODE_CAT", "JOBCODE", wc, pos++);
      }

      // GetRepairCode builds the combined code that ReadReportPage5 splits back into the three
      // Sirias selections.
      PushEntryValue(TaskReport, "-", "REPAIR_CODE", GetRepairCode());
      PushEntryValue(TaskReport, "-", "REPAIR_TEXT", RepairText);
    }

    private void SaveReportPage6()
    {
      PushEntryValue(TaskReport, "NOTICE_CAT", "NOTICE_TEXT", Notes);
      PushEntryValue(TaskReport, "-", "AUTHORIZATION_NR", ReferenceNumber);
    }

    protected override bool isPurchaseDateCheckNeeded()
    {
      // Skips the purchase date check when the damage code is "19" or any added work code is "35"
      // or "44"; a missing damage selection counts as not "19".
      return DamageCodes.Selected?.Code != "19" && AddedWorkCodes.All(le => le.Code != "35" && le.Code != "44");
    }

    protected override bool CheckReport()
    {
      // && short-circuits, so only the first failing page shows its message and later pages go
      // unchecked.
      return CheckPage1() && CheckPage2() && CheckPage3() && CheckPage4() && CheckPage5() && CheckPage6();
    }

    private Boolean CheckPage1()
    {
      if (ReportType.GetSelectedEntryCode() == null)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
           MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "ReportType");
        return false;
      }
      
      if (string.IsNullOrEmpty(Languages.SelectedEntry))
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "Language"));
        return false;
      }

      // A fixed amount is required only when fix price is chosen and the order is not prepaid,
      // because prepaid orders ignore it in OnFixPriceAmountSelection.
      if (IsFixPriceLogic == FIX_PRICE && !IsPrepaidOrder && string.IsNullOrEmpty(FixPriceAmount.SelectedEntry))
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "FixPrice Amount"));
        return false;
      }
      
      // Sending the PDF requires an invoice email address, because SaveReportPage1 stores that
      // address as EMAIL_PDF_ADDRESS.
      if (SendPdfViaEmail && string.IsNullOrEmpty(InvoiceContactPanel.Contact.ContactInformation.Email))
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
           MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Invoice email");
        return false;
      }

      return true;
    }

    private Boolean CheckPage2()
    {
      // The owner contact is checked only when shown, but the invoice and customer contacts are
      // always checked.
      if (IsShowOwner)
      {
        if (!CheckContactValid(OwnerContactPanel.Contact))
        {
          MApplication.Instance.ShowMessage(
            MApplication.Translate("Error", "Error"),
            MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "Owner Contact"));
          return false;
        }
      }

      if (!CheckContactValid(InvoiceContactPanel.Contact))
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "Invoice Contact"));
        return false;
      }

      if (!CheckContactValid(CustomerContactPanel.Contact))
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "Customer Contact"));
        return false;
      }

      return true; // All fields OK
    }

    private Boolean CheckPage3()
    {
      return true;
    }

    /// <summary>
    /// Rejects inconsistent material prices and incomplete dummy materials of the current visit.
    /// </summary>
    private Boolean CheckPage4()
    {
      foreach (var material in TaskMaterialsList.Where(mat => mat.Quantity > 0))
      {
        // Only materials with a positive quantity are checked, and only the combination of a
        // negative discounted price and a discount above the net price fails.
        if (material.UnitNetPriceDiscounted < 0 && material.UnitDiscountPrice > material.UnitNetPrice)
        {
          MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                                            MApplication.Translate("SOR_CHECKREPORT_MATPRICE_CONSISTENCY",
                                                "There is a consistency error in the price or discount for materials"));
          return false;
        }
      }

      foreach (var material in TaskMaterialsList.Where(mat => mat.CurrentVisit))
      {
        if (material.IsDummy)
        {
          // && binds tighter than ||, so a dummy fails when it has a positive quantity and no
          // description, or when its unit price is 0 or less, even if its quantity is 0.
          if (material.Quantity > 0 && string.IsNullOrEmpty(material.Description) ||
              material.UnitNetPrice <= 0)
          {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                                              MApplication.Translate(
                                                "SOR_CHECKREPORT_DUMMY_MISSING_DESCRIPTION_OR_UNIPRICE",
                                                "Missing description or price for the material dummy"));
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Checks appliance confirmation and statuses, the Sirias codes, invoice-code rules for
    /// purchase date and contract, and that a Work1 code was added.
    /// </summary>
    protected virtual Boolean CheckPage5()
    {
      if (!ApplianceInfoConfirmed)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
             MApplication.Translate("SOR_APP_INFO_NOT_CHECKED", "Appliance info must be verified and confirmed"));
        return false;
      }

      // The three status strings are compared with Equals on the instance, so each must be
      // non-null here.
      if (this.ApplianceModelNumberStatus.Equals("nok"))
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
           MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Appliance Model Number");
        return false;
      }
      if (this.ApplianceSerialNumberStatus.Equals("nok"))
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
           MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Appliance Serial Number");
        return false;
      }
      if (this.AppliancePurchaseDateStatus.Equals("nok"))
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
           MApplication.Translate("SOR_CHECKREPORT", "Missing/Invalid mandatory field: ") + "Appliance PurchaseDate");
        return false;
      }

      if (this.SiriasComponentCode.GetSelectedEntryCode() == null)
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "SIRIAS Component"));
        return false;
      }

      if (this.SiriasDefectCode.GetSelectedEntryCode() == null)
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "SIRIAS Defect"));
        return false;
      }

      if (this.SiriasReclamationCode.GetSelectedEntryCode() == null)
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "SIRIAS Reclamation"));
        return false;
      }

      String invoiceCode = this.InvoiceCodes.GetSelectedEntryCode();
      if (!this.IsPurchaseDateValid)
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "Purchase date"));
        return false;
      }

      // Lifted comparison with a null purchase date is false, so a missing date passes this check;
      // IsPurchaseDateValid above already demands a date for "02" and "10".
      if (invoiceCode == "02" && WCSeTask.AppliancePurchaseDate < DateTime.Now.AddYears(-2))
      {
        MApplication.Instance.ShowMessage(
            MApplication.Translate("Error", "Error"),
            MApplication.Translate("SorCHReport_MoreThan2YearsSoNoWarrenty",
                                   "Purchase date too far in the past"));

        return false;
      }

      if (invoiceCode == "10" && WCSeTask.AppliancePurchaseDate < DateTime.Now.AddYears(-3))
      {
        MApplication.Instance.ShowMessage(
            MApplication.Translate("Error", "Error"),
            MApplication.Translate("SorCHReport_MoreThan3YearsSoNoWarrenty",
                                   "Purchase date too far in the past"));

        return false;
      }

      DateTime curDate = DateTime.Now;
      // Same contract window test as OnInvoiceCodeChanged, but here it blocks the report.
      if (invoiceCode == "03" && (curDate < WCSeTask.ContractData.ContractStartDate || curDate > WCSeTask.ContractData.ContractEndDate))
      {
        MApplication.Instance.ShowMessage(
             MApplication.Translate("Error", "Error"),
             MApplication.Translate("SorCHReport_InvalidContractDate", "Contract type not valid"));

        return false;
      }

      if (!this.IsContractNumberValid)
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "ContractNr"));
        return false;
      }

      // At least one added work code must come from the Work1 list; Work2 codes alone fail.
      if (!AddedWorkCodes.Select(wc => wc.Code).Intersect(Work1Codes.ListLOV.Select(wc => wc.Code)).Any())
      {
        MApplication.Instance.ShowMessage(
          MApplication.Translate("Error", "Error"),
          MApplication.Translate("SorCHReport_MissingWork1", "Add at least one Work1 code" ));
        return false;
      } 

      return true;
    }

    private Boolean CheckPage6()
    {
      // A note is required whenever any contact panel was edited.
      if (InvoiceContactPanel.Editable || CustomerContactPanel.Editable || OwnerContactPanel.Editable)
      {
        if (string.IsNullOrEmpty(Notes))
        {
          MApplication.Instance.ShowMessage(
            MApplication.Translate("Error", "Error"),
            MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: {0}", "Notice"));
          return false;
        }
      }

      return true; // All fields OK
    }

    /// <summary>
    /// Read from parameter storage on every access, so a parameter change takes effect at once; "1"
    /// is the only value that enables fix-price logic.
    /// </summary>
    public sealed override Boolean IsFixPriceLogicEnabled
    {
      get
      {
        return "1".Equals(ParametersStorage.Instance.Get("CH_FIXEDPRICE_ACTIVE"));
      }
    }

    /// <summary>
    /// Bound to OnChangeModelSerial in the constructor.
    /// </summary>
    public RelayCommand ChangeModelSerialCommand { get; private set; }

    public ComboInfo Languages { get; private set; }

    public int TripTime
    {
      get => _tripTime;
      private set => SetProperty(ref _tripTime, value);
    }

    public ComboInfo TravelTimeFlatRates { get; private set; }
    public ComboInfo TripExpences { get; private set; }

    /// <summary>
    /// Computed on each read by GetTravelCost.
    /// </summary>
    public decimal TravelCost
    {
      get { return this.GetTravelCost(); }
    }

    /// <summary>
    /// Minutes; every assignment, including those made during defaults and loading, recomputes the
    /// prices.
    /// </summary>
    public int WorkTime
    {
      get => _workTime;
      set
      {
        SetProperty(ref _workTime, value);
        ComputePrices();
        OnPropertyChanged(nameof(WorkTime));
      }
    }

    public ComboInfo WorkTimeFlatRates { get; private set; }

    public decimal WorkCost
    {
      get { return this.GetWorkCost(); }
    }

    /// <summary>
    /// The selected code is read as a percentage surcharge on travel and work.
    /// </summary>
    public ComboInfo PicketRates { get; private set; }

    /// <summary>
    /// Travel plus work with the picket surcharge, computed on each read.
    /// </summary>
    public decimal SupportCost
    {
      get { return this.GetTotalSupportCost(); }
    }

    /// <summary>
    /// Every change recomputes prices. ComputePrices adds this value before checking the
    /// total-to-zero flag, so it is the one cost that survives that flag.
    /// </summary>
    public decimal AdditionalCostValue
    {
      get => _additionalCostValue;
      set
      {
        SetProperty(ref _additionalCostValue, value);
        ComputePrices();
      }
    }

    public string AdditionalCostDescription
    {
      get => _additionalCostDescription;
      set => SetProperty(ref _additionalCostDescription, value);
    }

    public ComboInfo MeasurementRates { get; private set; }

    public ComboInfo ExtraRates { get; private set; }

    public ComboInfo MoreAdditionalRates { get; private set; }

    /// <summary>
    /// One chosen additional cost: the list entry supplies the code and, in Additionalinfo, the
    /// unit price, multiplied by Quantity in MoreCost.
    /// </summary>
    public class SingleMoreAdditionalCost
    {
      public MLOVEntry LovEntry { get; set; }

      public int Quantity { get; set; }
    }

    public int AdditionalCostQuantity
    {
      get => _additionalCostQuantity;
      set => SetProperty(ref _additionalCostQuantity, value);
    }

    public ObservableRangeCollection<SingleMoreAdditionalCost> MoreAdditionalCosts
    {
      get { return this._moreAdditionalCosts; }
    }

    public ComboInfo PreffiledNotes { get; private set; }

    public string Notes
    {
      get => _notes;
      set => SetProperty(ref _notes, value);
    }

    public string ReferenceNumber
    {
      get { return _referenceNumber; }
      set { SetProperty(ref _referenceNumber, value); }
    }

    public string ExtraAdditionalText
    {
      get => _extraAdditionalText;
      set => SetProperty(ref _extraAdditionalText, value);
    }

    public string ExtraWorkReport
    {
      get => _extraWorkReport;
      set => SetProperty(ref _extraWorkReport, value);
    }

    public string ExtraSymptoms
    {
      get => _extraSymptoms;
      set => SetProperty(ref _extraSymptoms, value);
    }

    public ComboInfo InvoiceCodes { get; protected set; }

    /// <summary>
    /// Changing the number re-announces IsContractNumberValid, which depends on it.
    /// </summary>
    public string ContractNumber
    {
      get { return _contractNumber; }
      set
      {
        SetProperty(ref _contractNumber, value);
        OnPropertyChanged(nameof(IsContractNumberValid));
      }
    }

    /// <summary>
    /// False only when the invoice code is "03" or "09" and the contract number is null or empty.
    /// </summary>
    public Boolean IsContractNumberValid
    {
      get
      {
        String contractNumber = ContractNumber ?? "";
        return !"03".Equals(InvoiceCodes.SelectedEntry) && !"09".Equals(InvoiceCodes.SelectedEntry) ||
               !string.IsNullOrEmpty(contractNumber);
      }
    }

    /// <summary>
    /// Invoice codes "02", "09" and "10" require a purchase date on the task; every other code
    /// passes.
    /// </summary>
    public virtual Boolean IsPurchaseDateValid 
    {
      get
      {
        return ("02".Equals(InvoiceCodes.SelectedEntry) || "09".Equals(InvoiceCodes.SelectedEntry) || "10".Equals(InvoiceCodes.SelectedEntry)) ? this.WCSeTask.AppliancePurchaseDate != null : true;
      }
    }

    /// <summary>
    /// Has a notifying setter because LoadLOVs replaces the whole combo.
    /// </summary>
    public ComboInfo FixPriceAmount
    {
      get { return this._fixPriceAmount; }
      set { SetProperty(ref _fixPriceAmount, value); }
    }
    
    public ComboInfo DamageCodes { get; private set; }
    public ComboInfo Work1Codes { get; private set; }
    public ComboInfo Work2Codes { get; private set; }
    /// <summary>
    /// Filled by AddWorkCode and ReadReportPage5, and saved as JOBCODE entries.
    /// </summary>
    public ObservableRangeCollection<MLOVEntry> AddedWorkCodes { get; private set; }

    public bool ForceSparePartCostsToZero
    {
        get
        {
            return _forceSparePartCostsToZero;
        }
    }

    public bool ForceTotalCostToZero
    {
        get
        {
            return _forceTotalCostToZero;
        }
    }

    /// <summary>
    /// Additionalinfo is parsed with invariant culture and currency style; an unparsable or missing
    /// value gives 0.
    /// </summary>
    public decimal ExtraCost
    {
      get
      {
        Decimal extraCost;
        Decimal.TryParse(ExtraRates.GetSelectedEntryAdditionalInfo(), NumberStyles.Currency, CultureInfo.InvariantCulture, out extraCost);

        return _forceTotalCostToZero ? decimal.Zero : extraCost;
      }
    }

    public decimal MeasureCost
    {
      get
      {
        Decimal measure;
        Decimal.TryParse(MeasurementRates.GetSelectedEntryAdditionalInfo(), NumberStyles.Currency, CultureInfo.InvariantCulture, out measure);

        return _forceTotalCostToZero ? decimal.Zero : measure;
      }
    }

    /// <summary>
    /// Unit price times quantity over all chosen additional costs. Example: 2 × "12.50" plus 1 ×
    /// "5.00" gives 30; entries that fail to parse add 0.
    /// </summary>
    public decimal MoreCost
    {
      get
      {        
        var more = MoreAdditionalCosts.Sum(c =>
                                            {
                                              decimal netUnitPrice;
                                              Decimal.TryParse(c.LovEntry.Additionalinfo, NumberStyles.Currency, CultureInfo.InvariantCulture, out netUnitPrice);
                                              return netUnitPrice * c.Quantity;
                                            });
        return _forceTotalCostToZero ? decimal.Zero : more;
      }
    }

    /// <summary>
    /// Recomputes the gross total from the cost parts and derives net and VAT into ReportPrices. In
    /// fix-price mode or for prepaid orders it returns without touching ReportPrices.
    /// </summary>
    protected override void ComputePrices(bool resetDiscount = false)
    {
      if (_isComputePricesDisabled) return;

      if (FIX_PRICE.Equals(IsFixPriceLogic)) return;

      if (IsPrepaidOrder) return;

      _isComputePricesDisabled = true;

      var grossPrice = decimal.Zero;
      // The finally block writes ReportPrices even on the early return below. Example: a
      // forced-zero invoice code with an additional cost of 30 yields gross 30.
      try
      {
        grossPrice = grossPrice + AdditionalCostValue;

        if (_forceTotalCostToZero)
        {
          return;
        }

        // Travel and work enter only through GetTotalSupportCost, so they count only when the
        // picket code parses as a number.
        grossPrice = grossPrice + GetTotalSupportCost() + ExtraCost + MeasureCost + MoreCost;

        // Material cost arrives already converted to gross, so the whole sum is gross.
        var materialPrice = GetMaterialCost();
        grossPrice = grossPrice + materialPrice;
      }
      finally
      {
        ReportPrices.TotalWithDiscountAndGross = grossPrice;
        ReportPrices.TotalWithDiscountAndNetto = ComputingUtility.GetNetPrice(grossPrice, _vatPerc);
        // VAT is the net total times _vatPerc / 100: net 100 at 8 percent gives 8.00.
        ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndNetto * _vatPerc / 100);

        _isComputePricesDisabled = false;
      }
    }

    /// <summary>
    /// Fix-price variant: field 10 takes value as the net total and derives gross; field 30 takes
    /// value as the gross total and derives net. Any other field leaves the totals unchanged.
    /// Outside fix-price mode it runs the normal computation and ignores value.
    /// </summary>
    protected override void ComputePrices(int specificChangeField, string value)
    {
      if (FIX_PRICE.Equals(IsFixPriceLogic))
      {
        if (_isComputePricesDisabled) return;

        _isComputePricesDisabled = true;

        var userNetPrice = Convert.ToDecimal(value, CultureInfo.InvariantCulture);

        switch (specificChangeField)
        {         
          case 10:
            ReportPrices.TotalWithDiscountAndNetto = userNetPrice;
            ReportPrices.TotalWithDiscountAndGross = ComputingUtility.GetGrossPrice(userNetPrice, _vatPerc);
            ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(userNetPrice * _vatPerc / 100);
            break;
          case 30:
            var totalNet = ComputingUtility.GetNetPrice(userNetPrice, _vatPerc);
            ReportPrices.TotalVATValue = ComputingUtility.DoApproximation(totalNet * _vatPerc / 100);
            ReportPrices.TotalWithDiscountAndNetto = totalNet;
            ReportPrices.TotalWithDiscountAndGross = userNetPrice;
            break;
        }

        _isComputePricesDisabled = false;
      }
      else
      {
        ComputePrices();
      }
    } // ComputePrices

    /// <summary>
    /// Returns the selected trip expense text times the selected travel flat rate info. Example:
    /// "1.00" and "85.00" give 85. If either fails to parse, the result is 0, as it is when costs
    /// are forced to zero or fix price is chosen.
    /// </summary>
    private decimal GetTravelCost()
    {
      if (_forceTotalCostToZero || IsFixPriceLogic == FIX_PRICE)
      {
        return decimal.Zero;
      }

      decimal triCost = 0;
      if (Decimal.TryParse(TripExpences.GetSelectedEntryText(), NumberStyles.Currency,
        CultureInfo.InvariantCulture, out decimal perKmPrice) &&
        Decimal.TryParse(TravelTimeFlatRates.GetSelectedEntryAdditionalInfo(), NumberStyles.Currency,
        CultureInfo.InvariantCulture, out decimal flatRate))
      {
        triCost = flatRate * perKmPrice;
      }

      return triCost;
    }

    /// <summary>
    /// Minutes converted to hours times the hourly rate: 90 minutes at 120 gives 180. A rate that
    /// fails to parse gives 0.
    /// </summary>
    private decimal GetWorkCost()
    {
      if (_forceTotalCostToZero || IsFixPriceLogic == FIX_PRICE)
      {
        return decimal.Zero;
      }

      decimal workCost = 0;
      if (Decimal.TryParse(WorkTimeFlatRates.GetSelectedEntryAdditionalInfo(), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal flatRate))
      {
        workCost = (decimal)WorkTime / 60 * flatRate;
      }

      return ComputingUtility.DoApproximation(workCost);
    }

    /// <summary>
    /// Example: travel 85 and work 180 with picket code "10" give 265 × 1.10 = 291.50 before
    /// approximation. An unparsable code gives 0.
    /// </summary>
    private decimal GetTotalSupportCost()
    {
      decimal supportCost = 0;
      if (Decimal.TryParse(PicketRates.GetSelectedEntryCode(), NumberStyles.Currency, CultureInfo.InvariantCulture, out decimal pickRate))
      {
        supportCost = (GetTravelCost() + GetWorkCost()) * (decimal.One + pickRate / 100);
      }

      return ComputingUtility.DoApproximation(supportCost);
    }

    /// <summary>
    /// Returns the gross price of the discounted material total and records the undiscounted total
    /// in ReportPrices; quantities other than 0, including negative ones, count.
    /// </summary>
    private decimal GetMaterialCost()
    {
        if (_forceSparePartCostsToZero)
        {
            // Returns before updating TotalMaterialsPriceNoDiscount, so that value keeps whatever
            // it held last.
            return decimal.Zero;
        }

        decimal usedMaterialNetPrice = 0;       
        decimal usedMaterialNetPriceDiscounted = 0;

      foreach (var materialInfo in TaskMaterialsList.Where(materialInfo => materialInfo.Quantity != 0))
      {       
        usedMaterialNetPrice += materialInfo.UnitDiscountPrice * materialInfo.Quantity;       
        usedMaterialNetPriceDiscounted += materialInfo.UnitNetPriceDiscounted * materialInfo.Quantity;
      }

      // Discounted plus discount gives the undiscounted sum. Example: unit 80, discount 20 and
      // quantity 2 give 120 + 40 = 160, while only 120 is converted to gross and returned.
      ReportPrices.TotalMaterialsPriceNoDiscount = usedMaterialNetPriceDiscounted + usedMaterialNetPrice;
      return ComputingUtility.GetGrossPrice(usedMaterialNetPriceDiscounted, _vatPerc);
    }

    /// <summary>
    /// Adds the listed cost with the current AdditionalCostQuantity. Unknown codes are ignored, and
    /// codes already added are missing from the rebuilt dropdown list, so they are not found here.
    /// </summary>
    public void AddMoreAdditionalCost(String code)
    {
      var adding = this.MoreAdditionalRates.ListLOV.SingleOrDefault(l => l.Code == code);
      if(adding == null)
      {
        return;
      }

      this.MoreAdditionalCosts.Add(
        new SingleMoreAdditionalCost
        {
          LovEntry = adding,
          Quantity = this.AdditionalCostQuantity
        });
      
      // Clears the dropdown selection so the next add starts from the placeholder.
      this.MoreAdditionalRates.SelectedEntry = null;

      UpdateMoreAdditionalRates();

      ComputePrices();
    }

    public void RemoveMoreAdditionalCost(String code)
    {
      // Removes every entry with this code, and the rebuild below offers the code again.
      this.MoreAdditionalCosts.RemoveAll(c => c.LovEntry.Code == code);
      UpdateMoreAdditionalRates();

      ComputePrices();
    }

    /// <summary>
    /// Rebuilds the dropdown from a fresh list, leaving out codes already in MoreAdditionalCosts
    /// and putting a placeholder first. The assignment is posted to the UI thread, so ListLOV still
    /// holds the old list right after this returns.
    /// </summary>
    private void UpdateMoreAdditionalRates()
    {
      var lovs = MLApplication.MLInstance.LOVManager.GetLov(LovMasterType, MoreCostsLov).Where(l => !this.MoreAdditionalCosts.Any(le => le.LovEntry.Code == l.Code)).ToList();
      lovs.Insert(0, new DefaultMLOVEntry(MApplication.Translate("SorCHReport_SelectMoreAdditional", "Select ad additional costs")));

      MApplication.Instance.PostponeExecuteInUI(() =>
      {
        this.MoreAdditionalRates.ListLOV = lovs;
      });
    }

    /// <summary>
    /// listIdx 1 takes the Work1 selection and 2 takes the Work2 selection; any other index, an
    /// unmatched selection or a code already added does nothing.
    /// </summary>
    public void AddWorkCode(int listIdx)
    {
      MLOVEntry lov = null;

      switch (listIdx)
      {
        case 1:
          lov = this.Work1Codes.ListLOV.SingleOrDefault(l => l.Code == this.Work1Codes.SelectedEntry);
          break;
        case 2:
          lov = this.Work2Codes.ListLOV.SingleOrDefault(l => l.Code == this.Work2Codes.SelectedEntry);
          break;
      }

      if (lov == null ||
        this.AddedWorkCodes.Any(l => l.Code == lov.Code))
      {
        return;
      }

      this.AddedWorkCodes.Add(lov);
    }

    public void RemoveWorkCode(string code)
    {
      // Removes every added entry with this code.
      this.AddedWorkCodes.RemoveAll(l => l.Code == code);
    }

    public void AddSelectedNote()
    {
      // Appends the selected note text and a newline; a null Notes acts as empty, and no selection
      // appends only the newline.
      Notes += string.Format("{0}\n", PreffiledNotes.GetSelectedEntryText());
    }
  }
}
