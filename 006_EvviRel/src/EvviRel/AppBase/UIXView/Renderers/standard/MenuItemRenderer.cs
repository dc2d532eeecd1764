/*
 * Writes a MainMenuItem as a paper-item element holding an img built from the item's image source,
 * then renders the label and the meta info after that element closes.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using System.Net;
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class MenuItemRenderer : ElementRenderer
    {
        public MenuItemRenderer()
        {
            Tag = "paper-item";
        }

        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
        {
            var menuItem = element as MainMenuItem;

            sb.AppendLine("<paper-item>");

            // body is the same StringBuilder as sb, so the img line lands between the opening and
            // closing paper-item lines.
            var body = sb;
            // With no Image the null-conditional gives null, which HtmlEncode passes through and
            // the interpolation turns into an empty src.
            body.AppendLine($"<img src=\"{WebUtility.HtmlEncode(menuItem.Image?.Src)}\">");

            sb.AppendLine("</paper-item>");

            pageRenderer.Render(menuItem.Label, sb);
            pageRenderer.Render(menuItem.MetaInfo, sb);
        }
    }
}
