/*
 * Records the times of one task visit: four nullable timestamps, a user string, an integer
 * WorkTime and a TaskWorkId, all routed through SetProperty. Three more integer ids are plain
 * auto-properties that bypass SetProperty, and one of them carries the Transient attribute.
 * Nothing in the class computes WorkTime from the timestamps or checks their order, so each value
 * is only what a caller stored.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskVisit : BindableBase, IBean
    {
        /// <summary>
        /// TaskWokId is a different member from TaskWorkId further down. It has its own storage and
        /// is not routed through SetProperty, and setting one does not change the other.
        /// </summary>
        [Transient]
        public int TaskWokId { get; set; }
        public int TaskAllocId { get; set; }
        public int TaskAllocCId { get; set; }
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskVisit";
        }

        /// <summary>
        /// Each timestamp is nullable, so any step of the visit can be left unset (null)
        /// independently of the others.
        /// </summary>
        public DateTime? EndWork
        {
            get
            {
                return _EndWork;
            }
            set
            {
                SetProperty(ref _EndWork, value, "EndWork");
            }
        }
        public DateTime? EnterField
        {
            get
            {
                return _EnterField;
            }
            set
            {
                SetProperty(ref _EnterField, value, "EnterField");
            }
        }
        public DateTime? LeaveField
        {
            get
            {
                return _LeaveField;
            }
            set
            {
                SetProperty(ref _LeaveField, value, "LeaveField");
            }
        }
        public DateTime? StartWork
        {
            get
            {
                return _StartWork;
            }
            set
            {
                SetProperty(ref _StartWork, value, "StartWork");
            }
        }
        public int TaskWorkId
        {
            get
            {
                return _TaskWorkId;
            }
            set
            {
                SetProperty(ref _TaskWorkId, value, "TaskWorkId");
            }
        }
        public string User
        {
            get
            {
                return _User;
            }
            set
            {
                SetProperty(ref _User, value, "User");
            }
        }
        public int WorkTime
        {
            get
            {
                return _WorkTime;
            }
            set
            {
                SetProperty(ref _WorkTime, value, "WorkTime");
            }
        }

        #region
        private DateTime? _EndWork;
        private DateTime? _EnterField;
        private DateTime? _LeaveField;
        private DateTime? _StartWork;
        private int _TaskWorkId;
        private string _User;
        private int _WorkTime;

        #endregion
    }
}
