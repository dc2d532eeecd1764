/*
 * Describes one transition between two named sub-states, with its own Id and Name and an integer
 * TaskStatus. The sub-states are referred to by name strings rather than object references, so
 * they are linked to states by their text alone, and nothing here checks that those names exist.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task.Substate
{
    public class MTaskSubStateTransition : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.substate.MTaskSubStateTransition";
        }

        public string DestinationSubStateName
        {
            get
            {
                return _DestinationSubStateName;
            }
            set
            {
                SetProperty(ref _DestinationSubStateName, value, "DestinationSubStateName");
            }
        }
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                SetProperty(ref _Id, value, "Id");
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                SetProperty(ref _Name, value, "Name");
            }
        }
        /// <summary>
        /// SourceSubStateName and DestinationSubStateName are independent strings. Either may be
        /// null, and the two may be equal, since no check ties them together.
        /// </summary>
        public string SourceSubStateName
        {
            get
            {
                return _SourceSubStateName;
            }
            set
            {
                SetProperty(ref _SourceSubStateName, value, "SourceSubStateName");
            }
        }
        /// <summary>
        /// A plain int that defaults to 0; this class defines no set of allowed values.
        /// </summary>
        public int TaskStatus
        {
            get
            {
                return _TaskStatus;
            }
            set
            {
                SetProperty(ref _TaskStatus, value, "TaskStatus");
            }
        }

        #region
        private string _DestinationSubStateName;
        private int _Id;
        private string _Name;
        private string _SourceSubStateName;
        private int _TaskStatus;

        #endregion
    }
}
