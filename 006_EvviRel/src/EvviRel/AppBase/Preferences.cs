namespace EvviRel.AppBase
{
	/// <summary>
	/// Framework settings of the web pages: page routes start with RoutePrefix, e.g.
	/// "/resource/AbsenceRequest.html". Internal, so it does not clash with the applications' own
	/// Preferences.
	/// </summary>
	internal static class Preferences
	{
		public const string RoutePrefix = "/";
	}
}
