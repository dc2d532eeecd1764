/*
 * NodeType is a fixed set of node kinds with a fork flag, convertible to and from its name, and
 * Node.Type reads it from the stored type name.
 */
using System;
using MOT.Communication.Datatypes.Networks;
using Newtonsoft.Json;

namespace MOT.Model.Network{
	public class NodeType
	{
		public string Name { get; private set; }
		public bool Fork { get; private set; }
		public NodeType(string name, bool fork)
		{
			this.Name = name;
			this.Fork = fork;
		}

		/// <summary>
		/// DECISION is the only defined type with Fork true, which is what Node.IsForkNode tests.
		/// </summary>
		public static readonly NodeType
			START      = new NodeType("Start", false),
			END        = new NodeType("End", false),
			ACTIVATION = new NodeType("Activation", false),
			DECISION   = new NodeType("Decision", true);

		public static readonly NodeType[] VALUES = 
			{ START, END, ACTIVATION, DECISION };

		/// <summary>
		/// The match is exact and case-sensitive, and a name outside the four values throws.
		/// </summary>
		public static NodeType ValueOf(string type)
		{
			foreach(NodeType t in VALUES)
			{
				if(type.Equals(t.Name))
				return t;
			}
			throw new Exception("Unknow NodeType: " + type);
		}

		public static implicit operator NodeType(string type)
		{
			return ValueOf(type);
		}

		public static implicit operator string(NodeType type)
		{
			return type.Name;
		}
	}
}
