/*
 * Renders a composed label-and-select element by handing its Label and then its Select to the page
 * renderer, in that order, with no null check on either.
 */
using System.Text;
using AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
	internal class UIXLabelSelect : ElementRenderer
	{
		public UIXLabelSelect()
		{
			LoElementClass = "lo-label-select";
		}

		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			LabelSelect select = (LabelSelect) element;
			pageRenderer.Render(select.Label, sb);
			pageRenderer.Render(select.Select, sb);
		}
	}
}
