/*
 * Turns a string from JavaScript into a nullable DateTime by picking an exact format from the
 * string's length and leading pattern. If no format matches, it falls back to a general
 * invariant-culture parse. Any parse failure is logged and returns null.
 */
namespace EvviRel.AppBase.HtmlBinding.Converters
{
    using System;
    using System.Text.RegularExpressions;
    using Utils;
    using System.Globalization;
    
    public class JS2CSDateTimeConverter : JS2CSConverter<DateTime?>
    {
        bool nullable;

        public bool Nullable
        {
            get
            {
                return nullable;
            }
            set
            {
                nullable = value;
            }
        }

        public override DateTime? ConvertTo(string source)
        {
            if (String.IsNullOrEmpty(source))
            {
                // Nullable decides between null and new DateTime(), which is DateTime.MinValue.
                return Nullable ? null : new DateTime();
            }
            else if (source.IsNullOrEmpty())
            {
                return null;
            }

            string format = null;
            DateTimeStyles dateTimeStyle = DateTimeStyles.None;

            if (source.Length == 5 && Regex.IsMatch(source, @"^\d{2}:\d{2}"))
            {
                // With only a time in the format, TryParseExact fills in the current date, so
                // "09:30" becomes today at 09:30.
                format = "HH:mm";
            }
            else if (source.Length == 10 && Regex.IsMatch(source, @"^\d{2}/\d{2}/\d{4}"))
            {
                format = "dd/MM/yyyy";
                // AssumeUniversal without AdjustToUniversal reads the date as midnight UTC and
                // returns it converted to local time with Kind Local.
                dateTimeStyle = DateTimeStyles.AssumeUniversal;
            }
            else if (source.Length == 10 && Regex.IsMatch(source, @"^\d{4}/\d{2}/\d{2}"))
            {
                format = "yyyy/MM/dd";
                dateTimeStyle = DateTimeStyles.AssumeUniversal;
            }
            else if (source.Length >= 16 && Regex.IsMatch(source, @"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}"))
            {
                format = "yyyy/MM/dd HH:mm";
                if (source.Length > 16)
                {
                    // A "yyyy/MM/dd HH:mm:ss" string of 19 characters is cut to its first 16, so
                    // seconds and any suffix are dropped before the exact parse.
                    source = source.Substring(0, 16);
                }
            }
            
            DateTime result;
            bool success = false;
            if (format.IsNullOrEmpty())
            {
                Log.Logger.warn("Use Generic Parse!" + source);
                // The TryParse outcome is overwritten by the Convert.ToDateTime attempt below, so
                // only the invariant-culture parse decides success.
                success = DateTime.TryParse(source, out result);
                try
                {
                    result = System.Convert.ToDateTime(source, DateTimeFormatInfo.InvariantInfo);
                    success = true;
                }
                catch (Exception e)
                {
                    success = false;
                    Log.Logger.error(e.Message);
                }
            }
            else
            {
                success = DateTime.TryParseExact(source, format, CultureInfo.InvariantCulture, dateTimeStyle, out result);
            }

            if (!success)
            {
                Log.Logger.error("Fail to parse date time " + source);
            }
            return success ? result : null;
        }
    }
}
