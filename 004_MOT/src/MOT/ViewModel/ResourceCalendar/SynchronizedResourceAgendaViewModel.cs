/*
 * Keeps a resource agenda filled with planned calendar entries read from local storage for a date
 * range, and keeps it current from two storage events. LoadDataInit picks the range, either a
 * stored one or a default from yesterday to a week ahead, and hands it to LoadData. LoadData runs
 * an event whose background step turns stored entries into calendar items and whose post step lets
 * the base class finish before LoadDataCompletedEvt fires. A list update replaces every item and
 * rebuilds the grouping, while a counter update patches report counters in place. Both update
 * handlers raise their change notifications through PostponeExecuteInUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Sql.calendar;
using MOT.Sql.sync;

namespace MOT.ViewModel.ResourceCalendar
{
    public class SynchronizedResourceAgendaViewModel : ResourceAgendaViewModel 
    {
        /// <summary>
        /// Viewed calendar range of the synchronized agenda.
        /// </summary>
        public DateTime AgendaFrom { get; set; }
        public DateTime AgendaTo { get; set; }

        /// <summary>
        /// Initializes a new instance of the SynchronizedResourceAgendaViewModel class.
        /// </summary>
        public SynchronizedResourceAgendaViewModel(bool suppressDataLoading = false) : base(suppressDataLoading)
        {
            groupCalendarsOnEachDay = false;
            // Both handlers are subscribed on a shared instance; Dispose unsubscribes them.
            MLApplication.MLInstance.CalendarManager.PlannedCalendarListUpdate += OnPlannedCalendarListUpdate;
            Storage.PlannedCalendarStorage.Instance.PlannedCalendarCounterUpdate += OnPlannedCalendarCounterUpdate;
        }

        protected override void Dispose(bool disposing)
        {
            // The base disposal runs first, and both handlers are detached only while the
            // application instance and its calendar manager can still be reached.
            base.Dispose(disposing);
            if (MLApplication.MLInstance?.CalendarManager != null)
            {
                MLApplication.MLInstance.CalendarManager.PlannedCalendarListUpdate -= OnPlannedCalendarListUpdate;
                Storage.PlannedCalendarStorage.Instance.PlannedCalendarCounterUpdate -= OnPlannedCalendarCounterUpdate;
            }
        }

        private void OnPlannedCalendarCounterUpdate(object sender, EventArgs e)
        {
            // The changed counters arrive as the event sender, a dictionary from calendar item id
            // to the new filled-reports counter; a sender of any other type is ignored.
            Dictionary<int, int> ChangedCounters = sender as Dictionary<int, int>;
            if (ChangedCounters == null)
            {
                return;
            }
            // Every entry is applied; an empty dictionary changes no counter.
            foreach (KeyValuePair<int, int> changed in ChangedCounters)
            {
                int calId = changed.Key;
                int newCounter = changed.Value;
                // Ids with no loaded item are skipped, so {7: 3} with no item of id 7 changes
                // nothing; a matched item must implement IReportableCalendarItem for the cast
                // below.
                ICalendarItem ici = CalendarItems.FirstOrDefault((ci => ci.Id == calId));
                if(ici != null)
                {
                    ((IReportableCalendarItem)ici).FilledReportsCounter = newCounter;
                }
            }
            // Notifications are posted to the UI thread even when no id matched, so bound views
            // re-read both collections.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    OnPropertyChanged("CalendarItems");
                    OnPropertyChanged("GroupedCalendarItems");
                }, null);
        }

        private void OnPlannedCalendarListUpdate(object sender, EventArgs e)
        {
            // The sender carries the full new list; anything else, including null, leaves the
            // agenda as it is.
            List<ICalendarItem> NewCalendars = sender as List<ICalendarItem>;
            if(NewCalendars == null)
            {
                return;
            }
            // Items are replaced rather than merged, and the grouping is rebuilt before notifying,
            // so both properties agree when the UI reads them.
            CalendarItems.Clear();
            CalendarItems.AddRange(NewCalendars);
            ReloadGroupedCalendarItems();
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    OnPropertyChanged("CalendarItems");
                    OnPropertyChanged("GroupedCalendarItems");
                }, null);
        }

        public override void LoadDataInit()
        {
            ICalendarRange storedRange = Synchronization.SmallStuffStorage.Instance.Get<ICalendarRange>("CALENDAR_RANGE");
            // Default range when run on day D runs from the start of D-1 through the end of D+7,
            // nine calendar days in all; it is used only when nothing is stored under
            // CALENDAR_RANGE.
            DateTime from = DateTimeUtils.RoundToBeginOfDay(DateTime.Now.AddDays(-1));
            DateTime to = DateTimeUtils.RoundToEndOfDay(DateTime.Now.AddDays(7));
            if(storedRange != null)
            {
                from = storedRange.Start;
                to = storedRange.End;
                Logger.info("SynchronizedResourceAgendaViewModel.LoadDataInit: " +
                    "At {0} the calendar range is set from 'SmallStuffStorage.CALENDAR_RANGE': " +
                    "START {1}, END {2}", DateTime.Now, from, to);
            }
            else
            {
                Logger.info("SynchronizedResourceAgendaViewModel.LoadDataInit: " +
                    "At {0} the calendar range is set from hardcoded values: " +
                    "START {1}, END {2}", DateTime.Now, from, to);
            }
            this.AgendaFrom = from;
            this.AgendaTo = to;

            LoadData(AgendaFrom, AgendaTo);
        }

        public override void LoadData(DateTime from, DateTime to)
        {
            MTimeInterval timeInterval = new MTimeInterval { StartTime = from, EndTime = to };
            // LoadDataBack reads the interval from the preceding step's ResultValue; the forced
            // path skips LoadDataPre and hands the interval straight through, while the normal
            // path leaves that step to LoadDataPre.
            if (ForceReLoadingData)
            {
                MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                    ev => EventResult.OK(timeInterval),
                    LoadDataBack, LoadDataPost),
                    timeInterval);
            }
            else
            {
                MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                    LoadDataPre, LoadDataBack, LoadDataPost), timeInterval);
            }
        }

        protected override EventResult LoadDataBack(MEvent ev, EventResult eventResult)
        {
            MTimeInterval timeInterval = eventResult.ResultValue as MTimeInterval;
            List<ICalendarItem> calendars = new List<ICalendarItem>();

            // Entries come only from local planned-calendar storage, and each is converted through
            // the calendar manager in storage order.
            List<Storage.OM.TBPlannedCalendarEntry> result = Storage.PlannedCalendarStorage.Instance.GetByTimeInterval(timeInterval);

            if (result != null)
            {
                foreach (var item in result)
                {
                    calendars.Add(MLApplication.MLInstance.CalendarManager.ToCalendar(item));
                }
            }
            else
            {
                // A null storage result still ends in OK with an empty list, so the caller gets an
                // empty agenda rather than a failure.
                Logger.info("SynchronizedResourceAgendaViewModel.LoadDataBack: no synchronized calendar found");
            }

            return EventResult.OK(calendars);
        }

        protected override void LoadDataPost(MEvent ev, EventResult eventResult)
        {
            // The base post step runs before listeners of LoadDataCompletedEvt are told.
            base.LoadDataPost(ev, eventResult);
            if(LoadDataCompletedEvt != null)
            {
                LoadDataCompletedEvt.Raise(this, null);
            }
        }

        protected override void OnCalendarSelected(ICalendarItem ci)
        {
            CalendarItemDetailsViewModel vm = MLApplication.MLInstance.MLViewModelFactory
                .CreateCalendarItemDetailsViewModel(ci, true);
            XScreen cisXScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(
                CalendarItemDetailsViewModel.WebViewName, vm);
            // The navigation stack is first unwound back to the synchronized agenda marker, so the
            // details screen is pushed directly on top of the agenda.
            XApplication.Instance.BackToPreviousMarker(CalendarViewModel.ViewSynchronizedAgenda, true);
            XApplication.Instance.NavigateTo(cisXScreen, EvviRel.AppBase.Gui.NavigationType.Back);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            
        }
    }
}
