/*
 * Asks to close one position of a task, identified by TaskId and PositionId, optionally with an
 * MForm attached. ChangeTaskStatusRequest holds a list of these in PositionsToCloseRequest,
 * alongside its plain PositionsToClose id list.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Task.Request
{
    public class CloseTaskPositionRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.request.CloseTaskPositionRequest";
        }

        public MForm Form
        {
            get
            {
                return _Form;
            }
            set
            {
                SetProperty(ref _Form, value, "Form");
            }
        }
        /// <summary>
        /// Both ids are non-nullable ints, so an unset id reads as 0 rather than null. Form is a
        /// reference and stays null when not given.
        /// </summary>
        public int PositionId
        {
            get
            {
                return _PositionId;
            }
            set
            {
                SetProperty(ref _PositionId, value, "PositionId");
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

        #region
        private MForm _Form;
        private int _PositionId;
        private int _TaskId;

        #endregion
    }
}
