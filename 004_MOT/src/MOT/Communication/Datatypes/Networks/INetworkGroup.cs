/*
 * Contract for a typed group of nodes, listed by nullable ids, with string parameters.
 */
using System;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Networks
{
    public interface INetworkGroup
    {
        string Type { get; set; }
        List<int?> Nodes { get; set; }
        Dictionary<string, string> Parameters { get; set; }
    }
}
