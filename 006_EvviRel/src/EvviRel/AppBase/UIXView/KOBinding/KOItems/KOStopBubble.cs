/*
 * Renders a flag binding whose Value is fixed by the constructor's bool: true, the default, picks
 * ac.a(35385), and false picks ac.a(35451). Renderer puts Key and ac.a(35656) before it.
 */
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOStopBubble : KOItem
{
    private const string KOStopBubbleKey = "stopBubble";

    protected override string _getKey()
    {
        return ac.a(35482);
    }

    public KOStopBubble(bool value = true)
    {
        Value = value ? ac.a(35385) : ac.a(35451);
    }

    public override string Renderer()
    {
        return $"{Key}{ac.a(35656)}{Value}";
    }
}
