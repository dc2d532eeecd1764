/*
 * Contract for one history entry: a visited node id, its index and an optional time stamp.
 */
using System;

namespace MOT.Communication.Datatypes.Networks
{
	public interface INodeHistory
	{
		int NodeId { get; set; }
		int NodeIndex { get; set; }
		DateTime? TimeStamp { get; set; }
	}
}
