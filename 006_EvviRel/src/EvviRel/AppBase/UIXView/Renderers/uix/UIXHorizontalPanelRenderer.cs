/*
 * Renders horizontal panels in a nav tag and, after the base CSS step, adds "lo-flex-row" plus at
 * most one class for each of XAlignment, YAlignment and AlignSelf.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

public class UIXHorizontalPanelRenderer : FlexPanelRenderer
{
    public UIXHorizontalPanelRenderer()
    {
        Tag = "nav";
    }

    protected override void AddCSS(IGraphicElement element)
    {

        base.AddCSS(element);
        var p = element as HorizontalPanel;
        var css =  new List<string>{"lo-flex-row"};
        LayoutAlignment a = p.XAlignment;
        // SpaceBetween is mapped only on this axis; any value without a case adds no class.
        switch (a)
        {
            case LayoutAlignment.Start:
                css.Add("flex-start");
                break;
            case LayoutAlignment.Center:
                css.Add("flex-center");
                break;
            case LayoutAlignment.End:
                css.Add("flex-end");
                break;
            case LayoutAlignment.SpaceBetween:
                css.Add("flex-sbetween");
                break;
        }
        a = p.YAlignment;
        // This axis has no SpaceBetween case, so that value adds nothing here.
        switch (a)
        {
            case LayoutAlignment.Start:
                css.Add("start");
                break;
            case LayoutAlignment.Center:
                css.Add("center");
                break;
            case LayoutAlignment.End:
                css.Add("end");
                break;
        }
        a = p.AlignSelf;
        switch (a)
        {
            case LayoutAlignment.Start:
                css.Add("self-start");
                break;
            case LayoutAlignment.Center:
                css.Add("self-center");
                break;
            case LayoutAlignment.End:
                css.Add("self-end");
                break;
        }
        // Appended after the base classes, e.g. X Center, Y End and AlignSelf Start give
        // "lo-flex-row flex-center end self-start".
        element.CSS.AddRange(css);
    }
}
