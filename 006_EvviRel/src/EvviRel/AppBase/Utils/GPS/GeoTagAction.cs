namespace EvviRel.AppBase.Utils.GPS
{
	public enum GeoTagAction
	{
		/// <summary>
		/// PositionUpdated is first and so the default value.
		/// </summary>
		PositionUpdated,
		PositionNotRequired,
		PositionNotUpdated,
		/// <summary>
		/// The user chose not to go on without a position.
		/// </summary>
		UserCanceled
	}
}
