using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace EvviRel.AppBase.UIXView.Panels
{
    public class Menu : List
    {
        /// <summary>
        /// List with ListStyle.None and not clickable, so its rows don't hover.
        /// </summary>
        public Menu() : base(ListStyle.None, false)
        {
        }
    }
    
}
