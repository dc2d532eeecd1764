/*
 * Writes a textarea on one line with its computed attributes, row count, optional placeholder and
 * oninput, a readonly flag when not editable, and the binding, replacing the base Render output
 * entirely.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class TextareaRenderer : ElementRenderer
    {
        public TextareaRenderer() 
        {
            Tag = "textarea";
            LoElementClass = "lo-textarea";
        }

        public override void Render(HtmlPageRenderer pageRenderer, IElement elem, StringBuilder sb)
        {
            var temp = elem as TextareaField;

            string readonlyString = temp.Editable ? "" : " readonly";
            // The placeholder is HTML-encoded for its single-quoted attribute, so a'b becomes
            // a&#39;b.
            string placeholder = temp.PlaceHolder != null ? $" placeholder='{System.Net.WebUtility.HtmlEncode(temp.PlaceHolder.ToString())}'" : "";
            string oninput = "";
            if (temp.Oninput != null )
                oninput = " oninput=\"" + temp.Oninput + "\"";
            sb.AppendLine($"<{Tag} {ComputeElementAttributes(temp)} rows = {temp.Rows}{placeholder} {oninput} {readonlyString} {AddBinding(temp)}></{Tag}>");
        }
    }
}
