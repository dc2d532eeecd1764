/*
 * Holds one named substate and the list of its outgoing transitions, which TaskStatusSubStateFSM
 * fills while it reads the configuration.
 */
using System.Collections.Generic;

namespace MOT.Bl.SubStateFSM
{
    public class SubState
    {
        public string Name { get; private set; }
        public List<SubstateTransition> Transitions { get; private set; }

        public SubState(string name)
        {
            Transitions = new List<SubstateTransition>(); 
            Name = name; 
        }
    }
}
