/*
 * Renders main menu items as buttons whose CSS and content depend on the item's Type. The two
 * figure-button types get only a size-specific class and render image, icon, label and meta info
 * in that order. The custom type hands its content to the inherited button rendering, and its
 * label step also writes the meta info. Any other type renders no content here.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System;
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.uix;

/// <summary>
/// Renderer for UI5 main menu items
/// </summary>
public class UIXMenuItemRenderer : UIXButtonRenderer
{
    #region Constructors

    /// <inheritdoc/>
    public UIXMenuItemRenderer() : base()
    {
        LoElementClass = "lo-menu-item";
    }

    #endregion

    #region Methods

    /// <inheritdoc/>
    protected override void AddCSS(IGraphicElement element)
    {
        MainMenuItem m = element as MainMenuItem;
        // The figure types return before base.AddCSS, so they skip the inherited classes. A
        // bigFigureBtn gets only lo-menu-item-big-fig-btn.
        switch (m.Type)
        {
            case MenuItemType.bigFigureBtn:
                element.CSS.Add(LoElementClass + "-big-fig-btn");
                return;
            case MenuItemType.standardFigureBtn:
                element.CSS.Add(LoElementClass + "-std-fig-btn");
                return;
        }
        // Only types not matched above get the inherited button classes.
        base.AddCSS(element);
    }
    
    /// <inheritdoc />
    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
        var m = element as MainMenuItem;
        // Custom items go through the base content rendering, which can call LabelRendering below.
        if (m.Type == MenuItemType.custom) 
        {
            base.RenderCustomElement(pageRenderer, element, sb);
            return;
        }

        // Image and Icon are optional and skipped when null, while Label and MetaInfo are always
        // passed on.
        if (m.Type == MenuItemType.bigFigureBtn || m.Type == MenuItemType.standardFigureBtn)
        {
            if (m.Image != null)
            {
                pageRenderer.Render(m.Image, sb);
            }

            if (m.Icon != null)
            {
                pageRenderer.Render(m.Icon, sb);
            }

            pageRenderer.Render(m.Label, sb);
            pageRenderer.Render(m.MetaInfo, sb);
        }
    }

    /// <inheritdoc/>
    protected override void LabelRendering(HtmlPageRenderer pageRenderer, StringBuilder sb, Button b)
    {
        var m = b as MainMenuItem;
        if (m.Type == MenuItemType.custom)
        {
            // The meta info is rendered inside the label, which is closed here by writing </label>
            // directly.
            sb.AppendLine("");
            pageRenderer.Render(b.Label, sb);
            if (m.MetaInfo is not null)
            {
                m.MetaInfo.CSS.Add("lo-menu-item-wrap");
            }
            pageRenderer.Render(m.MetaInfo, sb);
            sb.AppendLine("</label>");
        }
    }
    #endregion
}
