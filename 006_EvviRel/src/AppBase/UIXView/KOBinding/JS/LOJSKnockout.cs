/*
 * Declares methods under a JSLibMirror attribute with prefix "ko"; every unwrap overload ignores
 * its argument and returns null or default(T).
 */
using AppBase.Utils;
using System;

namespace AppBase.UIXView.KOBinding.JS
{
    //@LOJS
    [JSLibMirror(Prefix = "ko")]
    public class LOJSKnockout
    {
        public static string unwrap(String date)
        {
            return null;
        }
        public static string unwrap(object date)
        {
            return null;
        }
        public static T unwrap<T>(T data)
        {
            return default(T);
        }
    }
}
