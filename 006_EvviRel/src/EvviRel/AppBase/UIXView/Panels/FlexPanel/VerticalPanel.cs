/*
 * A flex panel that sets no alignment on either axis.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class VerticalPanel : FlexPanel
    {
        public VerticalPanel()
        {
            XAlignment = LayoutAlignment.None;
            YAlignment = LayoutAlignment.None;
        }

        /// <summary>
        /// The elements become the panel's children, in order.
        /// </summary>
        public VerticalPanel(params IElement[] children) : this()
        {
            this.Children.AddRange(children);
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one. The alignments are therefore
        /// not assigned here and keep their default value.
        /// </summary>
        public VerticalPanel(Gap gap)
        {
            this.Gap = gap;
        }
    }
}
