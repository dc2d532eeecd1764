/*
 * Wraps one property string as a binding entry; Renderer concatenates Key, the ac.a(33637) piece
 * and that property unchanged, with no null check.
 */
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOWith : KOItem
{
    public KOWith(string property)
    {
        Value = property;
    }

    protected override string _getKey()
    {
        return ac.a(33730);
    }

    public override string Renderer()
    {
        return $"{Key}{ac.a(33637)}{Value}";
    }
}
