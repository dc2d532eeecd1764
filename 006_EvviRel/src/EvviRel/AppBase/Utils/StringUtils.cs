using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace EvviRel.AppBase.Utils
{
    /// <summary>
    /// Static helpers; every null-tolerant method here returns "" or null for null input rather
    /// than throwing, except GetValidFileName's callee and IsEncodingRight, which dereference their
    /// argument.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Antwortet mit dem String, oder einem leeren String falls der Wert null ist.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string OrEmptyIfNull(this string value)
        {
            if (value == null)
            {
                return "";
            }

            return value;
        }

        /// <summary>
        /// Antwortet mit dem String, oder null falls der String leer ist.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string OrNullIfEmpty(this string value)
        {
            // Whitespace-only input also yields null, so "  " is treated like a missing value.
            if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Antwortet mit dem String, oder einem leeren String falls der Wert null ist.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string AsString(this object value)
        {
            if (value == null)
            {
                return "";
            }

            // A non-null value that is not a string yields null, not "" and not its ToString()
            // text.
            return value as string;
        }

        /// <summary>
        /// Antwortet mit dem String, oder einem leeren String falls der Wert null ist.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string StrValue(object value)
        {
            // Non-string objects become "" because the cast gives null before the string overload
            // runs.
            return StrValue(value as string);
        }

        /// <summary>
        /// Antwortet mit dem String, oder einem leeren String falls der Wert null ist.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string StrValue(string value)
        {
            if (value == null)
            {
                return "";
            }

            return value;
        }

        /// <summary>
        /// Antwortet ob die beiden Werte gleich sind.
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static bool ValuesAreEqual(string s1, string s2)
        {
            // Avoid the null values comparison:
            if (string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2))
            {
                // Null and "" count as equal here, so ValuesAreEqual(null, "") is true.
                return true;
            }

            // One is null and the other not:
            if (s1 == null || s2 == null)
            {
                return false;
            }

            // Ordinal, case-sensitive comparison.
            return s1.Equals(s2);
        }

        /// <summary>
        /// Antwortet mit einem konvertierten Wert der den Datentypen "target" entspricht.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static object Convert(string value, Type target)
        {
            object result;

            // Any parse failure, including null or malformed input, is caught below and turns the
            // result into null.
            try
            {

                // bool.Parse accepts only "True"/"False" ignoring case and surrounding whitespace;
                // "1" or "yes" fails and gives null.
                if (typeof(bool).IsAssignableFrom(target) || typeof(bool?).IsAssignableFrom(target))
                {
                    result = bool.Parse(value);
                }
                else if (typeof(int).IsAssignableFrom(target))
                {
                    // NumberStyles.Any with the invariant culture accepts thousands separators,
                    // currency symbols and parentheses, so "(1,234)" parses to -1234.
                    result = int.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else if (typeof(int).IsAssignableFrom(target))
                {
                    result = int.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else if (typeof(int?).IsAssignableFrom(target))
                {
                    result = int.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else if (typeof(long).IsAssignableFrom(target))
                {
                    result = long.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else if (typeof(long?).IsAssignableFrom(target))
                {
                    result = long.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else if (typeof(double).IsAssignableFrom(target))
                {
                    result = double.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else if (typeof(double?).IsAssignableFrom(target))
                {
                    result = double.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                }
                else if (typeof(string).IsAssignableFrom(target))
                {
                    result = value;
                }
                else if (typeof(string).IsAssignableFrom(target))
                {
                    result = value;
                }
                else if (target.IsEnum())
                {
                    // Erst auf Integer prüfen, da value im Designer immer als String gespeichert wird
                    var intValue = int.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
                    // Enum.ToObject does not check that the number is a defined member, so any int
                    // becomes an enum value.
                    result = Enum.ToObject(target, intValue);
                }
                else if (target.GenericTypeArguments.IsNullOrEmpty() == false)
                {
                    // Only types assignable to Collection<T> of their own type arguments are
                    // parsed as JSON; other generic types fall through to the raw string.
                    if (typeof(Collection<>).MakeGenericType(target.GenericTypeArguments).IsAssignableFrom(target))
                    {
                        try
                        {
                            result = JsonConvert.DeserializeObject(value, target);
                            // Returning here skips the outer catch, so a successful JSON parse is
                            // returned directly.
                            return result;
                        }
                        catch (Exception)
                        {
                            // A JSON failure is only logged; the raw string is returned instead of
                            // null.
                            Logger.warn("Couldnt deserialize: " + value);
                        }
                    }

                    result = value;
                }
                else
                {
                    // Unknown target types get the input string unchanged, so callers must check
                    // the result type.
                    result = value;
                }

            }
            catch (Exception)
            {
                result = null;
            }



            return result;
        }

        public static string EscapeSqliteSearchString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            // In a LIKE pattern "_" matches any single character, so an umlaut matches regardless
            // of how it is stored or cased.
            s = s.Replace('ä', '_');
            s = s.Replace('Ä', '_');
            s = s.Replace('ö', '_');
            s = s.Replace('Ö', '_');
            s = s.Replace('ü', '_');
            s = s.Replace('Ü', '_');

            return s;
        }

        /// <summary>
		/// Fasst alle (nicht leeren) Strings in strings mit dem Separator zusammen.
		/// </summary>
		/// <param name="separator"></param>
		/// <param name="strings"></param>
		/// <returns></returns>
		public static string Join(string separator, params string[] strings)
        {
            // This overload always drops null and empty entries.
            return Join(separator: separator, skipEmpty: true, strings: strings);
        }

        /// <summary>
        /// Fasst alle (nicht leeren) Strings in strings mit dem Separator zusammen.
        /// </summary>
        /// <param name="separator"></param>
        /// <param name="skipEmpty"></param>
        /// <param name="strings"></param>
        /// <returns></returns>
        public static string Join(string separator, bool skipEmpty, params string[] strings)
        {
            if (strings == null)
            {
                return "";
            }

            // A null separator joins with nothing between items.
            separator = separator == null ? "" : separator;

            var length = 0;
            for (int i = 0; i < strings.Length; i++)
            {
                string s = strings[i];
                if (s != null)
                {
                    // Capacity is only a hint; it counts a separator per non-null item, one more
                    // than needed.
                    length += s.Length + separator.Length;
                }
            }

            var sb = new StringBuilder(length);

            for (int i = 0; i < strings.Length; i++)
            {
                string s = strings[i];
                if (skipEmpty == false || (s != null && s.Length != 0))
                {
                    // The separator is added only after text exists, so with skipEmpty false,
                    // leading empty entries add no separator while later ones do: ["", "a", ""]
                    // joined by "," gives "a,".
                    if (sb.Length > 0)
                    {
                        sb.Append(separator);
                    }

                    if (s != null)
                    {
                        sb.Append(s);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
		/// Helper, die ungültige Zeichen in einem Dateinamen ersetzt.
		/// Die Windows Dateisystem Grenzen werden hier beispielsweise
		/// nicht geprüft.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string GetValidFileName(string fileName)
        {
            // Whitespace-only names also return "", so callers get an empty name rather than an
            // exception.
            if (fileName.IsNullOrEmptyTrimmed() == true)
            {
                return "";
            }

            var invalidChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < invalidChars.Length; i++)
            {
                // Each invalid character becomes its code in markers, e.g. ':' (58) becomes
                // "_-_58_-_", so distinct characters stay distinguishable.
                fileName = fileName.Replace(invalidChars[i].ToString(), "_-_" + ((int)invalidChars[i]).ToString() + "_-_");
            }

            return fileName;
        }

        /// <summary>
        /// Formatiert value in einen String, indem jeweils "group" Ziffern mit dem "separator" separiert werden.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string IntToDigitGroupString(int value, string separator = "'")
        {
            // The regex puts the separator at every non-boundary position followed by a multiple
            // of three digits: 1234567 gives "1'234'567"; the minus sign of a negative value is
            // left as is.
            return Regex.Replace(value.ToString(), @"\B(?=(\d{3})+(?!\d))", separator);
        }

        public static string FirstChars(string s, int n)
        {
            if (s == null)
            {
                return "";
            }

            // n must be non-negative when s is at least n long, otherwise Substring throws.
            if (s.Length >= n)
            {
                return s.Substring(0, n);
            }

            return s;
        }

        public static string LastChars(string s, int n)
        {
            if (s == null)
            {
                return "";
            }

            if (s.Length >= n)
            {
                // With n = 3 and "abcdef", Substring(3, 3) yields "def".
                return s.Substring(s.Length - n, n);
            }

            return s;
        }

        /// <summary>
        /// Ersetzt die escaped Zeichen.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Escape(string s)
        {
            if (s == null)
            {
                return null;
            }

            // lastPos marks the start of the unescaped run not yet copied; start is the current
            // index.
            int lastPos = 0, start = 0, length = s.Length;
            var sb = new StringBuilder();
            Action<string> append = a =>
            {
                if (lastPos != start)
                {
                    // The pending run is copied before the escape sequence, keeping the original
                    // order.
                    sb.Append(s.Substring(lastPos, start - lastPos));
                }
                // Skips the escaped character itself in the next copied run.
                lastPos = start + 1;
                if (a != null)
                {
                    sb.Append(a);
                }
            };
            for (start = 0; start < length; start++)
            {
                var c = s[start];
                // Chars above '"' only need escaping for quote and backslash; smaller ones are
                // control characters or '"'.
                if (c > '"')
                {
                    if (c == '\'')
                    {
                        append(@"\'");
                    }
                    else if (c == '\\')
                    {
                        append(@"\\");
                    }
                }
                else
                {
                    switch (c)
                    {
                        case '\b':
                            append(@"\b");
                            break;
                        case '\t':
                            append(@"\t");
                            break;
                        case '\n':
                            append(@"\n");
                            break;
                        case '\v':
                            append(@"\v");
                            break;
                        case '\f':
                            append(@"\f");
                            break;
                        case '\r':
                            append(@"\r");
                            break;
                        case '"':
                            append("\\\"");
                            break;
                    }
                }
            }
            // A null argument flushes the trailing unescaped run without adding text.
            append(null);
            return sb.ToString();
        }

        /// <summary>
        /// Kürzt den String auf die angebene Anzahl Zeichen.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="maxlength"></param>
        /// <returns></returns>
        public static string MaxLen(string s, int maxlength = 0)
        {
            if (s == null || maxlength < 0)
            {
                // A negative maxlength yields null, the same as null input.
                return null;
            }

            // The default maxlength of 0 cuts any string to "".
            if (s.Length < maxlength)
            {
                return s;
            }

            return s.Substring(0, maxlength);
        }

        /// <summary>
        /// Antwortet ob der Inhalt von value im Encoding "encoding" korrekt aufgelöst werden kann.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static bool IsEncodingRight(string value, Encoding encoding)
        {
            // Each char is truncated to its low byte, so chars above 255 lose information and the
            // comparison then fails.
            var chars = value.ToCharArray();
            var bytes = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                bytes[i] = (byte)chars[i];
            }
            // True only when decoding those bytes gives back the same text, e.g. plain ASCII under
            // UTF-8.
            return string.Equals(encoding.GetString(bytes, 0, bytes.Length), value, StringComparison.InvariantCulture);
        }


        public static string repalaceSlashN(this string value)
        {
            if (value == null)
            {
                return "";
            }
            // Turns the two-character sequence backslash-n into a real newline; other escapes stay
            // as they are.
            return value.Replace("\\n", "\n");

        }
    }
}
