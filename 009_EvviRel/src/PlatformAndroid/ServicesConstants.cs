namespace EvviRel.PlatformAndroid
{
	/// <summary>Intent actions of the app's own services.</summary>
	public static class ServicesConstants
	{
		/// <summary>
		/// Status of an update's install session; MainActivity listens for it under the same
		/// action.
		/// </summary>
		public const string InstallAction = MainActivity.ActionInstallComplete;
	}
}
