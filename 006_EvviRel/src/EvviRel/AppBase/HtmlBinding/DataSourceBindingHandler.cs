using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;

namespace EvviRel.AppBase.HtmlBinding
{
	/// <summary>
	/// 消息源绑定处理器
	/// </summary>
	public class DataSourceBindingHandler : HtmlChangeHandler
	{
		public DataSourceBindingHandler(WebViewHandler webView, Bind bind, string observablePath) : base(webView, bind, observablePath)
		{
		}

		protected override void NotifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var json = SerializeObject();
			ExecuteScript($"js2cs.sd.syncBySetTimeout({{id: \"{WebViewHnd.PageId}\", dataSource: {json}}}, {JSObservablePath}, true)");
		}

		protected override void NotifyCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			var json = SerializeObject();
			ExecuteScript($"js2cs.sd.syncBySetTimeout({{id: \"{WebViewHnd.PageId}\", datasource: {json}}}, {JSObservablePath}, false)");
		}
	}
}
