namespace EvviRel.AppBase.WebView;

public class WebViewCacheEntry : IWebViewCacheEntry
{
	public byte[] Content { get; set; }
	public bool Postprocessing { get; set; } 
	/// <summary>
	/// Entries are cacheable unless this is set to false.
	/// </summary>
	public bool CanBeCached { get; set; } = true;
}
