/*
 * Parses a JavaScript number string to decimal with "." as the separator, returning zero instead
 * of throwing on null, malformed or overflowing input.
 */
namespace EvviRel.AppBase.HtmlBinding.Converters
{
    using System;
    using System.Globalization;
    
    public class JS2CSDecimalConverter : JS2CSConverter<decimal>
    {
        public override decimal ConvertTo(string source)
        {
            var result = decimal.Zero;
            try
            {
                NumberFormatInfo info = new NumberFormatInfo();
                info.NumberDecimalSeparator = ".";
                // NumberStyles.Number applies, and the default group separator is ",", so
                // "1,234.5" gives 1234.5.
                result = decimal.Parse(source, info);
            }
            catch (Exception)
            {
                result = decimal.Zero;
            }

            return result;
        }
    }
}
