/*
 * Label and text arrangement: column, the zero value, or row.
 */
namespace EvviRel.AppBase.UIXView.Elements.Composed
{
	public enum LabelTextLayout
	{
		column,
		row
	}
}
