namespace EvviRel.AppBase.UIXView.Elements.Composed
{
	public enum MenuItemType : int
	{
		/// <summary>
		/// Values are implicit and start at 0 with standardBtn.
		/// </summary>
		standardBtn,
		bigFigureBtn,
		standardFigureBtn,
		/// <summary>
		/// Rendered as a plain button with the label and meta info (UIXMenuItemRenderer).
		/// </summary>
		custom
	}
}
