/*
 * NodeState is a fixed set of node states, each with an activation flag and a final-state flag,
 * and it converts to and from its name.
 */
using System;
using Newtonsoft.Json;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Networks;

namespace MOT.Model.Network
{
	public class NodeState
	{
		public string Name { get; private set; }
		public bool Activation { get; private set; }
		public bool FinalState { get; private set; }
		public NodeState(string name, bool activation, bool finalState)
		{
			this.Name = name;
			this.Activation = activation;
			this.FinalState = finalState;
		}

		/// <summary>
		/// COMPLETED is the only state with Activation or FinalState set; the other three have both
		/// flags false.
		/// </summary>
		public static readonly NodeState
			IDLE       = new NodeState("Idle", false, false),
			DISABLED   = new NodeState("Disabled", false, false),
			ACTIVE     = new NodeState("Active", false, false),
			COMPLETED  = new NodeState("Completed", true, true);

		public static readonly NodeState[] VALUES = 
			{ IDLE, ACTIVE, COMPLETED, DISABLED };

		/// <summary>
		/// Lookup is by exact, case-sensitive name, so the order of VALUES does not affect the
		/// result. Unknown names throw, and this is also how Node.State reads its stored text.
		/// </summary>
		public static NodeState ValueOf(string state)
		{
			foreach(NodeState s in VALUES)
			{
				if(state.Equals(s.Name))
				return s;
			}
			throw new Exception("Unknow NodeState: " + state);
		}

		public static implicit operator NodeState(string state)
		{
			return ValueOf(state);
		}

		public static implicit operator string(NodeState state)
		{
			return state.Name;
		}
	}
}
