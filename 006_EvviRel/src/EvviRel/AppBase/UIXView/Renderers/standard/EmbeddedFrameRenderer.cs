/*
 * Writes an iframe whose src is bound by Knockout to the element's Src, placed inside quotes as a
 * string literal.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers.standard;
public class EmbeddedFrameRenderer : ElementRenderer
{
    public EmbeddedFrameRenderer()
    {
        Tag = "iframe";
    }

    public override void Render(HtmlPageRenderer pageRenderer, IElement element, StringBuilder sb)
    {
        var fEle = element as global::AppBase.UIXView.Elements.Base.EmbeddedFrame;

        sb.AppendLine($"<iframe data-bind=\"attr: {{src: '{fEle.Src}'}}\"></iframe>");
    }
}
