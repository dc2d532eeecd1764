/*
 * Holds the fields of one calendar creation request as a bindable IBean with no logic of its own.
 * The date range is held as nullable dates, the daily time window as separate hour and minute
 * integers, and the weekdays as seven booleans. Every setter goes through SetProperty, so a bound
 * form is notified field by field, and getJavaEntityClassName gives the Java class name it is
 * paired with.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Calendar
{
    /// <summary>
    /// Asks the server to create the resource calendar entries of one activity, once or repeated
    /// by Pattern until EndDate.
    /// </summary>
    public class MResourceCalendarCreationRequest : BindableBase, IBean
    {
        /// <summary>
        /// Returns a fixed Java class name that must match the paired class exactly.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.calendar.MResourceCalendarCreationRequest";
        }

        private int _CalendarActivityId;

        public int CalendarActivityId
        {
            get => _CalendarActivityId;
            set => SetProperty(ref _CalendarActivityId, value);
        }

        /// <summary>
        /// Nullable, so an unset date stays distinct from DateTime.MinValue. The times are carried
        /// separately by the hour and minute fields.
        /// </summary>
        private DateTime? _StartDate;

        public DateTime? StartDate
        {
            get => _StartDate;
            set => SetProperty(ref _StartDate, value);
        }

        private DateTime? _EndDate;

        public DateTime? EndDate
        {
            get => _EndDate;
            set => SetProperty(ref _EndDate, value);
        }

        /// <summary>
        /// Start and end times are plain ints with no range check. For example, 8:30 to 17:00 is
        /// StartHour 8, StartMinute 30, EndHour 17 and EndMinute 0.
        /// </summary>
        private int _StartHour;

        public int StartHour
        {
            get => _StartHour;
            set => SetProperty(ref _StartHour, value);
        }

        private int _StartMinute;

        public int StartMinute
        {
            get => _StartMinute;
            set => SetProperty(ref _StartMinute, value);
        }

        private int _EndHour;

        public int EndHour
        {
            get => _EndHour;
            set => SetProperty(ref _EndHour, value);
        }

        private int _EndMinute;

        public int EndMinute
        {
            get => _EndMinute;
            set => SetProperty(ref _EndMinute, value);
        }

        /// <summary>
        /// The time zone is carried as text, and this class does no parsing or validation of it.
        /// </summary>
        private string _TimeZone;

        public string TimeZone
        {
            get => _TimeZone;
            set => SetProperty(ref _TimeZone, value);
        }

        /// <summary>
        /// An int code whose values are not defined in this class, and it defaults to 0.
        /// </summary>
        private int _Pattern;

        public int Pattern
        {
            get => _Pattern;
            set => SetProperty(ref _Pattern, value);
        }

        private int _SchedulerPartitionId;

        public int SchedulerPartitionId
        {
            get => _SchedulerPartitionId;
            set => SetProperty(ref _SchedulerPartitionId, value);
        }

        private int _RegionId;

        public int RegionId
        {
            get => _RegionId;
            set => SetProperty(ref _RegionId, value);
        }

        private string _Comments;

        public string Comments
        {
            get => _Comments;
            set => SetProperty(ref _Comments, value);
        }

        /// <summary>
        /// These sit beside the weekday flags, and nothing in this class ties them to Pattern or to
        /// each other.
        /// </summary>
        private int _Days;

        public int Days
        {
            get => _Days;
            set => SetProperty(ref _Days, value);
        }

        private bool _OnlyWorkingDays;

        public bool OnlyWorkingDays
        {
            get => _OnlyWorkingDays;
            set => SetProperty(ref _OnlyWorkingDays, value);
        }

        /// <summary>
        /// Each weekday flag defaults to false, so a new request selects no day until one is set.
        /// </summary>
        private bool _Monday;

        public bool Monday
        {
            get => _Monday;
            set => SetProperty(ref _Monday, value);
        }

        private bool _Tuesday;

        public bool Tuesday
        {
            get => _Tuesday;
            set => SetProperty(ref _Tuesday, value);
        }

        private bool _Wednesday;

        public bool Wednesday
        {
            get => _Wednesday;
            set => SetProperty(ref _Wednesday, value);
        }

        private bool _Thursday;

        public bool Thursday
        {
            get => _Thursday;
            set => SetProperty(ref _Thursday, value);
        }

        private bool _Friday;

        public bool Friday
        {
            get => _Friday;
            set => SetProperty(ref _Friday, value);
        }

        private bool _Saturday;

        public bool Saturday
        {
            get => _Saturday;
            set => SetProperty(ref _Saturday, value);
        }

        private bool _Sunday;

        public bool Sunday
        {
            get => _Sunday;
            set => SetProperty(ref _Sunday, value);
        }

        /// <summary>
        /// An int code carried unchanged with no values defined here. It defaults to 0 like
        /// Pattern.
        /// </summary>
        private int _CollisionStrategy;

        public int CollisionStrategy
        {
            get => _CollisionStrategy;
            set => SetProperty(ref _CollisionStrategy, value);
        }
    }
}
