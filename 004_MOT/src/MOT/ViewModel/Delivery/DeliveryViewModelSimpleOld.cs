/*
 * Holds one delivery for receiving goods. Any edit to a line's received quantity, serial or reason
 * code is written to DeliveryManager storage straight away. Scanned text goes from the Barcode
 * setter into BarcodeService, and the service's notification arrives in BarcodeProcessed: the
 * first scan fills MaterialKey and each later scan adds one to Quantity. AddDeliveryLinePosition
 * then writes that Quantity into the matching line. Finishing checks reason codes, sends copied
 * lines to the server, books stock or inventory, and deletes the local delivery inside one
 * database transaction. On deactivation, Validate saves the delivery unless it targets the van
 * while a van inventory count runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Managers;
using MOT.Storage;
using MOT.ViewModel.InventoryCounting;
using MOT.ViewModel.Vanstock.New;
using EvviRel.AppBase.Log;
using MOT.Communication;

namespace MOT.ViewModel.Delivery
{
  public class DeliveryViewModelSimpleOld : XViewModel, IViewModelValidator
  {
    /// <summary>
    /// Navigation marker of this screen; the BackToPreviousMarker calls below pass the same path as
    /// a literal.
    /// </summary>
    public const string StackMark = "logistics/old/DeliveryView.html";
    private readonly BarcodeService _barcodeService;
    private bool _useBarcode;
    private string _barcode;
    private string _materialKey;
    private int _quantity;
    /// <summary>
    /// Gets an "Are you sure?" confirmation in the constructor, and its work runs in
    /// OnFinishDeliveryPre.
    /// </summary>
    protected MMenuCommand FinishCmd = new MMenuCommand(MApplication.GuiTranslate("DeliveryView_Finish", "Finish"), (object) null);
    /// <summary>
    /// Visible only when the ENABLE_DELIVERY_ADDPOSITION parameter is exactly "1".
    /// </summary>
    protected MMenuCommand AddNewLineCmd = new MMenuCommand(MApplication.GuiTranslate("DeliveryView_AddNewLine", "New"), (object) null);
    public BarcodeService BarcodeService => this._barcodeService;
    public MDelivery Delivery { get; private set; }
    public List<MLOVEntry> ReasonsList { get; private set; }

    /// <summary>
    /// Turning barcode mode on clears material, quantity and barcode so counting restarts from
    /// nothing; turning it off keeps the entered values.
    /// </summary>
    public bool UseBarcode
    {
      get => this._useBarcode;
      set
      {
        this.SetProperty<bool>(ref this._useBarcode, value, nameof (UseBarcode));
        if (!value)
          return;
        this.MaterialKey = string.Empty;
        this.Quantity = 0;
        this.Barcode = string.Empty;
      }
    }

    /// <summary>
    /// Only a non-empty value reaches the barcode service, so the handlers that reset Barcode to
    /// empty do not start another round of processing.
    /// </summary>
    public string Barcode
    {
      get => this._barcode;
      set
      {
        this.SetProperty<string>(ref this._barcode, value, nameof (Barcode));
        if (string.IsNullOrEmpty(this._barcode))
          return;
        this._barcodeService.ProcessBarcode(this._barcode);
      }
    }

    public string MaterialKey
    {
      get => this._materialKey;
      set => this.SetProperty<string>(ref this._materialKey, value, nameof (MaterialKey));
    }

    public int Quantity
    {
      get => this._quantity;
      set => this.SetProperty<int>(ref this._quantity, value, nameof (Quantity));
    }

    /// <summary>
    /// The van's first bin location, or -1 when there is no van or it has no bins. HandleDelivery
    /// books lines without positions into this bin.
    /// </summary>
    private int BinLocationId
    {
      get
      {
        return VanstockManager.Instance.Vanstock != null && VanstockManager.Instance.Vanstock.BinLocations != null && VanstockManager.Instance.Vanstock.BinLocations.Count != 0 ? VanstockManager.Instance.Vanstock.BinLocations[0].Id : -1;
      }
    }

    public DeliveryViewModelSimpleOld(MDelivery delivery, bool SaveToServerDuringStore, bool InitializeQuentitiesToExpected = false)
    {
      this._barcodeService = MLApplication.MLInstance.CreateBarcodeService();
      this._barcodeService.CountingNotification += new InventoryCountingNotification(this.BarcodeProcessed);
      this.SaveToServerDuringStore = SaveToServerDuringStore;
      this.Delivery = delivery;
      // Removing the handler before adding it keeps it attached at most once per delivery.
      this.Delivery.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(this.OnDeliveryPropertyChanged);
      this.Delivery.PropertyChanged += new EventHandler<PropertyChangedEventArgs>(this.OnDeliveryPropertyChanged);
      this.AttachToDeliveryLinesPropertyChanged();
      MLApplication.MLInstance.DeliveryManager.Deliveries.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnDeliveriesChanged);
      this.FinishCmd.Set(MApplication.Translate("AreYouSure", "Are you sure?"), new MEventHandler.EventDelegatePre(this.OnFinishDeliveryPre), null, null);
      // Finish stays enabled when the delivery goes to another destination. For the van it is
      // enabled only while no van inventory count has started.
      this.FinishCmd.IsEnabled = delivery.DestinationId != VanstockManager.Instance.Vanstock?.Id || !VanstockManager.Instance.VanInventoryCountStarted();
      this.AddNewLineCmd.OnEvent.OnEventBackground = new MEventHandler.EventDelegateBack(this.OnAddNewLineBack);
      this.AddNewLineCmd.OnEvent.OnEventPost = new MEventHandler.EventDelegatePost(this.OnAddNewLinePost);
      string addPositionParameter = ParametersStorage.Instance.Get("ENABLE_DELIVERY_ADDPOSITION");
      this.AddNewLineCmd.IsVisible = !string.IsNullOrEmpty(addPositionParameter) && "1".Equals(addPositionParameter);
      // Reason codes are sorted by Code. A default entry goes in at index 0, and its null Code is
      // skipped by the reason check when finishing.
      this.ReasonsList = Enumerable.ToList<MLOVEntry>(Enumerable.OrderBy<MLOVEntry, string>(MLApplication.MLInstance.LOVManager.GetLov("RECEIVING_GOOD", "REASON_CODE"), l => l.Code));
      this.ReasonsList.Insert(0, new DefaultMLOVEntry());
      if (!InitializeQuentitiesToExpected)
        return;
      // Pre-fills only lines with no received quantity or zero. For example, received null with
      // expected 5 becomes 5, while received 3 stays 3.
      foreach (MDeliveryLine deliveryLine in (Collection<MDeliveryLine>) delivery.DeliveryLines)
      {
        if (deliveryLine.ReceivedQuantity.HasValue && deliveryLine.ReceivedQuantity != 0)
          continue;
        deliveryLine.ReceivedQuantity = deliveryLine.ExpectedQuantity;
      }
    }

    protected virtual EventResult OnScanPre(MEvent ev)
    {
      // The scanned text is posted to the UI thread as Barcode. Returning Canceled stops the
      // command's later stages, because the scan callback does the rest.
      MApplication.Instance.Platform.ScanBarcode(scan => MApplication.Instance.PostponeExecuteInUI(() => this.Barcode = scan, null), this._barcodeService.ScanPrefix, this._barcodeService.ScanSuffix);
      return EventResult.Canceled();
    }

    /// <summary>
    /// Scans A, A, A give MaterialKey "A" and Quantity 2: the first scan names the material and
    /// each further scan adds one. Barcode is cleared each time. Info and Error events are ignored,
    /// and any other event type throws.
    /// </summary>
    private void BarcodeProcessed(object source, BarcodeEvent e)
    {
      switch (e.EventType)
      {
        case BarcodeEventType.Scan:
          if (string.IsNullOrEmpty(this._materialKey))
          {
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                this.MaterialKey = e.Message;
                this.Barcode = string.Empty;
            }, null);
            break;
          }
          MLApplication.MLInstance.PostponeExecuteInUI(() =>
          {
              this.Quantity = this._quantity + 1;
              this.Barcode = string.Empty;
          }, null);
          break;
        case BarcodeEventType.Info:
        case BarcodeEventType.Error:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Stores the lines without finishing the delivery. A DeliveryException is shown as a message,
    /// but the result is still Valid, so deactivation goes ahead either way.
    /// </summary>
    private ValidationResult OnSaveDelivery()
    {
      try
      {
        if (this.SaveToServerDuringStore)
        {
          // Lines go through Cloner.Clone before being sent to the server.
          List<MDeliveryLine> deliveryLineList = Enumerable.ToList<MDeliveryLine>(Enumerable.Cast<MDeliveryLine>(Delivery.DeliveryLines.Select<MDeliveryLine, MDeliveryLine>(new Func<MDeliveryLine, MDeliveryLine>(Cloner.Clone<MDeliveryLine>))));
          MonoService.Instance.SaveDelivery<SaveDeliveryResultHandler>(new SaveDeliveryResultHandler(), DateTime.Now, this.Delivery.Id, deliveryLineList);
        }
        this.HandleDelivery(true);
        // An empty property name tells listeners that everything changed.
        // OnDeliveryPropertyChanged does not match it, so line handlers are not reattached.
        this.Delivery?.OnPropertyChanged("");
      }
      catch (DeliveryException ex)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
      }
      return new ValidationResult() { ValidationAction = ValidationActionType.Valid };
    }

    public bool SaveToServerDuringStore { get; set; }

    private EventResult OnFinishDeliveryPre(MEvent ev)
    {
      foreach (MDeliveryLine deliveryLine in (Collection<MDeliveryLine>) this.Delivery.DeliveryLines)
      {
        // A line whose total received differs from expected needs a reason code. For example,
        // expected 10 and received 8 with no reason cancels the finish.
        if (deliveryLine.ExpectedQuantity != deliveryLine.TotalReceivedQuantity && string.IsNullOrEmpty(deliveryLine.ReasonCode))
        {
          MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("DeliveryView_ReasonCodeMissing", "Please insert reason code for difference in quantities"), MessageType.Error);
          return EventResult.Canceled();
        }
        MLOVEntry mlovEntry = Enumerable.FirstOrDefault<MLOVEntry>(ReasonsList, x => string.Equals(x.Code, deliveryLine.ReasonCode));
        // The chosen reason must accept the difference received minus expected, which is -2 in the
        // example above.
        if (mlovEntry != null && mlovEntry.Code != null && !mlovEntry.IsRestrictionConformant(deliveryLine.TotalReceivedQuantity - deliveryLine.ExpectedQuantity))
        {
          MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("DeliveryView_ReasonCodeWrong", "Received quantity for material {0} doesn't match reason '{1}' ", deliveryLine.MaterialMaster.MaterialKey, mlovEntry.Text), MessageType.Error);
          return EventResult.Canceled();
        }
      }
      try
      {
        List<MDeliveryLine> linesCopy = Enumerable.ToList<MDeliveryLine>(Enumerable.Cast<MDeliveryLine>(Delivery.DeliveryLines.Select<MDeliveryLine, MDeliveryLine>(new Func<MDeliveryLine, MDeliveryLine>(Cloner.Clone<MDeliveryLine>))));
        // Lets subclasses inspect or change the copies before they are sent; here it does nothing.
        this.CheckSerialForCopyLines(linesCopy);
        MonoService.Instance.FinishDelivery<FinishDeliveryResultHandler>(new FinishDeliveryResultHandler(), DateTime.Now, this.Delivery.Id, linesCopy);
        // HandleDelivery(false) books stock and deletes the local delivery.
        this.HandleDelivery(false);
        this.Delivery.OnPropertyChanged("");
        // Clearing Delivery makes Validate return Valid without saving again when the screen
        // deactivates.
        this.Delivery = null;
        XApplication.Instance.BackToPreviousMarker("DELIVERIES");
      }
      catch (DeliveryException ex)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
      }
      // Returns Canceled on success and on failure alike; the whole finish runs in this pre stage.
      return EventResult.Canceled();
    }

    protected virtual void CheckSerialForCopyLines(List<MDeliveryLine> linesCopy)
    {
    }

    private EventResult OnAddNewLineBack(MEvent ev, EventResult param)
    {
      // Deliveries to the van search with Stockonly false; other destinations leave the filter
      // null.
      bool? stockonly;
      if (this.Delivery.DestinationId != VanstockManager.Instance.Vanstock?.Id)
        stockonly = null;
      else
        stockonly = false;
      FieldSearchMaterialMaster search = new FieldSearchMaterialMaster()
      {
        Managed = true,
        Stockonly = stockonly
      };
      return EventResult.OK(new MaterialMasterSearchViewModel(search, false));
    }

    /// <summary>
    /// Receives the search model built in the background stage through ResultValue, subscribes to
    /// its selection, and opens the search screen above this delivery view.
    /// </summary>
    private void OnAddNewLinePost(MEvent ev, EventResult param)
    {
      MaterialMasterSearchViewModel xmodel = (MaterialMasterSearchViewModel) param.ResultValue;
      xmodel.OnMaterialMasterSelected += new MaterialMasterSelectedDelegate(this.OnMaterialMasterSelected);
      XScreen xscr = MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(xmodel);
      XApplication.Instance.BackToPreviousMarker("logistics/old/DeliveryView.html");
      XApplication.Instance.NavigateTo(xscr, NavigationType.Back);
    }

    private void OnMaterialMasterSelected(List<MOT.Communication.Datatypes.Warehousing.Materials.IMaterialMaster> list)
    {
      if (list == null)
        return;
      foreach (MOT.Communication.Datatypes.Warehousing.Materials.IMaterialMaster mat in list)
      {
        // Materials that already have a line are skipped, so selecting a duplicate adds nothing.
        if (Enumerable.SingleOrDefault<MDeliveryLine>(Delivery.DeliveryLines, dl => dl.MaterialMaster.MaterialKey == mat.MaterialKey) == null)
        {
          // LineNumber is the highest existing number plus one; DefaultIfEmpty makes the first
          // line of an empty delivery number 1.
          MDeliveryLine newLine = new MDeliveryLine()
          {
            ExpectedQuantity = 0,
            ReceivedQuantity = 0,
            MaterialMaster = mat,
            MaterialMasterId = mat.Id,
            Positions = new ObservableRangeCollection<MDeliveryLinePosition>(),
            LineNumber = Enumerable.Max(Enumerable.DefaultIfEmpty(Enumerable.Select<MDeliveryLine, int>(Delivery.DeliveryLines, dl => dl.LineNumber))) + 1
          };
          ObservableRangeCollection<MDeliveryLine> deliveryLines = this.Delivery.DeliveryLines;
          if (deliveryLines.Count > 0)
            newLine.Id = Math.Min(0, Enumerable.Min<MDeliveryLine>(deliveryLines, x => x.Id)) - 1;
                    deliveryLines.Add(newLine);
          // AttachToDeliveryLinesPropertyChanged ran earlier, so lines added later need the
          // handler attached here.
          newLine.PropertyChanged += new EventHandler<PropertyChangedEventArgs>(this.OnDeliveryLinePropertyChanged);
          MLApplication.MLInstance.DeliveryManager.Update(Storage.OM.Delivery.fromMDelivery(this.Delivery));
          Logger.info("DeliveryViewModel.OnMaterialMasterSelected Add new delivery line: mat: {0}, qty: {1}", newLine.MaterialMaster.Id, newLine.ReceivedQuantity);
        }
      }
      XApplication.Instance.BackToPreviousMarker("logistics/old/DeliveryView.html");
    }

    public override void AssignMenuCommands(XScreen xcs)
    {
      xcs.AddMenuElement(this.FinishCmd);
      xcs.AddMenuElement(this.AddNewLineCmd);
    }

    /// <summary>
    /// Finds lines by the scanned or typed MaterialKey. With no match a warning is shown; with
    /// several, a chooser screen calls ReceiveDeliveryLine with the picked line; with one, it is
    /// received directly.
    /// </summary>
    public void AddDeliveryLinePosition()
    {
      IEnumerable<MDeliveryLine> source = Enumerable.Where<MDeliveryLine>(Delivery.DeliveryLines, l => l.MaterialMaster.MaterialKey == this.MaterialKey);
      if (source == null || !source.Any<MDeliveryLine>())
      {
        MLApplication.MLInstance.PostponeExecuteInUI(() => MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("DeliveryView_NewLine", "Material not found")), null);
      }
      else
      {
        List<MDeliveryLine> list = source.ToList<MDeliveryLine>();
        if (list.Count > 1)
        {
          XScreen xscreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/ChooseDeliveryLineView.html", new ChooseDeliveryLineViewModel(list, new Action<MDeliveryLine>(this.ReceiveDeliveryLine)));
          XApplication.Instance.BackToPreviousMarker("logistics/old/DeliveryView.html");
          XApplication.Instance.NavigateTo(xscreen, NavigationType.Back);
        }
        else
          this.ReceiveDeliveryLine(list[0]);
      }
    }

    /// <summary>
    /// Quantity must be positive. It replaces the line's ReceivedQuantity rather than adding to it,
    /// and the line's PropertyChanged handler then stores the new value.
    /// </summary>
    private void ReceiveDeliveryLine(MDeliveryLine dl)
    {
      if (this._quantity <= 0)
      {
        MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("DeliveryView_InvalidQuantity", "Invalid value for quantity"), MessageType.Error);
      }
      else
      {
        dl.ReceivedQuantity = this._quantity;
      }
    }

    public void ShowMaterialInfo(int dlId)
    {
      // An unknown line id does nothing.
      MDeliveryLine mdeliveryLine = Enumerable.FirstOrDefault<MDeliveryLine>(Delivery.DeliveryLines, dl => dl.Id == dlId);
      if (mdeliveryLine == null)
        return;
      AdditionalMaterialInfosViewModel xmodel = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(mdeliveryLine.MaterialMaster);
      XScreen xscreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", xmodel);
      XApplication.Instance.BackToPreviousMarker("logistics/old/DeliveryView.html");
      XApplication.Instance.NavigateTo(xscreen, NavigationType.Back);
    }

    /// <summary>
    /// Deletes the line from storage and from DeliveryLinesLog. Removing it from the shown
    /// collection is posted to the UI thread. Returns silently when either the delivery or the line
    /// is not stored.
    /// </summary>
    public void RemoveDeliveryLine(int dlId)
    {
      DeliveryManager deliveryManager = MLApplication.MLInstance.DeliveryManager;
      Storage.OM.Delivery d = deliveryManager.FindDelivery(this.Delivery.Id);
      if (d == null)
        return;
      Storage.OM.DeliveryLine l = Enumerable.SingleOrDefault<Storage.OM.DeliveryLine>(d.DeliveryLines, dl => dl.Id == dlId);
      if (l == null)
        return;
      deliveryManager.DeleteLine(d, l);
      DeliveryLinesLog.RemoveDeliveryLine(this.Delivery.Id, dlId);
      MLApplication.MLInstance.PostponeExecuteInUI(() => this.Delivery.DeliveryLines.RemoveAll(dl => dl.Id == dlId), null);
    }

    private void OnDeliveriesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      ObservableRangeCollection<MDelivery> observableRangeCollection = sender as ObservableRangeCollection<MDelivery>;
      if (observableRangeCollection == null)
        return;
      Enumerable.FirstOrDefault<MDelivery>(observableRangeCollection, d => d.Id == this.Delivery.Id);
    }

    private void AttachToDeliveryLinesPropertyChanged()
    {
      if (this.Delivery.DeliveryLines == null)
        return;
      foreach (MDeliveryLine deliveryLine in (Collection<MDeliveryLine>) this.Delivery.DeliveryLines)
      {
        // Removing before adding keeps one subscription per line, because this runs again whenever
        // DeliveryLines changes.
        deliveryLine.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(this.OnDeliveryLinePropertyChanged);
        deliveryLine.PropertyChanged += new EventHandler<PropertyChangedEventArgs>(this.OnDeliveryLinePropertyChanged);
      }
    }

    private void OnDeliveryPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!e.PropertyName.Equals("DeliveryLines"))
        return;
      this.AttachToDeliveryLinesPropertyChanged();
    }

    private void OnDeliveryLinePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only these four properties trigger persistence. Each such change writes that single line
      // to storage.
      if (!e.PropertyName.Equals("TotalReceivedQuantity") && !e.PropertyName.Equals("ReceivedQuantity") && !e.PropertyName.Equals("ReceivedSN") && !e.PropertyName.Equals("ReasonCode"))
        return;
      if (!(sender is MDeliveryLine mdeliveryLine))
        return;
      MLApplication.MLInstance.DeliveryManager.Update(Storage.OM.DeliveryLine.fromMDeliveryLine(this.Delivery.Id, mdeliveryLine));
    }

    /// <summary>
    /// saveOnly true only writes every line. saveOnly false also books stock or inventory, detaches
    /// the delivery from cached tasks, and deletes it locally. All of this happens inside one
    /// transaction.
    /// </summary>
    protected virtual void HandleDelivery(bool saveOnly)
    {
      if (this.Delivery == null)
        return;
      DB.MLDatabase db = MLApplication.MLInstance.DB;
      try
      {
        db.StartTransaction();
        foreach (MDeliveryLine deliveryLine in (Collection<MDeliveryLine>) this.Delivery.DeliveryLines)
          MLApplication.MLInstance.DeliveryManager.Update(Storage.OM.DeliveryLine.fromMDeliveryLine(this.Delivery.Id, deliveryLine));
        if (!saveOnly)
        {
          // With no van loaded, booking is skipped, but task cleanup and deletion still run.
          if (VanstockStorage.Instance.Vanstock != null)
          {
            // New logistics with the van as destination updates stock records from each line.
            // Every other case books inventory quantities.
            if (MLApplication.MLInstance.MOTModel.NewLogistics && VanstockStorage.Instance.Vanstock.Id == this.Delivery.DestinationId)
            {
              foreach (MDeliveryLine deliveryLine in (Collection<MDeliveryLine>) this.Delivery.DeliveryLines)
              {
                Sql.warehousing.IStock stock = deliveryLine.ToStock();
                StockStorage.Instance.UpdateStock(stock);
              }
            }
            else
            {
              foreach (MDeliveryLine deliveryLine in (Collection<MDeliveryLine>) this.Delivery.DeliveryLines)
              {
                // A line without positions books its total into the van's first bin. Otherwise
                // each position books its own quantity into its own bin.
                if (!Enumerable.Any<MDeliveryLinePosition>(deliveryLine.Positions))
                  InventoryStorage.Instance.UpdateQuantity(deliveryLine.MaterialMasterId, deliveryLine.TotalReceivedQuantity, null, this.BinLocationId, false, null, deliveryLine.ExpectedBatchNr);
                else
                {
                  foreach (MDeliveryLinePosition position in (Collection<MDeliveryLinePosition>) deliveryLine.Positions)
                    InventoryStorage.Instance.UpdateQuantity(deliveryLine.MaterialMasterId, position.Quantity, null, position.BinLocationId, false, null, deliveryLine.ExpectedBatchNr);
                }
              }
            }
          }
          // Cached tasks that list this delivery have it removed, and only those that changed are
          // updated.
          foreach (MOT.Communication.Datatypes.Task.MTask mtask in MLApplication.MLInstance.MOTModel.TaskModel.WhereInCache(x => x.MaterialDeliveries != null && Enumerable.Any<MDelivery>(x.MaterialDeliveries)))
          {
            if (mtask.MaterialDeliveries.RemoveAll(x => x.Id == this.Delivery.Id) > 0)
              MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(mtask, 0L, false);
          }
          try
          {
            MDelivery mdelivery = this.Delivery;
            MLApplication.MLInstance.DeliveryManager.Delete(mdelivery.Id);
            DeliveryLinesLog.RemoveDelivery(mdelivery.Id);
            foreach (MDeliveryLine deliveryLine in (Collection<MDeliveryLine>) mdelivery.DeliveryLines)
              deliveryLine.Positions.Clear();
          }
          catch (Exception ex)
          {
            Logger.error(ex);
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
          }
        }
        db.CommitTransaction();
      }
      catch (Exception ex)
      {
        Logger.error(ex);
        db.RollbackTransaction();
      }
    }

    public ValidationTriggerType ValidationTrigger => ValidationTriggerType.Deactivating;

    public ValidationResult Validate(ValidationTriggerType trigger)
    {
      // Returns Valid without saving when the delivery was already finished (null) or targets the
      // van during a running van inventory count; otherwise it saves.
      return this.Delivery == null || this.Delivery.DestinationId == VanstockManager.Instance.Vanstock?.Id && VanstockManager.Instance.VanInventoryCountStarted() ? new ValidationResult() { ValidationAction = ValidationActionType.Valid } : this.OnSaveDelivery();
    }
  }
}
