/*
 * Describes a request to move a task from one status to another. The task is identified by TaskId,
 * TaskHid and TaskAllocId, and CurrentStatus and NewStatus are plain ints. Around these it gathers
 * what was recorded during the work: forms, reports, decisions, used, returned and missing
 * materials, positions to close or left undone, networks, a geo position, a new appointment and
 * free text. Every bound member reads its private field and writes through the inherited
 * SetProperty, while Children and TaskVisitInfo sit apart as plain auto-properties.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Task.Request;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Taskstatus
{
    public class ChangeTaskStatusRequest : BindableBase, IBean
    {
        /// <summary>
        /// An auto-property without an initializer, so it is null until a caller assigns a list.
        /// Its attribute sets CommTransient and DBTransient to different values, unlike the bare
        /// Transient used on MTaskVisit.
        /// </summary>
        [Transient(CommTransient = true, DBTransient = false)]
        public List<TaskVisitInfo> Children { get; set; }

        /// <summary>
        /// Result is the negation of the IsNullOrEmpty extension applied to Children and depends on
        /// no other member, so the many other lists in this request do not affect it.
        /// </summary>
        public bool HasBeenInvokeOnFather()
        {
            return !Children.IsNullOrEmpty();
        }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskstatus.ChangeTaskStatusRequest";
        }

        /// <summary>
        /// A list of MKeyValueObj pairs. Like every list in this request it is null until assigned,
        /// so readers must handle null as well as an empty list.
        /// </summary>
        public List<MKeyValueObj> Additional
        {
            get
            {
                return _Additional;
            }
            set
            {
                SetProperty(ref _Additional, value, "Additional");
            }
        }
        public string AppointmentRemark
        {
            get
            {
                return _AppointmentRemark;
            }
            set
            {
                SetProperty(ref _AppointmentRemark, value, "AppointmentRemark");
            }
        }
        /// <summary>
        /// CurrentStatus and NewStatus are plain ints that default to 0. Nothing in this class
        /// checks that they differ or that the change between them is allowed.
        /// </summary>
        public int CurrentStatus
        {
            get
            {
                return _CurrentStatus;
            }
            set
            {
                SetProperty(ref _CurrentStatus, value, "CurrentStatus");
            }
        }
        public MGeoPosition GeoPosition
        {
            get
            {
                return _GeoPosition;
            }
            set
            {
                SetProperty(ref _GeoPosition, value, "GeoPosition");
            }
        }
        /// <summary>
        /// A nullable bool with three states: true, false, and null when never set.
        /// </summary>
        public bool? IntoWorkBasket
        {
            get
            {
                return _IntoWorkBasket;
            }
            set
            {
                SetProperty(ref _IntoWorkBasket, value, "IntoWorkBasket");
            }
        }
        /// <summary>
        /// Location is a free string kept apart from GeoPosition, and nothing here keeps the two
        /// consistent.
        /// </summary>
        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                SetProperty(ref _Location, value, "Location");
            }
        }
        public List<MTaskMissingMaterial> MissingMaterials
        {
            get
            {
                return _MissingMaterials;
            }
            set
            {
                SetProperty(ref _MissingMaterials, value, "MissingMaterials");
            }
        }
        public List<MForm> ModifiedForms
        {
            get
            {
                return _ModifiedForms;
            }
            set
            {
                SetProperty(ref _ModifiedForms, value, "ModifiedForms");
            }
        }
        /// <summary>
        /// Typed by the interface INetwork, so the list can hold any implementation of it.
        /// </summary>
        public List<INetwork> Networks
        {
            get
            {
                return _Networks;
            }
            set
            {
                SetProperty(ref _Networks, value, "Networks");
            }
        }
        /// <summary>
        /// NewAppointment (an MTimeInterval) and NewAppointmentSlot (an MAppointmentSlot) are
        /// separate members that both start null, and setting one leaves the other unchanged.
        /// </summary>
        public MTimeInterval NewAppointment
        {
            get
            {
                return _NewAppointment;
            }
            set
            {
                SetProperty(ref _NewAppointment, value, "NewAppointment");
            }
        }
        public MAppointmentSlot NewAppointmentSlot
        {
            get { return _NewAppointmentSlot; }
            set { SetProperty(ref _NewAppointmentSlot, value, "NewAppointmentSlot"); }
        }

        public int NewStatus
        {
            get
            {
                return _NewStatus;
            }
            set
            {
                SetProperty(ref _NewStatus, value, "NewStatus");
            }
        }
        public string Notice
        {
            get
            {
                return _Notice;
            }
            set
            {
                SetProperty(ref _Notice, value, "Notice");
            }
        }
        /// <summary>
        /// Each PositionNotDone carries a position Id with a reason code and a reason text.
        /// </summary>
        public List<PositionNotDone> PositionsNotDone
        {
            get
            {
                return _PositionsNotDone;
            }
            set
            {
                SetProperty(ref _PositionsNotDone, value, "PositionsNotDone");
            }
        }
        /// <summary>
        /// A list of nullable ints, so an entry may itself be null. The fuller per-position
        /// requests with forms go in PositionsToCloseRequest, a separate list that this class never
        /// reconciles with this one.
        /// </summary>
        public List<int?> PositionsToClose
        {
            get
            {
                return _PositionsToClose;
            }
            set
            {
                SetProperty(ref _PositionsToClose, value, "PositionsToClose");
            }
        }
        public List<CloseTaskPositionRequest> PositionsToCloseRequest
        {
            get
            {
                return _PositionsToCloseRequest;
            }
            set
            {
                SetProperty(ref _PositionsToCloseRequest, value, "PositionsToCloseRequest");
            }
        }
        public List<MTaskReport> Reports
        {
            get
            {
                return _Reports;
            }
            set
            {
                SetProperty(ref _Reports, value, "Reports");
            }
        }
        public List<MReturnedMaterial> ReturnedMaterials
        {
            get
            {
                return _ReturnedMaterials;
            }
            set
            {
                SetProperty(ref _ReturnedMaterials, value, "ReturnedMaterials");
            }
        }
        public List<MDecision> TakenDecisions
        {
            get
            {
                return _TakenDecisions;
            }
            set
            {
                SetProperty(ref _TakenDecisions, value, "TakenDecisions");
            }
        }
        public int TaskAllocId
        {
            get
            {
                return _TaskAllocId;
            }
            set
            {
                SetProperty(ref _TaskAllocId, value, "TaskAllocId");
            }
        }
        public string TaskHid
        {
            get
            {
                return _TaskHid;
            }
            set
            {
                SetProperty(ref _TaskHid, value, "TaskHid");
            }
        }
        public int TaskId
        {
            get
            {
                return _TaskId;
            }
            set
            {
                SetProperty(ref _TaskId, value, "TaskId");
            }
        }
        public List<MUsedMaterial> UsedMaterials
        {
            get
            {
                return _UsedMaterials;
            }
            set
            {
                SetProperty(ref _UsedMaterials, value, "UsedMaterials");
            }
        }

        #region
        /// <summary>
        /// Backing fields for the bound properties above. Ints default to 0, while bool? and
        /// references default to null.
        /// </summary>
        private List<MKeyValueObj> _Additional;
        private string _AppointmentRemark;
        private int _CurrentStatus;
        private MGeoPosition _GeoPosition;
        private bool? _IntoWorkBasket;
        private string _Location;
        private List<MTaskMissingMaterial> _MissingMaterials;
        private List<MForm> _ModifiedForms;
        private List<INetwork> _Networks;
        private MTimeInterval _NewAppointment;
        private MAppointmentSlot _NewAppointmentSlot;
        private int _NewStatus;
        private string _Notice;
        private List<PositionNotDone> _PositionsNotDone;
        private List<int?> _PositionsToClose;
        private List<CloseTaskPositionRequest> _PositionsToCloseRequest;
        private List<MTaskReport> _Reports;
        private List<MReturnedMaterial> _ReturnedMaterials;
        private List<MDecision> _TakenDecisions;
        private int _TaskAllocId;
        private string _TaskHid;
        private int _TaskId;
        private List<MUsedMaterial> _UsedMaterials;

        #endregion
    }
    /// <summary>
    /// A minimal pair of TaskId and TaskAllocId used as the element type of Children. Unlike the
    /// other types in this file it neither derives from BindableBase nor implements IBean, and its
    /// auto-properties bypass SetProperty.
    /// </summary>
    public class TaskVisitInfo
    {
        public int TaskId { get; set; }
        public int TaskAllocId { get; set; }
    }
}
