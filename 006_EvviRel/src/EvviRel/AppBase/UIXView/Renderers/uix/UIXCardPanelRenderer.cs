/*
 * Renders card panels the same way as collapsible panels and changes only the root class, which
 * also makes the collapsed class "lo-panel-card-collapsed".
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

public class UIXCardPanelRenderer : UIXCollapsablePanelRenderer
{
    public UIXCardPanelRenderer()
    {
        LoElementClass = "lo-panel-card";
    }
}
