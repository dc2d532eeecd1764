/*
 * Writes the page head element: a favicon link, then the header block with the page title,
 * charset, viewport and empty description, author and social metadata tags. The page's HeaderExt
 * markup is written in the middle of that block, between og:type and og:description.
 */
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

public class UIXHtmlPageHeadRenderer : HtmlPageHeadRenderer
{
    public override void Generate(StringBuilder sb, BasePage page)
    {
        sb.AppendLine("<head>");
        // The favicon href is relative, so the browser resolves it against the page's own URL.
        sb.AppendLine("<link rel='shortcut icon' href='img/favicon.ico' type='image/x-icon'>");
        // Subclasses can override the block without having to re-emit the head tags or the favicon
        // link.
        GenerateHeaderBlock(sb, page);
        sb.AppendLine("</head>");
    }

    protected override void GenerateHeaderBlock(StringBuilder sb, BasePage page)
    {
        // page.Title is interpolated as it stands, with no encoding step here.
        sb.AppendLine($"<title>{page.Title}</title>");    
        sb.AppendLine("<meta charset='utf-8'>");    
        sb.AppendLine("<meta name='viewport' content='width=device-width, initial-scale=1'>");    
        sb.AppendLine("<meta name='description' content=''>");
        sb.AppendLine("<meta name='author' content=''>");
        //tell browser to use the latest version of its rendering engine
        sb.AppendLine("<meta http-equiv='X-UA-Compatible' content='ie=edge'>");
        sb.AppendLine("<meta property='og:title' content=''>");
        sb.AppendLine("<meta property='og:site_name' content=''>");
        sb.AppendLine("<meta property='og:url' content=''>");
        sb.AppendLine("<meta property='og:image' content=''>");
        sb.AppendLine("<meta property='og:type' content=''>");
        // Raw extra head markup is written verbatim; a null or empty value writes nothing.
        var headerExt = page.HeaderExt;
        if (!string.IsNullOrEmpty(headerExt))
        {
            sb.AppendLine(headerExt);
        }
        sb.AppendLine("<meta property='og:description' content=''>");
        sb.AppendLine("<meta name='twitter:url' content=''>");
        sb.AppendLine("<meta name='twitter:title' content=''>");
        sb.AppendLine("<meta name='twitter:card' content=''>");
        sb.AppendLine("<meta name='twitter:image:src' content=''>");
        sb.AppendLine("<meta name='twitter:site' content=''>");
        sb.AppendLine("<meta name='twitter:description' content=''>");
    }
}
