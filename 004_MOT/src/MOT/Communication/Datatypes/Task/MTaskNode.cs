/*
 * Holds a task node's State string together with a separately stored translated text for display.
 * It also defines the state strings that State is meant to be compared against.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskNode : BindableBase, IBean
    {
        
        /// <summary>
        /// These seven strings are the known State values. The State setter accepts any string, so
        /// comparisons must match these values exactly, including case.
        /// </summary>
        public const string HQL_NONE = "None";
        public const string HQL_IDLE = "Idle";
        public const string HQL_DISABLED = "Disabled";
        public const string HQL_ACTIVE = "Active";
        public const string HQL_WAIT = "Wait";
        public const string HQL_COMPLETED = "Completed";
        public const string HQL_FAILED = "Failed";

        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskNode";
        }

        
        /// <summary>
        /// StateTranslated is set on its own and is not updated when State changes, so the two can
        /// disagree until both are assigned.
        /// </summary>
        public string StateTranslated { get { return _StateTranslated; } set { SetProperty(ref _StateTranslated, value); } }
        public string State { get { return _State; } set { SetProperty(ref _State, value); } }


        private string _StateTranslated;
        private string _State;
    }
}
