/*
 * NoWrap and Ellipses text flags, both settable booleans.
 */
using System;

namespace EvviRel.AppBase.UIXView.Elements.Styles
{
	public interface IText
	{
		Boolean NoWrap { set; get; }
		Boolean Ellipses { set; get; }
	}
}
