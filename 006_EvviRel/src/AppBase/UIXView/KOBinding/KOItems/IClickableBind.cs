namespace AppBase.UIXView.KOBinding.KOItems
{
	/// <summary>
	/// Marks the Knockout binding items that react to a tap (click, command, marking click ...); an
	/// input field's icon with such a binding also answers the Enter key.
	/// </summary>
	public interface IClickableBind
	{
	}
}
