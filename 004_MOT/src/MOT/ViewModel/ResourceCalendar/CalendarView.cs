/*
 * Builds the calendar page from UIX elements bound to CalendarViewModel: a text with the update
 * time, a "no items" text shown only when CalendarItems is empty, and a list that repeats one item
 * per calendar entry with its title and its begin and end times.
 */
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Sql.calendar;

namespace MOT.ViewModel.ResourceCalendar
{
    /// <summary>
    /// Page of the resource calendar (CalendarViewModel): the calendar items of the shown period with
    /// their title and times, and the time of the last update.
    /// </summary>
    public class CalendarView : BasePage
    {
        /// <summary>
        /// Left empty: this page sets no script file.
        /// </summary>
        public override void SetJSFilePath() { }

        public override string SetPageTitle() => "MOT.ViewModel.ResourceCalendar.CalendarView";

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("Calendar_Title", "Calendar"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(new TextField() { KOBind = KOBuilder.Text<CalendarViewModel>(x => x.UpdateTime) });
            // The condition negates KOHelpers.Any over CalendarItems, so this text shows only when
            // there are no items.
            mainPanel.AddChild(new TextField(NlsStringUIX.Translate("Calendar_NoItems", "No Items"))
            {
                Condition = "!(" + KOHelpers.Any<CalendarViewModel>(x => x.CalendarItems) + ")"
            });
            // Foreach repeats the ListItem for each calendar item, so the bindings inside it are
            // read from ICalendarItem, not from the view model.
            mainPanel.AddChild(new List()
            {
                KOBind = KOBuilder.Foreach<CalendarViewModel>(x => x.CalendarItems),
                Children =
                {
                    new ListItem()
                    {
                        Children =
                        {
                            new TextField() { KOBind = KOBuilder.Text<ICalendarItem>(x => x.Title) },
                            new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString("Begin") + " + ' - ' + " + KOHelpers.ToDateTimeString("End")) }
                        }
                    }
                }
            });
        }
    }
}
