/*
 * Renders textarea elements through the text renderer, using a textarea tag and the lo-texarea
 * class.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace AppBase.UIXView.Renderers.uix
{
    internal class UIXTextareaRenderer : TextRenderer
    {
        public UIXTextareaRenderer()
        {
            this.Tag = "textarea";
            this.LoElementClass = "lo-texarea";
        }
    }
}
