/*
 * Builds the page for a form report: the constructor adds a form-template script to the page
 * header, SetJSFilePath registers the page's own script, and Build renders the template bound to
 * FormReportViewModel.Form. The header shows the view model's Title.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using static EvviRel.AppBase.UIXView.KOBinding.KOHelpers;
using static EvviRel.AppBase.UIXView.KOBinding.KOBuilder;

namespace MOT.ViewModel.Report.FormReport
{
    public class FormReportView : BasePage
    {
        public FormReportView()
            : base()
        {
            // Puts a script tag for the form-template script into the page header, next to the
            // page script registered in SetJSFilePath.
            HeaderExt = "<script src='http://this.is.fake/forms/js/uixFormTemplate.js'></script>";
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Report.FormReport.FormReportView.js");
        }

        public override string SetPageTitle()
        {
            return "UIX.FormReportView";
        }

        protected override void Build(MainPanel mainPanel)
        {
            // The template gets the Form property by name and FormTitleVisible as an unwrapped
            // knockout value; the third argument is the literal "false".
            mainPanel.AddChild(UIXFormTemplate.Build(NameOf<FormReportViewModel>(x => x.Form), new PValue(KoUnwrap<FormReportViewModel>(x => x.FormTitleVisible)), new PValue("false")));
        }


        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(Text<FormReportViewModel>(x => x.Title), Html.Body);
        }
    }
}
