using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using EvviRel.AppBase.Utils;
using MOT.ViewModel.Report;
using MOT.ViewModel.Report;

namespace MOT.Extensions
{
    public static class Helper
    {
        public static bool KeyValueEqualTo<T, TT>(this Dictionary<T, TT> self, T name, TT value)
        {
            if (self == null)
                return false;

            // A missing key or a null value gives false, even when the value being compared is
            // null.
            return self.Value(name)?.Equals(value) == true;
        }


        public static bool KeyValueEqualToIgnoreCase<T>(this Dictionary<T, string> self, T name, string value)
        {
            if (self == null)
                return false;

            // ToUpper uses the current culture, so the case-insensitive match can depend on the
            // device locale.
            return self.Value(name)?.ToUpper().Equals(value?.ToUpper()) == true;
        }


        /// <summary>
        /// Try to get a value from the dictionary. If the value does not exist then return a default value.
        /// Use an optional checker to find whether the current value is valid.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TT"></typeparam>
        /// <param name="self">Dictionary to work on</param>
        /// <param name="name">Key</param>
        /// <param name="defaultValue">Default value</param>
        /// <param name="checker">Optional function to find whether the current value is valid. If not set default is check null.</param>
        /// <returns></returns>
        public static TT Value<T, TT>(this Dictionary<T, TT> self, T name, TT defaultValue = default, Func<TT, bool> checker = null)
        {
            TT value = defaultValue;
            // If the key is missing or the dictionary is null, defaultValue is returned.
            if (self == null || !self.TryGetValue(name, out value))
                return defaultValue;

            var okValue = checker?.Invoke(value) ?? value != null;

            return okValue ? value : defaultValue;
        }

        /// <summary>
        /// Try to parse a String into a <code>int?</code> value. If the value could not be parsed, then return null.
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <returns>null if parse not possible, or int after parsing from string</returns>
        public static int? ToNullableInt(this string s)
        {
            if (int.TryParse(s, out int value))
                return value;
            else
                return null;
        }

        /// <summary>
        /// Try to parse a String into a <code>double?</code> value. If the value could not be parsed, then return null.
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <returns>null if parse not possible, or double after parsing from string</returns>
        public static double? ToNullableDouble(this string s)
        {
            // The invariant "." parse runs first, and only then the current culture. Thousands
            // separators are not allowed in the first attempt.
            if (double.TryParse(s, NumberStyles.AllowDecimalPoint |
                                   NumberStyles.AllowLeadingWhite |
                                   NumberStyles.AllowTrailingWhite |
                                   NumberStyles.AllowLeadingSign |
                                   NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out double value))
                return value;
            if (double.TryParse(s, out value))
                return value;

            return null;
        }

        /// <summary>
        /// Return "1" if the statement is true or "0" otherwise
        /// </summary>
        /// <param name="b"></param>
        /// <returns>Converted value</returns>
        public static string ToNumberString(this bool b)
        {
            return b ? "1" : "0";
        }

        /// <summary>
        /// Return "1" if the statement is true, "0" if false or null if undefined
        /// </summary>
        /// <param name="b"></param>
        /// <returns>Converted value</returns>
        public static string ToNullableNumberString(this bool? b)
        {
            if (!b.HasValue) return null;
            return b.Value ? "1" : "0";
        }

        /// <summary>
        /// Converts the string to a nullable boolean value. If the return value for example returns 1 then true, 
        /// if the string is 0 then false, otherwise null.
        /// </summary>
        /// <param name="s">The sting to convert.</param>
        /// <returns></returns>
        public static bool? ToNullableBool(this string s)
        {
            // Only "1" and "0" count as booleans; "true" and other text give null.
            if (s == "1" || s == "0")
                return "1" == s;

            return null;
        }

        public static bool ToBool(this string s) => "1" == s;

        public static bool AddMessageIfNull(this BaseReportViewModel r, StringBuilder sb, string strToCheck, string v, bool indent = true)
        {
            if (strToCheck.IsNullOrEmpty())
            {
                if (indent)
                    sb.AppendLine($"&emsp;{v}<br />");
                else
                    sb.AppendLine($"{v}<br />");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops after the first null or empty string in the list, so at most one message is added.
        /// The return value is always true.
        /// </summary>
        public static bool AddMessageIfNull(this BaseReportViewModel r, StringBuilder sb, List<string> strsToCheck, string v)
        {
            foreach (var item in strsToCheck)
            {
                if (AddMessageIfNull(r, sb, item, v)) return true;
            }

            return true;
        }

        /// <summary>
        /// Always appends the message, unindented by default, and returns true.
        /// </summary>
        public static bool AddMessage(this BaseReportViewModel r, StringBuilder sb, string v, bool indent = false)
        {
            return AddMessageIfFalse(r, sb, false, v, indent);
        }

        public static bool AddMessageIfFalse(this BaseReportViewModel r, StringBuilder sb, bool boolToCheck, string v, bool indent = true)
        {
            if (!boolToCheck)
            {
                if (indent)
                    sb.AppendLine($"&emsp;{v}<br />");
                else
                    sb.AppendLine($"{v}<br />");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first chars of a String.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="maxLength">The max chars to retrieve form the String.</param>
        public static string FirstChars(this string str, int maxLength) => str?.Substring(0, Math.Min(str.Length, maxLength)) ?? "";
    }
}
