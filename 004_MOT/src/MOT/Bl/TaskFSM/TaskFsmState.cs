/*
 * One state of the task state machine, identified by a name and a numeric code, holding its
 * outgoing transitions keyed by trigger event. AddTransition links each transition back to this
 * state. All event lookups go through that key, so a state has at most one transition per event.
 */
using System.Collections.Generic;
using System.Linq;

namespace MOT.Bl.TaskFSM
{
	public class TaskFsmState
	{
		public TaskFsm Fsm { get; set; }
		public int Code { get; private set; }
		public string Name { get; private set; }

		// Hash map of transitions; key is <Event/TransitionName> 
		private Dictionary<string, TaskFsmTransition> transitions = new Dictionary<string, TaskFsmTransition>();

		public TaskFsmState(string name, int code)
		{
			Name = name;
			Code = code;
		}

		/// <summary>
		/// Hash map lookup for the given trigger event
		/// </summary>
		/// <param name="triggerEvent"></param>
		/// <returns></returns>
		internal TaskFsmTransition GetTransitionByTriggerEvent(string triggerEvent)
		{
			TaskFsmTransition trans = null;
            if (transitions.TryGetValue(triggerEvent, out trans))
            {
                return trans;
            }
            else
            {
                return null; // Not found
            }
		}

		/// <summary>
		/// Helper API: Insert Transition into the hashmap
		/// </summary>
		/// <param name="transition"></param>
		public void AddTransition(TaskFsmTransition transition)
		{
		    transition.State = this;
			// Dictionary.Add throws on a second transition with the same trigger event, and the
			// back-reference on the rejected transition has already been set by then.
			transitions.Add(transition.TriggerEvent, transition);
		}

		public bool ContainsTransitionToState(int code)
		{
		    // Scans every transition, so a transition on any event that leads to the given code
		    // counts.
		    return transitions.Values.Any(trans => trans.NextState.Code == code);
		}

		public bool ContainsTransitionToState(int code, string triggerEvent)
		{
		    return (transitions.Values.Any(trans => trans.NextState.Code == code && trans.TriggerEvent == triggerEvent));
		}

		public TaskFsmTransition GetTransitionToState(int code, string triggerEvent)
		{
		    TaskFsmTransition trans = GetTransitionByTriggerEvent(triggerEvent);
		    if (trans == null)
		        return trans;
		    // Looks up by event first and only then checks the target. For example, if event E
		    // leads to code 20, asking for code 30 with E returns null.
		    return trans.NextState.Code == code ? trans : null;
		}

        public bool HasTransitionByTriggerEvent(string triggerEvent)
		{
		    return GetTransitionByTriggerEvent(triggerEvent) != null;
		}
	}
}
