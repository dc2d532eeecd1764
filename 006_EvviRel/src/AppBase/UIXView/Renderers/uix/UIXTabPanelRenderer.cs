/*
 * Renders a UIXTabPanel by rendering each of its children in order through the page renderer.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System.Text;

namespace AppBase.UIXView.Renderers.uix
{
    public class UIXTabPanelRenderer : ContainerRenderer
    {
		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			// The element must be a UIXTabPanel; any other type makes the cast null.
			foreach (IElement child in (element as UIXTabPanel).Children)
			{
				pageRenderer.Render(child, sb);
			}
		}
	}
}
