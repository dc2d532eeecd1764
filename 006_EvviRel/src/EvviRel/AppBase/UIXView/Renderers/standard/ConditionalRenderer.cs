/*
 * Renders a conditional element as a Knockout virtual comment block around its children, rendering
 * each child in order through the page renderer.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers.standard;
public class ConditionalRenderer : ElementRenderer
{
    public override void Render(HtmlPageRenderer pageRenderer, IElement element, StringBuilder sb)
    {
        var condElement = element as ConditionalElement;
        // Negate picks the binding: for example, Negate true with Condition "isOpen" writes "<!--
        // ko ifnot: isOpen -->".
        sb.AppendLine($"<!-- ko {(condElement.Negate ? "ifnot" : "if")}: {condElement.Condition} -->");

        foreach (var child in condElement.Children)
        {
            pageRenderer.Render(child, sb);
        }

        sb.AppendLine($"<!-- /ko -->");
    }
}
