/*
 * Contract for a token in a network, with an optional node index, a state and a rewind flag.
 */
namespace MOT.Communication.Datatypes.Networks
{
	public interface ITokenDt
	{
		int Id { get; set; }

		int N { get; set; }

		int? NodeIndex { get; set; }

		bool Rewind { get; set; }

		string State { get; set; }
	}
}
