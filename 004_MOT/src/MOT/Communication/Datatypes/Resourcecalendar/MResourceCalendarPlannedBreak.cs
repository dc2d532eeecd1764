/*
 * Holds one planned break of a resource calendar as a bindable bean: two minute offsets and
 * nullable planned and required start and end times, each stored through SetProperty. Nothing here
 * relates the offsets to the times.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
    public class MResourceCalendarPlannedBreak : BindableBase, IBean
    {
        /// <summary>
        /// The offsets are non-nullable ints, so an unset offset reads as 0, whereas an unset time
        /// reads as null.
        /// </summary>
        private int _OffsetEndMin;

        private int _OffsetStartMin;

        private DateTime? _PlannedEnd;

        private DateTime? _PlannedStart;

        private DateTime? _RequiredEnd;

        private DateTime? _RequiredStart;

        public int OffsetEndMin { get { return _OffsetEndMin; } set { SetProperty(ref _OffsetEndMin, value); } }

        public int OffsetStartMin { get { return _OffsetStartMin; } set { SetProperty(ref _OffsetStartMin, value); } }

        public DateTime? PlannedEnd { get { return _PlannedEnd; } set { SetProperty(ref _PlannedEnd, value); } }

        public DateTime? PlannedStart { get { return _PlannedStart; } set { SetProperty(ref _PlannedStart, value); } }

        public DateTime? RequiredEnd { get { return _RequiredEnd; } set { SetProperty(ref _RequiredEnd, value); } }

        public DateTime? RequiredStart { get { return _RequiredStart; } set { SetProperty(ref _RequiredStart, value); } }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MResourceCalendarPlannedBreak";
        }
    }
}
