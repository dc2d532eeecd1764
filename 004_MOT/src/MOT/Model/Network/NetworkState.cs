/*
 * A closed set of three named network states, with implicit conversions to and from their names,
 * so a state can be stored as text and compared with strings.
 */
using System;

namespace MOT.Model.Network
{
  public class NetworkState
  {
    public string Name { get; private set; }
    public NetworkState(string name) { this.Name = name; }
    public static readonly NetworkState NEW = new NetworkState("New");
    public static readonly NetworkState ACTIVE = new NetworkState("Active");
    public static readonly NetworkState COMPLETED = new NetworkState("Completed");
    public static readonly NetworkState[] VALUES = new[]{ NEW, ACTIVE, COMPLETED};
    /// <summary>
    /// The match is exact and case-sensitive, so "active" throws and only "Active" returns ACTIVE.
    /// Null input also throws.
    /// </summary>
    public static NetworkState ValueOf(String state)
    {
      if (state == null) throw new Exception("state is null");
      foreach (var s in VALUES)
      {
        if (state.Equals(s.Name)) return s;
      }
      throw new Exception("Unknow NetworkState: " + state);
    }
    public static implicit operator NetworkState(String state)
    {
      return ValueOf(state);
    }
    public static implicit operator String(NetworkState state)
    {
      return state.Name;
    }
  }
}
