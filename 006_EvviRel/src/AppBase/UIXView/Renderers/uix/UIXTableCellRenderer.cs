/*
 * Renders table cells as td, and as th when the element is a TableHeadCell.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Renderers.uix
{
    internal class UIXTableCellRenderer : PanelRenderer
    {
        public UIXTableCellRenderer()
		{
			this.Tag = "td";
		}

		protected override void ManageElementTag(IElement element)
		{
			if (element is TableHeadCell)
			{
				this.Tag = "th";
			}
		}
	}
}
