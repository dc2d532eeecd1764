/*
 * Wraps one property string as a binding entry; Renderer concatenates Key, the ac.a(36676) piece
 * and that property unchanged, with no null check.
 */
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOTextInput : KOItem
{
    public const string KOTextInputKey = "textInput";

    protected override string _getKey()
    {
        return ac.a(36804);
    }

    public KOTextInput(string property)
    {
        Value = property;
    }

    public override string Renderer()
    {
        return $"{Key}{ac.a(36676)}{Value}";
    }
}
