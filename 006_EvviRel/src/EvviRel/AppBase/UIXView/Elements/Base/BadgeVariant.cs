/*
 * Badge look variants, with defaultBadge first and therefore equal to zero.
 */
namespace EvviRel.AppBase.UIXView.Elements.Base
{
	public enum BadgeVariant
	{
		defaultBadge,
		informational,
		success,
		warning,
		critical
	}
}
