/*
 * Renders vertical panels as lo-ui5-vp elements and maps the panel's three alignment settings to
 * wrapper CSS classes, after the flex panel's own classes.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System.Collections.Generic;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

/// <summary>
/// Renderer for vertical panels
/// </summary>
public class UIXVerticalPanelRenderer : FlexPanelRenderer
{
    #region Constructors

    /// <inheritdoc />
    public UIXVerticalPanelRenderer() : base()
    {
        Tag = "lo-ui5-vp";
    }
    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
        // The element must be a VerticalPanel, since p is read without a null check.
        var p = element as VerticalPanel;
        // lo-ui5-vp-wrap is always added, whatever the alignments.
        var css = new List<string>() { "lo-ui5-vp-wrap" };

        // YAlignment maps four values, including SpaceBetween. XAlignment and AlignSelf below map
        // only Start, Center and End, and any other value adds nothing. For example, YAlignment
        // Center, XAlignment Start and an unmatched AlignSelf give lo-ui5-vp-wrap
        // lo-ui5-vp-wrap-center lo-ui5-vp-child-start.
        var s = p.YAlignment;
        switch (s)
        {
            case LayoutAlignment.Start:
                css.Add("lo-ui5-vp-wrap-start");
                break;
            case LayoutAlignment.Center:
                css.Add("lo-ui5-vp-wrap-center");
                break;
            case LayoutAlignment.End:
                css.Add("lo-ui5-vp-wrap-end");
                break;
            case LayoutAlignment.SpaceBetween:
                css.Add("lo-ui5-vp-wrap-between");
                break;
        }
        s = p.XAlignment;
        switch (s)
        {
            case LayoutAlignment.Start:
                css.Add("lo-ui5-vp-child-start");
                break;
            case LayoutAlignment.Center:
                css.Add("lo-ui5-vp-child-center");
                break;
            case LayoutAlignment.End:
                css.Add("lo-ui5-vp-child-end");
                break;
        }
        s = p.AlignSelf;
        switch (s)
        {
            case LayoutAlignment.Start:
                css.Add("lo-ui5-vp-cchild-start");
                break;
            case LayoutAlignment.Center:
                css.Add("lo-ui5-vp-cchild-center");
                break;
            case LayoutAlignment.End:
                css.Add("lo-ui5-vp-cchild-end");
                break;
        }
        // The collected classes go after those added by base.AddCSS.
        element.CSS.AddRange(css);
    }
    #endregion
}
