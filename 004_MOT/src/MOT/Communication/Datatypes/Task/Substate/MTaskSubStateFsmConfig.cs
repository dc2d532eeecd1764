/*
 * Holds a configuration made of a single list of MTaskSubStateTransition entries, which is null
 * until set. The class itself does no lookup, validation or ordering of the entries.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Task.Substate
{
    public class MTaskSubStateFsmConfig : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.substate.MTaskSubStateFsmConfig";
        }

        public List<MTaskSubStateTransition> Transitions
        {
            get
            {
                return _Transitions;
            }
            set
            {
                SetProperty(ref _Transitions, value, "Transitions");
            }
        }

        #region
        private List<MTaskSubStateTransition> _Transitions;

        #endregion
    }
}
