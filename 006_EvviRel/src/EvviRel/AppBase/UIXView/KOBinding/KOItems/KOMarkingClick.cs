/*
 * Wraps the property in an inline click handler that calls the "__"-prefixed function and then
 * stops the default action.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

using global::AppBase.UIXView.KOBinding.KOItems;

public class KOMarkingClick : KOItem, IClickableBind
{
    public KOMarkingClick(string property)
    {
        Value = property;
    }

    protected override string _getKey()
    {
        return "click";
    }

    public override string Renderer()
    {
        // The doubled braces produce single braces, so "save" yields "click:(function(event){
        // __save(event); event.preventDefault(); })".
        return $"{Key}:(function(event){{ __{Value}(event); event.preventDefault(); }})";
    }
}
