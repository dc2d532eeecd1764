/*
 * Writes a full HTML page from a BasePage: doctype and html tags, the head through the head
 * renderer, the page's custom template, then the body with its collected CSS, each body element
 * passed to Render, and a script that instantiates the page's JavaScript view model. Builder must
 * run before rendering so the head renderer exists, and RenderPage stores the page in basePage for
 * RenderBody to read.
 */
using System.Text;

using AppBase.UIXView;

using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.uix;

using Body = EvviRel.AppBase.UIXView.Body;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class StandardHtmlPageRenderer : HtmlPageRenderer
    {

        /// <summary>
        /// Set by RenderPage and read by RenderBody for the view-model script; calling RenderBody
        /// on its own uses whatever page was stored last, or null.
        /// </summary>
        protected BasePage basePage;

        public override void Builder()
        {
            HtmlPageHeadRenderer = new StandardHtmlPageHeadRenderer();
        }

        /// <summary>
        /// Pairs each element type with a new renderer instance, created once here rather than per
        /// element.
        /// </summary>
        public override void RegisterElements()
        {
            RegisterElementRenderer(typeof(AppBase.UIXView.Panels.Panel), new PanelRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Panels.Footer), new FooterRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.Canvas), new CanvasRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Panels.List), new ListRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.Button), new ButtonRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.TextareaField), new TextareaRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.TextField), new TextRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.Title), new TitleRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.BaseInputField), new InputRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.Image), new ImageRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Panels.Header), new HeaderRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Panels.FlexPanel.FlexPanel), new FlexPanelRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.ConditionalElement), new ConditionalRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Composed.MainMenuItem), new MenuItemRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.ListItem), new ListItemRenderer());
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.Select), new global::AppBase.UIXView.Renderers.standard.SelectRenderer());  
            RegisterElementRenderer(typeof(AppBase.UIXView.Elements.Base.Badge), new BadgeRenderer());      
        }

        public override StringBuilder RenderPage(StringBuilder sb, BasePage page)
        {
            basePage = page;
            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html>");
            RenderHtmlHead(page, sb);
            // The custom template is written between the head and RenderBody's output.
            page.Html.CustomTemplate.Generate(sb);
            RenderBody(sb, page.Html.Body);
            sb.AppendLine("</html>");
            return sb;
        }

        protected void RenderHtmlHead(BasePage page, StringBuilder sb)
        {
            HtmlPageHeadRenderer.Generate(sb, page);
        }

        public StringBuilder RenderBody(StringBuilder sb, Body body)
        {
            sb.AppendLine("<head>");
            // Body CSS entries are joined with spaces into one style block; for example entries
            // "a{}" and "b{}" give <style>a{} b{}</style>.
            sb.AppendLine($"<style>{string.Join(" ", body.CSS)}</style>");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            foreach (var elem in body.Elements)
            {
                Render(elem, sb);
            }
            sb.AppendLine("<script type=\"text/javascript\">");
            // The view-model source comes first so its constructor is defined before the next line
            // creates an instance under the same name.
            sb.AppendLine(basePage.JSViewModel);
            sb.AppendLine($"var {basePage.JSViewModelClass} = new {basePage.JSViewModelClass}();");
            // Stores the instance in settings under its class name, which needs a settings object
            // defined by earlier script on the page.
            sb.AppendLine($"settings['{basePage.JSViewModelClass}'] = {basePage.JSViewModelClass};");
            sb.AppendLine($"</script>");
            return sb;
        }

        protected virtual void AppendListBeforeCloseBodyTag(StringBuilder sb) { }

    }

}
