/*
 * Lists token kinds: plain text, numeric, hex numeric and named entity.
 */
namespace AppBase.Named;

#pragma warning disable 1591

internal enum HtmlEntityTokenKind
{
    Text = 0,
    Numeric = 1,
    HexNumeric = 2,
    Named = 3,
}
