/*
 * Shows the list of calendar reports as a web-rendered screen. It points the base report list view
 * at a calendar-specific JavaScript view-model class and script, and sets the page title and
 * header. It changes the info panel so that a badge with the filled-report count sits next to the
 * base content, and it blanks out the per-row status badges.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.X;
using MOT.ViewModel.Report;
using MOT.ViewModel.Report;

namespace MOT.View.Report
{
    public class CalendarReportListView:ReportListView
    {
        public const String HtmlViewConst = "/resource/ChangeResourceStatusReportList.html";

        public override string JSViewModelClass
        {
            get { return "CalendarReportListViewModelClass"; }
        }

        public override void SetJSFilePath()
        {
            // The base paths are registered first, and the calendar script is then added to them.
            base.SetJSFilePath();
            AddJSFilePath("MOT.ViewModel.Report.CalendarReportListView.js");
        }

        public override String SetPageTitle()
        {
            return "MOT.ViewModel.Report.CalendarReportListView";
        }

        protected override void Build(MainPanel mainPanel)
        {
            base.Build(mainPanel);
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ReportView_Title", "Report"), Html.Body);
        }

        protected override IElement _buildInfoPanel()
        {
            var comboPanel = new HorizontalPanel();
            comboPanel.Fit = true;
            // The combined panel sizes to its content and pushes its children to the end of the
            // row.
            comboPanel.XAlignment = LayoutAlignment.End;
            comboPanel.Children.Add(base._buildInfoPanel());
            // The badge text is bound to each row's FilledCounter observable, so it follows the
            // count kept in the report instance row.
            comboPanel.Children.Add(new Badge(new TextField( KOHelpers.KoUnwrap<ReportListViewModel.ReportInstanceRow>(x => x.FilledCounter), TypographyUtility.TypographyStyle.Button), null));
            return comboPanel;
        }

        protected override IEnumerable<IElement> _buildFilledReportStatusBadge()
        {
            // Returns a single empty panel in place of the base status badges, so rows show no
            // filled-status marker.
            return new IElement[] {new Panel()};
        }
    }
}
