/*
 * Renders a copyText binding whose value is an async arrow function returning the stored
 * expression, so evaluation waits until it is called.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOCopyText : KOItem
{
    const string key = "copyText";

    protected override string? _getKey()
    {
        return key;
    }

    public KOCopyText(string property)
    {
        this.Value = property;
    }

    public override string? Renderer()
    {
        return $"{Key}:(async () => {Value})";
    }
}
