/*
 * Style property names in camelCase, such as backgroundColor and gridRow.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems
{
	public enum KOStyleProperty
	{
		color,
		background,
		backgroundColor,
		borderColor,
		border,
		boxShadow,
		fontWeight,
		gridRow,
		gridColumn
	};
}
