namespace EvviRel.AppBase.Utils.GPS
{
	public enum GeolocationError
	{
		/// <summary>
		/// PositionUnavailable is first and so the default value.
		/// </summary>
		PositionUnavailable, // return true in is android when it is unable to reacht GooglePlayServices
		Unauthorized
	}
}
