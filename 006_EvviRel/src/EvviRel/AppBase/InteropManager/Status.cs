namespace EvviRel.AppBase.InteropManager
{
	/// <summary>
	/// Values of InteropResult.Status as the page's script reads them.
	/// </summary>
	public static class Status
	{
		public const string Success = "success";
		public const string Failed = "failed";
	}
}
