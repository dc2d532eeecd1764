/*
 * Turns a BaseInputField into a single input tag line made of the shared element attributes, the
 * input type, an optional HTML-encoded placeholder, an optional oninput handler, a disabled flag
 * and the text from AddBinding.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using System.Net;
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class InputRenderer : ElementRenderer
    {
        public InputRenderer()
        {
            Tag = "input";
        }
        public override void Render(HtmlPageRenderer pageRenderer, IElement elem, StringBuilder sb)
        {
            var element = elem as BaseInputField;
            // Editable fields get an empty string, so the attribute is left out; all others get
            // the bare disabled attribute.
            string disbabled = element.Editable ? "" : " disabled";
            string placeholder = "";
            if (element.PlaceHolder != null)
            {
                placeholder = $"placeholder=\"{WebUtility.HtmlEncode(element.PlaceHolder.ToString())}\"";
            }

            string oninput = "";
            if (element.Oninput != null)
            {
                oninput = "oninput=\"" + element.Oninput + "\"";
            }
            sb.AppendLine($"<input {ComputeElementAttributes(element)} type=\"{element.InputType}\" {placeholder} {oninput} {disbabled} {AddBinding(element)}>");
        }
    }
}
