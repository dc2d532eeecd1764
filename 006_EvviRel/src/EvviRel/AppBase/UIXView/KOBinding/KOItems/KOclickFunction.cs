/*
 * Renders a func binding entry as key:value, placing the stored expression after the colon without
 * quoting or wrapping.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems
{
    public class KOclickFunction : KOItem
    {
        public KOclickFunction(string property)
        {
            this.Value = property;
        }
        protected override string? _getKey()
        {
            return "func";
        }

        public override string? Renderer()
        {
            return $"{Key}:{Value}";
        }
    }
}
