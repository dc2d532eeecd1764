/*
 * Drives an on-screen delivery receipt: it holds an MDelivery, lets the user scan or type a
 * material key, pick a bin location and quantity, and books that quantity as a position on a
 * delivery line. Barcode scans arrive through the barcode service's CountingNotification and are
 * applied on the UI thread: the first scan sets the material key and later scans set the bin and
 * quantity. Edits to a line's quantities, serials or reason code are pushed to DeliveryManager as
 * they happen, through property-changed handlers attached in the constructor. Finish checks reason
 * codes before DeliveryManager.FinishDelivery runs in the background. Leaving the screen either
 * saves or discards positions, depending on the save policy and whether a van inventory count is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.Storage;
using MOT.Sql.warehousing;
using MOT.Storage.OM;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Vanstock.New;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Delivery
{
  public class DeliveryViewModelOld : XViewModel
  {
    /// <summary>
    /// Navigation marker for this screen; child screens are pushed right after returning to it, so
    /// they sit directly above this screen.
    /// </summary>
    public const string StackMark = "logistics/old/DeliveryView.html";
    private readonly BarcodeService _barcodeService;
    private bool _useBarcode;
    private string _barcode;
    private string _materialKey;
    private int _binLocationId;
    private int _quantity;

    public BarcodeService BarcodeService
    {
      get
      {
        return _barcodeService;
      }
    }

    /// <summary>
    /// Set to null after a successful finish, which makes Deactivating return at once.
    /// </summary>
    public MDelivery Delivery { get; protected set; }
    public List<MLOVEntry> ReasonsList { get; private set; } 
    /// <summary>
    /// Rebuilt by RefreshBinlocations; may start with a placeholder entry whose Id is -1.
    /// </summary>
    public List<IBinLocation> BinLocations { get; set; }

    public bool UseBarcode
    {
      get
      {
        return _useBarcode;
      }
      set
      {
        // Turning barcode mode on clears the material, bin (-1, the placeholder), quantity and
        // barcode, so the next scan starts a new material-then-bin sequence; turning it off keeps
        // the current entries.
        SetProperty(ref _useBarcode, value, "UseBarcode");
        if (!value)
          return;
        MaterialKey = string.Empty;
        BinLocationId = -1;
        Quantity = 0;
        Barcode = string.Empty;
      }
    }

    public string Barcode
    {
      get
      {
        return _barcode;
      }
      set
      {
        // A non-empty value goes through the barcode service, which may raise CountingNotification
        // and so reach BarcodeProcessed; clearing it to empty, as BarcodeProcessed does, starts no
        // processing.
        SetProperty(ref _barcode, value, "Barcode");
        if (string.IsNullOrEmpty(_barcode))
          return;
        _barcodeService.ProcessBarcode(_barcode);
      }
    }

    public string MaterialKey
    {
      get
      {
        return _materialKey;
      }
      set
      {
        // A new material re-sorts the bins so that those holding the most stock of it come first.
        SetProperty(ref _materialKey, value, "MaterialKey");
        RefreshBinlocations();
      }
    }

    public int DelLineId
    {
      get
      {
        return _delLineId;
      }
      set
      {
        SetProperty(ref _delLineId, value, "DelLineId");
      }
    }

    public int BinLocationId
    {
      get
      {
        return _binLocationId;
      }
      set
      {
        SetProperty(ref _binLocationId, value, "BinLocationId");
      }
    }

    public int Quantity
    {
      get
      {
        return _quantity;
      }
      set
      {
        SetProperty(ref _quantity, value, "Quantity");
      }
    }

    public bool HasMultipleBinLocations
    {
      get
      {
        // True only when a van stock exists and has more than one bin; this decides whether a
        // placeholder is put at the top of BinLocations.
        return VanstockManager.Instance.Vanstock != null && VanstockManager.Instance.Vanstock.BinLocations.Count > 1;
      }
    }

    /// <summary>
    /// SaveToServerDuringStore and UpdateVanStockDuringStore are passed to DeliveryManager on each
    /// save; savePolicy decides whether Save is a visible menu command or saving happens when the
    /// screen is left; InitializeQuentitiesToExpected prefills unset received quantities.
    /// </summary>
    public DeliveryViewModelOld(MDelivery delivery, bool SaveToServerDuringStore, bool UpdateVanStockDuringStore, SaveDeliveryPolicy savePolicy = SaveDeliveryPolicy.DoOnBack, bool InitializeQuentitiesToExpected = false, Action cleanDataOnSaveToServer=null)
    {
      // Add Commands
      SaveCmd = new MMenuCommand(MApplication.GuiTranslate("DeliveryView_Save", "Save", new object[0]), (object)null);
      FinishCmd = new MMenuCommand(MApplication.GuiTranslate("DeliveryView_Finish", "Finish", new object[0]), (object)null);
      AddNewLineCmd = new MMenuCommand(MApplication.GuiTranslate("DeliveryView_AddNewLine", "New", new object[0]), (object)null);

      _barcodeService = MLApplication.MLInstance.CreateBarcodeService();
      _barcodeService.CountingNotification += BarcodeProcessed;
      _cleanDataOnSaveToServer = cleanDataOnSaveToServer;
      this.SaveToServerDuringStore = SaveToServerDuringStore;
      this.UpdateVanStockDuringStore = UpdateVanStockDuringStore;
      Delivery = delivery;
      // Removing the handler before adding it keeps this handler subscribed at most once.
      Delivery.PropertyChanged -= OnDeliveryPropertyChanged;
      Delivery.PropertyChanged += OnDeliveryPropertyChanged;
      AttachToDeliveryLinesPropertyChanged();
      DeliveryManager instance = MLApplication.MLInstance.DeliveryManager;
      instance.Deliveries.CollectionChanged += OnDeliveriesChanged;

      FinishCmd.Set(MApplication.Translate("AreYouSure", "Are you sure?", new object[0]), OnFinishDeliveryPre, OnFinishDeliveryBack, OnFinishDeliveryPost);
      // Finish is disabled only when the delivery goes into the current van's stock while a van
      // inventory count is running; with no van stock the Id is null, the comparison is true, and
      // the command stays enabled.
      FinishCmd.IsEnabled = (delivery.DestinationId != VanstockManager.Instance.Vanstock?.Id || !VanstockManager.Instance.VanInventoryCountStarted());

      SaveCmd.Set(MApplication.Translate("AreYouSure", "Are you sure?", new object[0]), OnSaveDeliveryPre, null, null);
      SaveCmd.IsEnabled = (delivery.DestinationId != VanstockManager.Instance.Vanstock?.Id || !VanstockManager.Instance.VanInventoryCountStarted());
      // Visible only under UseMenuCommand; under the other policy the save happens in
      // Deactivating.
      SaveCmd.IsVisible = savePolicy == SaveDeliveryPolicy.UseMenuCommand;
      // This keeps the inventory count check from the line above and also requires
      // SaveToServerDuringStore.
      SaveCmd.IsEnabled = SaveCmd.IsEnabled && SaveToServerDuringStore;

      AddNewLineCmd.OnEvent.OnEventBackground = OnAddNewLineBack;
      AddNewLineCmd.OnEvent.OnEventPost = OnAddNewLinePost;
      string parameter = ParametersStorage.Instance.Get("ENABLE_DELIVERY_ADDPOSITION");
      // Shown only when the parameter is exactly "1"; a missing, empty or other value hides the
      // command.
      AddNewLineCmd.IsVisible = !string.IsNullOrEmpty(parameter) && "1".Equals(parameter);

      ReasonsList = MLApplication.MLInstance.LOVManager.GetLov("RECEIVING_GOOD", "REASON_CODE").OrderBy(l => l.Code).ToList();
      // Reasons are sorted by code, with a default entry placed first.
      ReasonsList.Insert(0, new DefaultMLOVEntry());

      RefreshBinlocations();

      try
      {
        // BinLocations is never null at this point, so FirstOrDefault gives null only when the van
        // has no bins; reading Id then throws, and that becomes the translated error. With several
        // bins the first entry is the -1 placeholder, so the start value is -1; with one bin it is
        // that bin's Id.
        _binLocationId = BinLocations.FirstOrDefault().Id;
      }
      catch (NullReferenceException)
      {
        throw new Exception(MApplication.Translate("MissingBinlocation",
                                                   "You have no BinLocation for this Van. This is not normal/allowed",
                                                   new object[0]));
      }

      if (InitializeQuentitiesToExpected)
      {
        foreach (var dl in delivery.DeliveryLines)
        {
          // A line still at null or 0 received takes its expected quantity; a line already at 3
          // keeps 3.
          if (dl.ReceivedQuantity == null || dl.ReceivedQuantity == 0)
            dl.ReceivedQuantity = dl.ExpectedQuantity;
        }
      }
    }

    /// <summary>
    /// Orders the van stock's bins by the current material's stock in each bin, highest first, with
    /// ties broken by ordinal name. For example, A with 2, B with 5 and C with no record (0) give
    /// B, A, C. Without van stock the list is empty. SingleOrDefault expects at most one inventory
    /// record per bin for the material and throws otherwise.
    /// </summary>
    private void RefreshBinlocations()
    {
      Inventory[] invs = InventoryStorage.Instance.FindByMaterialKey(MaterialKey).OrderBy(i => i.Quantity).ToArray();
      BinLocations = new List<IBinLocation>((VanstockStorage.Instance.Vanstock?.BinLocations).OrEmptyIfNull());
      BinLocations.Sort((a, b) =>
                        {
                          int q1 = (invs.SingleOrDefault(i => i.BinLocationId == a.Id) == null) ? 0 : invs.SingleOrDefault(i => i.BinLocationId == a.Id).Quantity;
                          int q2 = (invs.SingleOrDefault(i => i.BinLocationId == b.Id) == null) ? 0 : invs.SingleOrDefault(i => i.BinLocationId == b.Id).Quantity;
                          // q2 - q1 puts larger stock first; Math.Sign keeps only the direction of
                          // the difference.
                          int q3 = q2 - q1;
                          if (q3 != 0)
                          {
                            return Math.Sign(q3);
                          }
                          return String.Compare(a.Name, b.Name, StringComparison.Ordinal);
                        });
      // The -1 placeholder is added only when there are several bins, so the user must choose one;
      // a single bin is taken as it is.
      if (HasMultipleBinLocations)
      {
        BinLocations.Insert(0, new BinLocation
                               {
                                 Id = -1,
                                 Name = MApplication.Translate("DeliveryView_SelectBinLocation", "Select a Bin Location", new object[0])
                               });
      }
      OnPropertyChanged("BinLocations");
    }

    protected virtual EventResult OnScanPre(MEvent ev)
    {
      // The scanned text is assigned to Barcode on the UI thread, which passes it back through the
      // barcode service.
      MApplication.Instance.Platform.ScanBarcode(scan => MApplication.Instance.PostponeExecuteInUI(() => Barcode = scan), _barcodeService.ScanPrefix,
                                                 _barcodeService.ScanSuffix);
      // Returns Canceled so the command goes no further; the scan result comes back later through
      // the callback.
      return EventResult.Canceled();
    }

    /// <summary>
    /// Two-step scan rule: while no material key is set, the scan message becomes the material key;
    /// after that each scan is read as a bin location id. Work is posted to the UI thread because
    /// bound properties change.
    /// </summary>
    private void BarcodeProcessed(object source, BarcodeEvent e)
    {
      switch (e.EventType)
      {
        case BarcodeEventType.Scan:
          if (string.IsNullOrEmpty(_materialKey)) //No MaterialKey yet
          {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
                                                         {
                                                           MaterialKey = e.Message;
                                                           Barcode = string.Empty;
                                                           RefreshBinlocations();
                                                         });
          }
          else //Material count, binlocation expected
          {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
                                                         {
                                                           int b;
                                                           // A message that is not a number gives bin -1, the
                                                           // placeholder id.
                                                           if (!int.TryParse(e.Message, out b))
                                                             b = -1;
                                                           // Computed from the fields before BinLocationId is
                                                           // assigned; otherwise every scan would count as a
                                                           // repeat. With bin 7 and quantity 2, scanning 7
                                                           // gives 3, and scanning 9 next gives bin 9 with
                                                           // quantity 1.
                                                           int q = (b == _binLocationId) ? _quantity + 1 : 1;
                                                           BinLocationId = b;
                                                           Quantity = q;
                                                           Barcode = string.Empty;
                                                         });
          }
          break;
        // Info and Error events are ignored; any other type throws.
        case BarcodeEventType.Info:
        case BarcodeEventType.Error:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private EventResult OnSaveDeliveryPre(MEvent ev)
    {
      SaveDelivery();
      // After saving, navigation returns to the deliveries list marker.
      XApplication.Instance.BackToPreviousMarker("DELIVERIES", true);
      return EventResult.OK(null);
    }

    private void SaveDelivery()
    {
      // Uses the selected BinLocationId, both store flags and the optional cleanup callback.
      MLApplication.MLInstance.DeliveryManager.SaveDelivery(Delivery, BinLocationId, SaveToServerDuringStore, UpdateVanStockDuringStore, _cleanDataOnSaveToServer);
      // An empty property name signals that every property changed, so bound views refresh the
      // whole delivery.
      Delivery?.OnPropertyChanged("");
    }

    public bool SaveToServerDuringStore { get; set; }
    public bool UpdateVanStockDuringStore { get; set; }

    /// <summary>
    /// Runs before the background step; the first line that fails a check shows an error and
    /// cancels the finish. A line needs a reason code when received differs from expected:
    /// ReceivedQuantity is compared when the line has no positions, TotalReceivedQuantity when it
    /// has some. For example, expected 10 with positions totalling 8 and no reason cancels the
    /// finish.
    /// </summary>
    protected virtual EventResult OnFinishDeliveryPre(MEvent ev)
    {
      foreach (MDeliveryLine deliveryLine in Delivery.DeliveryLines)
      {
        if (string.IsNullOrEmpty(deliveryLine.ReasonCode)
            && ((deliveryLine.ExpectedQuantity != deliveryLine.ReceivedQuantity && !deliveryLine.Positions.Any())
                || (deliveryLine.ExpectedQuantity != deliveryLine.TotalReceivedQuantity && deliveryLine.Positions.Any())))
        {
          MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[0]), MApplication.Translate("DeliveryView_ReasonCodeMissing", "Please insert reason code for difference in quantities", new object[0]), MessageType.Error);
          return EventResult.Canceled();
        }

        var reasonCode = ReasonsList.FirstOrDefault(x => string.Equals(x.Code, deliveryLine.ReasonCode));
        // The chosen reason must accept received minus expected; expected 10 and total 12 passes
        // +2 to IsRestrictionConformant. Entries with a null Code skip this check.
        if (reasonCode?.Code != null && !reasonCode.IsRestrictionConformant((deliveryLine.TotalReceivedQuantity - deliveryLine.ExpectedQuantity)))
        {
          MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[0]), MApplication.Translate("DeliveryView_ReasonCodeWrong", "Received quantity for material {0} doesn't match reason '{1}' ", new object[] { deliveryLine.MaterialMaster.MaterialKey, reasonCode.Text }), MessageType.Error);
          return EventResult.Canceled();
        }
      }

      return EventResult.OK(null);
    }

    protected virtual EventResult OnFinishDeliveryBack(MEvent ev, EventResult preresult)
    {
      // A DeliveryException is returned as the result value, not rethrown, so the post step can
      // show it on the UI; other exceptions propagate.
      try
      {
        MLApplication.MLInstance.DeliveryManager.FinishDelivery(Delivery, BinLocationId, false);
      }
      catch (DeliveryException ex)
      {
        return EventResult.OK(ex);
      }
      return EventResult.OK(null);
    }

    private void OnFinishDeliveryPost(MEvent ev, EventResult backresult)
    {
      DeliveryException ex = backresult.ResultValue as DeliveryException;
      // On failure the delivery is kept and the screen stays open; on success it is refreshed,
      // released and the user returns to the deliveries list.
      if (ex != null)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", new object[0]), ex.Message, MessageType.Error);
      }
      else
      {
        Delivery?.OnPropertyChanged("");
        Delivery = null; //release
        XApplication.Instance.BackToPreviousMarker("DELIVERIES", true);
      }
    }

    private EventResult OnAddNewLineBack(MEvent ev, EventResult param)
    {
      // Stockonly is false when the delivery goes into the current van, otherwise null; the search
      // always asks for managed materials.
      bool? stockOnly = (Delivery.DestinationId == VanstockManager.Instance.Vanstock?.Id)
                            ? false
                            : null;

      return EventResult.OK(new MaterialMasterSearchViewModel(new FieldSearchMaterialMaster
                                                              {
                                                                Managed = true,
                                                                Stockonly = stockOnly
                                                              }, false));
    }

    /// <summary>
    /// Adds one line per selected material, with zero expected and received quantities. A material
    /// that already has a line ends the whole method, so later materials in the list are not added
    /// and the navigation back at the end is skipped.
    /// </summary>
    private void OnMaterialMasterSelected(List<IMaterialMaster> list)
    {
      if (list == null)
        return;

      foreach (IMaterialMaster mat in list)
      {
        // check for already existing MDeliveryLine
        var exist = Delivery.DeliveryLines.SingleOrDefault(dl => (dl.MaterialMaster.MaterialKey == mat.MaterialKey));
        // return if already added
        if (exist != null)
          return;

        MDeliveryLine mdl = new MDeliveryLine
                            {
                              ExpectedQuantity = 0, ReceivedQuantity = 0,
                              MaterialMaster = mat, MaterialMasterId = mat.Id,
                              Positions = new ObservableRangeCollection<MDeliveryLinePosition>(),
                              LineNumber = Delivery.DeliveryLines.Select(dl => dl.LineNumber).DefaultIfEmpty().Max() + 1
                            };
        ObservableRangeCollection<MDeliveryLine> dlLst = Delivery.DeliveryLines;
        if (dlLst.Count > 0)
          mdl.Id = Math.Min(0, dlLst.Min(x => x.Id)) - 1; // make a temporary unique negative Id

        dlLst.Add(mdl);
        // Later edits to the new line reach DeliveryManager the same way as edits to existing
        // lines.
        mdl.PropertyChanged += OnDeliveryLinePropertyChanged;

        // The whole delivery is converted and stored after each added line.
        MLApplication.MLInstance.DeliveryManager.Update(MOT.Storage.OM.Delivery.fromMDelivery(Delivery));

        Logger.info("DeliveryViewModel.OnMaterialMasterSelected Add new delivery line: mat: {0}, qty: {1}", mdl.MaterialMaster.Id, mdl.ReceivedQuantity);
      }
      XApplication.Instance.BackToPreviousMarker(StackMark, true);
    }

    private void OnAddNewLinePost(MEvent ev, EventResult param)
    {
      // The search model's selection callback feeds OnMaterialMasterSelected, which returns here
      // through StackMark.
      MaterialMasterSearchViewModel vm = (MaterialMasterSearchViewModel) param.ResultValue;
      vm.OnMaterialMasterSelected += OnMaterialMasterSelected;
      XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(vm);
      // Returning to this screen's marker first places the search screen directly above it.
      XApplication.Instance.BackToPreviousMarker(StackMark, true);
      XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
    }

    public override void AssignMenuCommands(XScreen xcs)
    {
      xcs.AddMenuElement(SaveCmd);
      xcs.AddMenuElement(FinishCmd);
      xcs.AddMenuElement(AddNewLineCmd);
    }

    /// <summary>
    /// Books the current BinLocationId and Quantity onto the line whose Id equals DelLineId. With
    /// no match an info message is shown; with several matches the user picks one on a separate
    /// screen, which then calls ReceiveDeliveryLine; a single match is booked directly.
    /// </summary>
    public void AddDeliveryLinePosition()
    {
      IEnumerable<MDeliveryLine> deliveryLines = Delivery.DeliveryLines.Where(l => l.Id == DelLineId);
      if (deliveryLines == null || !deliveryLines.Any())
      {
        MLApplication.MLInstance.PostponeExecuteInUI(() =>
                                                     {
                                                       MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning", new object[0]), MApplication.Translate("DeliveryView_NewLine", "Material not found", new object[0]), MessageType.Info);
                                                     });
        return;
      }

      List<MDeliveryLine> lines = deliveryLines.ToList();
      if (lines.Count > 1)
      {
        ChooseDeliveryLineViewModel vm = new ChooseDeliveryLineViewModel(lines, ReceiveDeliveryLine);
        XScreen chooseFreeMaterial = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/ChooseDeliveryLineView.html", vm);
        XApplication.Instance.BackToPreviousMarker(StackMark, true);
        XApplication.Instance.NavigateTo(chooseFreeMaterial, NavigationType.Back);
      }
      else
      {
        ReceiveDeliveryLine(lines[0]);
      }
    }

    /// <summary>
    /// Adds Quantity to the line's position for the selected bin, creating the position if needed;
    /// SingleOrDefault expects at most one position per bin. A new position needs a positive
    /// quantity. An existing one can be reduced by a negative quantity, is clamped at 0 and is
    /// removed at 0: with 5 booked, -7 gives 0 and removes the position, while 3 gives 8.
    /// </summary>
    private void ReceiveDeliveryLine(MDeliveryLine dl)
    {
      if (dl.Positions == null)
        dl.Positions = new ObservableRangeCollection<MDeliveryLinePosition>();
      MDeliveryLinePosition dlp = dl.Positions.SingleOrDefault(p => p.BinLocationId == BinLocationId);

      if (dlp == null)
      {
        if (Quantity <= 0)
        {
          MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error", new object[0]), MApplication.Translate("DeliveryView_InvalidQuantity", "Invalid value for quantity", new object[0]),
                                               MessageType.Error);
          return;
        }
        dlp = new MDeliveryLinePosition
              {
                BinLocationId = BinLocationId,
                Quantity = Quantity
              };
        dl.Positions.Add(dlp);
      }
      else
      {
        dlp.Quantity = Math.Max(0, dlp.Quantity + Quantity);
        if (dlp.Quantity==0)
        {
          dl.Positions.Remove(dlp);
        }
      }
      OnPropertyChanged("Delivery");

      //Save changes to delivery line log
      if (dlp.Quantity > 0)
        DeliveryLinesLog.SaveDeliveryLinePosition(Delivery.Id, dl.Id, dl.MaterialMasterId, BinLocationId,
                                                  dlp.Quantity);
      else
        DeliveryLinesLog.RemoveDeliveryLinePosition(Delivery.Id, dl.Id, BinLocationId);
    }

    public void ShowMaterialInfo(int dlId)
    {
      // An unknown line id is ignored.
      MDeliveryLine deliveryLine = Delivery.DeliveryLines.FirstOrDefault(dl => dl.Id == dlId);
      if (deliveryLine == null)
        return;
      IMaterialMaster materialMaster = deliveryLine.MaterialMaster;

      AdditionalMaterialInfosViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(materialMaster);
      XScreen additionalMaterialInfo = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", vm);

      // Returns to this screen's marker before pushing the info screen above it.
      XApplication.Instance.BackToPreviousMarker(StackMark, true);
      XApplication.Instance.NavigateTo(additionalMaterialInfo, NavigationType.Back);
    }

    public void RemoveDeliveryLine(int dlId)
    {
      DeliveryManager manager = MLApplication.MLInstance.DeliveryManager;
      // If the stored delivery or line is not found, nothing is removed, not even from memory.
      MOT.Storage.OM.Delivery delOM = manager.FindDelivery(Delivery.Id);
      if (delOM == null)
        return;

      DeliveryLine dlOM = delOM.DeliveryLines.SingleOrDefault(dl => dl.Id == dlId);
      if (dlOM == null)
        return;

      manager.DeleteLine(delOM, dlOM);

      DeliveryLinesLog.RemoveDeliveryLine(Delivery.Id, dlId);

      // delete line
      MLApplication.MLInstance.PostponeExecuteInUI(() =>
                                                   {
                                                     Delivery.DeliveryLines.RemoveAll(dl => dl.Id == dlId);
                                                   });
    }

    private void OnDeliveriesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// Called again whenever DeliveryLines is replaced; removing before adding keeps one
    /// subscription per line.
    /// </summary>
    private void AttachToDeliveryLinesPropertyChanged()
    {
      if (Delivery == null || Delivery.DeliveryLines == null)
        return;
      foreach (MDeliveryLine dl in Delivery.DeliveryLines)
      {
        dl.PropertyChanged -= OnDeliveryLinePropertyChanged;
        dl.PropertyChanged += OnDeliveryLinePropertyChanged;
      }
    }

    private void OnDeliveryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // A replaced line collection is re-wired so its lines are tracked too.
      if (e.PropertyName.Equals("DeliveryLines"))
      {
        AttachToDeliveryLinesPropertyChanged();
      }
    }

    private void OnDeliveryLinePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only these four properties cause the line to be stored; other changes and senders that are
      // not MDeliveryLine are ignored.
      if (e.PropertyName.Equals("TotalReceivedQuantity") || e.PropertyName.Equals("ReceivedQuantity") ||
          e.PropertyName.Equals("ReceivedSN") || e.PropertyName.Equals("ReasonCode"))
      {
        MDeliveryLine dl = sender as MDeliveryLine;
        if (dl != null)
          MLApplication.MLInstance.DeliveryManager.Update(DeliveryLine.fromMDeliveryLine(Delivery.Id, dl));
      }
    }

    /// <summary>
    /// Always allows leaving. When the Save command is visible, positions are discarded in memory
    /// and in DeliveryLinesLog instead of saved; the same happens when the delivery goes into the
    /// current van during an inventory count. In all other cases the delivery is saved on leaving.
    /// </summary>
    public override bool Deactivating(XScreen screen)
    {
      if (Delivery == null)
        return true;

      if (SaveCmd.IsVisible)
      {
        foreach (MDeliveryLine dl in Delivery.DeliveryLines)
          dl.Positions.Clear();
        DeliveryLinesLog.RemoveDelivery(Delivery.Id);
        return true;
      }

      if (Delivery.DestinationId == VanstockManager.Instance.Vanstock?.Id &&
          VanstockManager.Instance.VanInventoryCountStarted())
      {
        foreach (MDeliveryLine dl in Delivery.DeliveryLines)
          dl.Positions.Clear();
        DeliveryLinesLog.RemoveDelivery(Delivery.Id);
        return true;
      }
      SaveDelivery();
      return true;
    }
    
    protected MMenuCommand SaveCmd;
    protected MMenuCommand FinishCmd;
    /// <summary>
    /// Line id targeted by AddDeliveryLinePosition.
    /// </summary>
    private int _delLineId;
    protected MMenuCommand AddNewLineCmd;
    /// <summary>
    /// Optional callback, possibly null, passed through to DeliveryManager.SaveDelivery.
    /// </summary>
    private Action _cleanDataOnSaveToServer;
  }
}
