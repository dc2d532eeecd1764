/*
 * Event arguments naming the property whose change is being reported.
 */
using System;

namespace EvviRel.AppBase.WebView
{
    public class WebViewModelChangeArgs : EventArgs
    {
        public string PropertyName { get; set; }
    }
}
