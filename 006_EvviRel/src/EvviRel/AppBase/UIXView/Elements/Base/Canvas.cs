/*
 * Plain element that adds nothing to BaseElement beyond its own type.
 */
namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public class Canvas : BaseElement
    {
        public Canvas() { }
    }
}
