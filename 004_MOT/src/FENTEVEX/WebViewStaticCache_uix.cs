using System.Collections.Concurrent;
using System.Runtime;
using Microsoft.Data.Sqlite;
using System.Windows;
using FENTEVEX;
using System.Security.Cryptography;
using System.Text.Json;

namespace FENTEVEX
{
    public partial class WebViewStaticCache_uix
    {

        /// <summary>
        /// Protected constructor: only derived classes can create instances; outside code cannot
        /// construct this directly.
        /// </summary>
        protected WebViewStaticCache_uix() { }

        /// <summary>
        /// The shared UIX web view cache entries, embedded with this assembly.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, EvviRel.AppBase.WebView.IWebViewCacheEntry> Load()
        {
            return EvviRel.AppBase.WebView.WebViewCacheEntry.FromResources(typeof(WebViewStaticCache_uix).Assembly);
        }

    }
}
