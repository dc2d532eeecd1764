/*
 * Renders a panel by placing each of its children, in order, inside the tag the base renderer
 * opens and closes, and marks read-only panels with an extra class.
 */
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;

namespace EvviRel.AppBase.UIXView.Renderers.standard;

public class ContainerRenderer : ElementRenderer
{
    public const string ReadOnlyClass= "lo-panel-readonly";

    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
        var panelEl = element as IPanel;
        foreach (var child in panelEl.Children)
        {
            pageRenderer.Render(child, sb);
        }

    }
    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
        var panel = element as IPanel;
        // Non-panel elements and editable panels keep only the base CSS.
        if (panel != null && panel.PanelReadOnly)
        {
            element.CSS.Add(ReadOnlyClass);
        }
    }
}
