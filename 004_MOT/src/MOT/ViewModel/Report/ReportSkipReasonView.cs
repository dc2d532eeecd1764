/*
 * Lays out the skip reason page. It has a select bound to SelectedCode over SkipReasonList, and a
 * comments field with a two-way binding that updates on every input. Each label gets critical
 * styling while its input is still required. The reason label is flagged while no code is
 * selected. The comments label is flagged while code "50" is chosen and the comments are empty,
 * which matches the check the view model's OK handler applies.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using AppBase.UIXView.KOBinding.JS;
using static AppBase.UIXView.KOBinding.JS.And;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Renderers.standard;
using AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace MOT.ViewModel.Report
{
    public class ReportSkipReasonView : BasePage
    {
        /// <summary>
        /// The same path as ReportSkipReasonViewModel.Stackmark.
        /// </summary>
        public const string HtmlViewConst = "/task/report/ReportSkipReason.html";

        public ReportSkipReasonView() : base() { }

        public override string SetPageTitle()
        {
            return "UIX.mLogistics.ReportSkipReasonView";
        }

        public override void SetJSFilePath()
        {
            // The page's script is loaded as an embedded resource by this name.
            AddJSFilePath("MOT.ViewModel.Report.ReportSkipReasonView.js");
        }

        protected override void BuildHeader()
        {

            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ReportSkipReason_Title", "Skip Reason"), Html.Body);
        }

        protected override void Build(EvviRel.AppBase.UIXView.Panels.FlexPanel.MainPanel mainPanel)
        {
        
            // The list holds two items, in order: the reason select, then the comments input.
            mainPanel.AddChild(
                new List()
                {
                    Children =
                    {
                        new ListItem((
                            new LabelSelect(
                                new Label(NlsStringUIX.Translate("ReportSkipReason_SkipReason", "Skip Reason"), TypographyUtility.TypographyStyle.Meta)
                                {
                                     LabelKOBind = KOBuilder.CssCritical(
                                        KOHelpers.StringNullOrEmpty<ViewModel.Report.ReportSkipReasonViewModel>(x => x.SelectedCode)
                                    )
                                },
                                new Select(
                                    KOBuilder.LOVSelect<ReportSkipReasonViewModel>(x => x.SelectedCode, x => x.SkipReasonList)
                                )
                            )
                        )),
                        new ListItem(
                            new LabelInput(
                                new Label(NlsStringUIX.Translate("MaterialOrderReport_Comments", "Comments"), TypographyUtility.TypographyStyle.Meta)
                                {
                                    LabelKOBind = KOBuilder.CssCritical(@from(new PValue(KOHelpers.KoUnwrap<ReportSkipReasonViewModel>(x => x.SelectedCode)).EqualTo(new PValue("50"))
                                        , new PValue(KOHelpers.StringNullOrEmpty<ReportSkipReasonViewModel>(x => x.Comments))).Evaluate())
                                },
                                new InputField(KOBuilder.Input<ReportSkipReasonViewModel>(x => x.Comments, KOBindmodeType.twoway, KOValueUpdateType.input))
                            )
                        )
                    }
                }
                );
        }
    }
}
