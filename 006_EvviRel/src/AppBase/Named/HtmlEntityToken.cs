/*
 * Holds one token's start and end positions, its text and its kind.
 */
namespace AppBase.Named;

#pragma warning disable 1591

internal struct HtmlEntityToken
{
    public int Start;

    public int End;

    public string Text;

    public HtmlEntityTokenKind Kind;
}
