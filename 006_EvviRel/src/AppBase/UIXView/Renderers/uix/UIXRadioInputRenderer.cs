/*
 * Renders a radio input as a container div holding the bound input and a two-circle SVG marker,
 * then renders the optional label after the container.
 */
using System.Text;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
	public class UIXRadioInputRenderer : ElementRenderer
	{
		public UIXRadioInputRenderer()
		{
			Tag = "radio";
			LoElementClass = "label-radio";
		}
		
		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			RadioInput radio = (RadioInput) element;
			sb.AppendLine("""<div class="radio-container">""");
			// Type and bindings come from the nested Input element, not from the RadioInput
			// itself.
			sb.AppendLine($"""<input type="{radio.Input.InputType}" {AddCustomElementBinding(radio.Input)}>""");
			sb.AppendLine("""  <svg viewbox ="0 0 1 1" width="22" height="22">""");
			sb.AppendLine("""      <circle cx=".5" cy=".5" r=".4" stroke="#2E7FE2" fill="white" stroke-width=".2"/>""");
			sb.AppendLine("""      <circle cx=".5" cy=".5" r=".2" fill="#2E7FE2"/>""");
			sb.AppendLine("""  </svg>""");
			sb.AppendLine("""</div>""");
			// A null Label renders nothing after the container.
			if (radio.Label != null)
			{
				pageRenderer.Render(radio.Label, sb);
			}
		}
	}
}
