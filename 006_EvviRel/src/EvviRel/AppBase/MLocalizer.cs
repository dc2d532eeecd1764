namespace EvviRel.AppBase
{
	/// <summary>
	/// Short form of MApplication.Translate for keys that are their own backup text.
	/// </summary>
	public static class MLocalizer
	{
		public static string T(string key)
		{
			return MApplication.Translate(key);
		}
	}
}
