using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace MOT.ViewModel.Vanstock
{
    /// <summary>
    /// Page whose content comes from the named script file.
    /// </summary>
    public class MLChangeVanstockView: BasePage
    {
        public override string SetPageTitle()
        {
            // This is a resource key, not display text.
            return "UIX.MOT.ViewModel.Vanstock.MLChangeVanstockView";
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Vanstock.MLChangeVanstockView.js");
        }

        /// <summary>
        /// The script file builds the header and the content; the page itself adds nothing.
        /// </summary>
        protected override void BuildHeader()
        {
        }

        protected override void Build(MainPanel mainPanel)
        {
        }
    }
}
