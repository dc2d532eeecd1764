/*
 * Connects observable keys of a web page to view-model properties through BindingManager, keyed by
 * this handler and the observable key. The bind methods reuse a registered handler or resolve a
 * property path against the view model with SyntaxResolver, register a new handler and return its
 * serialized value; the late-bind and unregister variants do the same work on background tasks and
 * return nothing. Values coming back are written into the view model on the UI thread, while
 * navigation and script execution go through MApplication's platform or the IWebView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WeakEvents;
using EvviRel.AppBase.X;
using Newtonsoft.Json;

namespace EvviRel.AppBase.WebView
{
    public partial class WebViewHandler
    {
        /// <summary>
        /// Dates are written and read as ISO strings, parsed to DateTime and converted to local
        /// time.
        /// </summary>
        public static readonly JsonSerializerSettings JSONSettings;
        private readonly XViewModel _vm;

        public static IWebViewScreenFactory WebViewScreenFactory { get; set; }

        static WebViewHandler()
        {
            JSONSettings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateParseHandling = DateParseHandling.DateTime,
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            };
        }

        public WebViewHandler(XViewModel vm)
        {
            _vm = vm;
        }

        public HtmlBinding.IWebView WebView { get; set; }

        public XViewModel ViewModel => _vm;

        public static SmartWeakEvent<WebViewSynchronizedEvent> SyncEventNotification { get; set; }

        /// <summary>
        /// A path without a leading slash gets one, so "home" becomes "/home". Inside a platform
        /// event a new handler for the same view model is marked with that path, and the back stack
        /// is unwound to this handler's own StackMark before navigating to the new screen.
        /// </summary>
        public virtual void Open(string value)
        {
            if (!value.StartsWith("/"))
            {
                value = "/" + value;
            }
            Logger.info("WebViewHandler open:" + value);
            try
            {
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, null, delegate (MEvent ev, EventResult param)
                {
                    WebViewHandler vh = new WebViewHandler(_vm) { StackMark = value};
                    XScreen ns = WebViewScreenFactory.CreateWebViewScreen(value, _vm, vh, null);
                    XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
                    XApplication.Instance.NavigateTo(ns, Gui.NavigationType.Back);
                    return;
                }), null);
            }
            catch (Exception ex)
            {
                Logger.info("Exception during open webpage: " + ex.Message, ex);
            }
        }

		/// <summary>
		/// Returns the existing handler's serialized value for the key, null when the path resolves
		/// to nothing, and an empty string when binding throws; only a case-insensitive "true" in
		/// enabledebug turns debug on.
		/// </summary>
		public string bindKoObservableArray(string observableKey, string propertyPath, string bindStructure, string enabledebug)
		{
			var hnd = BindingManager.Instance.FindHandler<DataSourceBindingHandler>(this, observableKey);
			if (hnd != null)
			{
				return hnd.SerializeObject();
			}

			try
			{
				var bind = SyntaxResolver.ResolveBindings(propertyPath, _vm, this);
				if (bind == null)
				{
					return null;
				}

				hnd = new DataSourceBindingHandler(this, bind, observableKey);
				hnd.BindStructureDebugEnabled = enabledebug != null
					                                ? enabledebug.ToLowerInvariant() == "true"
					                                : false;
				hnd.BindStructure = bindStructure;
				BindingManager.Instance.ManageHtmlChangeHandler(this, observableKey, hnd);

				return hnd.SerializeObject();

			}
			catch (Exception ex)
			{
				Logger.error($"Problem with binding value {observableKey} - {propertyPath} in {_vm.GetType().FullName}");
				Logger.error(ex);
				return "";
			}

		}

		/// <summary>
		/// Same flow as bindKoObservableArray with an ObservableBindingHandler; a resolved binding
		/// that implements IEnumerable is still bound, only with a warning.
		/// </summary>
		public string bindKoObservable(string observableKey, string propertyPath, string bindStructure,
			string enabledebug)
		{

			var hnd = BindingManager.Instance.FindHandler<ObservableBindingHandler>(this, observableKey);
			if (hnd != null)
			{
				return hnd.SerializeObject();
			}

			try
			{
				var bind = SyntaxResolver.ResolveBindings(propertyPath, _vm, this);
				if (bind == null)
				{
					return null;
				}

				if (bind is IEnumerable)
				{
					Logger.warn(
						propertyPath + " binded as Observable but could be an ObservableArray!!");
				}

				hnd = new ObservableBindingHandler(this, bind, observableKey);
				hnd.BindStructureDebugEnabled = enabledebug != null
					                                ? enabledebug.ToLowerInvariant() == "true"
					                                : false;
				hnd.BindStructure = bindStructure;
				BindingManager.Instance.ManageHtmlChangeHandler(this, observableKey, hnd);

				return hnd.SerializeObject();

			}
			catch (Exception ex)
			{
				Logger.error($"Problem with binding value {observableKey} - {propertyPath} in {_vm.GetType().FullName}");
				Logger.error(ex);
				return "";
			}
		}
		/// <summary>
		/// Binds a JSON list of {key, path} objects on a background task; entries with an empty
		/// path are logged and skipped, and the batch is logged when it takes over 500 ms.
		/// </summary>
		public void lateBindKoObservable( string jsonArgs)
        {
            Task.Run(() =>
            {
	            Stopwatch wch=Stopwatch.StartNew();
	            var toExecute = JsonConvert.DeserializeObject<List<ObservableDescr>>(jsonArgs, JSONSettings);
	            toExecute.ForEach(p =>
	            {
		            if (p.path.IsNullOrEmpty() == false)
		            {
			            _lateBindKoObservable(p.key, p.path);
		            }
		            else
		            {
			            Logger.info("Check webview for a bad bind for key:"+(p?.key??"null"));
		            }
	            });
	            wch.Stop();
	            if (wch.ElapsedMilliseconds > 500)
	            {
					Logger.info($"lateBindKoObservable: {wch.ElapsedMilliseconds} msec x {toExecute.Count}");
	            }
			});
        }

        public void lateBindKoObservable(string observableKey, string propertyPath)
        {
            Task.Run(() =>
            {
               _lateBindKoObservable(observableKey, propertyPath);
            });
        }

        /// <summary>
        /// Shared by both late-bind overloads: skips keys already bound and paths that resolve to
        /// null, sets no bind structure or debug flag, and leaves exceptions to the calling task.
        /// </summary>
        private void _lateBindKoObservable(string observableKey, string propertyPath)
        {
	        var hnd = BindingManager.Instance.FindHandler<ObservableBindingHandler>(this, observableKey);
	        if (hnd != null)
	        {
		        return;
	        }

	        var bind = SyntaxResolver.ResolveBindings(propertyPath, _vm, this);
	        if (bind == null)
	        {
		        return;
	        }

	        hnd = new ObservableBindingHandler(this, bind, observableKey);
	        BindingManager.Instance.ManageHtmlChangeHandler(this, observableKey, hnd);
        }
        public void unregisterObservable(string observableKey)
        {
            BindingManager.Instance.DisposeBindingKey(this, observableKey);
        }
        
        /// <summary>
        /// A null or empty collection returns at once; otherwise the keys are enumerated on the
        /// background task, not at call time, and blank keys are dropped before disposal.
        /// </summary>
        public void unregisterObservables(IEnumerable<string> observableKeys)
        {
	        if ( observableKeys.IsNullOrEmpty()) return;
            Task.Run(() =>
            {
                var ok = observableKeys.Where(k => !string.IsNullOrWhiteSpace(k)).ToList();
                if ( !ok.Any()) return;
				
				BindingManager.Instance.DisposeBindingKeys(this, ok);
            });
        }

	    /// <summary>
	    /// The flag stays set only for the duration of SetValue and is cleared in finally, so a
	    /// failing setter cannot leave it set; setter errors are logged, not rethrown.
	    /// </summary>
	    public void updatePropertyInUI(ObservableBindingHandler hnd, string newValue)
	    {
			try
			{
				hnd.ChangeNotificationDisabled = true;
				hnd.Bind.SetValue(newValue);
			}
			catch (System.Exception ex)
			{
				Logger.error("Error updating property '" + hnd.JSObservablePath + "' with value '" + newValue + "' in C# part.");
				Logger.error(ex.StackTrace);
			}
			finally
			{
				hnd.ChangeNotificationDisabled = false;
			}
		}

        /// <summary>
        /// Unknown keys are only logged. Off the UI thread the handler and value travel as
        /// ev.Additional in an object array and are unpacked in the same order inside the event; on
        /// the UI thread the value is written directly.
        /// </summary>
        public void updateProperty(string observableKey, string newValue)
        {
            try
            {
                var hnd = BindingManager.Instance.FindHandler<ObservableBindingHandler>(this, observableKey);
                if (hnd == null)
                {
                    Logger.info("Mapped property for " + observableKey + " not found");
                    return;
                }

				if (!MApplication.Instance.Platform.IsUIThread())
				{
					MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(delegate (MEvent ev)
					{
						object[] evParams = ev.Additional as object[];
						updatePropertyInUI((ObservableBindingHandler)evParams[0], (string)evParams[1]);
						return EventResult.Canceled();
					}), new object[] { hnd, newValue });
				}
	            else
	            {
		            updatePropertyInUI(hnd, newValue);
	            }

			}
            catch (System.Exception ex)
            {
                Logger.error(ex);
            }
        }

        /// <summary>
        /// Always dispatched through the platform's ExecuteEvent, whatever thread calls it.
        /// </summary>
        public void Execute(string jsonSerializedParams)
        {

            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(delegate (MEvent ev)
            {
                execute(null, jsonSerializedParams);
                return EventResult.Canceled();
            }), null);
        }

        public string StackMark { get; set; }
	    public string PageId { get; set; }

	    private class ObservableDescr
        {
            public string key;
            public string path;
        }

        /// <summary>
        /// Strings over 512 characters are cut to their first 256 with the length prefixed, so a
        /// 1000-character call becomes "(Huge length: 1000): " plus 256 characters and " ... &gt;";
        /// tabs, newlines and carriage returns are then removed.
        /// </summary>
        private static string _printFunCall(string funcCall)
        {
            string funcName = funcCall.Length > 512 ? "(Huge length: " + funcCall.Length + "): " + funcCall.Substring(0, 256) + " ... >" : funcCall;
	        return Regex.Replace(funcName, @"\t|\n|\r", "");
        }

        public Action OnKnockoutReady { get; set; }

        public void NotifyKnockoutReady()
        {
	        NotifyKnockoutReady(false);
        }
        /// <summary>
        /// On a background task the optional script runs first, then the OnKnockoutReady callback,
        /// then the view model's own notification; a call with no arguments picks the parameterless
        /// overload.
        /// </summary>
        public void NotifyKnockoutReady(bool disableAutocorrection = false)
        {
            Task.Run(() =>
            {
                if (disableAutocorrection)
                {
                    ExecuteScript("DisableAutocorrection();");
                }

                if (OnKnockoutReady != null)
                {
                    OnKnockoutReady();
                }

                if (_vm != null) _vm.NotifyKnockoutReady();
            });
        }
        /// <summary>
        /// Releases every binding registered for this handler on a background task, logging any
        /// failure.
        /// </summary>
        public void DisposeBindings()
        {
            Task.Run(() =>
            {
                try
                {
                    BindingManager.Instance.DisposeBindingKeys(this);
                }
                catch (Exception e)
                {
                    Logger.error(e);
                }
            });
        }

        /// <summary>
        /// Needs WebView set; PageId is passed along with the script.
        /// </summary>
        public void ExecuteScript(string scriptSrc)
        {
            this.WebView.ExecuteScript(scriptSrc, PageId);
        }

        public void Log(string text)
        {
        }

        public string GetLanguage()
        {
            return MApplication.Instance.GetLanguage();
        }
    }
}
