/*
 * Drives the editing screen for a task service report (SAR): it loads the code lists, presets
 * report type, payment method and totals, and keeps the list of used materials and their discounts
 * in step with the price totals. Every change to materials, discounts or the fix-price mode ends
 * in ComputePrices, so the totals follow each edit. Appliance master data (model, model number,
 * serial number, purchase date, industrial code) is rated "ok" or "nok", and a change to it is
 * sent to the server through an asynchronous change request. The constructor subscribes to task
 * storage events and Dispose unsubscribes. On each event the task entity is reloaded, the ratings
 * are redone and the user's appliance confirmation is kept only while the tracked appliance fields
 * stay unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using MOT.Model;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel;
using MOT.ViewModel.Report;
using MOT.ViewModel.Task;
using MOT.ViewModel.Utility;
using EvveTra;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Helpers;
using EvveTra.ViewModel.Task;
using EvveTra.ViewModel.Utility;
using LordaTia.ViewModel.Task;
using LordaTia.Manager;

namespace LordaTia.ViewModel.Report;

public abstract class LordaTiaSARViewModel : LordaTiaSARCommonStuffViewModel
{
    protected const string C_CH_TASK_VISITS = "CAT_TASK_VISITS";
    protected const string F_CH_TV_USER = "USER"; // sked user

    protected const string F_CH_TV_START = "START"; // start (inluding the travel to the location)

    protected const string F_CH_TV_END = "END"; // end when the user returned in the workshop

    public const string NO_FIX_PRICE = "NO_FIX_PRICE";
    public const string FIX_PRICE = "FIX_PRICE";
    public const string FIX_PRICE_CODE = "FX";
    public const string QUOTATION_CODE = "EC";
    public const string REPAIRCONFIRM_CODE = "BR";
    public const string INVOICE_CODE = "BI";

    public const string FIXPRICE_AMOUNT = "FIXPRICE_AMOUNT";

    protected const string DisplayMessageFormat = "({0} unit used)";

    public static readonly string StackMark = "SE_SAR_BASE_VM";

    /// <summary>
    /// Fixed price read from the FIXED_PRICE parameter when fix-price mode turns on; stays 0 if
    /// that value does not parse.
    /// </summary>
    protected decimal _fixedPrice = 0;
    private string _isFixPriceLogic = NO_FIX_PRICE;
    /// <summary>
    /// Each status field holds "ok" or "nok" and is set by UpdateApplianceMasterStatus; "nok" is
    /// the value until Initialize runs.
    /// </summary>
    private string _applianceModelStatus= "nok";
    private string _applianceModelNumberStatus= "nok";
    public string _applianceSerialNumberStatus= "nok";
    public string _appliancePurchaseDateStatus= "nok";
    public string _applianceIndustrialCodeStatus= "nok";
    private bool _applianceInfoConfirmed;
    protected decimal _workUntiValue;
    /// <summary>
    /// Snapshot of the appliance fields from the last storage event (or from InitValues), compared
    /// on the next event to decide whether ApplianceInfoConfirmed may stay true.
    /// </summary>
    private string _oldModelNumber, _oldSerialNumber, _oldIndustrialCode;
    private DateTime _oldPurchaseDate;

    /// <summary>
    /// Selecting the mode re-prices the report, so the setter runs its side effects even when the
    /// value is unchanged.
    /// </summary>
    public string IsFixPriceLogic
    {
        get => _isFixPriceLogic;
        set
        {
            // An empty string is stored as NO_FIX_PRICE; null is stored as-is and, not being
            // FIX_PRICE, takes the non-fix-price branch.
            if ("".Equals(value))
            {
                SetProperty(ref _isFixPriceLogic, NO_FIX_PRICE);
            }
            else
            {
                SetProperty(ref _isFixPriceLogic, value);
            }

            if (_isFixPriceLogic == FIX_PRICE)
            {
                //computing the values directly
                ReportPrices.TotalVATValue = 0;
                // The totals are zeroed before prefilling, because in fix-price mode they are not
                // built from material lines.
                ReportPrices.TotalWithDiscountAndGross = 0;
                ReportPrices.TotalWithDiscountAndNetto = 0;

                ActivatePrefillingFixPrice();
            }
            else
            {
                // Leaving fix-price mode recomputes all totals from the material lines with
                // ComputePrices(true).
                DeactivatePrefillingFixPrice();
                ComputePrices(true);
            }
        }
    }

    public string ApplianceModelStatus
    {
        get => _applianceModelStatus;
        private set => SetProperty(ref _applianceModelStatus, value);
    }
    public string ApplianceModelNumberStatus
    {
        get => _applianceModelNumberStatus;
        private set => SetProperty(ref _applianceModelNumberStatus, value);
    }
    public string ApplianceSerialNumberStatus
    {
        get => _applianceSerialNumberStatus;
        private set => SetProperty(ref _applianceSerialNumberStatus, value);
    }
    public string AppliancePurchaseDateStatus
    {
        get => _appliancePurchaseDateStatus;
        private set => SetProperty(ref _appliancePurchaseDateStatus, value);
    }
    public string ApplianceIndustrialCodeStatus
    {
        get => _applianceIndustrialCodeStatus;
        private set => SetProperty(ref _applianceIndustrialCodeStatus, value);
    }
    public bool ApplianceInfoConfirmed
    {
        get => _applianceInfoConfirmed;
        set => SetProperty(ref _applianceInfoConfirmed, value);
    }
    /// <summary>
    /// The order matters: LoadLOVs must create the ReportType and PaymentMethod combos before the
    /// Preset methods select entries in them, and InitValues takes the appliance snapshot that the
    /// storage events are compared against.
    /// </summary>
    protected LordaTiaSARViewModel(ReportContext context) : base(context)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnStorageEventNotification;

        // A report whose template keeps the task InWork on both ends (no status change) is treated
        // as a preventive SAR.
        if (ReportTemplate.SourceStatus == TaskStatus.InWork.ToInt() &&
            ReportTemplate.DestinationStatus == TaskStatus.InWork.ToInt())
        {
            IsPreventiveSAR = true;
        }
        else
        {
            IsPreventiveSAR = false;
        }

        LoadLOVs();
        AddMaterialCommand = new RelayCommand(OnAddMaterialCommand);
        InitValues();
        PresetReportType();
        PresetPaymentMethod();
        PresetTotalAmount();
    }

    /// <summary>
    /// For prepaid orders the total starts from the task's prepaid amount instead of from the
    /// material lines.
    /// </summary>
    protected virtual void PresetTotalAmount()
    {
        if (IsPrepaidOrder)
        {
            ComputePrices(30, WCSeTask.PrepaidAmount.ToString());
        }
    }

    protected virtual void PresetPaymentMethod()
    {
        // "P" is the only payment entry LoadLOVs keeps for a prepaid task, so this selection
        // matches that filtered list.
        if (IsPrepaidOrder)
        {
            PaymentMethod.SelectedEntry = "P";
        }
    }
    /// <summary>
    /// Opens the add-material screen in preventive mode; a material picked there comes back through
    /// OnNewMaterialAddedToPreventive rather than being stored by that screen.
    /// </summary>
    private void OnAddMaterialCommand(object userdata)
    {
        var vm = new LordaTiaTaskMaterialsAddUsedViewModel(Task);
        vm.IsPreventiveMode = true; // special case for the servicetask screen
        vm.NewMaterialForPreventiveCallBack += OnNewMaterialAddedToPreventive;
        XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
        var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/logistics/TaskMaterialsAddUsed.html", vm, MLTaskMaterialsAddUsedViewModel.Stackmark);
        XApplication.Instance.BackToPreviousMarker(this.GetStackmark(), true, null, true);
        XApplication.Instance.NavigateTo(scr);
    }

    /// <summary>
    /// A non-dummy material that already has a current-visit line is ignored, so picking it twice
    /// adds no second line. Dummy materials skip this check and are always added, each as its own
    /// line.
    /// </summary>
    private void OnNewMaterialAddedToPreventive(UsedMaterial um)
    {
        // first we check if the material has already exists in the list
        if (!EvveTraMaterialHelper.IsDummyMaterial(um.MaterialKey) &&
            TaskMaterialsList.Any(mat => mat.MaterialKey == um.MaterialMaster.MaterialKey && mat.CurrentVisit))
        {
            return;
        }
        // New lines start with no discount and belong to the current visit, so
        // UpdateMaterialPricing can later find them by key.
        var matItem = new SARMaterial(um)
        {
            UnitDiscountPercentage = 0,
            CurrentVisit = true
        };
        TaskMaterialsList.Add(matItem);
        ComputePrices(false);
        OnPropertyChanged("TaskMaterialsList");
    }

    /// <summary>
    /// The index comes from the screen's list and must be valid for TaskMaterialsList; the view
    /// stack is first reset to this screen.
    /// </summary>
    public void RemoveMaterial(int index)
    {
        XApplication.Instance.BackToPreviousMarker(this.GetStackmark(), true, null, true);
        RemoveMaterialImpl(TaskMaterialsList[index]);
    }

    private void RemoveMaterialImpl(SARMaterial material)
    {
        TaskMaterialsList.Remove(material);
        ComputePrices(false);
        OnPropertyChanged("TaskMaterialsList");
    }

    public void SetSelectUsedMaterialIndex(int index)
    {
        var material = TaskMaterialsList[index];
        // In fix-price mode the pricing editor is not opened at all, so discounts stay at the 0
        // set by ActivatePrefillingFixPrice.
        if (FIX_PRICE.Equals(IsFixPriceLogic))
        {
            // In fix price, only quantity can be modified and normally there's no way to do change it.
            // And in that case, discount is always 0.
            return;
        }
        var vm = new LordaTiaEditUsedMaterialPricingViewModel(material, IsPreventiveSAR);
        vm.UpdatePriceCallBack += UpdateMaterialPricing;
        var handler = new WebViewHandler(vm);
        var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/report/EvveTraEditUsedMaterialPricing.html", vm, handler);
        XApplication.Instance.BackToPreviousMarker(this.GetStackmark(), true, null, true);
        XApplication.Instance.NavigateTo(scr);
    }

    /// <summary>
    /// Callback of the pricing editor. A quantity of 0 removes the line; otherwise, outside
    /// fix-price mode, discount and quantity are written back.
    /// </summary>
    protected void UpdateMaterialPricing(SARMaterial material, decimal discount, int quantity)
    {
        if (quantity == 0)
        {
            RemoveMaterialImpl(material);
        }
        else if (!FIX_PRICE.Equals(IsFixPriceLogic))
        {
            var materialKey = material.MaterialKey;
            var isDummyMaterial = EvveTraMaterialHelper.IsDummyMaterial(materialKey);
            // Dummy materials share a key, so they are told apart by Guid as well; other materials
            // are matched by key alone and the first match wins.
            var existingMaterial = isDummyMaterial ?
                TaskMaterialsList.Find(m => m.MaterialKey == materialKey && m.CurrentVisit && m.Guid == material.Guid) :
                TaskMaterialsList.Find(m => m.MaterialKey == materialKey && m.CurrentVisit);
            var existingMaterialOtherVisit = isDummyMaterial ?
                TaskMaterialsList.Find(m => m.MaterialKey == materialKey && !m.CurrentVisit && m.Guid == material.Guid) :
                TaskMaterialsList.Find(m => m.MaterialKey == materialKey && !m.CurrentVisit);
            // Only the current-visit line takes the new quantity; a line from an earlier visit
            // with the same key takes just the discount, so its quantity stays as recorded.
            if (existingMaterial != null)
            {
                existingMaterial.UnitDiscountPercentage = discount;
                existingMaterial.Quantity = quantity;
            }

            if (existingMaterialOtherVisit != null)
            {
                existingMaterialOtherVisit.UnitDiscountPercentage = discount;
            }
        }
        OnPropertyChanged("TaskMaterialsList");
        // In fix-price mode with a non-zero quantity nothing is changed, but the list is still
        // refreshed and prices recomputed.
        ComputePrices(false);
    }

    protected virtual void DeactivatePrefillingFixPrice()
    {
    }

    /// <summary>
    /// Parsing uses the invariant culture, so a parameter of "120.50" gives 120.50 whatever the
    /// device locale; a missing or unparsable value leaves 0.
    /// </summary>
    protected virtual void ActivatePrefillingFixPrice()
    {
        if (!decimal.TryParse(ParametersStorage.Instance.Get("FIXED_PRICE"), NumberStyles.Any,
                CultureInfo.InvariantCulture, out _fixedPrice))
        {
            _fixedPrice = 0;
        }

        // All discounts are cleared because fix-price mode allows no per-material discount.
        foreach (var material in TaskMaterialsList)
        {
            material.UnitDiscountPercentage = 0;
        }

        OnPropertyChanged("TaskMaterialsList");
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Unsubscribing ends the model's reference to this view model, so no storage events reach
        // it after disposal.
        MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnStorageEventNotification;
    }

    public override void Initialize()
    {
        // Ratings are computed once the base initialization is done; EvveTraPostInitialize then
        // gives subclasses a hook.
        base.Initialize();
        UpdateApplianceMasterStatus();
        EvveTraPostInitialize();
    }

    private void UpdateApplianceMasterStatus()
    {
        // The serial-number check gets the purchase and creation dates only when a subclass
        // enables it; by default it receives null for both.
        var needCheckSerialNr = sarNeedCheckSerialNrAgainstDates();
        // For an Jaldabex appliance every check below is reported as "ok", whatever the master data
        // says.
        var isJaldabex = ApplianceMasterUtility.isJaldabex(WCSeTask);

        ApplianceModelStatus = (ApplianceMasterUtility.CheckModel(WCSeTask.ApplianceCommercialCode,
                                    mandatory:true) ||
                                isJaldabex) ? "ok" : "nok";

        ApplianceModelNumberStatus = (ApplianceMasterUtility.CheckModelNumber(WCSeTask.ApplianceModelNumber,
                                        mandatory:true) ||
                                    isJaldabex) ? "ok" : "nok";

        ApplianceSerialNumberStatus = (ApplianceMasterUtility.CheckSerialNumber(WCSeTask.ApplianceSerialNumber,
                                            (needCheckSerialNr? WCSeTask.AppliancePurchaseDate: null),
                                            (needCheckSerialNr? WCSeTask.CreateDt: null),
                                            mandatory:true) ||
                                        isJaldabex) ? "ok" : "nok";

        // When a subclass turns the purchase-date check off, that status is "ok" without checking.
        AppliancePurchaseDateStatus = ((!isPurchaseDateCheckNeeded() || ApplianceMasterUtility.CheckPurchaseDateWrtSerialNumber(
                                            WCSeTask.AppliancePurchaseDate,
                                            WCSeTask.CreateDt)) ||
                                        isJaldabex) ? "ok" : "nok";

        ApplianceIndustrialCodeStatus = (ApplianceMasterUtility.CheckIndustrialCode(WCSeTask.ApplianceIndustrialCode) ||
                                        isJaldabex) ? "ok" : "nok";
    }

    /// <summary>
    /// Returns false and changes nothing when the date lies after the start of today and the check
    /// is not bypassed. For example, tomorrow's date is rejected while any earlier date passes, and
    /// null always passes. On success the date is stored, confirmation is cleared, the task is
    /// saved locally and the server request is sent.
    /// </summary>
    public override bool SetAppliancePurchaseDate(DateTime? purchaseDate, bool ignorePurchasDateInPastCheck)
    {
        DateTime currentTime = DateTime.Now;
        if(purchaseDate != null && !ignorePurchasDateInPastCheck &&
            DateTimeUtils.After(purchaseDate.Value, DateTimeUtils.RoundToBeginOfDay(currentTime)))
        {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                MApplication.Translate("SAR_PurchasedateNotInPast", "The purchasedate msut be in the past"), MessageType.Error);
            return false;
        }

        WCSeTask.AppliancePurchaseDate = purchaseDate;
        ApplianceInfoConfirmed = false;
        MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(WCSeTask, null, false);
        OnPropertyChanged("WCSeTask");

        // The request carries all four appliance fields, not just the purchase date, so the server
        // gets the full current appliance info.
        var request = new MChangeApplianceInfoRequest
        {
            ModelNr = WCSeTask.ApplianceModelNumber,
            SerialNr = WCSeTask.ApplianceSerialNumber,
            IndustrialCode = WCSeTask.ApplianceIndustrialCode,
            PurchaseDate = WCSeTask.AppliancePurchaseDate,
            TaskId = WCSeTask.Id
        };
        LordaTiaChangeApplianceInfoAsyncHandler handler = new LordaTiaChangeApplianceInfoAsyncHandler();
        // The handler is given the task id so the asynchronous reply can be tied back to this
        // task.
        handler.taskId = WCSeTask.Id;
        EvveTra.Communication.MonoServiceEvveTra.EvveTraInstance.ChangeApplianceModelAndSerial(handler, request);

        return true;
    }
    /// <summary>
    /// Subclasses return true to pass the purchase and creation dates to the serial-number check.
    /// </summary>
    protected virtual bool sarNeedCheckSerialNrAgainstDates()
    {
        return false;
    }
    public virtual void EvveTraPostInitialize()
    {
    }

    /// <summary>
    /// Builds one visit row per recorded task visit before prices are computed. A visit with no
    /// start-work time starts at the task's work start, and one with no leave time ends now.
    /// </summary>
    protected override void FillDefaultReportEntries(MReport report)
    {
        TaskVisits = Task.TaskVisits.Select(tv => new TaskVisit
        {
            User = tv.User,
            // If the user who close the task status did not clocked in to the location,
            // task visit start will be the clocked in time to the workshop
            Start = tv.StartWork ?? Task.TimeInfo.WorkStarted,
            End = tv.LeaveField ?? DateTime.Now,
            NoWork = tv.EnterField != null && tv.LeaveField != null && tv.StartWork == null
        }).ToList();

        // While the task is not yet completed, the current user's ongoing work is added as an
        // extra visit ending now.
        if(Task.Status < TaskStatus.Completed.ToInt())
        {
            TaskVisits.Add(
                new TaskVisit {User = MLApplication.MLInstance.ResourceModel.FullName,
                    Start = Task.TimeInfo.WorkStarted, End = DateTime.Now});
        }

        // Resends the stored purchase date through the same validation and server request, so a
        // date after today shows the error message here too.
        SetAppliancePurchaseDate(WCSeTask.AppliancePurchaseDate, false);
        RealignMaterialsToStorageForConsumed(true);
        // Materials are realigned to storage and preventive prices applied before the last
        // ComputePrices, so the totals include them.
        UpdateMaterialPricesFromPreventive(report);
        ComputePrices(false);
    }

    /// <summary>
    /// The task is looked up again by id because the event does not carry it; a task that is
    /// missing or not an MWCTaskSe is ignored.
    /// </summary>
    private void OnStorageEventNotification(object sender, TaskStorageEvent e)
    {
        if (WCSeTask != null)
        {
            var updatedTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(WCSeTask.Id) as MWCTaskSe;
            if (updatedTask != null)
            {
                // Confirmation survives only if it was already true and none of the four appliance
                // fields changed since the last snapshot. A null purchase date is compared as
                // DateTime.MinValue, so null against null counts as unchanged.
                ApplianceInfoConfirmed =
                    ApplianceInfoConfirmed && 
                    _oldSerialNumber == updatedTask.ApplianceSerialNumber &&
                    _oldPurchaseDate == updatedTask.AppliancePurchaseDate.GetValueOrDefault(DateTime.MinValue) &&
                    _oldModelNumber == updatedTask.ApplianceModelNumber && 
                    _oldIndustrialCode == updatedTask.ApplianceIndustrialCode;
                // WCSeTask --> set base (for entries) and field
                Context.SetEntity(updatedTask);
                OnPropertyChanged("WCSeTask");
                UpdateApplianceMasterStatus();

                // The snapshot is renewed only after the comparison, so the next event is compared
                // against this update.
                _oldSerialNumber = updatedTask.ApplianceSerialNumber;
                _oldPurchaseDate = updatedTask.AppliancePurchaseDate.GetValueOrDefault(DateTime.MinValue);
                _oldModelNumber = updatedTask.ApplianceModelNumber;
                _oldIndustrialCode = updatedTask.ApplianceIndustrialCode;
            }
        }
    }

    protected virtual void LoadLOVs()
    {
        SiriasComponentCode = new WCFilteredComboInfo { FilterSearchInCode = true };
        SiriasDefectCode = new WCFilteredComboInfo { FilterSearchInCode = true };
        SiriasReclamationCode = new WCFilteredComboInfo { FilterSearchInCode = true };
        ReportType = new ComboInfo();
        PaymentMethod = new ComboInfo();

        // Searching in codes is enabled on these three filtered combos, so a typed code matches
        // entries.
        SiriasComponentCode.ListLOV =
            MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, SIRIAS_COMPONENT);
        SiriasDefectCode.ListLOV =
            MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, SIRIAS_DEFECT);
        SiriasReclamationCode.ListLOV =
            MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, SIRIAS_RECLAMATION);

        // retrieve from the cache the report type (EC < BR < I) // english output
        ReportType.ListLOV = GetReportTypeLOV();

        ReportType.UpdateSelectedEntryEvent += OnReportTypeSelection;

        // A prepaid task keeps only the "P" entry and any other task keeps every entry except "P",
        // so the two sets never overlap.
        PaymentMethod.ListLOV = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, PAYMENT_METHOD)
            .Where(entry => !WCSeTask.Prepaid && entry.Code != "P" ||
                            WCSeTask.Prepaid && entry.Code == "P")
            .ToList(); // english output

        var vatLov = MLApplication.MLInstance.LOVManager.GetLov(MasterTypeLov, VAT);
        // Exactly one VAT entry is required; none or several stop construction with an exception.
        if (vatLov.Count != 1)
        {
            throw new IllegalStateException("Cannot find the VAT %.");
        }

        // The VAT code is the percentage itself, read in invariant culture, e.g. "21" gives 21.
        _vatPerc = decimal.Parse(vatLov[0].Code, CultureInfo.InvariantCulture);
    }

    private void OnReportTypeSelection(ComboInfo self)
    {
        // Report type choice changes the pricing mode only when fix-price logic is enabled.
        if (!IsFixPriceLogicEnabled)
        {
            return;
        }
        // Choosing the FX report type turns fix-price mode on and any other type turns it off,
        // through the IsFixPriceLogic setter and its re-pricing.
        IsFixPriceLogic = ReportType.SelectedEntry == FIX_PRICE_CODE ? FIX_PRICE : NO_FIX_PRICE;
    }

    protected virtual void InitValues()
    {
        // First appliance snapshot, which the first storage event is compared against.
        _oldSerialNumber = WCSeTask.ApplianceSerialNumber;
        _oldPurchaseDate = WCSeTask.AppliancePurchaseDate.GetValueOrDefault(DateTime.MinValue);
        _oldModelNumber = WCSeTask.ApplianceModelNumber;
        _oldIndustrialCode = WCSeTask.ApplianceIndustrialCode;

        // initialize to true, because taskwrap finish alwys defaults to true regardless
        // if the contact has email or not
        SendPdfViaEmail = true;

        // All totals start at 0 until a ComputePrices call fills them.
        ReportPrices.TotalNetPrice = 0;
        ReportPrices.TotalMaterialDiscountNetto = 0;
        ReportPrices.TotalAdditionalDiscount = 0;
        ReportPrices.TotalDiscount = 0;
        ReportPrices.TotalVATValue = 0;
        ReportPrices.TotalWithDiscountAndGross = 0;
        ReportPrices.TotalWithDiscountAndNetto = 0;

        //set already values for owner,invoice and customer contact panel
        var objectOwnerContact =
            Task.Contacts.SingleOrDefault(c =>
                c.ContactType == 40);
        OwnerContactPanel = objectOwnerContact != null
            ? new ContactPanel(objectOwnerContact)
            : new ContactPanel(new MTaskContact());

        var objectInvoiceContact =
            Task.Contacts.SingleOrDefault(c =>
                c.ContactType == 30);
        InvoiceContactPanel = objectInvoiceContact != null
            ? new ContactPanel(objectInvoiceContact)
            : new ContactPanel(new MTaskContact());

        var objectCustomerContact =
            Task.Contacts.SingleOrDefault(c =>
                c.ContactType == 20);
        CustomerContactPanel = objectCustomerContact != null
            ? new ContactPanel(objectCustomerContact)
            : new ContactPanel(new MTaskContact());
    }

    /// <summary>
    /// The parameter is unused and lets the method be bound as a command target. The event pairs
    /// the handler that sends the request with the one that clears confirmation and closes the
    /// dialog.
    /// </summary>
    public void UpdatePurchaseDateToServer(object o = null)
    {
        MApplication.Instance.Platform.ExecuteEvent(
            new MEventHandler(OnUpdatePurchaseDateToServerBack, OnUpdatePurchaseDateToServerPost), null);
    }

    /// <summary>
    /// After the request is sent, the confirmation is reset, the task is saved locally and the
    /// dialog is closed.
    /// </summary>
    private void OnUpdatePurchaseDateToServerPost(MEvent ev, EventResult param)
    {
        ApplianceInfoConfirmed = false;
        MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(WCSeTask, null, false);
        XApplication.Instance.CloseDialog(this, false);
    }

    /// <summary>
    /// Builds the same appliance change request as SetAppliancePurchaseDate from the task's current
    /// values, but without the date check.
    /// </summary>
    private EventResult OnUpdatePurchaseDateToServerBack(MEvent ev, EventResult param)
    {
        var request = new MChangeApplianceInfoRequest
        {
            ModelNr = WCSeTask.ApplianceModelNumber,
            SerialNr = WCSeTask.ApplianceSerialNumber,
            IndustrialCode = WCSeTask.ApplianceIndustrialCode,
            TaskId = WCSeTask.Id,
            PurchaseDate = WCSeTask.AppliancePurchaseDate
        };
        LordaTiaChangeApplianceInfoAsyncHandler handler = new LordaTiaChangeApplianceInfoAsyncHandler();
        handler.taskId = WCSeTask.Id;
        EvveTra.Communication.MonoServiceEvveTra.EvveTraInstance.ChangeApplianceModelAndSerial(handler, request);
        return EventResult.OK();
    }

    /// <summary>
    /// Stores only the application version entry, under the "-" key and MOT_VERSION, in the task
    /// report.
    /// </summary>
    protected override void SaveReport()
    {
        PushEntryValue(TaskReport, "-", "MOT_VERSION", MApplication.Instance.Platform.ApplicationVersion);
    }

    protected virtual bool isPurchaseDateCheckNeeded()
    {
        return true;
    }

    /// <summary>
    /// One row of the visits list built by FillDefaultReportEntries; End is never null because it
    /// falls back to the current time.
    /// </summary>
    public class TaskVisit
    {
        public string User { get; set; }

        public DateTime? Start { get; set; }

        public DateTime End { get; set; }

        public bool NoWork { get; set; }
    }

    /// <summary>
    /// A material line of the report, built either from a stored used material or from one just
    /// picked on the add screen. Dummy materials take description from Cat1, unit price from Cat2
    /// and Guid from Cat3.
    /// </summary>
    public class SARMaterial : BindableBase
    {

        private string _displayMessage;
        private int _quantity;
        private decimal _unitDiscountPercentage;

        public string MaterialKey { get; set; }
        public string Description { get; set; }
        public string Guid { get; set; }
        public bool IsDummy { get; set; }

        public SARMaterial()
        {
        }

        public SARMaterial(MTaskUsedMaterial tum)
        {
            IsDummy = EvveTraMaterialHelper.IsDummyMaterial(tum.MaterialKey);
            // MaterialKey comes from the master record, so it is null when no master matches the
            // material id, while IsDummy is decided from the used material's own key.
            var materialDb = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(tum.MaterialId);
            MaterialKey = materialDb?.MaterialKey;
            Description = IsDummy ? tum.Cat1 : (materialDb?.Description ?? "");
            Quantity = tum.Quantity;
            // A dummy price is parsed from Cat2 in invariant culture, e.g. "12.5" gives 12.5. If
            // it does not parse, or for any non-dummy, the master unit price is used, then 0.
            UnitNetPrice = IsDummy && decimal.TryParse(tum.Cat2, NumberStyles.Any, CultureInfo.InvariantCulture, out var dummyPrice) ? dummyPrice : materialDb?.UnitPrice ?? 0;
            Guid = tum.Cat3;
        }

        public SARMaterial(UsedMaterial um)
        {
            IsDummy = EvveTraMaterialHelper.IsDummyMaterial(um.MaterialKey);
            var materialDb = um.MaterialMaster;
            MaterialKey = um.MaterialKey;
            // Here the master record is dereferenced directly, so a non-dummy picked material
            // needs its MaterialMaster set.
            Description = IsDummy ? um.Cat1 : materialDb.Description;
            Quantity = um.Quantity;
            UnitNetPrice = IsDummy && decimal.TryParse(um.Cat2, NumberStyles.Any, CultureInfo.InvariantCulture, out var dummyPrice) ? dummyPrice : materialDb.UnitPrice ?? 0;
            Guid = um.Cat3;
        }

        /// <summary>
        /// For example, a quantity of 3 gives "(3 unit used)".
        /// </summary>
        public string DisplayMessage => string.Format(DisplayMessageFormat, Quantity);

        public decimal UnitNetPrice { get; set; }

        public decimal UnitDiscountPercentage
        {
            get => _unitDiscountPercentage;
            set
            {
                // The percentage is stored after DoApproximation, and both derived prices are
                // announced because they depend on it.
                SetProperty(ref _unitDiscountPercentage, value.DoApproximation());
                OnPropertyChanged("UnitNetPriceDiscounted");
                OnPropertyChanged("UnitDiscountPrice");
            }
        }

        /// <summary>
        /// Worked example before approximation: unit price 80 at 25% gives a discount price of 20
        /// and a discounted price of 60.
        /// </summary>
        public decimal UnitNetPriceDiscounted => (UnitNetPrice - UnitDiscountPrice).DoApproximation();

        public decimal UnitDiscountPrice => (UnitNetPrice * (UnitDiscountPercentage / 100)).DoApproximation();

        /// <summary>
        /// True for lines added during this report; UpdateMaterialPricing uses it to tell
        /// current-visit lines from earlier ones.
        /// </summary>
        public bool CurrentVisit { get; set; }

        public int Quantity
        {
            get => _quantity;
            set
            {
                SetProperty(ref _quantity, value);
                // DisplayMessage is derived from Quantity, so it is announced on each quantity
                // change.
                OnPropertyChanged("DisplayMessage");
            }
        }
    }
}
