/*
 * Renders buttons with an older class scheme in which every style list starts with LoButtonClass,
 * followed by style-specific classes. Inner content goes through the same icon-then-label order as
 * the newer renderer. Before each part is rendered, a marker class is pushed onto that child's own
 * CSS list, so the class reaches the page renderer's output.
 */
using System.Collections.Generic;
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

public class UIXButtonRendererOld : ButtonRenderer
{
    /// <summary>
    /// Shared first class of all three style lists, so that every button style can be matched by
    /// one selector.
    /// </summary>
    public const string LoButtonClass = "lo-button-old";
    public override List<string> ButtonStylePrimaryCss { get; set; }
    public override List<string> ButtonStyleSecondaryCss { get; set; }
    public override List<string> ButtonStyleGhostCss { get; set; }
    
    public UIXButtonRendererOld()
    {
        ButtonStylePrimaryCss =
        [
            LoButtonClass, "typeOnly", "is-info", "has-text-weight-bold", "rounded", "bold", "is-primary"
        ];
        // Secondary differs from primary by "is-solid" and "is-size-7" in place of "typeOnly" and
        // "bold".
        ButtonStyleSecondaryCss =
        [
            LoButtonClass, 
            "is-solid",
            "is-info", "has-text-weight-bold", "rounded", "is-size-7", "is-primary"
        ];

        ButtonStyleGhostCss =
        [
            LoButtonClass, "is-info", "rounded", "is-primary"
        ];
    }
    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
    }

    /// <summary>
    /// Wraps the icon and the label in an anchor and a span.
    /// </summary>
    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
        var b = element as Button;
        // Both wrapper tags are written bare, without attributes, around whatever the icon and
        // label render.
        sb.AppendLine("<a>");
        sb.AppendLine("<span>");
        if (b.Icon != null)
        {
            // Added to the element's CSS list rather than written here, so it takes effect only
            // because the render call that follows emits that list.
            b.Icon.CSS.Add("icon-text");
            pageRenderer.Render(b.Icon, sb);
        }
        if (b.Label != null) 
        {
            b.Label.CSS.Add("button-label");
            LabelRendering(pageRenderer, sb, b);
        }
        sb.AppendLine("</span>");
        sb.AppendLine("</a>");
    }

    /// <summary>
    /// Overridable label step, so a subclass can change the label output while keeping the anchor
    /// and span wrapping.
    /// </summary>
    protected virtual void LabelRendering(HtmlPageRenderer pageRenderer, StringBuilder sb, Button b)
    {
        pageRenderer.Render(b.Label, sb);
    }
}
