namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class VerticalPanel : FlexPanel
    {
        public VerticalPanel()
        {
            // Neither axis is aligned by default.
            XAlignment = LayoutAlignment.None;
            YAlignment = LayoutAlignment.None;
        }

        public VerticalPanel(Gap gap)
        {
            this.Gap = gap;
        }
    }
}
