/*
 * Renders a command binding: when either the pre or the post hook is set, the command becomes an
 * object holding an execute member plus each hook present, otherwise just the bare expression.
 */
using AppBase.UIXView.KOBinding.KOItems;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems
{
    public class KOCommand : KOItem, IClickableBind
    {
        public string? OnMenuCommandClickedPre { get; set; }
        public string? OnMenuCommandClickedPost { get; set; }

        public KOCommand(string property)
        {
            this.Value = property;
        }
        protected override string? _getKey()
        {
            return "command";
        }

        public override string? Renderer()
        {
            string exp;

            // An empty string counts as unset, so setting a hook to "" keeps the plain key: value
            // form.
            if (!string.IsNullOrEmpty(OnMenuCommandClickedPost)
                 || !string.IsNullOrEmpty(OnMenuCommandClickedPre))
            {

                exp = $"{Key}: {{ 'execute': {Value}";
                if (!string.IsNullOrEmpty(OnMenuCommandClickedPre))
                    exp += $", OnMenuCommandClickedPre : {OnMenuCommandClickedPre}";

                if (!string.IsNullOrEmpty(OnMenuCommandClickedPost))
                    exp += $", OnMenuCommandClickedPost : {OnMenuCommandClickedPost}";


                // Example: Value cmd with only Pre set to p gives the key followed by { 'execute':
                // cmd, OnMenuCommandClickedPre : p }.
                return exp + " }";
            }
            else
            {
                return $"{Key}: {Value}";
            }
        }
    }
}
