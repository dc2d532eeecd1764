using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System.Text;

namespace AppBase.UIXView.Renderers.uix
{
    /// <summary>
    /// Renders a Switch as a label that holds a checkbox-like input, a styled label tied to it by
    /// id, and an optional caption label. The element's bindings go on the input rather than on the
    /// outer tag.
    /// </summary>
    public class UIXSwitchRenderer : ElementRenderer
    {
        public UIXSwitchRenderer()
		{
            this.Tag = "label";
            this.SkipDefaultAddBinding = true;
			this.LoElementClass = "lo-switch";
        }

        /// <summary>
        /// Shared by every instance of this renderer; it only ever increases.
        /// </summary>
        private static int inputSwitchId;

        private static int GetInputSwitchId()
        {
            // Ids cycle through 0 to 99. For example, the 101st switch gets id 0 again, the same
            // as the first one.
            return inputSwitchId++ % 100;
        }

		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			Switch switchElement = element as Switch;
            int inputId = GetInputSwitchId();

            //Draw switch
            sb.AppendLine($"<input id='lo-input-switch{inputId}' type='{switchElement.InputType}' {(switchElement.Editable ? "" : "tabindex='-1'")} {AddCustomElementBinding(switchElement)}/>");
			// The for attribute targets the input above, so a click on this styled label toggles
			// that input.
			sb.AppendLine($"<label for='lo-input-switch{inputId}' class='lo-switch-input'></label>");

			if (switchElement.Label != null)
			{
				pageRenderer.Render(switchElement.Label, sb);
			}
        }
	}
}
