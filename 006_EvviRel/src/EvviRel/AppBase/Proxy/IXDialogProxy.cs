/*
 * Disposable dialog proxy that receives its XDialog through SetDialog and can be shown or hidden.
 */
using System;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

namespace EvviRel.AppBase.Proxy
{
	public interface IXDialogProxy : IDisposable
	{
		void SetDialog(XDialog XDialog);

		void Show();

		void Hide( Boolean invalidated );

		WebViewHandler WebViewHandler { get; set; }
	}
}
