/*
 * NetworkProgress is a fixed set of two named progress kinds with conversions to and from their
 * names, and its equality is based on the name.
 */
using System;
using MOT.Communication.Datatypes.Networks;
using Newtonsoft.Json;

namespace MOT.Model.Network.Progress
{
	public class NetworkProgress
	{
		public string Name { get; private set; }
		public NetworkProgress(string name)
		{
			this.Name = name;
		}

		public static readonly NetworkProgress
			DEPENDENCY = new NetworkProgress("Dependency"),
			WORKFLOW   = new NetworkProgress("Workflow");
			
		public static readonly NetworkProgress[] VALUES = 
			{ DEPENDENCY, WORKFLOW };

		/// <summary>
		/// Lookup is an exact, case-sensitive name match, and any other text throws.
		/// </summary>
		public static NetworkProgress ValueOf(string type)
		{
			foreach(NetworkProgress t in VALUES)
			{
				if(type.Equals(t.Name))
				return t;
			}
			throw new Exception("Unknow NetworkProgress: " + type);
		}

		public static implicit operator NetworkProgress(string type)
		{
			return ValueOf(type);
		}

		public static implicit operator string(NetworkProgress type)
		{
			return type.Name;
		}

		/// <summary>
		/// Two instances with the same Name are equal even if they are different objects. A null or
		/// non-NetworkProgress argument yields false, because Name is compared with null. The ==
		/// operator is not overloaded and still compares references.
		/// </summary>
		public override bool Equals(object o)
		{
			return Name.Equals((o as NetworkProgress)?.Name);
		}

		/// <summary>
		/// Hashing the Name keeps equal instances in the same hash bucket, as Equals requires.
		/// </summary>
		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}
}
