namespace EvviRel.AppBase.Utilities
{
	/// <summary>
	/// Date text format of the flows (day.month.year).
	/// </summary>
	public static class FlowsAsUtils
	{
		public const string DateFormat = "dd.MM.yyyy";
	}
}
