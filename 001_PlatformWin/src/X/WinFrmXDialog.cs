/*
 * Hosts a Windows Forms control inside a DialogContent and shows it as a dialog owned by the main
 * form. The constructor wraps and docks the control, SetDialog copies the XDialog's menu commands
 * into the content, and the menu methods and Menus all work on that content. Show queues the
 * display onto the main form's thread. Hide cancels and disposes the content, and Dispose also
 * disposes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

using Platform_Win.Controls;

namespace Platform_Win.X
{
	public class WinFrmXDialog : IXDialogProxy
	{
		public WebViewHandler WebViewHandler { get; set; }

		public virtual DialogContent Content { get; private set; }

		public WinFrmXDialog( Control content )
		{
			Content = new DialogContent( content );

			Content.Controls.Add( content );
			var margin = content.Margin;
			margin.Bottom = 10; //duo to framework for Full-Screen...fix for font smoothing
			content.Margin = margin;
			content.Dock = System.Windows.Forms.DockStyle.Fill;
		}

		public static WinFrmXDialog NewXScreen( Control content )
		{
			var screen = new WinFrmXDialog( content );


			return screen;
		}

		#region IDisposable Support

		public void Dispose()
		{
			if ( Content != null )
				Content.Dispose();
		}
		#endregion

		/// <summary>
		/// Only the menus are copied and the XDialog itself is not kept, so later menu changes must
		/// go through AddMenuElement or RemoveMenuElement.
		/// </summary>
		public void SetDialog( XDialog XDialog )
		{
			foreach ( var menu in XDialog.Menus )
			{
				Content.AddMenuElement( menu );
			}
		}

		public void AddMenuElement( MMenuCommand item )
		{
			Content.AddMenuElement(  item );
		}

		public void RemoveMenuElement( MMenuCommand item )
		{
			Content.RemoveMenuElement(item);
		}

		public void ClearMenu()
		{
			Content.ClearMenu();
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


		public List< MMenuCommand > Menus => Content.MenuItems;

		public bool DisableKeyboardAdjustResize { get; set; }

		public void Show()
		{
			// BeginInvoke queues the work, so Show returns before the dialog appears, and the
			// layout pass runs just before display.
			MainForm.Instance.BeginInvoke( new System.Action( () =>
			{
				Content.PerformLayout();
				Content.ShowDialog( MainForm.Instance );
			} ) );
		}

		public void Hide(bool invalidated)
		{
			// close the Dialog window:
			if ( !Content.Visible ) return;

			// Content that is not visible is left untouched. Otherwise the result is set to Cancel
			// before disposing, so the dialog ends with a Cancel result.
			Content.DialogResult = DialogResult.Cancel;
			Content.Dispose();
		}
	}
}
