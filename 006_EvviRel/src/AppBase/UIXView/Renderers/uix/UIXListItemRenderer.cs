/*
 * Renders list items as li elements. On top of the base classes it adds "lo-list__item" and, for
 * ListItem elements, one class chosen by horizontal alignment.
 */
using System.Collections.Generic;
using System.Text;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
	internal class UIXListItemRenderer : ListItemRenderer
	{
		public UIXListItemRenderer()
		{
			Tag = "li";
		}

		protected override void AddCSS(IGraphicElement element)
		{
			base.AddCSS(element);
			List<string> styles = new List<string>
			{
				"lo-list__item"
			};
			// Only Start, Center, End and SpaceBetween map to a class. For example, Center gives
			// "lo-list__item lo-center", while other alignments or non-ListItem elements get just
			// "lo-list__item".
			if (element is ListItem li)
			{
				if (li.XAlignment == LayoutAlignment.Start)
				{
					styles.Add("lo-start");
				}
				else if (li.XAlignment == LayoutAlignment.Center)
				{
					styles.Add("lo-center");
				}
				else if (li.XAlignment == LayoutAlignment.End)
				{
					styles.Add("lo-end");
				}
				else if (li.XAlignment == LayoutAlignment.SpaceBetween)
				{
					styles.Add("lo-sb");
				}
			}
			element.CSS.AddRange(styles);
		}

		protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
		{
			base.RenderCustomElement(pageRenderer, element, sb);
		}
	}
}
