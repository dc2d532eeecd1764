namespace AppBase.Utils
{
	public partial class DebugUtil
	{
		public static void TryRun()
		{
			JsUtil.LogMessage($"DebugUtil.TryRun, Start");

#if DEBUG
			JsUtil.LogMessage($"DebugUtil.TryRun, No js");
#endif
		}
	}
}
