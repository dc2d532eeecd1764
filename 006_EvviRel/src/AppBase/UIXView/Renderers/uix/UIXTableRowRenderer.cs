/*
 * Renders table rows as tr elements through the panel renderer.
 */
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
    public class UIXTableRowRenderer : PanelRenderer
    {
        public UIXTableRowRenderer()
        {
            this.Tag = "tr";
        }
	}
}
