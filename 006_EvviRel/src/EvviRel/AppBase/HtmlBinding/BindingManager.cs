/*
 * Keeps, for each web view, two registries guarded by locking the dictionaries themselves: HTML
 * change handlers under a caller-chosen key, and binds under a model object and then a bind name.
 * Registering under an existing key replaces the old entry. Disposing a binding key removes,
 * across every model object, each bind equal to the handler's bind or anywhere down its child
 * chain. It also drops object maps left empty, then disposes that bind chain and the handler.
 * ClearWebViewItems disposes and removes everything held for one view.
 */
using EvviRel.AppBase.WebView;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.HtmlBinding
{
	/// <summary>
	/// 绑定管理器
	/// </summary>
	public class BindingManager
	{
		/// <summary>
		/// Per view, handlers by caller key; this dictionary is also the lock object for handler
		/// access.
		/// </summary>
		private Dictionary<WebViewHandler, Dictionary<object, HtmlChangeHandler>> htmlChangeHandlers = new Dictionary<WebViewHandler, Dictionary<object, HtmlChangeHandler>>();
		/// <summary>
		/// Per view, then per model object, binds by BindName; this dictionary is also the lock
		/// object for bind access.
		/// </summary>
		private Dictionary<WebViewHandler, Dictionary<object, Dictionary<string, Bind>>> bindingHandlers = new Dictionary<WebViewHandler, Dictionary<object, Dictionary<string, Bind>>>();

		/// <summary>
		/// Creates the per-view map on first use, so even a lookup leaves an empty entry; callers
		/// hold the htmlChangeHandlers lock.
		/// </summary>
		private Dictionary<object, HtmlChangeHandler> GetHandlers(WebViewHandler webView)
		{
			if (htmlChangeHandlers.TryGetValue(webView, out var hdrs) == false)
			{
				hdrs = new Dictionary<object, HtmlChangeHandler>();
				htmlChangeHandlers.Add(webView, hdrs);
			}

			return hdrs;
		}

		/// <summary>
		/// Both levels are created on demand, so lookups also leave empty maps behind.
		/// </summary>
		private Dictionary<string, Bind> GetBinds(WebViewHandler webView, object obj)
		{
			if (bindingHandlers.TryGetValue(webView, out var objs) == false)
			{
				objs = new Dictionary<object, Dictionary<string, Bind>>();
				bindingHandlers.Add(webView, objs);
			}

			if (objs.TryGetValue(obj, out var binds) == false)
			{
				binds = new Dictionary<string, Bind>();
				objs.Add(obj, binds);
			}

			return binds;
		}

		public void ManageHtmlChangeHandler(WebViewHandler vh, object key, HtmlChangeHandler b)
		{
			lock (htmlChangeHandlers)
			{
				var handlers = GetHandlers(vh);

				// Removing first makes a duplicate key replace the old handler instead of making
				// Add throw.
				if (handlers.ContainsKey(key))
				{
					handlers.Remove(key);
				}
				handlers.Add(key, b);
			}
		}

		public T FindHandler<T>(WebViewHandler vh, object key) where T : HtmlChangeHandler
		{
			lock (htmlChangeHandlers)
			{
				if (GetHandlers(vh).TryGetValue(key, out var handler))
				{
					// The as-cast gives null when the stored handler is not a T.
					return handler as T;
				}
				else
				{
					return null;
				}
			}
		}

		public void ManagePropertyBind(WebViewHandler vh, object obj, Bind b)
		{
			lock (bindingHandlers)
			{
				var binds = GetBinds(vh, obj);

				if (binds.ContainsKey(b.BindName))
				{
					binds.Remove(b.BindName);
				}
				binds.Add(b.BindName, b);
			}
		}

		public void DisposePropertyBind(WebViewHandler vh, object obj, Bind b)
		{
			lock (bindingHandlers)
			{
				var binds = GetBinds(vh, obj);

				if (binds.ContainsKey(b.BindName))
				{
					binds.Remove(b.BindName);
				}
			}
		}

		public Bind FindPropertyBind(WebViewHandler vh, object obj, string propertyName)
		{
			// Returns before GetBinds, since a null Dictionary key would throw.
			if (vh == null)
			{
				return null;
			}

			lock (bindingHandlers)
			{
				if (GetBinds(vh, obj).TryGetValue(propertyName, out var bind) == false)
				{
					return null;
				}

				return bind;
			}
		}

		/// <summary>
		/// 移除一个绑定内容，并清理掉所有的关联绑定
		/// </summary>
		/// <param name="vh"></param>
		/// <param name="key"></param>
		public void DisposeBindingKey(WebViewHandler vh, string key)
		{
			// Both locks are taken, handlers first then binds.
			lock (htmlChangeHandlers)
			{
				lock (bindingHandlers)
				{
					if (htmlChangeHandlers.TryGetValue(vh, out var handlers) == false)
					{
						return;
					}

					if (bindingHandlers.TryGetValue(vh, out var objs) == false)
					{
						return;
					}

					if (handlers.TryGetValue(key, out var hndler) == false)
					{
						return;
					}

					// Iterates a snapshot because emptied object maps are removed from objs inside
					// the loop.
					foreach (var obj in objs.ToList())
					{
						// For handler bind A whose ChildBind is B, every entry whose value is A or
						// B is collected for removal.
						var rmvKeys = obj.Value.Where(e => IsRelationship(hndler.Bind, e.Value)).Select(e => e.Key).ToList();
						foreach (var item in rmvKeys)
						{
							obj.Value.Remove(item);
						}

						if (obj.Value.IsNullOrEmpty())
						{
							objs.Remove(obj.Key);
						}
					}

					Dispose(hndler.Bind);

					handlers.Remove(key);
					hndler.Dispose();
				}
			}
		}

		/// <summary>
		/// 移除一个绑定的集合
		/// </summary>
		/// <param name="vh"></param>
		/// <param name="keys"></param>
		public void DisposeBindingKeys(WebViewHandler vh, IEnumerable<string> keys = null)
		{
			// Without keys, every binding key registered for the view is disposed.
			if (keys == null)
			{
				lock (htmlChangeHandlers)
				{
					// Only string keys are collected, because DisposeBindingKey accepts only
					// strings.
					keys = GetHandlers(vh).Keys.OfType<string>().ToList();
				}
			}
			foreach (var item in keys)
			{
				// Each key takes and releases the locks on its own.
				DisposeBindingKey(vh, item);
			}
		}

		/// <summary>
		/// Disposes the child chain first, then the bind itself.
		/// </summary>
		private static void Dispose(Bind bind)
		{
			if (bind == null)
			{
				return;
			}

			if (bind is FatherPropertyBind fb)
			{
				Dispose(fb.ChildBind);
			}

			bind.Dispose();
		}

		/// <summary>
		/// True when b is a or lies anywhere along a's ChildBind chain; for A→B→C, (A, C) is true
		/// and (B, A) is false.
		/// </summary>
		internal static bool IsRelationship(Bind a, Bind b)
		{
			if (a == null)
			{
				return false;
			}

			if (a is FatherPropertyBind fb)
			{
				return fb == b || IsRelationship(fb.ChildBind, b);
			}

			return a == b;
		}

		/// <summary>
		/// 清理掉 vh 为 key 的所有监听和绑定内容
		/// </summary>
		/// <param name="vh"></param>
		internal void ClearWebViewItems(WebViewHandler vh)
		{
			/// 1. 先清理所有的监听内容
			lock (htmlChangeHandlers)
			{
				if (htmlChangeHandlers.TryGetValue(vh, out var hndlrs) == false)
				{
					return;
				}

				var vs = hndlrs.Values;
				// Disposes handlers by index from the end via ElementAt, then clears the map and
				// drops the view entry.
				for (int i = vs.Count - 1; i >= 0; i--)
				{
					vs.ElementAt(i).Dispose();
				}

				hndlrs.Clear();
				htmlChangeHandlers.Remove(vh);
			}

			lock (bindingHandlers)
			{
				if (bindingHandlers.TryGetValue(vh, out var objs) == false)
				{
					return;
				}

				var vs = objs.Values;
				// Every bind of every model object for this view is disposed before the maps are
				// cleared.
				for (int j = vs.Count - 1; j >= 0; j--)
				{
					var bindings = vs.ElementAt(j);

					var items = bindings.Values;
					for (int i = items.Count - 1; i >= 0; i--)
					{
						items.ElementAt(i).Dispose();
					}
					bindings.Clear();
				}

				objs.Clear();
				bindingHandlers.Remove(vh);
			}
		}

		private static BindingManager instance;
		public static BindingManager Instance
		{
			get
			{
				// Created on first access.
				if (instance == null)
				{
					instance = new BindingManager();
				}

				return instance;
			}
		}
	}
}
