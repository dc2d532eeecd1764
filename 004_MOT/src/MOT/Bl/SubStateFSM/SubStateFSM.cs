/*
 * Builds a two-level lookup of substate transitions from a configuration: first by task status
 * code, then by source substate name. The constructor files each configured transition under its
 * status and passes it to a TaskStatusSubStateFSM. That class creates a SubState the first time it
 * sees a source name. GetSubstateTransitions then resolves the task's Status and SubStateName in
 * turn, and returns that substate's transition list or null.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task.Substate;

namespace MOT.Bl.SubStateFSM
{
    /// <summary>
    /// TaskStatus enhancement, i.e. no changed required within code flow, TaskStatus state machine is enough
    /// </summary>
    public class SubStateFSM
    {
        /// <summary>
        /// Keyed by task status code; a status gets an entry only if at least one configured
        /// transition names it.
        /// </summary>
        private Dictionary<int, TaskStatusSubStateFSM> TaskStatusSubStateFSMDictionary = new Dictionary<int, TaskStatusSubStateFSM>();

	    public SubStateFSM(MTaskSubStateFsmConfig cfg)
        {
            // Without a transition list the dictionary stays empty, so every later lookup returns
            // null.
            if (cfg.Transitions == null)
	        {
	            return;
	        }

	        foreach (MTaskSubStateTransition trans in cfg.Transitions)
	        {
	            TaskStatusSubStateFSM ts_fsm = null; 
	            if(!TaskStatusSubStateFSMDictionary.TryGetValue(trans.TaskStatus, out ts_fsm))
	            {
	                ts_fsm = new TaskStatusSubStateFSM(); 
                    TaskStatusSubStateFSMDictionary.Add(trans.TaskStatus, ts_fsm); 
	            }

                ts_fsm.Add(trans); 
	        }
        }

        public List<SubstateTransition> GetSubstateTransitions(MTask t)
        {
            TaskStatusSubStateFSM fsm = null; 
            // Returns null when no transition was configured for the task's status.
            if(!TaskStatusSubStateFSMDictionary.TryGetValue(t.Status, out fsm))
                return null;
            return fsm.GetSubstateTransitions(t); 
                
        }
    }
    
    public class TaskStatusSubStateFSM 
    {   
        public List<SubState> SubStates { get; private set; }
        private Dictionary<string, SubState> SubStateDictionary  = new Dictionary<string, SubState>(); 

        public TaskStatusSubStateFSM()
        {
            SubStates = new List<SubState>();    
        }

        public void Add (MTaskSubStateTransition trans)
        {
            SubState subState;
            // The first transition with a given source name creates the SubState; later ones with
            // the same name are appended to it, so each substate keeps its transitions in
            // configuration order.
            if (!SubStateDictionary.TryGetValue(trans.SourceSubStateName, out subState))
            {
                subState = new SubState(trans.SourceSubStateName); 
                SubStates.Add(subState);
                SubStateDictionary.Add(trans.SourceSubStateName, subState); 
            }

            subState.Transitions.Add(new SubstateTransition(trans.Id, trans.Name, trans.DestinationSubStateName)); 
        }

        public List<SubstateTransition> GetSubstateTransitions(MTask t)
        {
            // Matches the task's current substate name. A name that never appeared as a source,
            // such as a substate reached only as a destination, yields null. The list returned is
            // the SubState's own list, so changing it changes the configuration.
            var curSubStateFSM = SubStates.FirstOrDefault(x => x.Name == t.SubStateName);
            if (curSubStateFSM == null) return null;
            return curSubStateFSM.Transitions;
        }

    }
}
