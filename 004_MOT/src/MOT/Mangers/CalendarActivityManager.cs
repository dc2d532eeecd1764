/*
 * Filters the cached list of calendar activities into groups by absence type and flags, and for
 * older callers turns a group into LOV entries. Every getter goes through GetAll, which reads the
 * CALENDAR_ACTIVITY entry from SmallStuffStorage and applies a predicate. GetLov picks a getter by
 * its type string and decides what goes into each entry's Additionalinfo.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MOT.Sql.sync;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using MOT.Synchronization;
using TimeSpan = System.TimeSpan;
using Log = EvviRel.AppBase.Log;

namespace MOT.Mangers
{
    public class CalendarActivityManager
    {
        /// <summary>
        /// Values compared with ICalendarActivity.AbsenceType: short absences are SHORT or
        /// SHORT_DAY and suspended ones SUSPENDED, while general absences are every absence whose
        /// type is none of those three, including NONE and LONG.
        /// </summary>
        public const int ABSENCE_TYPE_NONE = 0;
        public const int ABSENCE_TYPE_LONG = 10;
        public const int ABSENCE_TYPE_SHORT_DAY = 20;
        public const int ABSENCE_TYPE_SUSPENDED = 30;
        public const int ABSENCE_TYPE_SHORT = 40;

        /// <summary>
        /// Type keys accepted by GetLov; any other string makes it throw.
        /// </summary>
        public const string SHORT_SUSPEND_ABSENCE = "SHORT_SUSPEND_ABSENCE";
        public const string SHORT_ABSENCE = "SHORT_ABSENCE";
        public const string GENERAL_ABSENCE = "GENERAL_ABSENCE";
        public const string ABSENCE = "ABSENCE";
        public const string ALL = "ALL";
        public const string PERSONAL = "PERSONAL";

        [Obsolete("calendar activities are no lovs anymore, use ICalendarActivity instead of lovs")]
        public virtual List<MLOVEntry> GetLov(string type, bool defaultEntry = false)
        {
            EvviRel.AppBase.Log.Logger.info("Get Calendar Activity LOV for type: " + type);

            var result = new List<MLOVEntry>();

            if (defaultEntry)
            {
                result.Add(new DefaultMLOVEntry());
            }

            // By default the info is the default duration as text; GENERAL_ABSENCE and ABSENCE
            // replace it with AdditionalInfo, a semicolon and a number (AdditionalInfo "Doctor"
            // with MinInterval 30 gives "Doctor;30"), and PERSONAL replaces it with null.
            Func<ICalendarActivity, string> lovAdditionalInfoFunction =
                ca => ca.DefaultDuration.ToString() ?? "";

            List<ICalendarActivity> calendarActivities;
            switch (type)
            {
                case SHORT_SUSPEND_ABSENCE:
                    calendarActivities = GetShortSuspendAbsences();
                    break;

                case SHORT_ABSENCE:
                    calendarActivities = GetShortAbsences();
                    break;

                case GENERAL_ABSENCE:
                    calendarActivities = GetGeneralAbsences();
                    lovAdditionalInfoFunction =
                        ca => ca.AdditionalInfo + ";" + ca.DefaultDuration.ToString();
                    break;

                case ABSENCE:
                    calendarActivities = GetAbsences();
                    lovAdditionalInfoFunction =
                        ca => ca.AdditionalInfo + ";" + ca.MinInterval.ToString();
                    break;

                case ALL:
                    calendarActivities = GetSchedulingActivities();
                    break;

                case PERSONAL:
                    calendarActivities = GetCreateOnMotActivities();
                    lovAdditionalInfoFunction = ca => null;
                    break;

                default:
                    throw new Exception("Unknown calendar activity lov type " + type);
            }

            // A null or empty group leaves only the optional default entry in the result.
            if (calendarActivities != null && calendarActivities.Any())
            {
                result.AddRange(calendarActivities.Select(ca => new MLOVEntry
                {
                    Id = ca.Id,
                    Code = ca.Id.ToString() ?? "",
                    Text = ca.Activity,
                    Additionalinfo = lovAdditionalInfoFunction(ca)
                }));
            }

            return result;
        }

        public virtual List<ICalendarActivity> GetAll(Func<ICalendarActivity, bool> predicate = null)
        {
            // The cached list may be null; it is then returned as null, with size 0 in the log.
            var fullList = SmallStuffStorage.Instance.Get<List<ICalendarActivity>>("CALENDAR_ACTIVITY");
            Log.Logger.info($"Get Calendar activities with predicate: Full size is : {fullList?.Count ?? 0}");
            if (predicate != null && fullList != null)
            {
                // ToList builds a new list, so filtering does not change the cached list.
                fullList = fullList.Where(predicate).ToList();
            }

            return fullList;
        }

        public virtual List<ICalendarActivity> GetShortSuspendAbsences()
        {
            return GetAll(x => x.Absence && x.AbsenceType == ABSENCE_TYPE_SUSPENDED);
        }

        public virtual List<ICalendarActivity> GetShortAbsences()
        {
            return GetAll(x => x.Absence && (x.AbsenceType == ABSENCE_TYPE_SHORT || x.AbsenceType == ABSENCE_TYPE_SHORT_DAY));
        }

        public virtual List<ICalendarActivity> GetGeneralAbsences()
        {
            return GetAll(x =>
                x.Absence && x.AbsenceType != ABSENCE_TYPE_SUSPENDED && x.AbsenceType != ABSENCE_TYPE_SHORT
                && x.AbsenceType != ABSENCE_TYPE_SHORT_DAY);
        }
        public virtual List<ICalendarActivity> GetAbsences()
        {
            // Unlike the other absence getters, this one also returns any activity with
            // CreateOnMot set even if it is not an absence, and leaves out absences whose
            // ShowOnMot is false.
            return GetAll(x => (x.Absence && x.ShowOnMot) || x.CreateOnMot);
        }

        public virtual List<ICalendarActivity> GetSchedulingActivities()
        {
            return GetAll(x => x.Scheduling);
        }

        public virtual List<ICalendarActivity> GetCreateOnMotActivities()
        {
            return GetAll(x => x.CreateOnMot);
        }
    }
}
