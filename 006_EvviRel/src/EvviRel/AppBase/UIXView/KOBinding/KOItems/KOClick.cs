/*
 * Renders a click binding entry as key:value, inserting the stored handler expression unquoted;
 * the class also implements IClickableBind.
 */
using AppBase.UIXView.KOBinding.KOItems;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOClick : KOItem, IClickableBind
{
    public KOClick(string property)
    {
        this.Value = property;
    }
    protected override string? _getKey()
    {
        return "click";
    }

    public override string? Renderer()
    {
        return $"{Key}:{Value}";
    }
}
