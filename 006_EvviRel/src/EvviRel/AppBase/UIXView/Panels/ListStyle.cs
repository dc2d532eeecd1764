/*
 * List presentation styles; None comes first and is the zero default.
 */
namespace EvviRel.AppBase.UIXView.Panels
{
	public enum ListStyle
	{
		None,
		SearchResult,
		RoundedSearchResult,
		Order,
		Editable,
		EditableInline,
		Navigation,
	}
}
