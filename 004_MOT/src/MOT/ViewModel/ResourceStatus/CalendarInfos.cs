/*
 * Holds one resource calendar entry as bindable properties for display. Assign fills every
 * property from an MResourceCalendar, or resets them all when it gets null. Each property writes
 * its backing field through SetProperty. The break start and credits are derived values rather
 * than direct copies.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Resourcecalendar;
using System;
using System.Linq;

namespace MOT.ViewModel.ResourceStatus
{
    public class CalendarInfos : BindableBase
    {
        private string _Activity;
        private string _PartitionName;
        private string _Region;
        private DateTime? _Start;
        private DateTime? _End;
        private string _Comments;
        private DateTime? _FirstWorkStart;
        private DateTime? _BreakStart;
        private bool _AutoEnd;
        private int? _Credits;

        public virtual void Assign(MResourceCalendar cal)
        {
            if (cal == null)
            {
                // In the null case strings become empty, not null, whereas the copy path below can
                // leave Activity null when the entry has no CalendarActivity.
                Activity = "";
                PartitionName = "";
                Region = "";
                Start = null;
                End = null;
                Comments = "";
                FirstWorkStart = null;
                AutoEnd = false;
                BreakStart = null;
                Credits = null;
                return;
            }

            // Missing Period or CalendarActivity yields null for the dependent fields rather than
            // throwing.
            Activity = cal.CalendarActivity?.Activity;
            PartitionName = cal.PartitionName;
            Region = cal.Region;
            Start = cal.Period?.StartTime;
            End = cal.Period?.EndTime;
            Comments = cal.Comments;
            FirstWorkStart = cal.FirstWorkStart;
            AutoEnd = cal.AutoEnd;
            // Only the most recent work activity matters. An empty or null list gives no activity.
            var wa = (cal.WorkActivities != null && cal.WorkActivities.Any()) ? cal.WorkActivities.Last() : null;
            // A break start exists only while the last activity is a pause. For example, with
            // activities [InPause, then another status], BreakStart is null.
            BreakStart = (wa != null && wa.Status == EMCalendarWorkActivityStatus.InPause) ? wa.Time : null;

            // Credits come from the application-wide resource model, not from the calendar entry.
            // They are shown only when an activity exists and its OfficeHour compares equal to
            // false. A missing activity makes the comparison false, so Credits stay null.
            Credits = (cal?.CalendarActivity?.OfficeHour == false) ? MLApplication.MLInstance.ResourceModel.Credits : null;

        }

        public string Activity
        {
            get { return _Activity; }
            set { SetProperty(ref _Activity, value); }
        }

        public string PartitionName
        {
            get { return _PartitionName; }
            set { SetProperty(ref _PartitionName, value); }
        }

        public string Region
        {
            get { return _Region; }
            set { SetProperty(ref _Region, value); }
        }

        public DateTime? Start
        {
            get { return _Start; }
            set { SetProperty(ref _Start, value); }
        }

        public DateTime? End
        {
            get { return _End; }
            set { SetProperty(ref _End, value); }
        }

        public string Comments
        {
            get { return _Comments; }
            set { SetProperty(ref _Comments, value); }
        }

        public DateTime? FirstWorkStart 
        {
            get { return _FirstWorkStart; }
            set { SetProperty(ref _FirstWorkStart, value); }
        }

        public DateTime? BreakStart
        {
            get { return _BreakStart; }
            set { SetProperty(ref _BreakStart, value); }
        }

        public bool AutoEnd
        {
            get { return _AutoEnd; }
            set { SetProperty(ref _AutoEnd, value); }
        }

        public int? Credits
        {
            get { return _Credits; }
            set { SetProperty(ref _Credits, value); }
        }

    }
}
