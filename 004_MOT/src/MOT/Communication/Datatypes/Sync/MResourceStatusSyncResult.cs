/*
 * Extends MSyncResult with a resource's status snapshot: status codes, an optional credit count,
 * an offline flag, two MResourceCalendar objects and a dictionary of MUserProperty values keyed by
 * string. As in the other sync results, every property reads its backing field and writes through
 * the inherited SetProperty. The Hash declared here is this class's own, since MSyncResult has no
 * Hash member.
 */
using MOT.Communication.Datatypes.Resourcecalendar;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Sync
{
    public class MResourceStatusSyncResult : MSyncResult
    {
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.sync.MResourceStatusSyncResult";
        }

        /// <summary>
        /// Nullable, so a missing credit count (null) stays distinct from a count of 0.
        /// </summary>
        public int? Credits
        {
            get
            {
                return _Credits;
            }
            set
            {
                SetProperty(ref _Credits, value, "Credits");
            }
        }
        /// <summary>
        /// CurrResCal and PlanResCal have the same type but are two independent references, so
        /// setting one leaves the other as it was.
        /// </summary>
        public MResourceCalendar CurrResCal
        {
            get
            {
                return _CurrResCal;
            }
            set
            {
                SetProperty(ref _CurrResCal, value, "CurrResCal");
            }
        }
        public long Hash
        {
            get
            {
                return _Hash;
            }
            set
            {
                SetProperty(ref _Hash, value, "Hash");
            }
        }
        public bool Offline
        {
            get
            {
                return _Offline;
            }
            set
            {
                SetProperty(ref _Offline, value, "Offline");
            }
        }
        public MResourceCalendar PlanResCal
        {
            get
            {
                return _PlanResCal;
            }
            set
            {
                SetProperty(ref _PlanResCal, value, "PlanResCal");
            }
        }
        /// <summary>
        /// Status, Substatus and TripStatus are plain ints that default to 0, and this class
        /// defines no names or ranges for their values.
        /// </summary>
        public int Status
        {
            get
            {
                return _Status;
            }
            set
            {
                SetProperty(ref _Status, value, "Status");
            }
        }
        public int Substatus
        {
            get
            {
                return _Substatus;
            }
            set
            {
                SetProperty(ref _Substatus, value, "Substatus");
            }
        }
        public int TripStatus
        {
            get
            {
                return _TripStatus;
            }
            set
            {
                SetProperty(ref _TripStatus, value, "TripStatus");
            }
        }
        /// <summary>
        /// Null until assigned. Keys are strings, and a Dictionary allows each key only once.
        /// </summary>
        public Dictionary<string, MUserProperty> UserProperty
        {
            get
            {
                return _UserProperty;
            }
            set
            {
                SetProperty(ref _UserProperty, value, "UserProperty");
            }
        }

        #region
        private int? _Credits;
        private MResourceCalendar _CurrResCal;
        private long _Hash;
        private bool _Offline;
        private MResourceCalendar _PlanResCal;
        private int _Status;
        private int _Substatus;
        private int _TripStatus;
        private Dictionary<string, MUserProperty> _UserProperty;

        #endregion
    }
}
