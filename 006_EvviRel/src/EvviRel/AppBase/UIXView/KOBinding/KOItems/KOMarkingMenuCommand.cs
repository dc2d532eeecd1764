/*
 * Wraps one property string as a binding entry; Renderer concatenates Key, the ac.a(37818) piece
 * and that property unchanged, with no null check.
 */
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOMarkingMenuCommand : KOItem
{
    public KOMarkingMenuCommand(string property)
    {
        Value = property;
    }

    protected override string _getKey()
    {
        return ac.a(37424);
    }

    public override string Renderer()
    {
        return $"{Key}{ac.a(37818)}{Value}";
    }
}
