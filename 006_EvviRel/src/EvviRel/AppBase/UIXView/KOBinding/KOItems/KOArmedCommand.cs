/*
 * Renders one binding fragment as Key:Value, where Value is the property text passed to the
 * constructor.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOArmedCommand : KOItem
{
    public KOArmedCommand(string property)
    {
        Value = property;
    }

    protected override string _getKey() => KOConstants.KOArmedCommand;

    public override string Renderer() => $"{Key}:{Value}";
}
