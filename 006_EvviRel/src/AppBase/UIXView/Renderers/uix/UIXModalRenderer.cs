/*
 * Renders a modal panel: it tags the Icon and Panel with modal classes and adds them as children,
 * Icon first, before the base panel renderer runs.
 */
using System.Text;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
	internal class UIXModalRenderer : PanelRenderer
	{
		public UIXModalRenderer()
		{
			// Appends to the class set by the base constructor instead of replacing it.
			LoElementClass += " lo-modal";
		}

		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			ModalPanel p = (ModalPanel) element;
			p.Icon.CSS.Add("lo-modal__icon-container");
			p.AddChild(p.Icon);
			p.Panel.CSS.Add("lo-modal__content");
			p.AddChild(p.Panel);
			base.RenderCustomElement(pageRenderer, element, sb);
		}

	}
}
