/*
 * Page that hosts the Mobiscroll dialog. It titles itself "dialog", loads the dialog script,
 * leaves the header empty and fills the main panel with one centered horizontal panel.
 */
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace EvviRel.AppBase.ViewModel
{

    public class LoMobiscrollDialogView : BasePage
    {
        public const string HtmlViewConst = "/loMobiscroll/src/MobiscrollDialog.html";

        public LoMobiscrollDialogView()
        {
            HeaderExt = "dialog";
        }

        public override string SetPageTitle()
        {
            return "dialog";
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("/loMobiscroll/src/LoMobiscrollDialog.js");
        }

        protected override void BuildHeader()
        {
        }

        protected override void Build(MainPanel mainPanel)
        {
            HorizontalPanel center = new HorizontalPanel();
            // Centered on both axes with Fit set. The id is the only name this panel gets on the
            // page.
            center.Id = "dawp";
            center.Fit = true;
            center.XAlignment = LayoutAlignment.Center;
            center.YAlignment = LayoutAlignment.Center;
            mainPanel.AddChild(center);
        }
    }
}
