/*
 * Input field kinds; Text comes first and is therefore zero.
 */
namespace EvviRel.AppBase.UIXView.Elements.Base
{
	public enum InputType
	{
		Text,
		Password,
		Checkbox,
		Radio,
		Number,
		LoDate,
		LoTime
	}
}
