/*
 * Writes the opening part of an HTML page for a BasePage: the doctype, a head with title, meta
 * tags, an icon, a font stylesheet and the script includes, then the opening body tag and the
 * page's header extension. Subclasses change the output through the virtual hooks Title,
 * HeaderExt, ScriptExt, StyleExt and JsFunctions. Generate calls Scripts, which calls ScriptExt,
 * inside the head, and calls StyleExt right after the body opens. Generate leaves body and html
 * unclosed.
 */
using System.Text;

namespace EvviRel.AppBase.UIXView._old;

public class HtmlHeader(BasePage bp)
{
    /// <summary>
    /// Title and HeaderExt read the page's value on every access, so Generate sees the page's
    /// current values.
    /// </summary>
    public virtual string Title => bp.Title;
    public virtual string HeaderExt => bp.HeaderExt;

    public virtual StringBuilder ScriptExt(StringBuilder sb)
    {
        sb.AppendLine("<!--        script extension        -->");
        return sb;
    }

    /// <summary>
    /// Writes the script tags in a fixed order, with knockout before its mapping plugin, then runs
    /// the ScriptExt hook, so extension scripts load after these libraries.
    /// </summary>
    public virtual StringBuilder Scripts(StringBuilder sb)
    {
        sb.AppendLine("<!-- <base target=\"_blank\" href=\"/\"> -->");
        sb.AppendLine("<script type=\"text/javascript\" src=\"lib/knockout-latest.debug.js\"></script>");
        sb.AppendLine("<script type=\"text/javascript\" src=\"lib/knockout.mapping-latest.js\"></script>");
        sb.AppendLine("<script type=\"text/javascript\" src=\"lib/notifyWindow.js\"></script>");
        sb.AppendLine("<script type=\"text/javascript\" src=\"lib/bowser.min.js\"></script>");
        sb.AppendLine("<script type=\"text/javascript\" src=\"lib/pako.min.js\"></script>");

        sb.AppendLine("<script type=\"text/javascript\" src=\"lib/Animations.js\"></script>");
        sb.AppendLine("<script type=\"text/javascript\" src=\"lib/Layouts.js\"></script>");
        ScriptExt(sb);
        return sb;
    }

    public virtual StringBuilder StyleExt(StringBuilder sb)
    {
        return sb;
    }

    /// <summary>
    /// Appends browser, document and window accessors as JavaScript source only, with no script tag
    /// around them.
    /// </summary>
    public virtual StringBuilder JsFunctions(StringBuilder sb)
    {
        sb.AppendLine("function getBrowser(){return bowser;}; function getDoc(){return document;}; function getWin(){return window;}");
        return sb;
    }

    public StringBuilder Generate(StringBuilder sb)
    {
        sb.AppendLine("<!DOCTYPE html>");

        sb.AppendLine("<html>");

        sb.AppendLine("<head>");
        // The title is appended as given, without HTML encoding.
        sb.AppendLine("<title>" + Title + "</title>");
        sb.AppendLine("<meta charset=\"utf-8\">");
        sb.AppendLine("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");
        sb.AppendLine("<meta name=\"theme-color\" content=\"rgb(250, 250, 250)\">");
        sb.AppendLine("<link rel=\"icon\" href=\"data:;base64,iVBORw0KGgo=\">");

        sb.AppendLine("<link href=\"https://fonts.googleapis.com/css?family=Abel|Roboto|Orbitron|Bree+Serif|Dosis|Montserrat|Electrolize|Magra|Lato|Lobster|Oswald|Ropa+Sans|Titillium+Web|Archivo+Narrow|Dancing+Script|Rammetto+One|Russo+One|Exo|Rajdhani|ArchivoBlack|Teko|Share+Tech+Mono|Audiowide|Mouse+Memoirs|Saira+Extra+Condensed|Saira+Semi+Condensed|Orbitron|Bai+Jamjuree|Noto+Sans&amp;display=swap\" rel=\"stylesheet\">");

        Scripts(sb);

        sb.AppendLine("</head>");

        sb.AppendLine("<body style=\"overflow:hidden\">");

        StyleExt(sb);

        // A null or empty header extension writes nothing.
        var headerExt = HeaderExt;

        if (!string.IsNullOrEmpty(headerExt)) sb.AppendLine(headerExt);

        return sb;
    }

}
