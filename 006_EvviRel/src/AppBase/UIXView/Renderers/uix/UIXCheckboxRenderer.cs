/*
 * Renders a checkbox as an input inside a container div with an SVG checkmark span, followed by
 * its optional label. The binding override narrows which knockout bindings reach the outer
 * element.
 */
using System.Linq;
using System.Text;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
	public class UIXCheckboxRenderer : ElementRenderer
	{
		public UIXCheckboxRenderer()
		{
			Tag = "checkbox";
			LoElementClass = "label-checkbox";
		}

		/// <summary>
		/// Passes KOBind.Render a predicate that matches KOHidden bindings and KOCss bindings
		/// holding the KODisable class; a null element or KOBind yields an empty string.
		/// </summary>
		protected override string AddBinding(IBindableElement e)
		{
			return e?.KOBind?.Render(k => k is KOHidden || (k is KOCss css && css.Items.FirstOrDefault(i => i.CssClassName == KODisable.DisableClass) != null)) ?? "";
		}

		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			Checkbox check = (Checkbox) element;
			
			sb.AppendLine("""<div class="checkbox-container">""");
			// Disabled checkboxes get the bare disabled attribute, and the input's own bindings
			// come from AddCustomElementBinding.
			sb.AppendLine($"""<input type="{check.InputType}" {(check.Disabled ? "disabled" : "")} {AddCustomElementBinding(check)}>""");
			sb.AppendLine("""<span class="checkmark">""");
			sb.AppendLine("""
				  <svg viewbox="0 0 14 14" width="22" height="22" fill="none" stroke="white" stroke-width="2" stroke-linejoin="round">
				      <polyline points="6 12 4 9 4 11 7 14 11 8 9 6 "/>
				  </svg>
				""");
			sb.AppendLine("""</span>""");
			sb.AppendLine("""</div>""");
			// The label is written after the container closes, and only when one is set.
			if (check.Label != null)
			{
				pageRenderer.Render(check.Label, sb);
			}
		}
	}
}
