/*
 * Builds the server-side layout of the resource status page: a footer status panel and two
 * collapsible sections for the current and the planned resource calendar. Every displayed value is
 * bound through KOBuilder/KOHelpers expressions to properties of ResourceStatusViewModel, so the
 * values themselves are filled in on the client. Build fills the footer first, then adds the
 * current panel, then the planned one, which fixes their order on the page. Each section carries a
 * condition taken from a validity flag on the view model, so it only shows while that flag holds.
 */
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
namespace MOT.ViewModel.ResourceStatus
{
    using AppBase.UIXView.KOBinding.JS;
    using EvviRel.AppBase.UIXView;
    using EvviRel.AppBase.UIXView.Elements.Base;
    using EvviRel.AppBase.UIXView.Elements.Composed;
    using EvviRel.AppBase.UIXView.Elements.Styles;
    using EvviRel.AppBase.UIXView.KOBinding;
    using EvviRel.AppBase.UIXView.Panels;
    using EvviRel.AppBase.UIXView.Panels.FlexPanel;
    using EvviRel.AppBase.UIXView.Renderers.standard;
    using Newtonsoft.Json;

    public class ResourceStatusView : BasePage 
    {
        public const string HtmlConst = "/resource/ResourceStatus.html";

        /// <summary>
        /// Set by the two Build…Collapsable methods and null until they run; protected so
        /// subclasses that override those methods can still reach the built panels.
        /// </summary>
        protected CollapsablePanel? PlannedCalendarCollapsablePanel;
        protected CollapsablePanel? CurrentCalendarCollapsablePanel;

        public override void SetJSFilePath() 
        {
            // The registered script name repeats this class's namespace and name with a .js
            // suffix.
            base.AddJSFilePath("MOT.ViewModel.ResourceStatus.ResourceStatusView.js");
        }

        public override string SetPageTitle()
        {
            // Unlike the labels below, the title is returned as a key-style string and is not
            // passed through NlsStringUIX.Translate here.
            return "UIX.mLogistics.ResourceStatusView";
        }

        protected override void Build(MainPanel mainPanel)
        {
            var footerPanelConfig = FooterConfig;

            // The footer shows two label/value pairs, each guarded by its own IsValidValue
            // condition: the resource status as is, and the time-clock work time formatted as
            // hours and minutes.
            footerPanelConfig.StatusPanel = UIXViewUtility.BuildKonomaStatusPanel(new StatusPanelArgs
            {
                Condition1 = KOHelpers.IsValidValue<ResourceStatusViewModel>(x => x.ResourceStatus),
                Label1 = NlsStringUIX.Translate("ResourceStatus_Status", "Status"),
                Property1 = KOHelpers.NameOf<ResourceStatusViewModel>(x => x.ResourceStatus),
                Condition2 = KOHelpers.IsValidValue<ResourceStatusViewModel>(x => x.TimeClockWorkTime),
                Label2 = NlsStringUIX.Translate("ResourceStatus_Arbeitszeit", "Arbeitszeit"),
                Property2 = KOHelpers.ToReadableHourMinutes<ResourceStatusViewModel>(x => x.TimeClockWorkTime)
            });
            // Large gap separates the two collapsible sections; the next two calls decide their
            // order, current above planned.
            mainPanel.Gap = Gap.Large;
            this.BuildCurrentCalendarCollapsable(mainPanel);
            this.BuildPlannedCalendarCollapsable(mainPanel);
        }

        protected virtual void BuildCurrentCalendarCollapsable(MainPanel mainPanel)
        {
            // The section's Condition comes from the unwrapped CurrentResourceCalendarValid flag,
            // so the whole current-calendar block, with every field below, is hidden while that
            // flag is false.
            var conditionCurrentCalendar = new PValue(KOHelpers.KoUnwrap<ResourceStatusViewModel>(x => x.CurrentResourceCalendarValid));
            this.CurrentCalendarCollapsablePanel = new CollapsablePanel(
                new Label(
                    NlsStringUIX.Translate("ResourceStatus_CurrentCalendar", "Current Calendar"),
                    TypographyStyle.Paragraph
                    )
            )
            { Condition = conditionCurrentCalendar.Evaluate() };

            // Only this list gets bottom padding; the planned-calendar list below is created
            // without it.
            var list = new List(ListStyle.None)
            {
                Padding = StylesBuilder.PaddingBottom(ElementLength.SpacingUnit.larger)
            };
            CurrentCalendarCollapsablePanel.Children.Add(list);

            // Each LabelText pairs a translated label with a TextField whose text binding points
            // into the nested CurrentResourceCalendar object.
            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_CurrentCalendar_Activity", "Activity"), TypographyStyle.Paragraph),
                new TextField() {
                    KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.Activity)
                }
            ));

            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_CurrentCalendar_Partition", "Partition"), TypographyStyle.Paragraph),
                new TextField()
                {
                    KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.PartitionName)
                }
            ));

            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_CurrentCalendar_Region", "Region"), TypographyStyle.Paragraph),
                new TextField()
                {
                    KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.Region)
                }
            ));

            // Start and End sit side by side in one row and are shown as date-time strings instead
            // of raw values.
            list.AddChild(UIXBuilder.TextualElementsRow(
                new LabelText(
                    new Label(NlsStringUIX.Translate("ResourceStatus_CurrentCalendar_Start", "Start"), TypographyStyle.Paragraph),
                    new TextField()
                    {
                        KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.Start))
                    }
                ),
                new LabelText(
                    new Label(NlsStringUIX.Translate("ResourceStatus_CurrentCalendar_End", "End"), TypographyStyle.Paragraph),
                    new TextField()
                    {
                        KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.End))
                    }
                )
            ));

            // CanBeEmptyTxt is used for comments, which are allowed to be empty.
            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_CurrentCalendar_Comments", "Comments"), TypographyStyle.Paragraph),
                new TextField
                {
                    KOBind = KOBuilder.Text(KOHelpers.CanBeEmptyTxt<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.Comments))
                }
            ));

            // Credits is wrapped in its own ListItem with a condition, so the row only appears
            // when Credits holds a valid value instead of showing an empty field.
            list.AddChild(new ListItem
            {
                Condition = PValue.from(KOHelpers.IsValidValue<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.Credits)).Evaluate(),
                Children =
                {
                    new LabelText(
                        new Label(NlsStringUIX.Translate("ResourceStatus_CurrentCalendar_Credits", "Credits"), TypographyStyle.Paragraph),
                        new TextField()
                        {
                            KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.Credits)
                        }
                    )
                }
            });

            // Work start uses ToDateTimeStringSafe while Start and End use ToDateTimeString; Work
            // time reads the top-level TimeClockWorkTime, the same value and formatting as the
            // footer, not a calendar property.
            list.AddChild(UIXBuilder.TextualElementsRow(
                new LabelText(
                    new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_WorkStart", "Work start"), TypographyStyle.Paragraph),
                    new TextField()
                    {
                        KOBind = KOBuilder.Text(KOHelpers.ToDateTimeStringSafe<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.FirstWorkStart))
                    }
                ),
                new LabelText(
                    new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_WorkTime", "Work time"), TypographyStyle.Paragraph),
                    new TextField()
                    {
                        KOBind = KOBuilder.Text(KOHelpers.ToReadableHourMinutes<ResourceStatusViewModel>(x => x.TimeClockWorkTime))
                    }
                )
            ));

            // Break start is shown only when BreakStart is valid; its TextField takes the
            // formatted expression and the Meta typography through the constructor instead of a
            // KOBind initializer.
            list.AddChild(new ListItem
            {
                Condition = PValue.from(KOHelpers.IsValidValue<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.BreakStart)).Evaluate(),
                Children = {
                    new LabelText(
                        new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_BreakStart", "Break start"), TypographyStyle.Paragraph),
                        new TextField(
                            KOHelpers.ToDateTimeString<ResourceStatusViewModel>(x => x.CurrentResourceCalendar.BreakStart), TypographyStyle.Meta)
                    )
                }
            });

            // Pause time is bound to TimeClockPauseTime as is, without the hour/minute formatting
            // applied to work time.
            list.AddChild(new LabelText(
                    new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_PauseTime", "Pause time"), TypographyStyle.Paragraph),
                    new TextField()
                    {
                        KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.TimeClockPauseTime)
                    }
                )
            );

            // The panel is added to the page only after all of its rows have been built.
            mainPanel.AddChild(CurrentCalendarCollapsablePanel);
        }

        protected virtual void BuildPlannedCalendarCollapsable(MainPanel mainPanel)
        {
            // Same pattern as the current calendar but driven by PlannedResourceCalendarValid;
            // this section lists only activity, partition, region, start/end and comments, with no
            // credits, work, break or pause rows.
            var conditionPlannedCalendar = new PValue(KOHelpers.KoUnwrap<ResourceStatusViewModel>(x => x.PlannedResourceCalendarValid));
            this.PlannedCalendarCollapsablePanel = new CollapsablePanel(
                new Label(
                    NlsStringUIX.Translate("ResourceStatus_PlannedCalendar", "Planned Calendar"),
                    TypographyStyle.Paragraph
                    )
            )
            { Condition = conditionPlannedCalendar.Evaluate() };

            // No padding is set here, unlike the current-calendar list.
            var list = new List(ListStyle.None);
            PlannedCalendarCollapsablePanel.Children.Add(list);

            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_PlannedCalendar_Activity", "Activity"), TypographyStyle.Paragraph),
                new TextField()
                {
                    KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.PlannedResourceCalendar.Activity)
                }
            ));

            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_PlannedCalendar_Partition", "Partition"), TypographyStyle.Paragraph),
                new TextField()
                {
                    KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.PlannedResourceCalendar.PartitionName)
                }
            ));

            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_PlannedCalendar_Region", "Region"), TypographyStyle.Paragraph),
                new TextField()
                {
                    KOBind = KOBuilder.Text<ResourceStatusViewModel>(x => x.PlannedResourceCalendar.Region)
                }
            ));

            list.AddChild(UIXBuilder.TextualElementsRow(
                new LabelText(
                    new Label(NlsStringUIX.Translate("ResourceStatus_PlannedCalendar_Start", "Start"), TypographyStyle.Paragraph),
                    new TextField()
                    {
                        KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString<ResourceStatusViewModel>(x => x.PlannedResourceCalendar.Start))
                    }
                ),
                new LabelText(
                    new Label(NlsStringUIX.Translate("ResourceStatus_PlannedCalendar_End", "End"), TypographyStyle.Paragraph),
                    new TextField()
                    {
                        KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString<ResourceStatusViewModel>(x => x.PlannedResourceCalendar.End))
                    }
                )
            ));

            // Comments go through CanBeEmptyTxt, as in the current-calendar section.
            list.AddChild(new LabelText(
                new Label(NlsStringUIX.Translate("ResourceStatus_PlannedCalendar_Comments", "Comments"), TypographyStyle.Paragraph),
                new TextField
                {
                    KOBind = KOBuilder.Text(KOHelpers.CanBeEmptyTxt<ResourceStatusViewModel>(x => x.PlannedResourceCalendar.Comments))
                }
            ));

            // Added after the current-calendar panel, so it always appears below it.
            mainPanel.AddChild(PlannedCalendarCollapsablePanel);

        }

        protected override void BuildHeader()
        {
            // Header gets the translated page title and is written into the body element of the
            // page.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ResourceStatus_Title", "Resource status"), Html.Body);
        }

    }
}
