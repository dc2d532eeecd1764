/*
 * Screen proxy wrapping a single WinForms control as its Content. NewXScreen is the only way to
 * create one, and it uses the control's full type name as Identifier. Two screens built from the
 * same control type therefore share an identifier. An explicit Dispose releases the control and
 * clears Content, while the finalizer path leaves managed objects alone.
 */
using System;
using System.Windows.Forms;

using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Proxy;
using EvviRel.AppBase.WebView;


namespace Platform_Win.X
{
	public class WinFrmXScreen : IBaseScreenProxy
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
		/// We are using "Content" simply to match the windows.forms development.
		/// For NetFrameworkClient project Content means System.Windows.Forms.Control
		/// </summary>
		public virtual Control Content { get; private set; }

		WinFrmXScreen()
		{
		}

		/// <summary>
		/// Passes false, so Content is not touched during finalization.
		/// </summary>
		~WinFrmXScreen()
		{
			Dispose( false );
		}

		public static WinFrmXScreen NewXScreen( Control content )
		{
			var screen = new WinFrmXScreen
			{
				Identifier = content.GetType().FullName,
				Content = content
			};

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
		/// disposed guards against repeat calls. Content is disposed and nulled only when disposing
		/// is true, since during finalization the control may already have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if ( disposed )
				return;

			disposed = true;

			// dispose your stuff ...
            if ( disposing )
            {
                Content.Dispose();
                Content = null;
            }
		}
		#endregion
		
		public HorizontalAlignMode HorizontalAlign { get; set; }
		
		public bool FooterMenuBarVisible { get; set; }

		public bool DisableKeyboardAdjustResize { get; set; }

		public string Title { get; set; }

		public WebViewHandler WebViewHandler { get; set; }
	}
}
