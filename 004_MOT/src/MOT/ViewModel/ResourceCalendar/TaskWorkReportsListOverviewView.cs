/*
 * Builds the page for the task work reports list as knockout-bound elements over
 * TaskWorkReportsListOverviewViewModel, with its script loaded from an embedded resource and a
 * translated heading. The body holds three elements gated by one reports predicate: the enter and
 * leave times of the calendar item, a no-report message, and a collapsible list of reports. The
 * list nests two foreach bindings, one over the view model's reports and one over each template's
 * fulfilled reports. Each row binds clicks back to the view model's OnReportClick and
 * OpenDocument.
 */
using System.Collections.Generic;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.Communication.Datatypes.Report;
using static EvviRel.AppBase.UIXView.Elements.Styles.ElementLength;

namespace MOT.ViewModel.ResourceCalendar
{
    public class TaskWorkReportsListOverviewView : BasePage
    {
        public TaskWorkReportsListOverviewView() : base() { }

        public const string HtmlViewConst = "/resource/TaskWorkReportsListOverview.html";

        public override void SetJSFilePath()
        {
            // The script is named by its embedded resource path, which follows this class's
            // namespace and name.
            AddJSFilePath("MOT.ViewModel.ResourceCalendar.TaskWorkReportsListOverviewView.js");
        }

        public override string SetPageTitle()
        {
            return "TaskWorkReportsListOverviewView";
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(new Title(NlsStringUIX.Translate("TaskWorkReportsListOverview_Title", "Reports List"),
                TypographyUtility.TypographyStyle.Heading1),
                this.Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // One predicate over Reports gates three elements: the times list and the reports
            // panel use it as is, and the no-report text uses its negation, so exactly one of the
            // text and the panel shows.
            PValue hasReports = new PValue(KOHelpers.Any<TaskWorkReportsListOverviewViewModel>(x => x.Reports));

            mainPanel.Gap = Gap.Large;
            // The times list needs reports plus a valid calendar item with a valid Begin and End,
            // since both text fields read through CalendarItem.
            mainPanel.AddChild(new List(ListStyle.None, false)
            {
                Children =
                {
                    new ListItem(new LabelText(
                        new Label(NlsStringUIX.Translate("TaskWorkReportsListOverview_Enter_Field", "Enter Field"),
                            TypographyUtility.TypographyStyle.Paragraph),
                        new TextField(KOHelpers.ToDateTimeString<TaskWorkReportsListOverviewViewModel>(x => x.CalendarItem.Begin),
                            TypographyUtility.TypographyStyle.Meta),
                        LabelTextLayout.row,
                        null)),
                    new ListItem(new LabelText(
                        new Label(NlsStringUIX.Translate("TaskWorkReportsListOverview_Leave_Field", "Leave Field"),
                            TypographyUtility.TypographyStyle.Paragraph),
                        new TextField(KOHelpers.ToDateTimeString<TaskWorkReportsListOverviewViewModel>(x => x.CalendarItem.End),
                            TypographyUtility.TypographyStyle.Meta),
                        LabelTextLayout.row,
                        null))
                },
                Condition = And.from(new List<IPredicate>
                    {
                        hasReports,
                        new PValue(KOHelpers.IsValidValue<TaskWorkReportsListOverviewViewModel>(x => x.CalendarItem)),
                        new PValue(KOHelpers.IsValidValue<TaskWorkReportsListOverviewViewModel>(x => x.CalendarItem.Begin)),
                        new PValue(KOHelpers.IsValidValue<TaskWorkReportsListOverviewViewModel>(x => x.CalendarItem.End))
                    }
                ).Evaluate()
            });
            mainPanel.AddChild(new TextField(NlsStringUIX.Translate("TaskWorkReportsListOverview_No_Report_To_Show", "No report to show"), TypographyUtility.TypographyStyle.Label)
            {
                Condition = hasReports.Negate().Evaluate()
            });
            mainPanel.AddChild(new CollapsablePanel(NlsStringUIX.Translate("TaskWorkReportsListOverview_Reports", "Reports"), null, false, false)
            {
                Condition = hasReports.Evaluate(),
                Children =
                {
                    new List(ListStyle.None, false)
                    {
                        // The outer foreach walks the view model's Reports; the inner binding
                        // treats each entry as an MReportTemplate and repeats over its
                        // FulfilledReports, so the row's data is one fulfilled report, and the
                        // title is read from the parent template.
                        KOBind = KOBuilder.Foreach<TaskWorkReportsListOverviewViewModel>(x => x.Reports),
                        Gap = Gap.None,
                        Children =
                        {
                            new ListItem(new List(ListStyle.None, false)
                            {
                                KOBind = KOBuilder.Foreach<MReportTemplate>(x => x.FulfilledReports),
                                Flex = FlexLength.FlexFit(),
                                Children =
                                {
                                    new ListItem(UIXBuilder.InfosAndActionPanel(
                                        new Label(KOHelpers.Parent<MReportTemplate>(x => x.ReportTitle), TypographyUtility.TypographyStyle.Paragraph),
                                        new HorizontalPanel
                                        {
                                            Children =
                                            {
                                                new Icon(EvviRel.AppBase.UIXView.Elements.Base.IconType.Alert)
                                                {
                                                    // The alert icon appears in the critical state for a
                                                    // pending report, while the chevron appears only
                                                    // when a document is available.
                                                    State = new global::AppBase.UIXView.Elements.Base.ElementState(global::AppBase.UIXView.Elements.Base.ElementStatesEnum.critical),
                                                    Condition = KOHelpers.KoUnwrap<MReport>(x => x.Pending)
                                                },
                                                new Icon(EvviRel.AppBase.UIXView.Elements.Base.IconType.Chevronright)
                                                {
                                                    Condition = KOHelpers.KoUnwrap<MReport>(x => x.DocumentAvailable),
                                                    KOBind = KOBuilder.Click("OpenDocument($data)").AddStopBubble()
                                                }
                                            }
                                        },
                                        null))
                                    {
                                        // The row click calls OnReportClick with the fulfilled
                                        // report; the chevron's own click calls OpenDocument and
                                        // stops bubbling, so tapping it does not also fire the row
                                        // handler.
                                        KOBind = KOBuilder.Click("OnReportClick($data)")
                                    }
                                }
                            })
                            {
                                // Padding is set to none on each template item, alongside the
                                // outer list's zero gap, so the nested rows sit together without
                                // extra space.
                                Padding = StylesBuilder.Padding(SpacingUnit.none)
                            }
                        }
                    }
                }
            });
        }
    }
}
