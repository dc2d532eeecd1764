/*
 * Renders the stored property expression as a checkedValue binding entry, written as key:value
 * with no space or quoting.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;
public class KOCheckedValue : KOItem
{
    const string key = "checkedValue";

    protected override string? _getKey()
    {
        return key;
    }

    public KOCheckedValue(string property)
    {
        this.Value = property;
    }

    public override string? Renderer()
    {
        return $"{Key}:{Value}";
    }
}
