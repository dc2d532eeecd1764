using EvviRel.AppBase.Log;

namespace AppBase.Utils
{
	/// <summary>
	/// Messages of the script-side helpers, written to the application log.
	/// </summary>
	public static class JsUtil
	{
		public static void LogMessage(string message)
		{
			Logger.info(message);
		}
	}
}
