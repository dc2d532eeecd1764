/*
 * Parses a JavaScript number string to double with "." as the separator, returning 0 instead of
 * throwing on null or malformed input.
 */
namespace EvviRel.AppBase.HtmlBinding.Converters
{
    using System;
    using System.Globalization;
    
    public class JS2CSDoubleConverter : JS2CSConverter<double>
    {
        public override double ConvertTo(string source)
        {
            var result = (double) 0;
            try
            {
                NumberFormatInfo info = new NumberFormatInfo();
                info.NumberDecimalSeparator = ".";
                // Thousands separators are allowed with "," as the group separator, so "1,234.5"
                // gives 1234.5.
                result = double.Parse(source, info);
            }
            catch (Exception)
            {
                result = 0;
            }

            return result;
        }
    }
}
