/*
 * Bundles scheduling details: a ScheduledInterval, an optional exact start time and duration, the
 * ResourceCalendar involved, and distance and travel figures, all as bindable properties without
 * logic. The distance and travel values are held as strings, so no arithmetic or unit conversion
 * happens here.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Resourcecalendar;
using System;
using System.Threading.Tasks;

namespace MOT.Communication.Datatypes.Task
{
    public class MScheduleInfo : BindableBase, IBean
    {
        /// <summary>
        /// Distance, TravelKm, SchedPartTravelKm and TravelTime are kept as text, so callers must
        /// parse them before comparing or summing them, and this class does not reject a value that
        /// cannot be parsed.
        /// </summary>
        private String _Distance;
        /// <summary>
        /// ExactDuration and ExactStartTime are nullable, so null marks that no exact value was
        /// given. This class does not fix the unit of ExactDuration.
        /// </summary>
        private Int32? _ExactDuration;
        private DateTime? _ExactStartTime;
        /// <summary>
        /// ResourceCalendar and ScheduledInterval are reference types that stay null until
        /// assigned.
        /// </summary>
        private MResourceCalendar _ResourceCalendar;
        private String _SchedPartTravelKm;
        private MTimeInterval _ScheduledInterval;
        private String _TravelKm;
        private String _TravelTime;

        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MScheduleInfo";
        }

        public String Distance
        {
            get { return _Distance; }
            set { SetProperty(ref _Distance, value, "Distance"); }

        }

        public Int32? ExactDuration
        {
            get { return _ExactDuration; }
            set { SetProperty(ref _ExactDuration, value, "ExactDuration"); }

        }

        public DateTime? ExactStartTime
        {
            get { return _ExactStartTime; }
            set { SetProperty(ref _ExactStartTime, value, "ExactStartTime"); }

        }

        public MResourceCalendar ResourceCalendar
        {
            get { return _ResourceCalendar; }
            set { SetProperty(ref _ResourceCalendar, value, "ResourceCalendar"); }

        }

        public String SchedPartTravelKm
        {
            get { return _SchedPartTravelKm; }
            set { SetProperty(ref _SchedPartTravelKm, value, "SchedPartTravelKm"); }

        }

        public MTimeInterval ScheduledInterval
        {
            get { return _ScheduledInterval; }
            set { SetProperty(ref _ScheduledInterval, value, "ScheduledInterval"); }

        }

        public String TravelKm
        {
            get { return _TravelKm; }
            set { SetProperty(ref _TravelKm, value, "TravelKm"); }

        }

        public String TravelTime
        {
            get { return _TravelTime; }
            set { SetProperty(ref _TravelTime, value, "TravelTime"); }
        }
    }

}
