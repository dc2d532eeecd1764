/*
 * Holds a list of node history events returned as one result.
 */
using System.Collections.Generic;
using MOT.Communication.Datatypes.Networks;

namespace MOT.Model.Network
{
    public class BackResult
    {
        public List<MNodeHistory> Events { get; set; }
    }
}
