namespace EvviRel.AppBase.Gui
{
	/// <summary>
	/// Horizontal alignment modes.
	/// </summary>
	public enum HorizontalAlignMode
	{
		/// <summary>
		/// Values are explicit, so they stay stable if members are reordered; Centered, at 0, is
		/// the default.
		/// </summary>
		Centered = 0,
		Normal = 1,
		Stretched = 2,
		Full = 3,
		Overlap = 4,
		Left = 5,
		Right = 6,
		Tablet = 7
	}
}
