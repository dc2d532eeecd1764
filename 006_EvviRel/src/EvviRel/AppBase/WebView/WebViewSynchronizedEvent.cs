/*
 * Event arguments carrying one or more names; the single-name constructor wraps its argument in a
 * one-element array.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.WebView
{
    public class WebViewSynchronizedEvent : EventArgs
    {
        public IEnumerable<string> Names { get; private set; }

        public WebViewSynchronizedEvent(string name)
        {
            this.Names = new[] {name};
        }

        public WebViewSynchronizedEvent(IEnumerable<string> names)
        {
            this.Names = names;
        }
    }
}
