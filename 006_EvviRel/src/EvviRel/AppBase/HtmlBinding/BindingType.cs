namespace EvviRel.AppBase.HtmlBinding
{
	/// <summary>
	/// Specifies the direction of data in a databinding expression.
	/// Follows the same concepts of the Knockout Framework <see cref="http://knockoutjs.com/">http://knockoutjs.com/</see>
	/// </summary>
	public enum BindingType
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
	};
}
