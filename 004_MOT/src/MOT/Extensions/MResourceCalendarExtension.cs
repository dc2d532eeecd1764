/*
 * Derives working and pause durations for a resource calendar from its list of work activities,
 * and tells whether the calendar may be activated yet. Both duration methods replay the same list
 * while holding one open start time: each status either opens an interval or closes it and adds
 * its length. An interval still open at the end is counted up to the current local time.
 * Activities timed before FirstWorkStart are ignored, and the list is read in stored order, so it
 * must already be chronological; the string variants only format these spans.
 */
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Resourcecalendar;
using System;
using System.Linq;
using MOT.Communication.Datatypes.Resourcecalendar;

namespace MOT.Extensions
{
    public static class MResourceCalendarExtension
    {
        public static bool IsActivable(this MResourceCalendar self)
        {
            // Ticks are compared against the local clock, so the calendar becomes activable only
            // strictly after ActivableAfter; a null calendar or an Id of zero or less is never
            // activable.
            if (self == null || self.Id <= 0 || !self.ActivableAfter.HasValue) return false;
            // Returns false if ActivableAfter has no value.
            return DateTime.Now.Ticks > self.ActivableAfter.Value.Ticks;
        }

        public static string InWorkTime(this MResourceCalendar self)
        {
            var span = self.InWorkTimeSpan();
            return span.ToTimeSpanString();
        }

        /// <summary>
        /// Started and Finished open a work interval at the activity time, and InPause and Stopped
        /// close it. Example: Started 08:00, InPause 10:00, Finished 10:15 and nothing after, read
        /// at 11:00, gives 2h plus 45 min = 2h45m.
        /// </summary>
        public static TimeSpan InWorkTimeSpan(this MResourceCalendar self)
        {
            var wt = 0L; //working time will be here

            DateTime? wds = null;

            if (self.WorkActivities != null)
            {
                foreach (var wa in self.WorkActivities)
                {
                    // Null activities are skipped here, as in the pause computation below.
                    if (wa == null) continue;

                    // If Time or FirstWorkStart is null this comparison is false, so such entries
                    // are not skipped here.
                    if (wa.Time < self.FirstWorkStart) continue;

                    switch (wa.Status)
                    {
                        case EMCalendarWorkActivityStatus.Started:
                            // A second Started with no closing entry between replaces the open
                            // start time, so the earlier stretch is not counted.
                            wds = wa.Time;
                            break;
                        case EMCalendarWorkActivityStatus.InPause:
                            // A closing status with no open interval is ignored; continue here
                            // moves on to the next activity.
                            if (wds == null) //We should never get there
                                continue;
                            wt += wa.Time.Value.Subtract(wds.Value).Ticks;
                            wds = null;
                            break;
                        case EMCalendarWorkActivityStatus.Stopped:
                            if (wds == null) //We should never get there
                                continue;
                            wt += wa.Time.Value.Subtract(wds.Value).Ticks;
                            wds = null;
                            break;
                        case EMCalendarWorkActivityStatus.Finished:
                            wds = wa.Time;
                            break;
                    }
                }
            }

            // An interval still open, because the last status was Started or Finished, keeps
            // growing with DateTime.Now, so repeated calls return increasing values.
            if (wds != null)
                wt += DateTime.Now.Subtract(wds.Value).Ticks;

            return new TimeSpan(wt);
        }


        public static string InPauseTime(this MResourceCalendar self)
        {
            var span = self.InPauseTimeSpan();
            return span.ToTimeSpanString();
        }

        /// <summary>
        /// Mirrors InWorkTimeSpan: only InPause opens a pause interval, and Started, Stopped or
        /// Finished close it. Example: InPause 10:00 followed by Finished 10:15 gives 15 minutes;
        /// an InPause with nothing after it counts up to now.
        /// </summary>
        public static TimeSpan InPauseTimeSpan(this MResourceCalendar self)
        {
            var pt = 0L;//pause time will be here

            DateTime? pds = null;
            if (self.WorkActivities != null)
            {
                foreach (var wa in self.WorkActivities)
                {
                    if (wa == null) continue;

                    if (wa.Time < self.FirstWorkStart) continue;

                    switch (wa.Status)
                    {
                        case EMCalendarWorkActivityStatus.Started:
                            if (pds == null)
                                continue;
                            pt += wa.Time.Value.Subtract(pds.Value).Ticks;
                            pds = null;
                            break;
                        case EMCalendarWorkActivityStatus.Stopped:
                            if (pds == null)
                                continue;
                            pt += wa.Time.Value.Subtract(pds.Value).Ticks;
                            pds = null;
                            break;
                        case EMCalendarWorkActivityStatus.InPause:
                            pds = wa.Time;
                            break;
                        case EMCalendarWorkActivityStatus.Finished:
                            if (pds == null)
                                continue;
                            pt += wa.Time.Value.Subtract(pds.Value).Ticks;
                            pds = null;
                            break;
                    }
                }
            }

            if (pds != null)
                pt += DateTime.Now.Subtract(pds.Value).Ticks;

            return new TimeSpan(pt);
        }

        /// <summary>
        /// Gives the Time of the last Finished activity in list order, or null when the list is
        /// null or holds none; FirstWorkStart is not applied here.
        /// </summary>
        public static DateTime? WhenLastPauseIsFinished(this MResourceCalendar self)
        {
            var last = self.WorkActivities?.LastOrDefault(wa => wa != null && wa.Status == EMCalendarWorkActivityStatus.Finished);
            return last?.Time;
        }
    }
}
