/*
 * Element with a KODataBind, condition strings, and GetPropertyBind, which returns the
 * LOUIXPropertyBind for a given dependency property.
 */
using System.Collections.Generic;
using AppBase.UIXView.DependecyProperty;
using EvviRel.AppBase.UIXView.KOBinding;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
	public interface IBindableElement : IElement
	{
		KODataBind KOBind { get; set; }
		List<string> Conditions { get; set; }
		string Condition { get; set; }
		LOUIXPropertyBind GetPropertyBind(LOUIXDependencyProperty dp);
	}
}
