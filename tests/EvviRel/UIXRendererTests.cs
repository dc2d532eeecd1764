using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Renderers.uix;
using Xunit;

namespace Tests.EvviRel
{
    public class UIXRendererTests
    {
        // A screen's element tree goes through the UIX page renderer: each element gets the renderer
        // registered for its type, its classes, its styles (a text's nowrap and ellipsis), its
        // Knockout binding and its condition, and the children are written inside it.
        [Fact]
        public void RendersElementTreeWithBindingsAndCondition()
        {
            var renderer = new UIXHtmlPageRenderer();
            renderer.Builder();
            renderer.RegisterElements();

            var row = new HorizontalPanel { Condition = "hasItems", KOBind = KOBuilder.Click("Save") };
            row.AddChild(new TextField(NlsStringUIX.Translate("Save", "Save now"), TypographyUtility.TypographyStyle.Heading1) { NoWrap = true });

            var sb = new StringBuilder();
            renderer.Render(row, sb);
            string html = sb.ToString();

            int open = html.IndexOf("<nav ");
            int text = html.IndexOf("<span ");
            int close = html.IndexOf("</nav>");
            Assert.True(html.IndexOf("<!-- ko if: hasItems -->") < open && open < text && text < close, html);
            Assert.True(close < html.LastIndexOf("<!-- /ko -->"), html);
            Assert.Contains("lo-flex-row", html.Substring(open, text - open));
            Assert.Contains(" data-bind=\"click:Save\">", html.Substring(open, text - open));
            Assert.Contains("lo-typography header-1", html.Substring(text, close - text));
            Assert.Contains(" style=\"white-space: nowrap; text-overflow: ellipsis; \"", html.Substring(text, close - text));
            Assert.Contains("nls(\"Save\",\"Save now\")", html.Substring(text, close - text));
        }
    }
}
