/*
 * Renders a labelled radio group by drawing its label and then its radios panel, in that order,
 * and appends LabelCheckboxes to the element's inherited class string.
 */
using System.Text;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix
{
    public class UIXLabelRadiosRenderer : ElementRenderer
	{
        public UIXLabelRadiosRenderer()
		{
			// Using += keeps the class value set by the base renderer.
			LoElementClass += " LabelCheckboxes";
		}

        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			LabelRadios label = element as LabelRadios;
			pageRenderer.Render(label.Label, sb);
			pageRenderer.Render(label.RadiosPanel, sb);
		}
	}
}
