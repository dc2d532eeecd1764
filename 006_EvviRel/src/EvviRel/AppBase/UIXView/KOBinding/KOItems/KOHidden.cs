/*
 * Renders the "visible" key with a negated expression, so property "busy" becomes "visible:!busy".
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOHidden : KOItem
{
    const string DESCRIPTOR = "hidden";
    protected override string _getKey()
    {
        return "visible";
    }

    public KOHidden(string property)
    {
        Value = property;
    }

    public override string Renderer()
    {
        return $"{Key}:!{Value}";
    }
}
