/*
 * Dialog proxy that keeps the XDialog it serves, a page string and a WebViewHandler; hiding asks
 * the platform to close that dialog, and showing does nothing.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Proxy;
using Java.Lang;

namespace EvviRel.PlatformAndroid.Gui.Proxy
{
	public class ADesktopDialogProxy: Java.Lang.Object, IXDialogProxy
	{
		private XDialog dialog;
		private string _page;

		public string Page
		{
			get => _page;
			set => _page = value;
		}

		public void SetDialog(XDialog d)
		{
			dialog = d;
		}

		private WebViewHandler _webViewHandler;
		public WebViewHandler WebViewHandler
		{
			get => _webViewHandler;
			set => _webViewHandler = value;
		}

		/// <summary>
		/// Ignores invalidated and closes whatever SetDialog stored, so SetDialog must be called
		/// first.
		/// </summary>
		public void Hide(bool invalidated)
		{
			MApplication.Instance.Platform.CloseDialog(dialog);
		}

		public void Show()
		{
		}
	}
}
