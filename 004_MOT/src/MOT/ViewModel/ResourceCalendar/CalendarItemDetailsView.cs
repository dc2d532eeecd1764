/*
 * Builds a read-only details page for one calendar item out of UI elements whose text and
 * visibility come from Knockout binding expressions evaluated in the browser against
 * CalendarItemDetailsViewModel. Build places the item fields inside a panel bound to CalendarItem,
 * so their expressions resolve against that item, and then adds a collapsible work-activity list
 * bound to the view model root. The header and the activity block switch between a task variant
 * and a plain calendar variant through the client-side taskReferenced() expression. Each block
 * comes from its own virtual method, so a subclass can replace one block without rebuilding the
 * page.
 */
#region Using Directives

using System.Collections.Generic;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using KOH = EvviRel.AppBase.UIXView.KOBinding.KOHelpers;
using TypographyStyle = EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle;
using MOT.Sql.calendar;

#endregion Using Directives

namespace MOT.ViewModel.ResourceCalendar
{
    public class CalendarItemDetailsView : EvviRel.AppBase.UIXView.BasePage
    {
        #region Constructors

        public CalendarItemDetailsView()
        {            
            // Raw markup placed in the page header; here it is a script include for additional
            // client-side code.
            HeaderExt = "<script src='http://this.is.fake/js/converters.js'></script>";
        }

        #endregion Constructors

        #region Methods

        public override void SetJSFilePath()
        {
            // Binding expressions on this page call client functions such as taskReferenced and
            // getWorkActivityString, so those functions must exist in the loaded scripts or the
            // bindings fail at runtime.
            base.AddJSFilePath("MOT.ViewModel.ResourceCalendar.CalendarItemDetailsView.js");
        }

        public override string SetPageTitle()
        {
            // The title is the fixed class name rather than a translated string.
            return "CalendarItemDetailsView";
        }

        protected override void BuildHeader()
        {
            // These two headers have opposite conditions, so exactly one of them is shown for any
            // item.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("CalendarItemDetails_Task", "Calendar Item Task Details"), Html.Body).Condition = "taskReferenced()";
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("CalendarItemDetails_Calendar", "Calendar Details"), Html.Body).Condition = "!taskReferenced()";
        }

        protected override void Build(MainPanel mainPanel)
        {
            // The with binding makes CalendarItem the binding context, so child expressions such
            // as Title() or Begin() read that item's members; if CalendarItem is falsy, Knockout
            // renders none of these children.
            mainPanel.AddChild(
                new VerticalPanel
                {
                    KOBind = KOBuilder.With<CalendarItemDetailsViewModel>(x => x.CalendarItem),
                    Children =
                    {
                        BuildActivityBlock(),
                        BuildPlannedTimes(),
                        BuildLocationBlock(),
                        BuildInfoIDCBlock(),
                        BuildDescriptionBlock(),
                        BuildTimesBlock()
                    }
                });

            // This block is added outside the item panel so that its expressions resolve against
            // the view model root, where WorkActivities is defined.
            mainPanel.AddChild(BuildWorkActivitiesBlock());
        }

        protected virtual IElement BuildActivityBlock()
        {
            // For a task, the Activity label shows TaskId when the item has one and Id otherwise,
            // followed by an unlabelled Title; without a task, Title appears under the Activity
            // label. The typeof checks avoid a reference error when the item lacks that member.
            return new Panel
            {
                Children =
                {
                    new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_Activity", "Activity"), TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text("TaskId()") }, condition: "taskReferenced() && typeof TaskId !== 'undefined'"),
                    new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_Activity", "Activity"), TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text("Id()") }, condition: "taskReferenced() && typeof TaskId === 'undefined'"),
                    new TextField { KOBind = KOBuilder.Text("Title()"), Condition = "taskReferenced()" },
                    new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_Activity", "Activity"), TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text("Title()") }, condition: "!taskReferenced()")
                }
            };
        }

        protected virtual IElement BuildPlannedTimes()
        {
            // Planned start and end share one row, and each is formatted as a date-time from the
            // Begin() and End() values.
            return new Panel
            {
                Children =
                {
                    UIXBuilder.TextualElementsRow(
                        new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_PlannedStart", "Planned Start"), TypographyStyle.Label), new TextField(KOH.ToDateTimeString("Begin()"), TypographyStyle.Meta)),
                        new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_PlannedEnd", "Planned End"), TypographyStyle.Label), new TextField(KOH.ToDateTimeString("End()"), TypographyStyle.Meta)))
                }
            };
        }

        protected virtual IElement BuildLocationBlock()
        {
            // Location is bound without call parentheses; the Knockout text binding unwraps it if
            // it is an observable.
            return new LabelText(
                new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_Location", "Location"), TypographyStyle.Label),
                new TextField { KOBind = KOBuilder.Text("Location") },
                condition: "typeof Location !== 'undefined'");
        }

        protected virtual IElement BuildInfoIDCBlock()
        {
            // Carriage-return line endings are normalised before display, so "a\r\nb\rc" becomes
            // "a\nb\nc". The block appears only when InfoIdc exists and passes isValidValue.
            return new LabelText(
                 new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_InfoIdc", "Info IDC"), TypographyStyle.Label),
                 new TextField { KOBind = KOBuilder.Text(@"(InfoIdc().replace(/\r\n|\r/g, '\n'))") },
                 condition: "typeof InfoIdc !== 'undefined' && ko.evvirel.utils.isValidValue(InfoIdc)");
        }

        protected virtual IElement BuildDescriptionBlock() {
            // An empty description is shown as "--" instead of leaving the field blank.
            return new LabelText(
                 new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_Description", "Description"), TypographyStyle.Label),
                 new TextField { KOBind = KOBuilder.Text(KOHelpers.FillIfEmptyTxt("Description()", "--")) },
                 condition: "typeof Description !== 'undefined'");
        }

        protected virtual IElement BuildTimesBlock()
        {
            // All four time fields share one condition: Ended must exist, be valid and be truthy,
            // so work times appear only for ended items. For the start and end fields, the "--"
            // fallback is applied first and the result is then passed to date-time formatting.
            return new Panel
            {
                Children =
                {
                    UIXBuilder.TextualElementsRow(
                        new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_FirstWorkStart", "First work start"), TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.FillIfEmptyTxt("FirstWorkStart()", "--"))) }, condition: "typeof Ended !== 'undefined' && ko.evvirel.utils.isValidValue(Ended) && Ended()"),
                        new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_LastWorkEnd", "Last work end"), TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.FillIfEmptyTxt("LastWorkEnd()", "--"))) }, condition: "typeof Ended !== 'undefined' && ko.evvirel.utils.isValidValue(Ended) && Ended()")),
                    UIXBuilder.TextualElementsRow(
                        new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_WorkTime", "Work time"), TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text(KOHelpers.ToReadableHourMinutes("WorkTime()")) }, condition: "typeof Ended !== 'undefined' && ko.evvirel.utils.isValidValue(Ended) && Ended()"),
                        new LabelText(new Label(NlsStringUIX.Translate("ResourceCalendarItemDetails_PauseTime", "Pause time"), TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text(KOHelpers.ToReadableHourMinutes("PauseTime()")) }, condition: "typeof Ended !== 'undefined' && ko.evvirel.utils.isValidValue(Ended) && Ended()"))
                }
            };
        }

        protected virtual IElement BuildWorkActivitiesBlock()
        {
            // The panel is hidden entirely when WorkActivities is empty, so no empty header is
            // shown.
            return new CollapsablePanel(NlsStringUIX.Translate("CalendarItemDetails_WorkActivities", "Work Activity"), null)
            {
                Condition = KOH.IsNotEmptyArray<CalendarItemDetailsViewModel>(x => x.WorkActivities),
                Children =
                {
                    new List(ListStyle.None)
                    {
                        // foreach repeats the list item once for each activity, and $data refers
                        // to the current activity inside the item.
                        KOBind = KOBuilder.Foreach<CalendarItemDetailsViewModel>(x => x.WorkActivities),
                        Children =
                        {
                            new ListItem
                            {
                                // The label is given the expression getWorkActivityString($data)
                                // instead of a translated text, and it is paired with the
                                // activity's Time formatted as a date-time.
                                Children =
                                {
                                    new LabelText(new Label("getWorkActivityString($data)", TypographyStyle.Label), new TextField { KOBind = KOBuilder.Text(KOH.ToDateTimeString<IWorkActivity>(x => x.Time)) })
                                }
                            }
                        }
                    }
                }
            };
        }

        protected override void BuildFooter()
        {
            // The whole footer, including its only button, is rendered only when the command's
            // IsVisible value unwraps to true.
            Html.Body.Elements.Add(
                new Footer(FooterConfig)
                {
                    Padding = new ElementPadding(ElementLength.SpacingUnit.normal),
                    Condition = KOH.KoUnwrap<CalendarItemDetailsViewModel>(x => x.OpenTaskDetailsCommand.IsVisible),
                    Children =
                    {
                        new HorizontalPanel
                        {
                            XAlignment = LayoutAlignment.Start,
                            Children =
                            {
                                new Button(NlsStringUIX.Translate("CalendarItemDetails_TaskDetails", "Details"))
                                {
                                    // The button runs OpenTaskDetailsCommand through a command
                                    // binding, and its minimum width is fixed at 400 pixels.
                                    KOBind = KOBuilder.Command<CalendarItemDetailsViewModel>(x => x.OpenTaskDetailsCommand),
                                    MinWidth = new ElementLength(400, ElementLength.LengthUnit.Px)
                                }
                            }
                        }
                    }
                });
        }

        #endregion Methods
    }
}
