using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public static class ElementExtensions
    {
        /// <summary>
        /// The element grows to fill the rest of its row (flex "1 1 0rem"); returns the element.
        /// </summary>
        public static T Outstretch<T>(this T element) where T : BaseElement
        {
            element.Flex = FlexLength.FlexFit();
            return element;
        }
    }
}
