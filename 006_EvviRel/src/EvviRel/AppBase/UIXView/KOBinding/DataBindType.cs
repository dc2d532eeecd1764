using System;

namespace EvviRel.AppBase.UIXView.KOBinding
{
	/// <summary>
	/// Obsolete with error set to true, so any use fails to compile.
	/// </summary>
	[Obsolete("Use KOBinding instead of DataBind", true)]
	public enum DataBindType
	{
		/// <summary>
		/// No data binding.
		/// </summary>
		None,
		/// <summary>
		/// One way binding.
		/// </summary>
		OneWay,
		/// <summary>
		/// Two ways data binding between the renderer.
		/// </summary>
		TwoWay,
	}
}
