/*
 * Lets the user pick a destination for a move, either another van stock or a warehouse storage
 * location, and reports the choice through a callback. The constructor stores the direction and
 * restriction options. It then builds the movement-type list, which also derives the stock
 * restriction and any missing direction from the stock types. Finally it selects the first type,
 * which triggers an immediate load. RefreshStorageLocations fills AvailableStorageLocations
 * through platform events, either when the type changes or when ProcessFilter is called.
 * SetSelectedStorageLocationId looks the chosen id up in that list, hands the match to the
 * callback and, by default, returns to the previous screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Storage.OM;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage;
using MOT.Communication.Datatypes;
using MOT.Model;

namespace MOT.ViewModel.Vanstock.New
{
using StorageLocation = MOT.Storage.OM.StorageLocation;
using Vanstock = MOT.Storage.OM.Vanstock;

public class MLSearchStorageLocation : XViewModel
{
    public const String StackMark = "logistics/new/StorageLocationChooser.html";

    /// <summary>
    /// Receives the chosen location, and receives null when the id has no entry in
    /// AvailableStorageLocations.
    /// </summary>
    private Action<StorageLocation> StorageLocationSelected;

    private ObservableRangeCollection<MLOVEntry> _movementTypes;
    protected string _selectedMovementType;
    private ObservableRangeCollection<StorageLocation> _availableStorageLocations = new();
    private string _filter;
    /// <summary>
    /// Id of the chosen destination; every refresh resets it to 0, so a pick only counts for the
    /// list it came from.
    /// </summary>
    protected int _destinationStorageLocationId;
    private bool _autoClose;
    private string slDirection;
    private int? boId;
    private bool useStockRestriction;
    private string vanStockDirection;
    /// <summary>
    /// Restriction string handed to both queries; InitMovementTypes overwrites it and sets it to
    /// null unless useStockRestriction is on.
    /// </summary>
    private string stockRestriction = "";

    /// <summary>
    /// The fields are assigned before InitMovementTypes runs because that method reads
    /// useStockRestriction, slDirection and vanStockDirection.
    /// </summary>
    public MLSearchStorageLocation(List<IStockType> stockTypes, Action<StorageLocation> StorageLocationSelected,
        string storageLocationDirection, string vanStockDirection, bool autoClose = true, int? boId = null,
        bool useStockRestriction = false)
    {
        this.boId = boId;
        this.slDirection = storageLocationDirection;
        this.vanStockDirection = vanStockDirection;
        this._autoClose = autoClose;
        this.useStockRestriction = useStockRestriction;
        _movementTypes = InitMovementTypes(stockTypes);

        // Setting the property, not the field, runs RefreshStorageLocations at once. With the base
        // list the first entry is the 'C' code, so the van stock list loads first. The callback is
        // assigned after this, but the refresh does not use it.
        SelectedMovementType = _movementTypes.First().Code;
        this.StorageLocationSelected = StorageLocationSelected;
    }

    /// <summary>
    /// Besides building the two base entries, this computes stockRestriction and fills a null
    /// direction; an override that does not call the base leaves those unset.
    /// </summary>
    protected virtual ObservableRangeCollection<MLOVEntry> InitMovementTypes(List<IStockType> stockTypes)
    {
        var list = new ObservableRangeCollection<MLOVEntry>
        {
            new()
            {
                // RefreshStorageLocations only looks at the first character of a code to choose
                // its query.
                Code = "C#-#-",
                Text = MApplication.Translate("MLSearchStorageLocation.MoveToVan", "Other Van")
            },
            new()
            {
                Code = "W#-#-",
                Text = MApplication.Translate("MLSearchStorageLocation.MoveToWarehouse", "Warehouse")
            }
        };

        // Example: types that are both defective and not defective set both flags, so the
        // restriction stays "(0)". Only defective types give "(0,10)" and only non-defective ones
        // give "(0,20)". An empty list also leaves "(0)".
        var hasDefective = stockTypes.FirstOrDefault(s => s.Defective) != null;
        var hasNotDefective = stockTypes.FirstOrDefault(s => s.Defective == false) != null;
        
        if (useStockRestriction)
        {
            this.stockRestriction = "(0)";
            if (hasDefective && !hasNotDefective)
            {
                this.stockRestriction = "(0,10)";
            } 
            else if (!hasDefective && hasNotDefective)
            {
                this.stockRestriction = "(0,20)";
            }
        }
        else
        {
            this.stockRestriction = null;
        }

        // Only a direction passed as null is derived; a direction the caller supplies is kept as
        // is.
        if (slDirection == null)
        {
            this.slDirection = computeDirection(stockTypes);
        }

        if (vanStockDirection == null)
        {
            this.vanStockDirection = computeDirection(stockTypes);
        }
        return list;
    }

    /// <summary>
    /// Maps the Returned flags to a direction string. If all types are returned the result is
    /// "(0,20)", if none are it is "(0,10)", and a mix or an empty list gives "(0)".
    /// </summary>
    private string computeDirection(List<IStockType> stockTypes)
    {
        var hasReturn = stockTypes.FirstOrDefault(s => s.Returned) != null;
        var hasNotReturned = stockTypes.FirstOrDefault(s => !s.Returned) != null;

        string res = "(0)";
        if (hasReturn && !hasNotReturned)
        {
            res = "(0,20)";
        } 
        else if (!hasReturn && hasNotReturned)
        {
            res = "(0,10)";
        }
        return res;
    }


    /// <summary>
    /// Dispatches on the first character of the selected code; 'V' and 'A' are handled here even
    /// though the base list only offers 'C' and 'W'.
    /// </summary>
    protected virtual void RefreshStorageLocations()
    {
        if (_selectedMovementType == null)
        {
            return;
        }

        // Cleared before every branch, so only the 'V' branch leaves a non-zero id behind.
        _destinationStorageLocationId = 0;
        switch (_selectedMovementType[0])
        {
            case 'C': // => vanstock
                // The back delegate runs the cache query and wraps it in an EventResult, and the
                // post delegate then updates the bound collection from that result. Each record is
                // copied into a new Vanstock, with the licence plate reused as Description.
                MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                        new MEventHandler.EventDelegateBack((MEvent ev, EventResult result) => EventResult.OK(VanstockCacheStorage
                            .Vanstocks(_filter, true, true, true, vanStockDirection, stockRestriction)
                            .Select(vs => new Vanstock()
                            {
                                Id = vs.Id,
                                ExternalId = vs.ExternalId,
                                Description = vs.LicensePlateNr,
                                PvbNumber = vs.PvbNumber,
                                LicensePlateNr = vs.LicensePlateNr,
                                Name1 = vs.Name1,
                                AttachedResourceName = vs.AttachedResourceName,
                            }))),
                        new MEventHandler.EventDelegatePost(delegate(MEvent ev, EventResult result)
                        {
                            var vanstocks = result.ResultValue as IEnumerable<Vanstock>;
                            // A missing or empty result clears the list instead of calling
                            // ReplaceRange.
                            if (vanstocks == null || !vanstocks.Any())
                            {
                                AvailableStorageLocations.Clear();
                                return;
                            }

                            AvailableStorageLocations.ReplaceRange(vanstocks);
                        })
                    ), null
                );
                break;

            case 'W': // => storagelocation
                // The query receives boId, slDirection and the restriction along with the filter
                // text.
                MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                        new MEventHandler.EventDelegateBack((MEvent ev, EventResult result) => EventResult.OK(MLApplication.MLInstance.LogisticsManager
                            .GetStorageLocationsByDirectionAndRestriction(_filter, boId, slDirection, stockRestriction))),
                        new MEventHandler.EventDelegatePost(delegate(MEvent ev, EventResult result)
                        {
                            AvailableStorageLocations.ReplaceRange(result.ResultValue as IEnumerable<StorageLocation>);
                        })
                    ), null
                );

                break;

            case 'V': // => actual vanstock
                AvailableStorageLocations.Clear();
                // The destination is the current van stock itself, so no list is shown.
                _destinationStorageLocationId = VanstockManager.Instance.Vanstock.Id;
                break;
            
            case 'A': // => nothing
                AvailableStorageLocations.Clear();
                break;

            default:
                // Any other leading character throws.
                throw new IllegalStateException("Undefined Movement Type: " + _selectedMovementType);
        }
    }

    public ObservableRangeCollection<MLOVEntry> MovementTypes
    {
        get { return _movementTypes; }
        set { SetProperty(ref _movementTypes, value); }
    }

    public string SelectedMovementType
    {
        get { return _selectedMovementType; }
        // Each assignment reloads the list, even when the value is unchanged, because the refresh
        // is called unconditionally.
        set
        {
            SetProperty(ref _selectedMovementType, value);
            RefreshStorageLocations();
        }
    }

    public string Filter
    {
        get { return _filter; }
        // Setting the filter does not reload the list; ProcessFilter must be called to apply it.
        set { SetProperty(ref _filter, value); }
    }
    
    public void ProcessFilter(object o = null)
    {
        RefreshStorageLocations();
    }

    public ObservableRangeCollection<StorageLocation> AvailableStorageLocations
    {
        get { return _availableStorageLocations; }
        set { SetProperty(ref _availableStorageLocations, value); }
    }

    /// <summary>
    /// An id of zero or below shows the quantity warning and returns without calling the callback
    /// or closing the screen.
    /// </summary>
    public void SetSelectedStorageLocationId(int id)
    {
        _destinationStorageLocationId = id;

        if (_destinationStorageLocationId <= 0)
        {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                MApplication.Translate("VanstockMovement_QuantityNotAvailable",
                    "Quantity to be moved is greater than available quantity"), MessageType.Warn);
            return;
        }

        // The id is resolved against the current list, and if no entry matches, the callback gets
        // null.
        StorageLocationSelected?.Invoke(AvailableStorageLocations?.FirstOrDefault(s=>s.Id == _destinationStorageLocationId));
        if (_autoClose)
        {
            XApplication.Instance.BackToPreviousScreen();
        }
    }

    /// <summary>
    /// No menu entries are added for this screen.
    /// </summary>
    public override void AssignMenuCommands(XScreen xcs)
    {
    }
}
}
