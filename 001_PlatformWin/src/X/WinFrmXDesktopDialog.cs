/*
 * Stands in for a dialog that has no window of its own. Show does nothing, Hide asks the platform
 * to close the stored XDialog, and the menu list is read straight from that XDialog. SetDialog
 * must therefore run before Menus or Hide is used. Activation changes are passed on as events, and
 * a back request goes through Deactivating.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

namespace Platform_Win.X
{
	public class WinFrmXDesktopDialog : IXDialogProxy
	{
		public WebViewHandler WebViewHandler { get; set; }

		public XDialog XDialog { get; private set; }

		public string Page { get; set; }

		public WinFrmXDesktopDialog()
		{
		}

		public static WinFrmXDesktopDialog NewXScreen()
		{
			var screen =  new WinFrmXDesktopDialog();

			return screen;
		}

		#region IDisposable Support
		public void Dispose()
		{
		}
		#endregion

		public void SetDialog( XDialog dlg )
		{
			XDialog = dlg;
		}
		
		public HorizontalAlignMode HorizontalAlign { get; set; }
		
		public bool FooterMenuBarVisible { get; set; }

		public void Activated()
		{
			if ( OnActivated != null )
				OnActivated( this, null );
		}

		public void Deactivated()
		{
			if ( OnDeactivated == null )
				return;

			OnDeactivated( this, null );
		}

		/// <summary>
		/// With no subscriber the back is confirmed at once. Otherwise the handler is passed in
		/// BackConfirmed and confirming is left to the subscribers.
		/// </summary>
		public void Deactivating( ConfirmBack handler )
		{
			if ( OnDeactivating == null )
			{
				handler();
				return;
			}
			OnDeactivating( this, new DeactivatingEventArgs { BackConfirmed = handler } );
		}

		public event EventHandler< DeactivatingEventArgs > OnDeactivating;
		public event EventHandler OnActivated;
		public event EventHandler OnDeactivated;
		
		public List< MMenuCommand > Menus { get { return XDialog.Menus; } }

		public bool DisableKeyboardAdjustResize { get; set; }

		public void Show()
		{
		}

		public void Hide(bool invalidated)
		{
			// close the dialog window:
			EvviRel.AppBase.MApplication.Instance.Platform.CloseDialog(XDialog);
		}
	}
}
