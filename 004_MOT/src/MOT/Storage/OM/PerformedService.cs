/*
 * Records a service performed on a task, stored in TBTASKPERFORMEDSERVICE and linked to a
 * ServiceMaster through ServiceMasterId. It can be started from a ServiceMaster, which takes the
 * application's active task and zero quantities, or copied from another PerformedService. The
 * ServiceMaster getter loads the master lazily through ServiceMasterManager. The read-only display
 * properties pass through to the held master object.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Storage.OM
{
    [IgnoreAsBean]
    [TableName(TableName)]
    [AutoIncrementalId(true)]
    public class PerformedService: BindableBase
    {
        public const string TableName = "TBTASKPERFORMEDSERVICE";

        int _id;

        int _serviceMasterId;

        int _taskId;

        double _quantity;

        double _quantityToAdd;

        /// <summary>
        /// The held master object starts as a new instance, so the display properties have an
        /// object to read before any Assign.
        /// </summary>
        ServiceMaster sm = new ServiceMaster();

        public PerformedService()
        {

        }


        public PerformedService(ServiceMaster sm)
        {
           this.Assign(sm);
        }

        /// <summary>
        /// Id becomes the negated master Id, so master 12 gives Id -12 and ServiceMasterId 12. An
        /// active task must exist in the task model, because its Id is read directly. The parameter
        /// shadows the field: this.sm is the held master and sm is the source.
        /// </summary>
        public void Assign(ServiceMaster sm)
        {
            this.Id = -sm.Id;
            this.sm.Assign(sm);
            this.ServiceMasterId = sm.Id;
            this.TaskId = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id;
            this.Quantity = 0;
            this.QuantityToAdd = 0;
        }

        public PerformedService(PerformedService sm)
        {
            this.Assign(sm);
        }

        /// <summary>
        /// Copies through the source's ServiceMaster getter, so it may trigger the lazy lookup on
        /// the source.
        /// </summary>
        public void Assign(PerformedService sm)
        {
            this.Id = sm.Id;
            this.sm.Assign(sm.ServiceMaster);
            this.ServiceMasterId = sm.ServiceMasterId;
            this.TaskId =sm.TaskId;
            this.Quantity = sm.Quantity;
            this.QuantityToAdd = sm.QuantityToAdd;

        }
        [ForeignKey("tbservicemaster", "Id", childPropertyName: "ServiceMaster",false)]
        public int ServiceMasterId
        {
            get
            {
               
                return _serviceMasterId;
            }

            set
            {

                SetProperty(ref _serviceMasterId, value);
            }
        }
        
        [Transient]
        public ServiceMaster ServiceMaster
        {
            get
            {
                // Looks the master up only when the held one is missing or has an Id of zero or
                // less, and only if a positive ServiceMasterId is known. The result replaces the
                // held object; a null result means the lookup repeats on the next read.
                if (this.sm == null || this.sm.Id <= 0)
                {
                    if(ServiceMasterId > 0)
                    {
                        this.sm = MOT.Managers.ServiceMasterManager.Instance.FindById(ServiceMasterId);
                    }
                }
                return this.sm;
            }
            set
            {
                SetProperty(ref sm, value);
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                SetProperty(ref _id, value);
            }
        }

        public int TaskId
        {
            get
            {
                return _taskId;
            }

            set
            {
                SetProperty(ref _taskId, value);
            }
        }

        public double Quantity
        {
            get
            {
                return _quantity;
            }

            set
            {
                SetProperty(ref _quantity, value);
            }
        }

        public double QuantityToAdd
        {
            get
            {
                return _quantityToAdd;
            }

            set
            {
                SetProperty(ref _quantityToAdd, value);
            }
        }

        /// <summary>
        /// These display properties read the field directly rather than the ServiceMaster getter,
        /// so they never trigger the lazy lookup.
        /// </summary>
        [Transient]
        public string Key
        {
            get
            {
                return this.sm.Key;
            }
        }

        [Transient]
        public string CustomerMaingroup
        {
            get
            {
                return this.sm.CustomerMaingroup;
            }
        }


        [Transient]
        public string CustomerGroup
        {
            get
            {
                return this.sm.CustomerGroup;
            }
        }

        [Transient]
        public string CustomerSubgroup
        {
            get
            {
                return this.sm.CustomerSubgroup;
            }
        }

        [Transient]
        public string Description
        {
            get
            {
                return this.sm.Description;
            }
        }

        [Transient]
        public string UnitOfMeasure
        {
            get
            {
                return this.sm.UnitOfMeasure;
            }
        }

        [Transient]
        public string Type
        {
            get
            {
                return this.sm.Type;
            }
        }
    }

}
