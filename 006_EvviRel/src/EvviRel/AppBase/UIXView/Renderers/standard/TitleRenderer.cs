/*
 * Renders titles like labels, differing only in the lo-titlerenderer element class.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class TitleRenderer : LabelRenderer
    {
        public TitleRenderer():base()
        {
            LoElementClass = "lo-titlerenderer";
        }
    }
}
