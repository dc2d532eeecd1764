namespace EvviRel.AppBase.UIXView.Elements.Base
{
	/// <summary>
	/// Any UIX element of a page: the HtmlPageRenderer finds the renderer of an element by its type.
	/// </summary>
	public interface IElement
	{
	}
}
