/*
 * Converts string values to C# objects; subclasses of the generic form implement a typed
 * ConvertTo, which the sealed untyped Convert forwards to.
 */
using System;

namespace EvviRel.AppBase.HtmlBinding.Converters
{
    public abstract class JS2CSConverter
    {
       public abstract object Convert(string source);
    }

    public abstract class JS2CSConverter<T> : JS2CSConverter
    {
        public abstract T ConvertTo(string source);
        public sealed override object Convert(string source) => ConvertTo(source);
    }
}
