/*
 * Converts raw query values, which may arrive as strings or as boxed numbers, into typed .NET
 * values. Most string inputs are parsed with the invariant culture unless a format provider is
 * passed, and other objects go through Convert. Each Nullable variant maps null to null and
 * otherwise hands off to the plain converter. The plain converters treat null in different ways:
 * Decimal returns zero, Boolean returns false, and the Convert-based paths return 0.
 */
namespace MOT.Query;

using System;
using System.Globalization;

public class Deserializer
{
    public static string String(object value)
    {
        if (value == null)
        {
            return null;
        }

        return Convert.ToString(value);
    }

    /// <summary>
    /// A string without an offset is parsed with Kind Unspecified, which ToLocalTime treats as UTC
    /// and shifts to local time; a string with an offset is already local after parsing and stays
    /// unchanged.
    /// </summary>
    public static DateTime DateTime(string value)
    {
        var dt = System.DateTime.Parse(value, CultureInfo.InvariantCulture);
        dt = dt.ToLocalTime();
        return dt;
    }

    public static int Int(string value, IFormatProvider formatProvider)
    {
        return System.Int32.Parse(value, formatProvider);
    }

    public static int Int(string value)
    {
        return Int(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Strings are parsed with the invariant culture; other objects, including null (which yields
    /// 0), go through Convert.ToInt32.
    /// </summary>
    public static int Int(object value)
    {
        var s = value as String;
        if (s != null)
        {
            return Int(s);
        }
        else
        {
            return Convert.ToInt32(value);
        }
    }

    public static int? NullableInt(object value)
    {
        if (value == null)
        {
            return null;
        }

        return Int(value);
    }

    public static decimal Decimal(object value)
    {
        if (value == null)
        {
            return decimal.Zero;
        }

        var s = value as String;
        if (s != null)
        {
            return Decimal(s);
        }
        else
        {
            return Convert.ToDecimal(value);
        }
    }

    public static decimal Decimal(string value)
    {
        return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
    }

    public static decimal? NullableDecimal(object value)
    {
        if (value == null)
        {
            return null;
        }

        return Decimal(value);
    }

    public static decimal? NullableDecimal(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        return Decimal(value);
    }

    /// <summary>
    /// Only the exact text "Infinity" maps to positive infinity before parsing; any other text goes
    /// to Double.Parse with the given provider.
    /// </summary>
    public static double Double(string value, IFormatProvider formatProvider)
    {
        if (!"Infinity".Equals(value))
        {
            return System.Double.Parse(value, formatProvider);
        }
        else
        {
            return System.Double.PositiveInfinity;
        }
    }

    public static double Double(object value)
    {
        var s = value as String;
        if (s != null)
        {
            return Double(s, CultureInfo.InvariantCulture);
        }
        else
        {
            return Convert.ToDouble(value);
        }
    }

    public static double? NullableDouble(object value)
    {
        if (value == null)
        {
            return null;
        }

        return Double(value);
    }

    public static float Float(string value, IFormatProvider formatProvider)
    {
        if (!"Infinity".Equals(value))
        {
            return System.Single.Parse(value, formatProvider);
        }
        else
        {
            return System.Single.PositiveInfinity;
        }
    }

    public static float Float(string value)
    {
        return Float(value, CultureInfo.InvariantCulture);
    }

    public static long Long(string value, IFormatProvider formatProvider)
    {
        return System.Int64.Parse(value, formatProvider);
    }

    public static long Long(string value)
    {
        return Long(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Unlike Int(object), a string here is not sent to the invariant-culture parser but is
    /// converted by Convert.ToInt64 under the current culture.
    /// </summary>
    public static long Long(object value)
    {
        return Convert.ToInt64(value);
    }

    public static long? NullableLong(object value)
    {
        if (value == null)
        {
            return null;
        }

        return Long(value);
    }

    /// <summary>
    /// Null gives false, and "true" or "false" match in any letter case. Any other value is true
    /// only when it converts to the decimal 1, so 1, "1" and 1.0 give true while 2 or 0 give false.
    /// A value Convert cannot handle, such as "yes", lands in the catch, where the same "true"
    /// check yields false.
    /// </summary>
    public static bool Boolean(object value)
    {
        var convertedValue = false;
        try
        {
            if (value == null)
            {
                return false;
            }

            if ("true".Equals(value.ToString().ToLowerInvariant()))
            {
                return true;
            }

            if ("false".Equals(value.ToString().ToLowerInvariant()))
            {
                return false;
            }
            convertedValue = decimal.One == Convert.ToDecimal(value);
        }
        catch (Exception)
        {
            convertedValue = "true".Equals(value.ToString().ToLowerInvariant());
        }

        return convertedValue;
    }

    public static bool? NullableBoolean(object value)
    {
        if (value == null)
        {
            return null;
        }

        return Boolean(value);
    }

    /// <summary>
    /// Drops the first and last characters (the brackets in "[4,5]"), splits on commas and parses
    /// each item, giving int[] {4, 5}; "[]" yields null, and the input must be at least two
    /// characters long.
    /// </summary>
    public static object IntArray(string value)
    {
        if (value == null)
        {
            return null;
        }

        var srawValue = value.Substring(1, value.Length - 2);
        var items = srawValue.Split(',');
        if (items.Length == 0 || string.IsNullOrEmpty(items[0]))
        {
            return null;
        }

        var result = new int[items.Length];
        var index = 0;

        foreach (var item in items)
        {
            result[index++] = int.Parse(item);
        }

        return result;
    }

    public static byte ByteSingle(string unsignedValue)
    {
        var result = byte.Parse(unsignedValue);
        return result;
    }

    /// <summary>
    /// Parses a signed value and reinterprets its bits as a byte in an unchecked context, so "-1"
    /// becomes 255.
    /// </summary>
    public static byte SByteSingle(string signedValue)
    {
        var result = (byte)sbyte.Parse(signedValue);
        return result;
    }
}
