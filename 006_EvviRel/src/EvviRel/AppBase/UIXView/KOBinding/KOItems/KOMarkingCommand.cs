/*
 * Renders two entries from one property, the command itself and a disable member built from its
 * name.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

using global::AppBase.UIXView.KOBinding.KOItems;

public class KOMarkingCommand : KOItem, IClickableBind
{
    public KOMarkingCommand(string property)
    {
        Value = property;
    }

    protected override string _getKey()
    {
        return "command";
    }

    public override string Renderer()
    {
        // For "save" the output is "command___():save,disable___():__save_disable".
        return $"{Key}___():{Value},disable___():__{Value}_disable";
    }
}
