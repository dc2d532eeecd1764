/*
 * Drives a screen that moves part of one stock item from a source storage location to a
 * destination, changing its stock type when needed. The constructor builds the movement-type list
 * from the source and the loaded van and selects the first entry, which sets the destination or
 * loads candidate locations. The Ok command first checks quantity and destination, then in the
 * background sends a stock-type adjustment and/or a move request and updates local stock records,
 * and finally returns to the van stock page. Cancel returns there without doing anything.
 */
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Helpers;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Model;
using MOT.Sql.warehousing;
using MOT.ViewModel.Vanstock.Old;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using static EvviRel.AppBase.MEventHandler;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Vanstock.New
{
  public class MLVanstockMovementViewModelNew : XViewModel
  {
    public const string StackMark = "logistics/new/StockMovement.html";
    protected IStock _selectedStock;
    protected StorageLocation _sourceStorageLocation;
    /// <summary>
    /// Starts at 1 so the form begins with a quantity that passes the non-positive check in
    /// OnOkPre.
    /// </summary>
    protected int _quantityToMove = 1;
    protected MaterialQualification _qualification;
    ObservableRangeCollection<MLOVEntry> _movementTypes;
    protected string _selectedMovementType;
    string _filter;
    bool _showFilter;
    /// <summary>
    /// Zero means no destination has been chosen, and OnOkPre refuses to continue while it is zero.
    /// Every refresh resets it.
    /// </summary>
    protected int _destinationStorageLocationId;
    ObservableRangeCollection<StorageLocation> _availableStorageLocations = new ObservableRangeCollection<StorageLocation>();
    MMenuCommand miOk = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), (object) null);
    MMenuCommand miCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), (object) null);

    public IStock SelectedStock
    {
      get => this._selectedStock;
      set => this.SetProperty<IStock>(ref this._selectedStock, value, nameof (SelectedStock));
    }

    public StorageLocation SourceStorageLocation
    {
      get => this._sourceStorageLocation;
      set => this.SetProperty<StorageLocation>(ref this._sourceStorageLocation, value, nameof (SourceStorageLocation));
    }

    public int QuantityToMove
    {
      get => this._quantityToMove;
      set => this.SetProperty<int>(ref this._quantityToMove, value, nameof (QuantityToMove));
    }

    public ObservableRangeCollection<MLOVEntry> MovementTypes
    {
      get => this._movementTypes;
      set => this.SetProperty<ObservableRangeCollection<MLOVEntry>>(ref this._movementTypes, value, nameof (MovementTypes));
    }

    public string SelectedMovementType
    {
      get => this._selectedMovementType;
      set
      {
        // The refresh runs on every assignment, even when the value is unchanged, so any
        // destination the user already picked is reset to zero.
        this.SetProperty<string>(ref this._selectedMovementType, value, nameof (SelectedMovementType));
        this.RefreshStorageLocations();
      }
    }

    public string Filter
    {
      get => this._filter;
      set => this.SetProperty<string>(ref this._filter, value, nameof (Filter));
    }

    /// <summary>
    /// Reruns the refresh with the current Filter text and ignores its argument. This also clears
    /// the chosen destination.
    /// </summary>
    public void ProcessFilter(object o = null) => this.RefreshStorageLocations();

    public bool ShowFilter
    {
      get => this._showFilter;
      set => this.SetProperty<bool>(ref this._showFilter, value, nameof (ShowFilter));
    }

    public ObservableRangeCollection<StorageLocation> AvailableStorageLocations
    {
      get => this._availableStorageLocations;
      set => this.SetProperty<ObservableRangeCollection<StorageLocation>>(ref this._availableStorageLocations, value, nameof (AvailableStorageLocations));
    }

    public MLVanstockMovementViewModelNew(
      StorageLocation sourceStorageLocation,
      IStock selectedStock,
      MaterialQualification qualification)
    {
      this._sourceStorageLocation = sourceStorageLocation;
      this._selectedStock = selectedStock;
      this._qualification = qualification;
      // InitMovementTypes is virtual and called from the constructor, so an override runs before
      // the derived constructor body. It must return at least one entry, because First throws on
      // an empty list.
      this._movementTypes = this.InitMovementTypes(this._sourceStorageLocation, this._selectedStock, this._qualification);
      // Assigned through the property rather than the field so that RefreshStorageLocations runs
      // and sets up the destination.
      this.SelectedMovementType = this._movementTypes.First<MLOVEntry>().Code;
      // Attaches the confirmation text and the pre, background and post handlers to the Ok
      // command.
      this.miOk.Set(MApplication.Translate("VanstockMovement_ConfirmMovementMsg", "Are you sure moving material?"), new MEventHandler.EventDelegatePre(this.OnOkPre), new MEventHandler.EventDelegateBack(this.OnOkBackground), new MEventHandler.EventDelegatePost(this.OnOkPost));
      this.miCancel.OnEvent.OnEventPre = new MEventHandler.EventDelegatePre(this.OnCancelPre);
    }

    protected virtual ObservableRangeCollection<MLOVEntry> InitMovementTypes(
      StorageLocation sourceStorageLocation,
      IStock selectedStock,
      MaterialQualification qualification)
    {
      ObservableRangeCollection<MLOVEntry> movementTypes = new ObservableRangeCollection<MLOVEntry>();
      // The first letter of each code chooses the branch in RefreshStorageLocations. A source that
      // is the loaded van offers C (other vans) and W. Any other source with a van loaded offers
      // only V (own van). With no van loaded, only W is offered. The whole code later feeds
      // GetDestinationStockType.
      if (VanstockManager.Instance.Vanstock != null && sourceStorageLocation.Id == VanstockManager.Instance.Vanstock.Id)
      {
        movementTypes.Add(new MLOVEntry()
        {
          Code = "C#-#-",
          Text = MApplication.Translate("MoveToVan", "Van")
        });
        movementTypes.Add(new MLOVEntry()
        {
          Code = "W#-#-",
          Text = MApplication.Translate("MoveToWarehouse", "Warehouse")
        });
      }
      else if (VanstockManager.Instance.Vanstock != null)
      {
        movementTypes.Add(new MLOVEntry()
        {
          Code = "V#-#-",
          Text = MApplication.Translate("MoveToMyVan", "Van")
        });
      }
      else
      {
        movementTypes.Add(new MLOVEntry()
        {
          Code = "W#-#-",
          Text = MApplication.Translate("MoveToWarehouse", "Warehouse")
        });
      }
      return movementTypes;
    }

    protected virtual void RefreshStorageLocations()
    {
      // The value is null until the constructor assigns the first movement type.
      if (this._selectedMovementType == null)
        return;
      this._destinationStorageLocationId = 0;
      // Only the first character is examined, so an empty code would throw an index exception
      // here.
      switch (this._selectedMovementType[0])
      {
        // Uses the source itself as the destination. OnOkBackground then skips the move and can
        // only change the stock type. InitMovementTypes never produces this code.
        case 'A':
          this.AvailableStorageLocations.Clear();
          this._destinationStorageLocationId = this._sourceStorageLocation.Id;
          this.ShowFilter = false;
          break;
        case 'C':
          // The first delegate loads the vans and the second applies the result. A null or empty
          // result clears the list. The destination stays zero until the view calls
          // SetSelectedStorageLocationId.
          MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler((ev, result) => EventResult.OK(this.GetVanStocks()), (ev, result) =>
          {
              if (!(result.ResultValue is IEnumerable<MOT.Storage.OM.Vanstock> resultValue) || !resultValue.Any<MOT.Storage.OM.Vanstock>())
              {
                  this.AvailableStorageLocations.Clear();
              }
              else
              {
                  this.AvailableStorageLocations.ReplaceRange(resultValue);
              }
          }), null);
          this.ShowFilter = true;
          break;
        case 'V':
          this.AvailableStorageLocations.Clear();
          // Needs a loaded van, which InitMovementTypes ensures whenever it offers V.
          this._destinationStorageLocationId = VanstockManager.Instance.Vanstock.Id;
          this.ShowFilter = false;
          break;
        case 'W':
          MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler((ev, result) => EventResult.OK(this.GetStorageLocation()), (ev, result) =>
          {
              IEnumerable<StorageLocation> resultValue = result.ResultValue as IEnumerable<StorageLocation>;
              // The result is passed to the filter hook without a null check.
              this.AvailableStorageLocations.ReplaceRange(this.FilterStorageLocations(resultValue));
          }), null);
          this.ShowFilter = true;
          break;
        default:
          // Any other first letter is rejected.
          throw new IllegalStateException("Undefined Movement Type: " + this._selectedMovementType);
      }
    }

    protected virtual ObservableRangeCollection<StorageLocation> GetStorageLocation() => MLApplication.MLInstance.LogisticsManager.GetStorageLocations(this._filter, false);

    /// <summary>
    /// Turns cached van records into Vanstock objects and uses the licence plate as the description
    /// shown in the list.
    /// </summary>
    protected virtual IEnumerable<MOT.Storage.OM.Vanstock> GetVanStocks() => VanstockCacheStorage.Vanstocks(this._filter).Select<VanstockCache, MOT.Storage.OM.Vanstock>(vs => new MOT.Storage.OM.Vanstock()
    {
        Id = vs.Id,
        ExternalId = vs.ExternalId,
        Description = vs.LicensePlateNr,
        PvbNumber = vs.PvbNumber,
        LicensePlateNr = vs.LicensePlateNr,
        Name1 = vs.Name1,
        AttachedResourceName = vs.AttachedResourceName
    });

    /// <summary>
    /// A pass-through hook that subclasses can override to narrow the warehouse list.
    /// </summary>
    protected virtual IEnumerable<StorageLocation> FilterStorageLocations(
      IEnumerable<StorageLocation> sls)
    {
      return sls;
    }

    /// <summary>
    /// Sets the destination the user picked from AvailableStorageLocations. A nonzero id lets
    /// OnOkPre pass.
    /// </summary>
    public virtual void SetSelectedStorageLocationId(int id)
    {
      this._destinationStorageLocationId = id;
    }

    private EventResult OnCancelPre(MEvent ev)
    {
      XApplication.Instance.BackToPreviousMarker("/logistics/new/VanStock.html");
      // Returning Canceled stops the remaining phases of the cancel command.
      return EventResult.Canceled();
    }

    private EventResult OnOkPre(MEvent ev)
    {
      // The checks run in order: too much, then non-positive, then no destination. With 5
      // available, moving 7 shows the first warning, moving 0 shows the second, and moving 3 with
      // no destination shows the third.
      if (this.QuantityToMove > this.SelectedStock.Quantity)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("VanstockMovement_QuantityNotAvailable", "Quantity to be moved is greater than available quantity"));
        return EventResult.Canceled();
      }
      if (this.QuantityToMove <= 0)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("VanstockMovement_QuantityNull", "Please select quantity to be moved"));
        return EventResult.Canceled();
      }
      if (this._destinationStorageLocationId != 0)
        return EventResult.OK(null);
      MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("VanstockMovement_SelectDestinationLocation", "Please select a destination storage loaction."));
      return EventResult.Canceled();
    }

    /// <summary>
    /// Builds the destination stock type from the whole movement-type code.
    /// </summary>
    protected virtual IStockType GetDestinationStockType() => new MaterialQualification(this.SelectedMovementType).ToStockType();

    protected virtual EventResult OnOkBackground(MEvent ev, EventResult param)
    {
      IStockType destinationStockType = this.GetDestinationStockType();
      // If the stock type differs, an adjustment at the source location converts the moved
      // quantity. It keeps the same serial number, uses a fixed reason code, and is sent before
      // any move request.
      if (!this.SelectedStock.StockType.Equals(destinationStockType))
      {
        MStockAdjustmentRequest changeRequest = new MStockAdjustmentRequest()
        {
          StorageLocationId = this._sourceStorageLocation.Id,
          MaterialMasterId = SelectedStock.MaterialMaster.Id,
          Quantity = QuantityToMove,
          SourceSerialNumber = SelectedStock.SerialNumber,
          DestinationSerialNumber = SelectedStock.SerialNumber,
          ReasonCode = "9999",
          ReasonText = "Stocktype Adjustment",
          SourceStockType = MStockType.CopyFrom(SelectedStock.StockType),
          DestinationStockType = destinationStockType
        };
        MLApplication.MLInstance.MonoService.StockAdjustment<StockAdjustmentViewModel.AsyncResponceHandler>(new StockAdjustmentViewModel.AsyncResponceHandler(), changeRequest);
      }
      // A move is only requested when the destination differs from the source, so a same-location
      // movement sends just the adjustment.
      if (this.SourceStorageLocation.Id != this._destinationStorageLocationId)
      {
        VanstockMovementResultHandler<MMovementRes> resultHandler = this.createResultHandler();
        // The move carries the destination stock type, so the material arrives already converted.
        MLApplication.MLInstance.MonoService.MoveMaterial<VanstockMovementResultHandler<MMovementRes>>(resultHandler, SelectedStock.MaterialMaster.Id, SelectedStock.SerialNumber, QuantityToMove, this._sourceStorageLocation.Id, this._destinationStorageLocationId, MStockType.CopyFrom(destinationStockType));
      }
      // The local quantity is reduced right away, without waiting for the request handlers.
      this.SelectedStock.Quantity -= this.QuantityToMove;
      // The source record is saved locally only when the source is the technician's own van. A
      // missing van (a null id) never matches, not even a location whose id is 0.
      if (this.SourceStorageLocation.Id == VanstockManager.Instance?.Vanstock?.Id)
        StockStorage.Instance.UpdateStock(SelectedStock);
      // Adds the moved quantity to a local record only when the destination is the own van and the
      // material is not stock-only. Example from a warehouse with 10 available, moving 3: the
      // source object drops to 7 and is not saved. If no van record of that type exists, the same
      // object becomes quantity 3 with the destination type and is saved.
      if (this._destinationStorageLocationId == VanstockManager.Instance?.Vanstock?.Id && !this.SelectedStock.MaterialMaster.StockOnly)
      {
        IStock stock = StockStorage.Instance.FindStock(this.SelectedStock.MaterialMaster.Id, this.SelectedStock.SerialNumber, destinationStockType, null);
        if (stock != null)
        {
          stock.Quantity += this.QuantityToMove;
        }
        else
        {
          // This reuses and changes the source object itself, not a copy.
          stock = this.SelectedStock;
          stock.StockType = destinationStockType;
          stock.Quantity = this.QuantityToMove;
        }
        StockStorage.Instance.UpdateStock(stock);
      }
      return EventResult.OK(null);
    }

    /// <summary>
    /// A factory hook so that subclasses can supply their own move-result handler.
    /// </summary>
    protected virtual VanstockMovementResultHandler<MMovementRes> createResultHandler() => new VanstockMovementResultHandler<MMovementRes>();

    /// <summary>
    /// Runs after the background work and returns to the van stock page.
    /// </summary>
    protected virtual void OnOkPost(MEvent ev, EventResult param) => XApplication.Instance.BackToPreviousMarker("/logistics/new/VanStock.html");

    /// <summary>
    /// Ok is added before Cancel.
    /// </summary>
    public override void AssignMenuCommands(XScreen xcs)
    {
      xcs.AddMenuElement(this.miOk);
      xcs.AddMenuElement(this.miCancel);
    }
  }
}
