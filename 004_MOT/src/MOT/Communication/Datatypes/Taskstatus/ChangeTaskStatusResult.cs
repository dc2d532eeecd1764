/*
 * Wraps the reply to a status change as a list of ChangeTaskStatusResultSyncObject entries, each
 * pairing an allocation id with a new status. The list is the class's only data and is null until
 * set.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Taskstatus
{
    public class ChangeTaskStatusResult : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.taskstatus.ChangeTaskStatusResult";
        }

        public List<ChangeTaskStatusResultSyncObject> Result
        {
            get
            {
                return _Result;
            }
            set
            {
                SetProperty(ref _Result, value, "Result");
            }
        }

        #region
        private List<ChangeTaskStatusResultSyncObject> _Result;

        #endregion
    }
}
