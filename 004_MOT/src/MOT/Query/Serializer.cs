/*
 * Static helpers turn values into text with the invariant culture, so the output does not depend
 * on the machine's locale. The nullable overloads give an empty string for null, and the array
 * helpers join elements with a bare comma.
 */
using System;
using System.Globalization;
using System.Linq;

namespace MOT.Query
{
    public class Serializer
    {
        public static string dateTime(DateTime dateTime)
        {
            // ToUniversalTime treats Local and Unspecified values as local time and shifts them by
            // the machine's offset before the literal Z is written; a Utc value is kept.
            dateTime = dateTime.ToUniversalTime();
            return dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", DateTimeFormatInfo.InvariantInfo);
        }

        public static string intArray(int[] intArray)
        {
            // {1,2,3} gives "1,2,3", with no spaces.
            return string.Join(",", intArray);
        }

        public static string longArray(long[] longArray)
        {
            return string.Join(",", longArray);
        }

        public static string stringArray(String[] stringArray)
        {
            // Elements are joined as they are, without quoting; quotedStringArray gives quoted
            // output.
            return string.Join(",", stringArray);
        }

        public static string quotedStringArray(String[] stringArray)
        {
            // Embedded quotes are doubled; "O'x" becomes 'O''x'.
            var quotedStringArray = stringArray.Select(str => "'" + (str ?? "").Replace("'", "''") + "'");
            return string.Join(",", quotedStringArray);
        }

        public static string FormatDoubleStd(double value)
        {
            // Uses the invariant culture, so 1.5 prints as "1.50".
            return String.Format(CultureInfo.InvariantCulture, "{0:0.00}", value);
        }

        public static string FormatDoubleStd(double? value)
        {
            if (value != null)
            {
                return String.Format(CultureInfo.InvariantCulture, "{0:0.00}", value);
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike FormatDoubleStd, no fixed decimals: 1.5 gives "1.5" and 2 gives "2".
        /// </summary>
        public static string FormatDouble(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static Object FormatFloat(float f)
        {
            return f.ToString(CultureInfo.InvariantCulture);
        }

        public static string Int(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Int(int? value)
        {
            if (value == null)
            {
                return "";//No empty NULL
            }
            return Int(value.Value);
        }

        public static String Decimal(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static String Decimal(decimal? value)
        {
            if (value == null)
            {
                return "";//No empty NULL
            }
            return Decimal(value.Value);
        }

        public static String Double(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static String Double(double? value)
        {
            if (value == null)
            {
                return "";//No empty NULL
            }
            return Double((double)value);
        }

        /// <summary>
        /// Wraps ids in braces, so {3,7} gives "{3,7}"; a null array gives an empty string but an
        /// empty array gives null, so callers must handle both.
        /// </summary>
        public static String Ids(int[] value)
        {
            if (value == null)
            {
                return "";
            }
            if (value.Length == 0)
            {
                return null;
            }
            string str = "{";
            for (int index = 0; index < value.Length; index++)
            {
                if (index > 0)
                {
                    str = str + ",";
                }
                str = str + value[index].ToString();
            }
            str = str + "}";
            return str;
        }
    }
}
