/*
 * Renders table items as td elements. When the element is a TableHead, ManageElementTag switches
 * the tag to th.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
    public class UIXTableItemRenderer : PanelRenderer
    {
        public UIXTableItemRenderer()
		{
			this.Tag = "td";
		}

		protected override void ManageElementTag(IElement element)
		{
			if (element is TableHead)
			{
				this.Tag = "th";
			}
		}
	}
}
