/*
 * Carries a task id, a list of nullable integer network ids and a list of
 * MSatusTransactionSyncObject entries. Each entry holds only the Crc and StnId pair that also
 * appears on MSatusTransactionNetworkInfo, and the setters go through SetProperty by name.
 */
using MOT.Communication.Datatypes.Transactionnetwork;
using EvviRel.AppBase.Model;
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MActiveTaskSyncInfo : BindableBase , IBean 
    {
        private Int32 _TaskId;
        private List<Nullable<Int32>> _TaskStatusNetworkIds;
        private List<MSatusTransactionSyncObject> _TaskTransactionNetworkSyncObejct;


        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MActiveTaskSyncInfo";
        }
    
        public Int32 TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value, nameof(TaskId)); }
        }

    
        public List<Nullable<Int32>> TaskStatusNetworkIds
        {
            get { return _TaskStatusNetworkIds; }
            set { SetProperty(ref _TaskStatusNetworkIds, value, nameof(TaskStatusNetworkIds)); }
        }

    
        /// <summary>
        /// The property name is passed via nameof, so renaming the property also changes the name
        /// string handed to SetProperty.
        /// </summary>
        public List<MSatusTransactionSyncObject> TaskTransactionNetworkSyncObejct
        {
            get { return _TaskTransactionNetworkSyncObejct; }
            set { SetProperty(ref _TaskTransactionNetworkSyncObejct, value, nameof(TaskTransactionNetworkSyncObejct)); }
        }

    }
}
