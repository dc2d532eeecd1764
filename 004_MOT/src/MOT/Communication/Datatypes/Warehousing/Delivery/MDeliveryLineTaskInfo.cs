/*
 * Bundles task and customer contact data for a delivery line: address parts, four phone numbers,
 * scheduling dates, external ids and the task type name. It implements IDeliveryLineTaskInfo, the
 * type that MDeliveryLine.TaskInfo and MDemand.TaskInfo hold, and each setter forwards to
 * SetProperty with its own name.
 */
using EvviRel.AppBase.Model;
using System;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public class MDeliveryLineTaskInfo : BindableBase , IBean ,IDeliveryLineTaskInfo
    {
        /// <summary>
        /// All text fields are plain strings with no format or length checks here.
        /// </summary>
        private String _City;
        private String _CommonKey;
        private String _CustomerName;
        /// <summary>
        /// Every date here is nullable, so a missing deadline, plan date or schedule date is null
        /// rather than DateTime.MinValue.
        /// </summary>
        private Nullable<DateTime> _DeadlineDt;
        /// <summary>
        /// The four phone fields are independent; none is filled from another when empty.
        /// </summary>
        private String _Phone;
        private String _Phone2;
        private String _Phone3;
        private String _Phone4;
        private Nullable<DateTime> _PlanDt;
        /// <summary>
        /// PurchaseOrderTaskID is a non-nullable Int32 and reads 0 when never set, unlike TaskId,
        /// which can be null.
        /// </summary>
        private Int32 _PurchaseOrderTaskID;
        /// <summary>
        /// Nothing here requires SchedStartDt to come before SchedEndDt, or either to fall before
        /// DeadlineDt.
        /// </summary>
        private Nullable<DateTime> _SchedEndDt;
        private Nullable<DateTime> _SchedStartDt;
        private String _Street;
        private String _THID;
        private String _TaskExtId1;
        private String _TaskExtId2;
        /// <summary>
        /// TaskId is nullable, so an absent task reads as null here, while the other task-related
        /// ids are strings or a plain Int32.
        /// </summary>
        private Nullable<Int32> _TaskId;
        private String _TaskTypeName;
        private String _ZipCode;


        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.delivery.MDeliveryLineTaskInfo";
        }
    
        public String City
        {
            get { return _City; }
            set { SetProperty(ref _City, value, nameof(City)); }
        }

    
        public String CommonKey
        {
            get { return _CommonKey; }
            set { SetProperty(ref _CommonKey, value, nameof(CommonKey)); }
        }

    
        public String CustomerName
        {
            get { return _CustomerName; }
            set { SetProperty(ref _CustomerName, value, nameof(CustomerName)); }
        }

    
        public Nullable<DateTime> DeadlineDt
        {
            get { return _DeadlineDt; }
            set { SetProperty(ref _DeadlineDt, value, nameof(DeadlineDt)); }
        }

    
        public String Phone
        {
            get { return _Phone; }
            set { SetProperty(ref _Phone, value, nameof(Phone)); }
        }

    
        public String Phone2
        {
            get { return _Phone2; }
            set { SetProperty(ref _Phone2, value, nameof(Phone2)); }
        }

    
        public String Phone3
        {
            get { return _Phone3; }
            set { SetProperty(ref _Phone3, value, nameof(Phone3)); }
        }

    
        public String Phone4
        {
            get { return _Phone4; }
            set { SetProperty(ref _Phone4, value, nameof(Phone4)); }
        }

    
        public Nullable<DateTime> PlanDt
        {
            get { return _PlanDt; }
            set { SetProperty(ref _PlanDt, value, nameof(PlanDt)); }
        }

    
        public Int32 PurchaseOrderTaskID
        {
            get { return _PurchaseOrderTaskID; }
            set { SetProperty(ref _PurchaseOrderTaskID, value, nameof(PurchaseOrderTaskID)); }
        }

    
        public Nullable<DateTime> SchedEndDt
        {
            get { return _SchedEndDt; }
            set { SetProperty(ref _SchedEndDt, value, nameof(SchedEndDt)); }
        }

    
        public Nullable<DateTime> SchedStartDt
        {
            get { return _SchedStartDt; }
            set { SetProperty(ref _SchedStartDt, value, nameof(SchedStartDt)); }
        }

    
        public String Street
        {
            get { return _Street; }
            set { SetProperty(ref _Street, value, nameof(Street)); }
        }

    
        /// <summary>
        /// THID is stored and exposed as a plain string, with no parsing.
        /// </summary>
        public String THID
        {
            get { return _THID; }
            set { SetProperty(ref _THID, value, nameof(THID)); }
        }

    
        public String TaskExtId1
        {
            get { return _TaskExtId1; }
            set { SetProperty(ref _TaskExtId1, value, nameof(TaskExtId1)); }
        }

    
        public String TaskExtId2
        {
            get { return _TaskExtId2; }
            set { SetProperty(ref _TaskExtId2, value, nameof(TaskExtId2)); }
        }

    
        /// <summary>
        /// Because TaskId is Nullable&lt;Int32&gt;, callers must check HasValue before reading
        /// Value.
        /// </summary>
        public Nullable<Int32> TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value, nameof(TaskId)); }
        }

    
        public String TaskTypeName
        {
            get { return _TaskTypeName; }
            set { SetProperty(ref _TaskTypeName, value, nameof(TaskTypeName)); }
        }

    
        /// <summary>
        /// ZipCode is text, so it is kept exactly as given, including any leading zeros.
        /// </summary>
        public String ZipCode
        {
            get { return _ZipCode; }
            set { SetProperty(ref _ZipCode, value, nameof(ZipCode)); }
        }
    }
}
