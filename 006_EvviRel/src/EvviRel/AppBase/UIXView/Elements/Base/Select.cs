/*
 * An element whose only state is an optional binding, set once by the constructor.
 */
using EvviRel.AppBase.UIXView.KOBinding;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a Select
	/// </summary>
	public class Select : BaseElement {

		public Select() {
		}

		public Select(KODataBind binding) {
			KOBind = binding;
		}
	}
}
