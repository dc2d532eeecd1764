/*
 * Carries the time bookkeeping of one task (accumulated durations, optional minimums and the start
 * stamps of running phases) and derives current totals from them. The int durations are added to
 * minute differences, so the Current*Min methods treat them as minutes. The preparation, work and
 * travel totals add the stored duration to the minutes between a start stamp and either
 * SuspendStarted or DateTime.Now, round with StaticRound, then pass the sum through
 * CheckMinimumTime. The on-site and remote totals instead give the running work clock to one side
 * only, chosen by the RemoteWork flag. Results depend on the clock, so two calls can differ.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskTimeInfo : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        public MTaskTimeInfo() : base() { }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskTimeInfo";
        }

        #region bindable properties



        /// <summary>
        /// Plain int durations default to 0 when never set, and the Current*Min methods add minute
        /// counts to them.
        /// </summary>
        private int _EditedHomeTravelTime;
        private DateTime? _EnterField;
        private DateTime? _FirstPreparationStart;
        private DateTime? _FirstTripStart;
        private DateTime? _FirstWorkStart;
        private List<MTaskHistory> _History;
        private int _HomeTravelTime;
        private bool _HomeTrip;
        private DateTime? _HomeTripStarted;
        private DateTime? _LastWorkEnd;
        private DateTime? _LeaveField;
        /// <summary>
        /// The Minimum* values are nullable, and null means no minimum: CheckMinimumTime's
        /// comparison with a null int? is false, so the time passes through unchanged.
        /// </summary>
        private int? _MinimumOnSiteWorkTime;
        private int? _MinimumPreparationTime;
        private int? _MinimumRemoteWorkTime;
        private int? _MinimumTravelTime;
        private int? _MinimumWorkTime;
        private int _OnsiteWorkTime;
        private int _PastPauseTime;
        private int _PastTripTime;
        private int _PastWorkTime;
        private int _PauseTimeMin;
        private int? _PkgDuration;
        private DateTime? _PostWorkStarted;
        private int _PostWorkTime;
        private DateTime? _PreparationStarted;
        private int _PreparationTime;
        private bool _RemoteWork;
        private int _RemoteWorkTime;
        private int? _RestDuration;
        private DateTime? _StartPauseTime;
        private DateTime? _SuspendStarted;
        private int _TravelTime;
        private DateTime? _TripStarted;
        private DateTime? _WorkStarted;
        private int _WorkTime;

        public int EditedHomeTravelTime
        {
            get
            {
                return _EditedHomeTravelTime;
            }
            set
            {
                SetProperty(ref _EditedHomeTravelTime, value);
            }
        }

        public DateTime? EnterField
        {
            get
            {
                return _EnterField;
            }
            set
            {
                SetProperty(ref _EnterField, value);
            }
        }

        public DateTime? FirstPreparationStart
        {
            get
            {
                return _FirstPreparationStart;
            }
            set
            {
                SetProperty(ref _FirstPreparationStart, value);
            }
        }

        public DateTime? FirstTripStart
        {
            get
            {
                return _FirstTripStart;
            }
            set
            {
                SetProperty(ref _FirstTripStart, value);
            }
        }

        public DateTime? FirstWorkStart
        {
            get
            {
                return _FirstWorkStart;
            }
            set
            {
                SetProperty(ref _FirstWorkStart, value);
            }
        }

        public List<MTaskHistory> History
        {
            get
            {
                return _History;
            }
            set
            {
                SetProperty(ref _History, value);
            }
        }

        public int HomeTravelTime
        {
            get
            {
                return _HomeTravelTime;
            }
            set
            {
                SetProperty(ref _HomeTravelTime, value);
            }
        }

        public bool HomeTrip
        {
            get
            {
                return _HomeTrip;
            }
            set
            {
                SetProperty(ref _HomeTrip, value);
            }
        }

        public DateTime? HomeTripStarted
        {
            get
            {
                return _HomeTripStarted;
            }
            set
            {
                SetProperty(ref _HomeTripStarted, value);
            }
        }

        public DateTime? LastWorkEnd
        {
            get
            {
                return _LastWorkEnd;
            }
            set
            {
                SetProperty(ref _LastWorkEnd, value);
            }
        }

        public DateTime? LeaveField
        {
            get
            {
                return _LeaveField;
            }
            set
            {
                SetProperty(ref _LeaveField, value);
            }
        }

        public int? MinimumOnSiteWorkTime
        {
            get
            {
                return _MinimumOnSiteWorkTime;
            }
            set
            {
                SetProperty(ref _MinimumOnSiteWorkTime, value);
            }
        }

        public int? MinimumPreparationTime
        {
            get
            {
                return _MinimumPreparationTime;
            }
            set
            {
                SetProperty(ref _MinimumPreparationTime, value);
            }
        }

        public int? MinimumRemoteWorkTime
        {
            get
            {
                return _MinimumRemoteWorkTime;
            }
            set
            {
                SetProperty(ref _MinimumRemoteWorkTime, value);
            }
        }

        public int? MinimumTravelTime
        {
            get
            {
                return _MinimumTravelTime;
            }
            set
            {
                SetProperty(ref _MinimumTravelTime, value);
            }
        }

        public int? MinimumWorkTime
        {
            get
            {
                return _MinimumWorkTime;
            }
            set
            {
                SetProperty(ref _MinimumWorkTime, value);
            }
        }

        public int OnsiteWorkTime
        {
            get
            {
                return _OnsiteWorkTime;
            }
            set
            {
                SetProperty(ref _OnsiteWorkTime, value);
            }
        }

        public int PastPauseTime
        {
            get
            {
                return _PastPauseTime;
            }
            set
            {
                SetProperty(ref _PastPauseTime, value);
            }
        }

        public int PastTripTime
        {
            get
            {
                return _PastTripTime;
            }
            set
            {
                SetProperty(ref _PastTripTime, value);
            }
        }

        public int PastWorkTime
        {
            get
            {
                return _PastWorkTime;
            }
            set
            {
                SetProperty(ref _PastWorkTime, value);
            }
        }

        public int PauseTimeMin
        {
            get
            {
                return _PauseTimeMin;
            }
            set
            {
                SetProperty(ref _PauseTimeMin, value);
            }
        }

        public int? PkgDuration
        {
            get
            {
                return _PkgDuration;
            }
            set
            {
                SetProperty(ref _PkgDuration, value);
            }
        }

        public DateTime? PostWorkStarted
        {
            get
            {
                return _PostWorkStarted;
            }
            set
            {
                SetProperty(ref _PostWorkStarted, value);
            }
        }

        public int PostWorkTime
        {
            get
            {
                return _PostWorkTime;
            }
            set
            {
                SetProperty(ref _PostWorkTime, value);
            }
        }

        public DateTime? PreparationStarted
        {
            get
            {
                return _PreparationStarted;
            }
            set
            {
                SetProperty(ref _PreparationStarted, value);
            }
        }

        public int PreparationTime
        {
            get
            {
                return _PreparationTime;
            }
            set
            {
                SetProperty(ref _PreparationTime, value);
            }
        }

        public bool RemoteWork
        {
            get
            {
                return _RemoteWork;
            }
            set
            {
                SetProperty(ref _RemoteWork, value);
            }
        }

        public int RemoteWorkTime
        {
            get
            {
                return _RemoteWorkTime;
            }
            set
            {
                SetProperty(ref _RemoteWorkTime, value);
            }
        }

        public int? RestDuration
        {
            get
            {
                return _RestDuration;
            }
            set
            {
                SetProperty(ref _RestDuration, value);
            }
        }

        public DateTime? StartPauseTime
        {
            get
            {
                return _StartPauseTime;
            }
            set
            {
                SetProperty(ref _StartPauseTime, value);
            }
        }

        public DateTime? SuspendStarted
        {
            get
            {
                return _SuspendStarted;
            }
            set
            {
                SetProperty(ref _SuspendStarted, value);
            }
        }

        public int TravelTime
        {
            get
            {
                return _TravelTime;
            }
            set
            {
                SetProperty(ref _TravelTime, value);
            }
        }

        public DateTime? TripStarted
        {
            get
            {
                return _TripStarted;
            }
            set
            {
                SetProperty(ref _TripStarted, value);
            }
        }

        public DateTime? WorkStarted
        {
            get
            {
                return _WorkStarted;
            }
            set
            {
                SetProperty(ref _WorkStarted, value);
            }
        }

        public int WorkTime
        {
            get
            {
                return _WorkTime;
            }
            set
            {
                SetProperty(ref _WorkTime, value);
            }
        }
        #endregion

        /// <summary>
        /// Clamps a computed time. A negative value becomes 0 before any minimum is applied, and a
        /// value below min is raised to it. Examples: (-3, 15) gives 0, (5, 15) gives 15, (20, 15)
        /// gives 20, (5, null) gives 5. The min??0 fallback is never reached with a null min,
        /// because time &lt; null is false.
        /// </summary>
        private int CheckMinimumTime(int time, int? min)
        {
            if (time < 0)
            {
                return 0;
            }
            if (time < min)
            {
                return min??0;
            }
            return time;
        }

        /// <summary>
        /// Gives the preparation minutes so far. With no PreparationStarted, only the stored
        /// PreparationTime counts; otherwise the running stretch is added to it. Example:
        /// PreparationTime 10, started 09:00, now 09:07:40. Nearest rounding turns 7.67 minutes
        /// into 8, so the total is 18 before the minimum check.
        /// </summary>
        public int CurrentPreparationTimeMin(TimeRoundingType rounding = TimeRoundingType.Nearest)
        {
            if (!PreparationStarted.HasValue)
            {
                return CheckMinimumTime(PreparationTime, MinimumPreparationTime);
            }
            else
            {
                // While suspended, the stretch is measured up to SuspendStarted, so the total
                // stays fixed instead of growing with the clock. The work and travel totals follow
                // the same rule.
                DateTime endTime = SuspendStarted.HasValue ? SuspendStarted.Value : DateTime.Now;
                int diff = Round((endTime - PreparationStarted.Value).TotalMinutes, rounding);
                return CheckMinimumTime(PreparationTime + diff, MinimumPreparationTime);
            }
        }

        /// <summary>
        /// Builds the work total from OnsiteWorkTime, not WorkTime, and checks it against
        /// MinimumWorkTime. When toNow is set, the minutes since LeaveField (0 if unset) are added
        /// on top. Those minutes always use CurrentAfterLeaveTimeMin's default Nearest rounding,
        /// whatever rounding argument is passed here.
        /// </summary>
        public int CurrentWorkTimeMin(TimeRoundingType rounding = TimeRoundingType.Nearest, bool toNow = false)
        {
            int currAfterLeaveAdd = toNow ? CurrentAfterLeaveTimeMin() : 0;
            if (!WorkStarted.HasValue)
            {
                return CheckMinimumTime(OnsiteWorkTime + currAfterLeaveAdd, MinimumWorkTime);
            }
            else
            {
                DateTime endTime = SuspendStarted.HasValue ? SuspendStarted.Value : DateTime.Now; 
                int diff = Round((endTime - WorkStarted.Value).TotalMinutes, rounding);
                return CheckMinimumTime(OnsiteWorkTime + diff + currAfterLeaveAdd, MinimumWorkTime);
            }
        }

        /// <summary>
        /// Parameterless wrapper for binding: it uses Nearest rounding and adds no after-leave
        /// minutes.
        /// </summary>
        [EvviRel.AppBase.Db.Transient]
        public int CurrentWorkTimeMinutes
        {
            get
            {
                return CurrentWorkTimeMin();
            }
        }

        /// <summary>
        /// Works like CurrentWorkTimeMin with toNow false, except that both stamps are cut to whole
        /// minutes before subtracting, so the result counts minute boundaries crossed. Example: a
        /// start of 10:00:50 and an end of 10:01:10 give 1, where Nearest rounding of the 20-second
        /// gap would give 0.
        /// </summary>
        [EvviRel.AppBase.Db.Transient]
        public int CurrentWorkTimeMinutesIgnoreSeconds
        {
            get
            {
                if (!WorkStarted.HasValue)
                {
                    return CheckMinimumTime(OnsiteWorkTime, MinimumWorkTime);
                }
                DateTime endTime = (SuspendStarted.HasValue) ? SuspendStarted.Value : DateTime.Now;
                endTime = endTime.AddSeconds(-endTime.Second);
                endTime = endTime.AddMilliseconds(-endTime.Millisecond);
                DateTime startTime = WorkStarted.Value;
                startTime = startTime.AddSeconds(-startTime.Second);
                startTime = startTime.AddMilliseconds(-startTime.Millisecond);
                TimeSpan diff = (endTime - startTime);
                return CheckMinimumTime(OnsiteWorkTime + (int) diff.TotalMinutes, MinimumWorkTime);
            }
        }
        /// <summary>
        /// Gives the on-site minutes. The clock since WorkStarted counts only when RemoteWork is
        /// false, and it runs to DateTime.Now even while suspended; Convert.ToInt32 rounds half to
        /// even. A non-positive total gives 0, unless WorkStarted and FirstTripStart are both set
        /// and either WorkStarted or FirstWorkStart is at or after FirstTripStart (a null
        /// FirstWorkStart compares false). In that case CheckMinimumTime still turns a negative sum
        /// into 0, so MinimumOnSiteWorkTime is applied only to an exact 0. Example: a total of 0,
        /// work started after the first trip and a minimum of 30 give 30.
        /// </summary>
        public int CurrentOnSiteWorkTimeMin()
        {
            int additional = (WorkStarted.HasValue && !RemoteWork)
                ? Convert.ToInt32((DateTime.Now - WorkStarted.Value).TotalMinutes) : 0;
            if (OnsiteWorkTime + additional <= 0)
            {
                if (WorkStarted != null && FirstTripStart != null)
                {
                    if (WorkStarted >= FirstTripStart || FirstWorkStart >= FirstTripStart)
                        return CheckMinimumTime(OnsiteWorkTime + additional, MinimumOnSiteWorkTime);
                }
                return 0;
            }
            else
                return CheckMinimumTime(OnsiteWorkTime + additional, MinimumOnSiteWorkTime);
        }


        /// <summary>
        /// Remote counterpart of the on-site total: the running clock counts only when RemoteWork
        /// is true. A non-positive total goes on to the minimum check only when FirstWorkStart is
        /// set and either no trip was started or FirstWorkStart comes before FirstTripStart;
        /// otherwise the result is 0. A negative sum still ends as 0, so MinimumRemoteWorkTime is
        /// applied only to an exact 0.
        /// </summary>
        public int CurrentRemoteWorkTimeMin()
        {
            int additional = (WorkStarted.HasValue && RemoteWork)
                ? Convert.ToInt32((DateTime.Now - WorkStarted.Value).TotalMinutes) : 0;
            if (RemoteWorkTime + additional <= 0)
            {
                if (!((FirstWorkStart.HasValue) && ((!FirstTripStart.HasValue) || (FirstWorkStart < FirstTripStart))))
                    return 0;
            }
            return CheckMinimumTime(RemoteWorkTime + additional, MinimumRemoteWorkTime);
        }

        /// <summary>
        /// The running stretch goes into at most one of the two parts, chosen by RemoteWork, so it
        /// is not counted twice. Each part applies its own minimum before the two are added.
        /// </summary>
        public int CurrentOnSiteAndRemoteWorkTimeMin()
        {
            return CurrentRemoteWorkTimeMin() + CurrentOnSiteWorkTimeMin();
        }

        /// <summary>
        /// Same shape as the preparation total, using TripStarted, TravelTime and
        /// MinimumTravelTime.
        /// </summary>
        public int CurrentTravelTimeMin(TimeRoundingType rounding = TimeRoundingType.Nearest)
        {
            if (!TripStarted.HasValue)
            {
                return CheckMinimumTime(TravelTime, MinimumTravelTime);
            }
            else
            {
                DateTime endTime = SuspendStarted.HasValue ? SuspendStarted.Value : DateTime.Now;
                int diff = Round((endTime - TripStarted.Value).TotalMinutes, rounding);
                return CheckMinimumTime(TravelTime + diff, MinimumTravelTime);
            }
        }

        /// <summary>
        /// Binding wrapper that uses Nearest rounding.
        /// </summary>
        [EvviRel.AppBase.Db.Transient]
        public int CurrentTravelTimeMinutes
        {
            get
            {
                return CurrentTravelTimeMin();
            }
        }


        /// <summary>
        /// Unlike the other totals, this one has no minimum, no clamp to 0 and no suspend handling;
        /// the stretch since PostWorkStarted always runs to DateTime.Now.
        /// </summary>
        public int CurrentPostWorkTimeMin(TimeRoundingType rounding = TimeRoundingType.Nearest)
        {
            if (!PostWorkStarted.HasValue)
            {
                return PostWorkTime;
            }
            else
            {
                int diff = Round((DateTime.Now - PostWorkStarted.Value).TotalMinutes, rounding);
                return (PostWorkTime) + diff;
            }
        }

        /// <summary>
        /// Gives the minutes from LeaveField up to now, or 0 when it is unset. A LeaveField in the
        /// future gives a negative number.
        /// </summary>
        public int CurrentAfterLeaveTimeMin(TimeRoundingType rounding = TimeRoundingType.Nearest)
        {
            if (!LeaveField.HasValue)
            {
                return 0;
            }
            else
            {
                return Round((DateTime.Now - LeaveField.Value).TotalMinutes, rounding);
            }
        }

        public int Round(double value, TimeRoundingType rounding)
        {
            return StaticRound(value, rounding);
        }

        /// <summary>
        /// Nearest is 0, so it is also the value of an unset TimeRoundingType.
        /// </summary>
        public enum TimeRoundingType
        {
            Nearest = 0,
            Floor = 1,
            Ceil = 2
        }
        /// <summary>
        /// Converts fractional minutes to int. Math.Round uses round-half-to-even, so 2.5 gives 2
        /// and 3.5 gives 4. Floor and Ceiling differ on negatives: -0.5 gives -1 with Floor and 0
        /// with Ceil. Any other enum value truncates toward zero.
        /// </summary>
        public static int StaticRound(double value, TimeRoundingType rounding)
        {
            switch (rounding)
            {
                case TimeRoundingType.Nearest:
                    return (int)Math.Round(value);
                case TimeRoundingType.Floor:
                    return (int)Math.Floor(value);
                case TimeRoundingType.Ceil:
                    return (int)Math.Ceiling(value);
                default:
                    return (int)value;
            }
        }
    }
}
