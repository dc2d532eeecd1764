/*
 * Describes a slot tied to a CalendarId, with nullable start and end times, a color, a slot type,
 * cost and occupation text and a resource-constraint flag. Stored properties go through
 * SetProperty, while prettifyIntervalText is derived on demand from StartDt and EndDt by
 * DateTimeUtils.PrettyPrintInterval.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Db;
using System;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MAppointmentSlot : BindableBase , IBean 
    {
        private Int32 _CalendarId;
        private Int32 _Color;
        /// <summary>
        /// Cost is held as text, not as a number, so no arithmetic or range check applies to it
        /// here.
        /// </summary>
        private String _Cost;
        /// <summary>
        /// Both interval ends are nullable, and no code here requires StartDt to come before EndDt.
        /// </summary>
        private Nullable<DateTime> _EndDt;
        private String _Occupation;
        private Boolean _RequireCreationResourceConstraint;
        private Int32 _SlotType;
        private Nullable<DateTime> _StartDt;
        /// <summary>
        /// Has no backing field and is marked [Transient]; it is recomputed on every read. Setting
        /// StartDt or EndDt passes only their own names to SetProperty, never this property's name.
        /// </summary>
        [Transient]
        public string prettifyIntervalText {    
            get {
                return DateTimeUtils.PrettyPrintInterval(StartDt, EndDt);
            }
        }

        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MAppointmentSlot";
        }
    
        public Int32 CalendarId
        {
            get { return _CalendarId; }
            set { SetProperty(ref _CalendarId, value, nameof(CalendarId)); }
        }

    
        public Int32 Color
        {
            get { return _Color; }
            set { SetProperty(ref _Color, value, nameof(Color)); }
        }

    
        public String Cost
        {
            get { return _Cost; }
            set { SetProperty(ref _Cost, value, nameof(Cost)); }
        }

    
        public Nullable<DateTime> EndDt
        {
            get { return _EndDt; }
            set { SetProperty(ref _EndDt, value, nameof(EndDt)); }
        }

    
        public String Occupation
        {
            get { return _Occupation; }
            set { SetProperty(ref _Occupation, value, nameof(Occupation)); }
        }

    
        public Boolean RequireCreationResourceConstraint
        {
            get { return _RequireCreationResourceConstraint; }
            set { SetProperty(ref _RequireCreationResourceConstraint, value, nameof(RequireCreationResourceConstraint)); }
        }

    
        public Int32 SlotType
        {
            get { return _SlotType; }
            set { SetProperty(ref _SlotType, value, nameof(SlotType)); }
        }

    
        public Nullable<DateTime> StartDt
        {
            get { return _StartDt; }
            set { SetProperty(ref _StartDt, value, nameof(StartDt)); }
        }

    }
}
