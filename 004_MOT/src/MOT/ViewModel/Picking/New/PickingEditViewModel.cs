/*
 * Lets the user edit how much of one demand line was picked. On creation it records the line's
 * picked quantity as it came in, and when that is zero it pre-fills the outstanding amount.
 * PickingLine pairs a demand line with a picked count and raises change notifications for both
 * through SetProperty.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using static EvviRel.AppBase.MEventHandler;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Storage;

namespace MOT.ViewModel.Picking.New;

public class PickingEditViewModel : XViewModel
{
    /// <summary>
    /// The picked quantity as passed in, kept before any pre-filling. For an untouched line it is 0
    /// even though PickedQuantity then shows the outstanding amount.
    /// </summary>
    protected int InitialQuantity;

    public PickingEditViewModel(PickingLine line)
    {
        _pickingLine = line;

        InitialQuantity = line.PickedQuantity;
        // Only an unpicked line is pre-filled, with ordered minus delivered: Quantity 10 and
        // DeliveredQuantity 4 give 6. A line that already has a count keeps it.
        if (_pickingLine.PickedQuantity == 0)
        {
            _pickingLine.PickedQuantity = _pickingLine.DemandLine.Quantity - _pickingLine.DemandLine.DeliveredQuantity;
        }
    }

    private PickingLine _pickingLine;
    public PickingLine PickingLine
    {
        get { return _pickingLine; }
        set { SetProperty(ref _pickingLine, value); }
    }

    public override void AssignMenuCommands(XScreen xcs)
    {
    }
}

public class PickingLine : BindableBase
{
    private MOT.Communication.Datatypes.Warehousing.Delivery.IMaterialDemandLine _demandLine;
    private int _pickedQuantity;

    public MOT.Communication.Datatypes.Warehousing.Delivery.IMaterialDemandLine DemandLine
    {
        get => _demandLine;
        set => SetProperty(ref _demandLine, value);
    }

    public int PickedQuantity
    {
        get => _pickedQuantity;
        set => SetProperty(ref _pickedQuantity, value);
    }
}
