/*
 * Renders an i tag with class lo-icon, plus the font icon name from the Icon, added after the base
 * CSS.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Renderers.standard;
public class IconRenderer : ElementRenderer
{
    public IconRenderer()
    {
        Tag = "i";
        LoElementClass = "lo-icon";
    }

    protected override void AddCSS(IGraphicElement element)
    {
        base.AddCSS(element);
        var icon = element as Icon;
        element.CSS.Add(icon.GetFontIconName());
    }
}
