/*
 * A data-bind item and an extension that adds a "value" entry to a DataBind and returns it for
 * chaining. Both are marked obsolete with error set, so any use fails to compile.
 */
using System;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;


namespace EvviRel.AppBase.UIXView.KOBinding
{
    [Obsolete("Use KOBinding instead of DataBind", error: true)]
    public class DataBindItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public DataBindType Type { get; set; }
    }

    [Obsolete("Use KOBinding instead of DataBind", error: true)]
    public static class DataBindExt
    {
        public static T Value<T>(this T dabaBind, string observable, DataBindType type = DataBindType.None) where T : DataBind
        {
            dabaBind.Add("value", observable);
            return dabaBind;
        }
    }
}
