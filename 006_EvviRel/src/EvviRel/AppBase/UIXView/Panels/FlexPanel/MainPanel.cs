/*
 * A vertical panel that fits its space, scrolls with an offset shadow, and carries the
 * lo-main-panel CSS class.
 */
namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class MainPanel : VerticalPanel
    {
        public const string MainClass = "lo-main-panel";
        public MainPanel()
        {
            Fit = true;
            Scrollable = true;
            ScrollableOffsettedShadow = true;
            CSS.Add(MainClass);
        }
    }
}
