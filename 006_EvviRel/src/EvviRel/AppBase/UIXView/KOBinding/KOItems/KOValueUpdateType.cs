/*
 * Value update triggers, input or afterkeydown, with lowercase names.
 */
namespace EvviRel.AppBase.UIXView.KOBinding.KOItems
{
	public enum KOValueUpdateType
	{
		input,
		afterkeydown
	}

}
