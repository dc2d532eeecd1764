/*
 * TokenState is a fixed set of token states, each with a final-state flag, convertible to and from
 * its name, and Token.State reads it from the stored text.
 */
using System;
using Newtonsoft.Json;

namespace MOT.Model.Network
{
	public class TokenState
	{
		public string Name { get; private set; }
		public bool FinalState { get; private set; }
		public TokenState(string name, bool finalState)
		{
			this.Name = name;
			this.FinalState = finalState;
		}

		/// <summary>
		/// Only JOINED and DELETED are final; COMPLETED has FinalState false, like NEW and ACTIVE.
		/// </summary>
		public static readonly TokenState 
			NEW          = new TokenState("New", false),
			ACTIVE       = new TokenState("Active", false),
			COMPLETED    = new TokenState("Completed", false),
			JOINED       = new TokenState("Joined", true),
			DELETED      = new TokenState("Deleted", true);

		public static readonly TokenState[] VALUES = 
			{ NEW, ACTIVE, COMPLETED, JOINED, DELETED };

		/// <summary>
		/// Lookup is by exact, case-sensitive name, and unknown text throws.
		/// </summary>
		public static TokenState ValueOf(string state)
		{
			foreach(TokenState s in VALUES)
			{
				if(state.Equals(s.Name))
				return s;
			}
			throw new Exception("Unknow NodeState: " + state);
		}

		public static implicit operator TokenState(string state)
		{
			return ValueOf(state);
		}

		public static implicit operator string(TokenState state)
		{
			return state.Name;
		}
	}
}
