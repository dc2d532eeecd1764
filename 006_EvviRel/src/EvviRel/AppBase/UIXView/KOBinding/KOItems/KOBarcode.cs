/*
 * Renders an object fragment in which the value entry is always written. The elementid and mode
 * entries are appended only when their strings are non-empty. For example, value v with mode m
 * gives Key: { value: v, mode: m }.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

internal class KOBarcode : KOItem
{
    public string StateContentProperty { get; set; }
    public string Mode { get; set; }

    public const string KOBarcodeKey = "barcode";

    protected override string _getKey() => KOConstants.KOBarcode;

    /// <summary>
    /// Either optional argument may be null or empty, and then its entry is left out of the
    /// rendered object.
    /// </summary>
    public KOBarcode(string property, string? stateContentProperty, string? mode)
    {
        Value = property;
        StateContentProperty = stateContentProperty;
        Mode = mode;
    }
    public override string Renderer()
    {
        string str = "";
        str += $"value: {Value}";
        if (!string.IsNullOrEmpty(StateContentProperty)){
            str += ", elementid:" + StateContentProperty;
        }
        if (!string.IsNullOrEmpty(Mode)){
            str += ", mode:" + Mode;
        }
        return Key + ": { " + str + " }";
    }

}
