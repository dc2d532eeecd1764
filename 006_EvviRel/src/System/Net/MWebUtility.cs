/*
 * Public entry points for HTML encoding and decoding. The string overloads return null or empty
 * input unchanged; otherwise they run the TextWriter overload into an invariant-culture
 * StringWriter and return its text. The writer overloads ignore a null value, reject a null writer
 * with ArgumentNullException, and hand the work to HtmlEncoding.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace System.Net;

public static class MWebUtility
{
    public static string? HtmlEncode(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        using var sw = new StringWriter(CultureInfo.InvariantCulture);
        HtmlEncode(value, sw);
        return sw.ToString();
    }

    public static void HtmlEncode(string? value, TextWriter output)
    {
        // A null value returns before output is checked, so passing null for both arguments does
        // not throw.
        if (value is null)
        {
            return;
        }

        if (output is null)
        {
            throw new ArgumentNullException(nameof(output));
        }

        HtmlEncoding.HtmlEncode(value, output);
    }

    [return: NotNullIfNotNull(nameof(value))]
    public static string? HtmlDecode(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        using var sw = new StringWriter(CultureInfo.InvariantCulture);
        HtmlDecode(value, sw);
        return sw.ToString();
    }

    public static void HtmlDecode(string? value, TextWriter output)
    {
        // As with encoding, a null value writes nothing, and the writer is checked only for
        // non-null input.
        if (value is null)
        {
            return;
        }

        if (output is null)
        {
            throw new ArgumentNullException(nameof(output));
        }

        HtmlEncoding.HtmlDecode(value, output);
    }
}
