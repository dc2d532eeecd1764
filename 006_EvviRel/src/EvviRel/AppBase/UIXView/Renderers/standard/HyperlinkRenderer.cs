/*
 * Label renderer that writes an a tag and appends lo-color-accent to the label's element class.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers.standard;
public class HyperlinkRenderer : LabelRenderer
{
    public HyperlinkRenderer()
    {
        Tag = "a";

        LoElementClass = LoElementClass + " lo-color-accent";
    }
    /// <summary>
    /// Uses the label's inner content unchanged.
    /// </summary>
    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
        base.RenderCustomElement(pageRenderer, element, sb);
    }
}
