/*
 * Renders a disable binding as key:value with the stored expression unquoted; DisableClass is a
 * public class name not used within this class.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KODisable : KOItem
{
    public const string KODisableKey = "disable";

    public static readonly string DisableClass = "koDisable";

    protected override string? _getKey()
    {
        return KODisableKey;
    }

    public KODisable(string property)
    {
        this.Value = property;
    }

    public override string? Renderer()
    {
        return $"{Key}:{Value}";
    }
}
