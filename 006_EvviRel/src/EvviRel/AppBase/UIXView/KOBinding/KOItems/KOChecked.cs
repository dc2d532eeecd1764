/*
 * Stores the given property as Value and renders Key:Value, with the key taken from a literal
 * string rather than a KOConstants entry.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOChecked : KOItem
{
    private const string CheckedKey = "checked";

    protected override string _getKey() => "checked";

    public KOChecked(string property)
    {
        Value = property;
    }

    public override string Renderer() => $"{Key}:{Value}";
}
