/*
 * A vertical panel renderer that differs only by emitting the lo-ui5-main tag. Both overrides just
 * call base, so its CSS classes and child content match UIXVerticalPanelRenderer.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

/// <summary>
/// Renderer for UI5-specific Vertical Panels
/// </summary>
public class UIXVMainPanelRenderer : UIXVerticalPanelRenderer
{
    #region Constructors

    /// <inheritdoc />
    public UIXVMainPanelRenderer() : base() 
    {
        // This replaces the lo-ui5-vp tag set by the base constructor, which runs first.
        Tag = "lo-ui5-main";
    }
    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
        base.RenderCustomElement(pageRenderer, element, sb);
    }
    /// <inheritdoc />
    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
    }
    #endregion
}
