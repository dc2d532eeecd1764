using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.calendar;

namespace MOT.ViewModel.ResourceCalendar
{
    /// <summary>
    /// Base of the calendar screens (resource calendar, agenda, work history, appointment search).
    /// The page reports the shown period (OnViewChanged: day, week or month around a date); the
    /// items of that period are loaded in the background (LoadDataBack, which each calendar
    /// overrides) and shown as CalendarItems and, for the agenda, grouped by day.
    /// </summary>
    public class CalendarViewModel : XViewModel
    {
        public const string WebViewName = "/resource/Calendar.html";
        public const string ViewAgenda = "/resource/ResourceAgenda.html";
        public const string ViewSynchronizedAgenda = "/resource/SynchronizedResourceAgenda.html";

        public const string VIEWMODE_DAY = "day";
        public const string VIEWMODE_WEEK = "week";
        public const string VIEWMODE_MONTH = "month";
        public const string VIEWMODE_AGENDA = "agenda";
        public const string VIEWMODE_SYNCHRONIZED_AGENDA = "synchronized_agenda";

        private readonly bool _suppressDataLoading;

        /// <summary>
        /// True: an item spanning several days is shown in the group of each of its days; false:
        /// only in the group of the day it begins.
        /// </summary>
        protected bool groupCalendarsOnEachDay = true;

        protected readonly SmartWeakEvent<EventArgs> LoadDataCompletedEvt = new SmartWeakEvent<EventArgs>();

        /// <summary>Raised when the items of a period are shown.</summary>
        public event EventHandler<EventArgs> LoadDataCompleted
        {
            add { LoadDataCompletedEvt.Add(value); }
            remove { LoadDataCompletedEvt.Remove(value); }
        }

        public string ViewMode { get; set; } = VIEWMODE_WEEK;
        public DateTime ViewDate { get; set; } = DateTime.Today;

        public List<ICalendarItem> CalendarItems { get; protected set; } = new List<ICalendarItem>();
        public List<GroupedCalendarItems> GroupedCalendarItems { get; protected set; } = new List<GroupedCalendarItems>();

        /// <summary>The period whose items CalendarItems holds.</summary>
        public MTimeInterval CurrentCalendarInterval { get; protected set; }

        /// <summary>Set to load the period again even when it is the one shown.</summary>
        public bool ForceReLoadingData { get; set; }

        /// <summary>Changes whenever new items are shown, so the page redraws.</summary>
        public string UpdateTime { get; set; }

        public bool OnResourceAgendaView { get; set; }

        public ICalendarItem SelectedItem { get; set; }

        public MMenuCommand MOpenAgendaCommand { get; }
        public MMenuCommand MBackToCalendarViewCommand { get; }

        public CalendarViewModel(bool suppressDataLoading = false)
        {
            _suppressDataLoading = suppressDataLoading;

            MOpenAgendaCommand = new MMenuCommand(MApplication.GuiTranslate("Calendar_OpenAgenda", "Agenda"), null);
            MOpenAgendaCommand.OnEvent.OnEventPre = OnOpenAgenda;
            MBackToCalendarViewCommand = new MMenuCommand(MApplication.GuiTranslate("Calendar_BackToCalendar", "Calendar"), null);
            MBackToCalendarViewCommand.OnEvent.OnEventPre = OnBackToCalendarView;
            MBackToCalendarViewCommand.IsVisible = false;
        }

        #region Loading

        /// <summary>
        /// Loads the period of the current view mode and date (the agendas load their own range).
        /// </summary>
        public virtual void LoadDataInit()
        {
            var interval = GetInterval(ViewMode, ViewDate);
            LoadData(interval.StartTime.Value, interval.EndTime.Value);
        }

        /// <summary>Called by the page when the user changes the shown period.</summary>
        public virtual void OnViewChanged(string mode, DateTime date)
        {
            ViewMode = mode;
            ViewDate = date;
            if (_suppressDataLoading)
                return;
            var interval = GetInterval(mode, date);
            LoadData(interval.StartTime.Value, interval.EndTime.Value);
        }

        public virtual void LoadData(DateTime from, DateTime to)
        {
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(LoadDataPre, LoadDataBack, LoadDataPost),
                new MTimeInterval { StartTime = from, EndTime = to });
        }

        /// <summary>
        /// Loads the period on the calling thread; used when a synchronisation brought new data.
        /// </summary>
        public void LoadDataSyncImpl(DateTime from, DateTime to, Action onLoaded)
        {
            var ev = new MEvent(new MTimeInterval { StartTime = from, EndTime = to });
            var pre = LoadDataPre(ev);
            if (pre == null || pre.Result != EventResult.ResultFlag.Ok)
                return;
            LoadDataPost(ev, LoadDataBack(ev, pre));
            onLoaded?.Invoke();
        }

        /// <summary>
        /// Hands the period to the background; a period already shown is not loaded again unless
        /// ForceReLoadingData is set.
        /// </summary>
        protected virtual EventResult LoadDataPre(MEvent ev)
        {
            var interval = ev.Additional as MTimeInterval;
            if (interval == null)
                return EventResult.Canceled();
            if (!ForceReLoadingData && CurrentCalendarInterval != null
                && CurrentCalendarInterval.StartTime == interval.StartTime && CurrentCalendarInterval.EndTime == interval.EndTime)
                return EventResult.Canceled();
            return EventResult.OK(interval);
        }

        /// <summary>Loads the items of the period (ResultValue of the pre result).</summary>
        protected virtual EventResult LoadDataBack(MEvent ev, EventResult eventResult)
        {
            return EventResult.OK(new List<ICalendarItem>());
        }

        protected virtual void LoadDataPost(MEvent ev, EventResult eventResult)
        {
            if (eventResult?.ResultValue is IEnumerable<ICalendarItem> items)
            {
                CalendarItems = items.ToList();
                CurrentCalendarInterval = ev.Additional as MTimeInterval;
                ForceReLoadingData = false;
                ReloadGroupedCalendarItems();
                UpdateTime = DateTime.Now.ToString();
                OnPropertyChanged(nameof(CalendarItems));
                OnPropertyChanged(nameof(GroupedCalendarItems));
                OnPropertyChanged(nameof(UpdateTime));
                LoadDataCompletedEvt.Raise(this, EventArgs.Empty, false);
            }
        }

        /// <summary>
        /// Groups the items by day, in time order; see groupCalendarsOnEachDay.
        /// </summary>
        protected void ReloadGroupedCalendarItems()
        {
            var groups = new SortedDictionary<DateTime, List<ICalendarItem>>();
            foreach (var item in CalendarItems.Where(c => c.Begin.HasValue).OrderBy(c => c.Begin))
            {
                var day = item.Begin.Value.Date;
                var last = groupCalendarsOnEachDay && item.End.HasValue && item.End.Value.Date > day ? item.End.Value.Date : day;
                for (; day <= last; day = day.AddDays(1))
                {
                    if (!groups.TryGetValue(day, out var list))
                        groups[day] = list = new List<ICalendarItem>();
                    list.Add(item);
                }
            }
            GroupedCalendarItems = groups.Select(g => new GroupedCalendarItems
            {
                Key = g.Key,
                KeyStringValue = g.Key.ToShortDateString(),
                CalendarItems = g.Value
            }).ToList();
        }

        /// <summary>
        /// The period a view mode shows around a date: the day, the week from Monday, or the month.
        /// </summary>
        public static MTimeInterval GetInterval(string mode, DateTime date)
        {
            var start = date.Date;
            var end = start.AddDays(1);
            if (mode == VIEWMODE_WEEK)
            {
                start = start.AddDays(-(((int)start.DayOfWeek + 6) % 7));
                end = start.AddDays(7);
            }
            else if (mode == VIEWMODE_MONTH)
            {
                start = new DateTime(start.Year, start.Month, 1);
                end = start.AddMonths(1);
            }
            return new MTimeInterval { StartTime = start, EndTime = end.AddTicks(-1) };
        }

        #endregion

        #region Selection

        /// <summary>Called by the page when an empty slot is chosen.</summary>
        public virtual void OnCalendarSlotSelected(DateTime time)
        {
        }

        /// <summary>Called by the page with the id of the chosen item.</summary>
        public void OnCalendarItemClick(int id)
        {
            var item = CalendarItems.FirstOrDefault(c => c.Id == id);
            if (item == null)
                return;
            SelectedItem = item;
            OnCalendarItemSelected(item);
        }

        /// <summary>Opens the item of the given class id and id (a user notification's entity).</summary>
        public void OnCalendarItemClick(int cid, int id)
        {
            var item = CalendarItems.FirstOrDefault(c => c.Cid == cid && c.Id == id);
            if (item == null)
                return;
            SelectedItem = item;
            OnCalendarItemSelected(item);
        }

        protected virtual void OnCalendarItemSelected(ICalendarItem calendarItem)
        {
        }

        #endregion

        #region Calendar and agenda view

        protected virtual EventResult OnOpenAgenda(MEvent ev)
        {
            ViewMode = VIEWMODE_AGENDA;
            if (this is ResourceAgendaViewModel agenda)
            {
                XApplication.Instance.NavigateTo(MLApplication.MLInstance.XViewFatory.ResourceAgendaScreen(agenda), NavigationType.Back);
            }
            return null;
        }

        protected virtual EventResult OnBackToCalendarView(MEvent ev)
        {
            OnResourceAgendaView = false;
            MOpenAgendaCommand.IsVisible = true;
            MBackToCalendarViewCommand.IsVisible = false;
            XApplication.Instance.BackToPreviousMarker(WebViewName, true);
            return null;
        }

        #endregion

        /// <summary>
        /// Grouping roles whose task allocations the calendar leaves out of its queries: the children
        /// of a task group, which are scheduled through their father.
        /// </summary>
        protected virtual Set<int> QrTaskAllocNotSchedGroupingRoles()
        {
            return new Set<int>(MTaskSchedGroupingRoleConstants.DYNAMIC_PACKAGE_CHILD,
                MTaskSchedGroupingRoleConstants.STATIC_PACKAGE_CHILD,
                MTaskSchedGroupingRoleConstants.AUTO_PACKAGE_CHILD);
        }

        /// <summary>
        /// Grouping roles whose task work the calendar leaves out: the children of a task group, whose
        /// work runs on their father.
        /// </summary>
        protected virtual Set<int> QrTaskWorkNotSchedGroupingRoles()
        {
            return QrTaskAllocNotSchedGroupingRoles();
        }
    }

    /// <summary>The calendar items of one day of an agenda.</summary>
    public class GroupedCalendarItems
    {
        public DateTime Key { get; set; }
        public string KeyStringValue { get; set; }
        public List<ICalendarItem> CalendarItems { get; set; }
    }
}
