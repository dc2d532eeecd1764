/*
 * A flex panel that aligns children at the horizontal start and centers them vertically. The
 * params constructor sets those alignments first, then appends the children in order.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class HorizontalPanel : FlexPanel
    {
        public HorizontalPanel()
        {
            XAlignment = LayoutAlignment.Start;
            YAlignment = LayoutAlignment.Center;
        }

        public HorizontalPanel(params IElement[] childrer) : this()
        {
            this.Children.AddRange(childrer);
        }
    }
}
