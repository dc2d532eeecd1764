/*
 * Screen orientation values, with Unknown first and therefore equal to zero.
 */
namespace EvviRel.AppBase.Gui
{
	public enum LoOrientation
	{
		Unknown,
		Landscape,
		Portrait
	}
}
