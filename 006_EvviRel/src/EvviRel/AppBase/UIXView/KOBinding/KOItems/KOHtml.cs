/*
 * Renders under the key "innerHTML", not "html": property "body" becomes "innerHTML:body".
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOHtml : KOItem
{
    const string DESCRIPTOR = "html";
    protected override string _getKey()
    {
        return "innerHTML";
    }

    public KOHtml(string property)
    {
        Value = property;
    }

    public override string Renderer()
    {
        return $"{Key}:{Value}";
    }
}
