/*
 * Plain latitude and longitude pair stored as two public doubles.
 */
namespace EvviRel.AppBase.Utilities
{
	public struct TLocation
	{
		public double Latitude;
		public double Longitude;
	};
}
