/*
 * Binding directions, adding writeonly to the none, oneway and twoway modes.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems
{
	public enum KOBindmodeType
	{
		none,
		oneway,
		twoway,
		writeonly,
	}

}
