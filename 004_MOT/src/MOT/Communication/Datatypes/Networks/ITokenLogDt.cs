/*
 * Contract for a token log entry ordered by Seq, with optional links to a token, a parent log and
 * a join log, and a deleted flag.
 */
namespace MOT.Communication.Datatypes.Networks
{
	public interface ITokenLogDt
	{
		bool Deleted { get; set; }

		int? NodeIndex { get; set; }

		int Seq { get; set; }

		int? TokenId { get; set; }

		int? TokenLogJoinId { get; set; }

		int? TokenLogParentId { get; set; }
	}
}
