namespace EvviRel.AppBase.Utils.GPS
{
	public enum GeoTagAction
	{
		/// <summary>
		/// PositionUpdated is first and so the default value.
		/// </summary>
		PositionUpdated,
		PositionNotRequired,
		PositionNotUpdated
	}
}
