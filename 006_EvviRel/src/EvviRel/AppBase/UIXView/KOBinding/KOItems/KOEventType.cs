/*
 * Event names keypress and change, written in lowercase.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems
{
	public enum KOEventType
	{
		keypress,
		change
	}
}
