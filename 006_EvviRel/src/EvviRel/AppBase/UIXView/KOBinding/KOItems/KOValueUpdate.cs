/*
 * Stores an update type as Value, input when none is given. Renderer writes Key, then ac.a(32866),
 * that value and ac.a(32882) in order.
 */
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

internal class KOValueUpdate : KOItem
{
    public KOValueUpdate(KOValueUpdateType updateType = KOValueUpdateType.input)
    {
        this.Value = updateType;
    }

    public override string Renderer()
    {
        return $"{Key}" +
               $"{ac.a(32866)}{this.Value}" +
               $"{ac.a(32882)}";
    }

    protected override string _getKey()
    {
        return ac.a(33142);
    }
}
