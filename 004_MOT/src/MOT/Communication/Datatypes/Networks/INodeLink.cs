/*
 * Contract for a link from a start node id to an end node id, with a name, type, localized text
 * and display order.
 */
namespace MOT.Communication.Datatypes.Networks
{
	public interface INodeLink
	{
		int EndNodeId { get; set; }

		string LocalizedText { get; set; }

		string Name { get; set; }

		int StartNodeId { get; set; }

		string TypeName { get; set; }

        int ShowSequence { get; set; }
	}
}
