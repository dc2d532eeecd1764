namespace EvviRel.AppBase.UIXView.Elements.Base
{
	/// <summary>
	/// An element that shows a text (TextField, Label, LabelText, LabelInput ...), so it can stand in
	/// a LabelText, a Badge or a row of texts.
	/// </summary>
	public interface ITextualElement : IElement
	{
	}
}
