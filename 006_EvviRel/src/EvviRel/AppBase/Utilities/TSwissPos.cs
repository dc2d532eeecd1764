/*
 * North and East coordinates held as two public long fields.
 */
namespace EvviRel.AppBase.Utilities
{
	public struct TSwissPos
	{
		public long North;
		public long East;
	}
}
