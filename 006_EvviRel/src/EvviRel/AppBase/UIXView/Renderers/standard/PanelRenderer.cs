/*
 * Renders a Panel as a div with class lo-panel and extends the base CSS and attribute steps with
 * scroll support. The lo-scrollable class depends on Scrollable, and
 * lo-scrollable-offsetted-shadow depends only on ScrollableOffsettedShadow. A panel with both
 * flags set also gets an onscroll handler that calls updateHeaderBorder.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Panels;
using System.Collections.Generic;
using EvviRel.AppBase.HtmlBinding;
namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class PanelRenderer : ContainerRenderer
    {
        public PanelRenderer()
        {
            Tag = "div";
            LoElementClass = "lo-panel";
        }

        protected override void AddCSS( IGraphicElement element)
        {
            base.AddCSS( element);

            var panel = element as Panel;

            // The panel classes are collected first and added with one AddRange after base.AddCSS,
            // so they follow the base classes in element.CSS.
            var cssClassList = new List<string>();
            // the class lo-panel imports styles for scrolling when the attribute scrollable is true.
            if ( panel.Scrollable)
            {
                cssClassList.Add( "lo-scrollable ");
            }
            if ( panel.ScrollableOffsettedShadow)
            {
                cssClassList.Add( "lo-scrollable-offsetted-shadow");
            }

            element.CSS.AddRange( cssClassList);
        }
        protected override void AddAttributes( BaseElement element)
        {
            // The base attributes are added first.
            base.AddAttributes( element);

            var panel = element as Panel;
            // The handler needs both flags; a panel with the shadow flag but without Scrollable
            // gets the shadow class and no handler.
            if ( panel.Scrollable)
            {
                if ( panel.ScrollableOffsettedShadow)
                {
                    element.Attributes.Add( new HtmlAttribute( HtmlAttribute.HtmlAttributeType.onscroll, "updateHeaderBorder(this, '$.parentNode.childNodes[1]')"));
                }
            }
        }
    }
}
