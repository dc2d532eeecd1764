using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels;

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
    }
}
