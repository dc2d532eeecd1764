/*
 * Horizontal panel renderer producing a header tag with the lo-header element class.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.uix;

namespace EvviRel.AppBase.UIXView.Renderers.standard;

public class HeaderRenderer : UIXHorizontalPanelRenderer
{
    public HeaderRenderer()
    {
        LoElementClass = "lo-header";
        Tag = "header";

    }
}
