/*
 * Screen proxy for desktop pages that stores settings and a menu list and wraps no control.
 * Instances come from NewXScreen because the constructor is private. Menus returns the same
 * MenuItems list that AddMenuElement, RemoveMenuElement and ClearMenu edit, so changes show at
 * once. The dispose pattern only records that disposal happened.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WebView;


namespace Platform_Win.X
{
	public class WinFrmXDesktopScreen : IBaseScreenProxy
	{
		public string Identifier { get; set; }
		public string StackMarker { get; set; }

		/// <summary>
		/// NOT SUPPORTED YET!!
		/// Sagt das die erste Zeile des Android/iOS TitleBars die gleiche Farbe haben soll. wie "MColorDefinitions.MainActionColor". (z.B. für CameraX)
		/// </summary>
		public uint TitleBarColor { get; set; }

		public string Page { get; set; }

		/// <summary>
		/// Public and shared by reference through Menus.
		/// </summary>
		public List< MMenuCommand > MenuItems = new List< MMenuCommand >();

		WinFrmXDesktopScreen()
		{
		}

		/// <summary>
		/// The finalizer passes false, and an explicit Dispose suppresses finalization.
		/// </summary>
		~WinFrmXDesktopScreen()
		{
			Dispose( false );
		}

		public static WinFrmXDesktopScreen NewXScreen()
		{
			var screen = new WinFrmXDesktopScreen();
			return screen;
		}

		#region IDisposable Support
		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		bool disposed = false; // To detect redundant calls

		/// <summary>
		/// Only sets the flag; a second call returns early.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if ( disposed )
				return;

			disposed = true;
		}
		#endregion

		public void AddMenuElement( MMenuCommand item )
		{
			MenuItems.Add( item );
		}

		public void RemoveMenuElement( MMenuCommand item )
		{
			// Removes only the first matching entry.
			MenuItems.Remove( item );
		}

		public void ClearMenu()
		{
			MenuItems.Clear();
		}
		
		public HorizontalAlignMode HorizontalAlign { get; set; }
		
		public bool FooterMenuBarVisible { get; set; }

		public List< MMenuCommand > Menus => MenuItems;
		
		public bool DisableKeyboardAdjustResize { get; set; }

		public string Title { get; set; }

		public WebViewHandler WebViewHandler { get; set; }
	}
}
