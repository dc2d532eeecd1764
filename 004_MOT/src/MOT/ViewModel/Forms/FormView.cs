using SysException = System.Exception;

using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using AppBase.UIXView.KOBinding.JS;
using MOT.Communication.Datatypes.Form;
using MOT.ViewModel.Report.FormReport;

namespace MOT.ViewModel.Forms
{
    public class FormView : EvviRel.AppBase.UIXView.BasePage
    {
        public FormView() : base()
        {
            // The form template script has to be in the page head before the template markup built
            // in Build can use it.
            HeaderExt = @"<script src='http://this.is.fake/forms/js/uixFormTemplate.js'></script>";
        }

        public override void SetJSFilePath()
        {
            // This name is the page's embedded script; it has to match the resource name.
            AddJSFilePath("MOT.ViewModel.Forms.FormView.js");
        }

        public override string SetPageTitle()
        {
            return "UIX.FormView";
        }

        protected override void Build(MainPanel mainPanel)
        {
            // The template is bound to UIFormModel.Form by name, so renaming that property changes
            // the binding path.
            mainPanel.AddChild(UIXFormTemplate.Build(KOHelpers.NameOf<UIFormModel>(x => x.Form), new PValue("false"),new PValue("false")));
            
        }

        protected override void BuildHeader()
        {
            // The header text stays bound to UIFormModel.Title, so it updates when the title
            // changes.
            UIXViewUtility.BuildKonomaHeader(KOBuilder.Text<UIFormModel>(x => x.Title), Html.Body);
        }
    }
}
