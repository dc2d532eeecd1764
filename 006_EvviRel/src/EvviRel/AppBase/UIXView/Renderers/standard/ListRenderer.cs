/*
 * Renders a List with a ul tag by passing each child back to the page renderer.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;
using System;
using System.Collections.Generic;
using System.Text;
namespace EvviRel.AppBase.UIXView.Renderers.standard
{
    public class ListRenderer : ContainerRenderer
    {
        [Obsolete("Use UIXListRendere instead of this")]
        public ListRenderer()
        {
            Tag = "ul";
        }

        /// <summary>
        /// Children are rendered in collection order into the same builder, so an empty Children
        /// collection adds nothing here.
        /// </summary>
        protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
        {
            var list = element as List;
            foreach (var item in list.Children)
            {
                pageRenderer.Render(item, sb);
            }
        }
    }
}
