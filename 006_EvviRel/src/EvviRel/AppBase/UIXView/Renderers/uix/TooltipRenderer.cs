using System;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix
{
    /// <summary>
    /// Renders an element's Tooltip (a text field) inside the element, which ElementRenderer marks
    /// with the LOTooltipCorrector class.
    /// </summary>
    public class TooltipRenderer : TextRenderer
    {
        public TooltipRenderer()
        {
            LoElementClass = String.Concat(LoElementClass, " lo-tooltip");
        }
    }
}
