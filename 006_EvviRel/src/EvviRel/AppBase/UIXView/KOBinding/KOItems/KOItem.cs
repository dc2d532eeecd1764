/*
 * Base for binding fragments: subclasses supply the key and the rendered text, and ToString
 * returns that text.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public abstract class KOItem
{
    protected abstract string _getKey();
    public abstract string Renderer();
    public string Key => _getKey();

    public object Value { get; set; }

    public override string ToString()
    {
        return Renderer();
    }
}
