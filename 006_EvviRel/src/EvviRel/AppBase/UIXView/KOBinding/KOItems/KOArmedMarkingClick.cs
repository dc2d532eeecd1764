/*
 * Stores the given property text as Value and renders it unquoted as Key:Value, with no spacing.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOArmedMarkingClick : KOItem
{
    public KOArmedMarkingClick(string property)
    {
        Value = property;
    }

    protected override string _getKey() => KOConstants.KOArmedMarkingClick;

    public override string Renderer() => $"{Key}:{Value}";
}
