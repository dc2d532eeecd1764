/*
 * Wraps one property string as a binding entry; Renderer concatenates Key, the ac.a(32981) piece
 * and the property unchanged. The two constants hold the same text.
 */
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOValue : KOItem
{
    private const string KOValueKey = "value";

    public const string KOInputKey = "value";

    protected override string _getKey()
    {
        return ac.a(32984);
    }

    public KOValue(string property)
    {
        Value = property;
    }

    public override string Renderer()
    {
        return $"{Key}{ac.a(32981)}{Value}";
    }
}
