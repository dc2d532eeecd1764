/*
 * Wraps one property string as a binding entry; Renderer concatenates Key, the ac.a(33442) piece
 * and that property unchanged, with no null check.
 */
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOVisible : KOItem
{
    private const string KOVisibleKey = "visible";

    protected override string _getKey()
    {
        return ac.a(33025);
    }

    public KOVisible(string property)
    {
        Value = property;
    }

    public override string Renderer()
    {
        return $"{Key}{ac.a(33442)}{Value}";
    }
}
