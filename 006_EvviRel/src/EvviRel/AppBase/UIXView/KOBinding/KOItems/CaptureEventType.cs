/*
 * Event kinds that can be captured; Click is the only member.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems
{
	public enum CaptureEventType
	{
		Click
	}
}
