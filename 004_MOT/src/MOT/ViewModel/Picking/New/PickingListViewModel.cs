/*
 * Shows a material demand as a list of picking lines and lets the user count, edit and then move
 * or pick them. The constructor wraps each demand line in a PickingLine and sorts the lines by
 * fixed place. Text typed into Filter, or read by the camera, goes to BarcodeService, whose scan
 * events add one to the matching line. Select opens the edit screen for one line, and Save copies
 * its count back. The Move and Pick menu commands share a pre-check and a post step, and differ
 * only in whether ConfirmBack reports the demand as picked or as ready to pick up.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using static EvviRel.AppBase.MEventHandler;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Managers;
using MOT.Storage;
using MOT.ViewModel.InventoryCounting;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.ViewModel.Vanstock.New;

namespace MOT.ViewModel.Picking.New;

public class PickingListViewModel : XViewModel
{
    private PickingViewModel _master;

    public PickingListViewModel(IMaterialDemand demand, PickingViewModel master)
    {
        BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
        // Barcode results do not come back from ProcessBarcode directly; they arrive through this
        // event in OnBarcodePreprocessed.
        BarcodeService.CountingNotification += OnBarcodePreprocessed;
        // The camera scan button is shown only when the device has a camera and the user holds the
        // barcode scanning grant.
        ScanCommand = new RelayCommand(OnScan)
        {
            IsVisible = MApplication.Instance.Platform.IsCameraAvailable() &&
                        MLApplication.MLInstance.UserGrants.CanBARCODE_SCANNING()
        };

        Demand = demand;
        _master = master;

        // A null demand, or one with no lines, leaves the list empty. Each PickingLine wraps the
        // demand's own line object, so changes to DemandLine.Quantity are made on Demand itself.
        if (demand?.DemandLines != null && demand.DemandLines.Any())
        {
            _lines.AddRange(demand.DemandLines.Select(x => new PickingLine
                { DemandLine = x }));
        }


        // Orders the lines by storage place so they follow the walking route. string.Compare puts
        // lines with a null FixedPlaceLayout first.
        _lines.Sort((x, y) =>
            string.Compare(x.DemandLine.FixedPlaceLayout, y.DemandLine.FixedPlaceLayout));


        // Both commands use CheckAsPre before running and FinishPost afterwards. The middle
        // handler decides the service call: MoveBack passes true to ConfirmBack and PickBack
        // passes false.
        MoveCommand.Set(MApplication.Translate("PickingListViewModel_ConfirmMove",
                "Are you sure you want to move this material?"), CheckAsPre, MoveBack,
            FinishPost);
        PickCommand.Set(MApplication.Translate("PickingListViewModel_ConfirmPick",
                "Are you sure you want to pick this material?"), CheckAsPre, PickBack,
            FinishPost);
    }

    private string _filter = "";

    public BarcodeService BarcodeService { get; protected set; }
    public string Filter
    {
        get { return _filter; }
        set
        {
            SetProperty(ref _filter, value);
            // Every change to Filter is handed to the barcode service, including camera scans set
            // in OnScan, so typing in the field also triggers barcode processing.
            BarcodeService.ProcessBarcode(value);
        }
    }

    protected virtual void ProcessMaterialKey(string materialKey)
    {
        // A scan matches on MaterialKey or ExternalId2. When several lines match, only the first
        // one in the sorted order is counted, and each scan adds exactly one.
        PickingLine line = Lines.FirstOrDefault(x => string.Equals(x.DemandLine.MaterialMaster.MaterialKey, materialKey) || string.Equals(x.DemandLine.MaterialMaster.ExternalId2, materialKey));
        if (line == null)
        {
            // Shows an error when no line matches the code. A successful scan clears it again
            // below.
            ScannedBarcodeMessage = MApplication.Translate("DoNotPickMaterial", "Material with Barcode {0} cannot be picked", materialKey, materialKey);
        }
        else
        {
            ScannedBarcodeMessage = "";
            line.PickedQuantity++;
        }
    }

    private void OnBarcodePreprocessed(object source, BarcodeEvent e)
    {
        // Only Scan events count material. Any other event type only shows its message and logs
        // it.
        if (e.EventType == BarcodeEventType.Scan)
        {
            ProcessMaterialKey(e.Message);
        }
        else
        {
            ScannedBarcodeMessage = e.Message;
            Logger.info(e.Message);
        }
    }

    private string _scannedBarcodeMessage = "";

    public string ScannedBarcodeMessage
    {
        get => _scannedBarcodeMessage;
        set { SetProperty(ref _scannedBarcodeMessage, value); }
    }

    public RelayCommand ScanCommand { get; private set; }

    public void OnScan(object param)
    {
        MApplication.Instance.Platform.ScanBarcode(
            scan =>
            {
                // The scan callback hands the Filter update to PostponeExecuteInUI instead of
                // setting it directly, and the setter then sends the value through barcode
                // processing.
                MApplication.Instance.PostponeExecuteInUI(() => { Filter = scan; });
            }, BarcodeService.ScanPrefix, BarcodeService.ScanSuffix);
    }

    public RelayCommand SearchMaterialCommand { get; private set; }
    public IMaterialDemand Demand { get; set; }

    protected EvviRel.AppBase.Utils.ObservableRangeCollection<PickingLine> _lines =
        new();

    public EvviRel.AppBase.Utils.ObservableRangeCollection<PickingLine> Lines
    {
        get { return _lines; }
    }


    /// <summary>
    /// A placeholder selection with empty nested objects, so bindings such as
    /// DemandLine.MaterialMaster have something to read before any line is chosen.
    /// </summary>
    private PickingLine _selected = new PickingLine()
        { DemandLine = new MDemandLine() { MaterialMaster = new MMaterialMaster() } };

    public PickingLine SelectedItem
    {
        get { return _selected; }
        set { SetProperty(ref _selected, value); }
    }

    public virtual void Select(int id)
    {
        // Returns to the first screen model first. If no line has the id, SelectedItem becomes
        // null and no edit screen opens.
        XApplication.Instance.BackToFirstScreenModel(this);

        SelectedItem = Lines.FirstOrDefault(x => x.DemandLine.Id == id);
        if (SelectedItem == null)
        {
            return;
        }

        XViewModel pickingEditviewModel =
            MLApplication.MLInstance.MLViewModelFactory.CreatePickingEditViewModel(
                SelectedItem);

        XScreen screen =
            MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/PickingEdit.html", pickingEditviewModel);
        XApplication.Instance.NavigateTo(screen, NavigationType.Back);
    }

    public void Save(object ignore)
    {
        // Looks up the line by the selected demand line's id, copies its picked count back and
        // raises a change for Lines so the list refreshes.
        PickingLine line = Lines.FirstOrDefault(x => x.DemandLine.Id == SelectedItem.DemandLine.Id);
        line.PickedQuantity = SelectedItem.PickedQuantity;
        OnPropertyChanged("Lines");
    }

    public MMenuCommand MoveCommand =
        new MMenuCommand(MApplication.GuiTranslate("PickingList_Move", "Move"));

    public MMenuCommand PickCommand =
        new MMenuCommand(MApplication.GuiTranslate("PickingList_Pick", "Pick"));

    public EventResult CheckAsPre(MEvent ev)
    {
        // Cancels both Move and Pick with a warning unless at least one line has a picked quantity
        // above zero.
        if (!Lines.Any(x => x.PickedQuantity > 0))
        {
            MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"),
                MApplication.Translate("PickingListViewModel_PickSomeMaterial", "Pick some material"), MessageType.Warn);
            return EventResult.Canceled();
        }

        return EventResult.OK(null);
    }

    public EventResult MoveBack(MEvent ev, EventResult r)
    {
        return ConfirmBack(true);
    }

    public EventResult PickBack(MEvent ev, EventResult r)
    {
        return ConfirmBack(false);
    }

    public virtual EventResult ConfirmBack(bool move)
    {
        // Saves the ordered quantities in list order, then replaces each one with the picked
        // count, so the service receives what was picked. For example, an order of 10 with 6
        // picked is sent as 6.
        var originalQuantities = Lines.Select(x => x.DemandLine.Quantity).ToList();
        foreach (PickingLine line in Lines)
        {
            line.DemandLine.Quantity = line.PickedQuantity;
        }

        try
        {
            if (move)
            {
                // Move reports the demand as picked and then forces an immediate synchronisation
                // for the vanstock key. Pick only reports it as ready to pick up.
                CallMonoServicePicked();
                MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(new[]
                    { VanstockManager.Instance.GetKey() });
            }
            else
            {
                CallMonoServiceReadyToPickUp();
            }

            return EventResult.OK(null);
        }
        catch (CommunicationException ce)
        {
            // On a communication failure the error is shown and the command is cancelled, so the
            // screen stays open. The demand quantities are restored to their previous values.
            for (int i = 0; i < originalQuantities.Count; i++)
            {
                // Restores by index. This matches because the snapshot was taken from the same
                // Lines in the same order, so the earlier example goes back from 6 to 10.
                Lines[i].DemandLine.Quantity = originalQuantities[i];
            }
            MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), ce.Message, default(MessageType));
        }

        return EventResult.Canceled();
    }

    protected virtual void CallMonoServiceReadyToPickUp()
    {
        MonoService.Instance.ReadyToPickUp(new MDemand(Demand));
    }

    protected virtual void CallMonoServicePicked()
    {
        MonoService.Instance.Picked(new MDemand(Demand));
    }

    public void FinishPost(MEvent ev, EventResult r)
    {
        // Refreshes the master list when one was given, then returns the navigation stack to the
        // picking marker.
        _master?.Update();
        XApplication.Instance.BackToPreviousMarker(PickingViewModel.STACK_MARK);
    }

    public override void AssignMenuCommands(XScreen xcs)
    {
        // Adds the menu entries in the order Move, then Pick.
        xcs.AddMenuElement(MoveCommand);
        xcs.AddMenuElement(PickCommand);
    }
}
