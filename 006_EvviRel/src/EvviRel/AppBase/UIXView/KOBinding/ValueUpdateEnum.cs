using System;
namespace EvviRel.AppBase.UIXView.KOBinding
{

	/// <summary>
	/// Obsolete with error set to true, so any use fails to compile.
	/// </summary>
	[Obsolete("Use KOBinding instead of DataBind", true)]
	public enum ValueUpdateEnum
	{
		/* As the value changes, web browser will update the view. */
		Input,

		/* An after-key-down-event triggers a view update. */
		AfterKeyDown
	}
}
