/*
 * Writes the start of a standard HTML page into the builder: the doctype, an html element with
 * lang de, the header block and an opening body tag. The body content and the closing tags are not
 * written here. The header block holds the HTML-encoded page title, the page's HeaderExt text as
 * given, charset and viewport metas, three stylesheets, a favicon, and jQuery followed by two UIX
 * scripts.
 */
using AppBase.UIXView.Elements.Base;

using System.Net;
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class StandardHtmlPageHeadRenderer : HtmlPageHeadRenderer
    {
        public override void Generate(StringBuilder sb, BasePage page)
        {
            sb.AppendLine(@"<!DOCTYPE html>");
            sb.AppendLine(@"<html lang=""de"">");
            GenerateHeaderBlock(sb, page);
            sb.AppendLine(@"<body>");
        }

        protected override void GenerateHeaderBlock(StringBuilder sb, BasePage page)
        {
            sb.AppendLine($"   <title>{WebUtility.HtmlEncode(page.Title)}</title>"); // Set Title - Shown in the Browser Tab
            sb.AppendLine("<head>");

            // HeaderExt is written without encoding and comes ahead of the charset, viewport,
            // stylesheet and script lines.
            var headerExtra = page.HeaderExt;
            if (headerExtra != null && !string.IsNullOrEmpty(headerExtra))
                sb.AppendLine(headerExtra); // Backdoor to alter headers

            sb.AppendLine($"   <meta charset=\"UTF-8\">"); // Set MIME Type to UTF 8
            // set Document view port --> when mobile device change width according device widotgh and initialwidth just render content scaled.
            sb.AppendLine($"   <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">");

            // The root-relative paths resolve against the site root, whatever the URL of the page.
            sb.AppendLine("   <link rel=\"stylesheet\" href=\"/css/icons.css\">");
            sb.AppendLine("   <link rel=\"stylesheet\" href=\"/css/my-normalize.css\">");
            sb.AppendLine("   <link rel=\"stylesheet\" href=\"/css/my-styles.css\">");

            sb.AppendLine("   <link rel=\"shortcut icon\" href=\"/icon/xorcerer.ico\" type=\"image/x-icon\">");
            // These script tags have no async or defer, so they run in this order: jQuery first,
            // then the two UIX scripts.
            sb.AppendLine("   <script src=\"https://cdn.example/cdn/jquery-3.6.0.min.js\"></script>");
            sb.AppendLine("   <script src=\"/AppBase/UIXView/Web/AddAndRemoveUIXElementsRemote.js\"></script>");
            sb.AppendLine("   <script src=\"/AppBase/UIXView/Web/LORemote.js\"></script>");

            sb.AppendLine("</head>");
        }
    }
}
