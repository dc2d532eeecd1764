/*
 * Renders a foreach binding: property "rows" becomes "foreach:rows".
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOForeach : KOItem
{
    public KOForeach(string property)
    {
        Value = property;
    }

    protected override string _getKey()
    {
        return "foreach";
    }

    public override string Renderer()
    {
        return $"{Key}:{Value}";
    }
}
