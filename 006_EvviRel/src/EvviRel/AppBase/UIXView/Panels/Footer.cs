/*
 * Builds a footer panel from an optional FooterConfig, adding the status panel first and then an
 * action bar, so their order among the children follows that sequence.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Panels
{
    public class FooterConfig
    {
        public bool NoFooter;
        public bool ShowActionBar = true;
        public ButtonStyle ButtonStyle = ButtonStyle.Secondary;
        public IPanel StatusPanel;
    }

    public class Footer : Panel
    {
        /// <summary>
        /// A null config or NoFooter leaves the footer with no children.
        /// </summary>
        public Footer(FooterConfig fConfig = null)
        {
            if (fConfig != null)
            {
                if (fConfig.NoFooter)
                    return;

                if (fConfig.StatusPanel != null)
                {
                    AddChild(fConfig.StatusPanel);
                }
                
                if (fConfig.ShowActionBar == true)
                    AddChild(new ActionBar(fConfig.ButtonStyle));
            }
        }
    }
}
