/*
 * Visual element contract covering identity, CSS classes, visibility, sizing, padding, flex, state
 * and interaction flags, each settable except CSS and the two string forms.
 */
using System;
using System.Collections.Generic;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
	public interface IGraphicElement : IElement
	{
		string Id { get; set; }
		List<string> CSS { get; }
		Boolean Visible { get; set; }
		/// <summary>
		/// Every size bound is an ElementLength, so width and height limits share one value type.
		/// </summary>
		ElementLength Width { get; set; }
		ElementLength MaxWidth { get; set; }
		ElementLength MinWidth { get; set; }
		ElementLength Height { get; set; }
		ElementLength MaxHeight { get; set; }
		ElementLength MinHeight { get; set; }
		ElementPadding Padding { get; set; }
		FlexLength Flex { get; set; }
		ElementState State { get; set; }
		Boolean Hoverable { get; set; }
		Boolean Disabled { set; get; }

		/// <summary>
		/// Read-only computed strings; CSSToString pairs with the CSS list above.
		/// </summary>
		String CSSToString { get; }
		String StylesToString { get; }
	}
}
