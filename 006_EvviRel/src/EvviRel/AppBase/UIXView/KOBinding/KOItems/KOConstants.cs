namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

/// <summary>
/// Knockout binding names of the binding items that take their key from here.
/// </summary>
public static class KOConstants
{
    public const string KOAttr = KOItems.KOAttr.KOAttrKey;
    public const string KOBarcode = KOItems.KOBarcode.KOBarcodeKey;
    public const string KOBindmode = KOItems.KOBindmode.BindModeKey;
    public const string KOArmedCommand = "armedCommand";
    public const string KOArmedMarkingClick = "armedMarkingClick";
}
