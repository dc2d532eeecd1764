using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EvviRel.AppBase.WebView;

public class WebViewCacheEntry : IWebViewCacheEntry
{
	public byte[] Content { get; set; }
	public bool Postprocessing { get; set; } 
	/// <summary>
	/// Entries are cacheable unless this is set to false.
	/// </summary>
	public bool CanBeCached { get; set; } = true;

	/// <summary>
	/// The static web view cache of a program: each resource embedded in the assembly under a
	/// logical name that starts with "~" (the cache's key form), by that name.
	/// </summary>
	public static Dictionary<string, IWebViewCacheEntry> FromResources(Assembly assembly)
	{
		return assembly.GetManifestResourceNames().Where(name => name.StartsWith("~")).ToDictionary(name => name, name =>
		{
			using var stream = assembly.GetManifestResourceStream(name);
			using var content = new MemoryStream();
			stream.CopyTo(content);
			return (IWebViewCacheEntry)new WebViewCacheEntry { Content = content.ToArray() };
		});
	}
}
