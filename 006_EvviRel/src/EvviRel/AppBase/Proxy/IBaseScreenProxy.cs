/*
 * Disposable proxy whose settable properties carry a screen's display and navigation settings,
 * including the string StackMarker.
 */
using System;
using EvviRel.AppBase.WebView;

namespace EvviRel.AppBase.Proxy
{
	public interface IBaseScreenProxy : IDisposable
	{
		String Title { set; get; }

		/// <summary>
		/// A UInt32, so any 32-bit color value is accepted.
		/// </summary>
		UInt32 TitleBarColor { set; get; }

		String Identifier { set; get; }

		String Page { set; get; }

		String StackMarker { get; set; }

		WebViewHandler WebViewHandler { get; set; }

		Gui.HorizontalAlignMode HorizontalAlign { set; get; }

		bool FooterMenuBarVisible { get; set; }

		bool DisableKeyboardAdjustResize{get;set;}

	}
}
