/*
 * Sets up container rendering to use an li tag with the lo-list-item class.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;

namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class ListItemRenderer : ContainerRenderer
    {
        public ListItemRenderer()
        {
            LoElementClass = "lo-list-item";
            Tag = "li";
        }

    }
}
