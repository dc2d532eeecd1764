/*
 * Renders flex panels as div tags with no element class, turning the panel's gap, fit, wrap and
 * scroll settings into CSS classes added after the base CSS.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;
using AppBase.Utils;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Renderers.uix;
public class FlexPanelRenderer : PanelRenderer
{
    public FlexPanelRenderer()
    {
        Tag = "div";

        // Cleared, so no element class name is set for flex panels.
        LoElementClass = "";
    }

    /// <summary>
    /// Builds the classes in a fixed order: at most one gap class, then exactly one of fit or
    /// fill-up, then wrap and scrollable when set. For example, Gap.Small with Fit false and Wrap
    /// true yields the small-gap, fill-up and wrap classes. A Gap value outside the five cases adds
    /// no gap class.
    /// </summary>
    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
        var fp = element as FlexPanel;
        var stylesToApply = new List<string>();
        switch(fp.Gap)
        {
            case Gap.None: stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelNoGap); break;
            case Gap.Smallest: stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelSmallestGap); break;
            case Gap.Small: stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelSmallGap); break;
            case Gap.Normal: stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelNormalGap); break;
            case Gap.Large: stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelLargeGap); break;
        }
        
        if (fp.Fit)
        {
            stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelFit);
        }
        else
        {
            stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelFillUp);
        }

        if (fp.Wrap)
        {
            stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelWrap);
        }

        if (fp.Scrollable)
        {
            stylesToApply.Add(FlexPanelCssClasses.LoFlexPanelScrollable);
        }

        element.CSS.AddRange(stylesToApply);
    }
}
