/*
 * Backs a dialog for editing a task's appliance model number, serial number, industrial code and
 * purchase date, either by typing or by scanning a QR code whose URL carries the three codes. The
 * constructor copies the current values from the task. The OK command has three handlers: OnOkPre
 * validates the fields and cancels at the first failure, OnOkBackground writes the values into the
 * task, saves it and sends a change request, and OnOkPost closes the dialog. Cancel closes the
 * dialog without touching the task.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT;
using System.Text.RegularExpressions;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;
using LordaTia.Manager;
using Log = EvviRel.AppBase.Log;

namespace LordaTia.ViewModel.Task;

internal class LordaTiaChangeModelAndSerialViewModel : XViewModel, IXDialogMenuCommandProvider {
    public RelayCommand QRCodeDataCommand { get; private set; }
    public string ModelNr { get; private set; }

    /// <summary>
    /// Every assignment recomputes SerialType: eight digits matching the date-shaped pattern give
    /// "I", twelve digits or one of the three fixed three-digit values give "W", and anything else
    /// gives "U". For example, "10315001" splits into 1, month 03, day 15 and 5001, so it is "I".
    /// "13215001" fails because month 32 is out of range, and since it is not twelve digits it
    /// becomes "U". The value must not be null, because Regex.IsMatch rejects null.
    /// </summary>
    public string SerialNr {
        get => _serialNr;
        private set {
            _serialNr = value;
            if (_reIndesit.IsMatch(_serialNr)) SerialType = "I";
            else if (_reWhirlpool.IsMatch(_serialNr)) SerialType = "W";
            else SerialType = "U";
        }
    }

    public string IndustrialCode { get; private set; }
    public string ApplianceDescription { get; private set; }

    public DateTime? PurchaseDate {
        get => _PurchaseDate;
        // A null value is ignored, so the date can't be cleared through this setter. A date later
        // than the start of today is refused with a message, and OnPropertyChanged is still raised
        // so a bound control reads back the stored date instead of the rejected one.
        set {
            if (value == null) return;
            DateTime today = DateTime.Now;
            if (DateTimeUtils.After(value.Value,DateTimeUtils.RoundToBeginOfDay(today))) {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SAR_PurchasedateNotInPast", "The purchasedate msut be in the past"));
                OnPropertyChanged(nameof(PurchaseDate));
            }
            else SetProperty(ref _PurchaseDate, value);
        }
    }

    private MMenuCommand ChangeApplianceInfoOkCommand = new (MApplication.GuiTranslate("OK", "OK"), null);
    private MMenuCommand ChangeApplianceInfoCancelCommand = new (MApplication.GuiTranslate("Cancel", "Cancel"), null);
    /// <summary>
    /// Field initializers run before the constructor body, so both patterns exist when the
    /// constructor assigns SerialNr.
    /// </summary>
    private readonly Regex _reIndesit = new(@"^([0-9])([0][1-9]|1[0-2])(0[1-9]|[1-2][0-9]|3[0-1])([0-9]{4})$");
    private readonly Regex _reWhirlpool = new(@"^(([0-9]){12}|(220){1}|(230){1}|(240){1})$");
    /// <summary>
    /// Accepts only an https URL with the path /v1/documentation/search. Its query must hold 12nc,
    /// sn and indc in that order, each exactly twelve digits, followed by brand and code. The named
    /// groups return the first three values.
    /// </summary>
    private readonly Regex _qrURLdata = new(@"^https:\/\/[^/]+\/v1\/documentation\/search\?12nc=(?'_12nc'[0-9]{12})&sn=(?'_sn'[0-9]{12})&indc=(?'_indc'[0-9]{12})&brand=(?'_brand'.*)&code=(?'_code'.*)$");
    private DateTime? _PurchaseDate;
    private MWCTaskSe wcTask;
    private string _serialType;
    private string _serialNr;
    public string SerialType{get => _serialType; private set=>SetProperty(ref _serialType, value);}
    readonly Action onPurchaseDateChange;
    readonly Action onCompleteDoRefresh;


    public LordaTiaChangeModelAndSerialViewModel(MWCTaskSe task, Action onPurchaseDateChange = null, Action onCompleteDoRefresh = null) {
        this.onPurchaseDateChange = onPurchaseDateChange;    
        this.onCompleteDoRefresh = onCompleteDoRefresh;
        ChangeApplianceInfoOkCommand.OnEvent.OnEventPre = OnOkPre;
        ChangeApplianceInfoOkCommand.OnEvent.OnEventBackground = OnOkBackground;
        ChangeApplianceInfoOkCommand.OnEvent.OnEventPost = OnOkPost;
        ChangeApplianceInfoCancelCommand.OnEvent.OnEventPre = OnCancel;
        
        wcTask = task;
        QRCodeDataCommand = new RelayCommand(OnQRCodeData) {IsVisible = true, IsEnabled = true};
        
        // Null task values become empty strings, so the SerialNr setter and the later checks never
        // see null. The description is copied as is.
        ModelNr = wcTask.ApplianceModelNumber ?? "";
        SerialNr = wcTask.ApplianceSerialNumber ?? "";
        IndustrialCode = wcTask.ApplianceIndustrialCode ?? "";       
        // This goes through the setter, so a null task date leaves the field null, and a future
        // date shows the error message while the dialog is being built.
        PurchaseDate = wcTask.AppliancePurchaseDate;        
        ApplianceDescription = wcTask.ApplianceDescription;
    }

    private void OnQRCodeData(object userData) {
        // The scan result is passed to PostponeExecuteInUI before parsing, so the property updates
        // and any message run through the UI queue rather than inside the scanner callback.
        MApplication.Instance.Platform.ScanBarcode(scan => {
            MApplication.Instance.PostponeExecuteInUI(() => {
                _parseQR(scan);
            });
        });
    }

    private void _parseQR(string scan) {
        var match = _qrURLdata.Match(scan);
        if (!match.Success) {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("QRCodeScan_Error", "Value read from QRCode is not valid"));
            EvviRel.AppBase.Log.Logger.error("QRCode invalid. Read the following: " + scan);
            return;
        }
        // The group values are always twelve digits here, so the SerialNr assignment always yields
        // SerialType "W". These three setters raise no notification for their own properties,
        // hence the explicit calls below.
        ModelNr = match.Groups["_12nc"].Value;
        SerialNr = match.Groups["_sn"].Value;
        IndustrialCode = match.Groups["_indc"].Value;
        OnPropertyChanged(nameof(ModelNr));
        OnPropertyChanged(nameof(SerialNr));
        OnPropertyChanged(nameof(IndustrialCode));
        EvviRel.AppBase.Log.Logger.info($"QRCode paring have found Model12NC: {ModelNr} SerialNr: {SerialNr} IndustrialCode:{IndustrialCode}");
    }

    private EventResult OnOkPre(MEvent ev)
    {
        // Tasks for which isBeko is true skip every check below.
        if (ApplianceMasterUtility.isBeko(wcTask))
        {
            return EventResult.OK();
        }
        // The checks run in a fixed order, and the first failing one shows its message and
        // cancels, so at most one error appears per OK press.
        if (!ApplianceMasterUtility.CheckModelNumber(ModelNr, true))
        {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ModelNumber_Wrong", "The Model number is not valid"));
            return EventResult.Canceled();
        }
        
        if (!ApplianceMasterUtility.CheckSerialNumber(SerialNr, PurchaseDate, wcTask.CreateDt, true))
        {           
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SerialNumber_Wrong", "The Serial Number is not valid"));
            return EventResult.Canceled();
        }
        if (!ApplianceMasterUtility.CheckPurchaseDateWrtSerialNumber(PurchaseDate, wcTask.CreateDt))
        {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("PurchaseDate_Wrong", "The PurchaseDate is not valid"));
            return EventResult.Canceled();
        } 
        if (!ApplianceMasterUtility.CheckIndustrialCode(IndustrialCode))
        {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("IndustrialCode_Wrong", "The Industrial Code is not valid"));
            return EventResult.Canceled();
        }
        
        return EventResult.OK();
    }

    private void OnOkPost(MEvent ev, EventResult param)
    {
        // The close is queued on the UI instead of running directly in this handler.
        MLApplication.MLInstance.PostponeExecuteInUI(() =>
        {
            XApplication.Instance.CloseDialog(this, false);
        });
    }

    private EventResult OnCancel(MEvent ev)
    {
        XApplication.Instance.CloseDialog(this, false);
        return EventResult.Canceled();
    }
    
    private EventResult OnOkBackground(MEvent ev, EventResult param)
    {
        if (!CheckModelAndSerialNumber()) return EventResult.Canceled();

        MChangeApplianceInfoRequest req = new MChangeApplianceInfoRequest
        {
            ModelNr = ModelNr,
            SerialNr = SerialNr,
            IndustrialCode = IndustrialCode,
            TaskId = wcTask.Id,
            PurchaseDate = PurchaseDate
        };


        // The local task takes the new values and is saved before the request goes out. The reply
        // is left to the handler, which receives both optional callbacks and the task id.
        wcTask.ApplianceModelNumber = ModelNr;
        wcTask.ApplianceSerialNumber = SerialNr;
        wcTask.ApplianceIndustrialCode = IndustrialCode;
        wcTask.AppliancePurchaseDate = PurchaseDate;
        
        MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(wcTask);        
        LordaTiaChangeApplianceInfoAsyncHandler hsh = new(onPurchaseDateChange, onCompleteDoRefresh);
        hsh.taskId=wcTask.Id;
        MonoServiceEvveTra.EvveTraInstance.ChangeApplianceModelAndSerial<LordaTiaChangeApplianceInfoAsyncHandler>(hsh, req);
        return EventResult.OK();
    }

    private bool CheckModelAndSerialNumber()
    {
        return true;
    }

    public void AssignMenuCommands(XDialog xcs) {
        xcs.AddMenuElement(ChangeApplianceInfoOkCommand);
        xcs.AddMenuElement(ChangeApplianceInfoCancelCommand);
    }
}
