namespace EvviRel.AppBase.UIXView.Elements.Composed
{
	public enum MenuItemType : int
	{
		/// <summary>
		/// Values are implicit and start at 0 with standardBtn.
		/// </summary>
		standardBtn,
		bigFigureBtn,
		standardFigureBtn
	}
}
