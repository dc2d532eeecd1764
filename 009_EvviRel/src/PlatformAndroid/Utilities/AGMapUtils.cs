/*
 * Supplies the Android geo: scheme as the map URI base, ignoring both arguments.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;

#nullable enable
namespace EvviRel.PlatformAndroid.Utilities
{
	public class AGMapUtils : GMapUtils
	{
		protected override string GetBaseUri(string gmapUrl, bool directionMode = false)
		{
			return "geo:";
		}

	}
}
