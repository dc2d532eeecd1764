using System;
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Panels
{
	public interface IPanel : IBindableElement
	{
		Boolean Fit { set; get; }
		Boolean Scrollable { get; set; }

		Boolean ScrollableOffsettedShadow { get; set; }
		/// <summary>
		/// Children can be set as a whole or grown through AddChild, which returns the panel so calls chain.
		/// </summary>
		List<IElement> Children { get; set; }
		IPanel AddChild(IElement element);
		bool PanelReadOnly { get; set; }
	}
}
