/*
 * Cached web view content bytes with postprocessing and cacheability flags.
 */
namespace EvviRel.AppBase.WebView
{
	public interface IWebViewCacheEntry
	{
		byte[] Content { get; set; }
		bool Postprocessing { get; set; }
		bool CanBeCached { get; set; }
	}
}
