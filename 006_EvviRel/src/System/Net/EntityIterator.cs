using AppBase.Named;

namespace System.Net;

/// <summary>
/// One piece of the decoded input: plain text or the body of a "&amp;...;" reference, with its
/// bounds in the input (End is one past the closing ';').
/// </summary>
internal sealed class Entity
{
    public EntityKind Kind;
    public string Text;
    public int Start;
    public int End;
}

/// <summary>
/// Hands the tokens of HtmlEntityTokenizer to DecodingState as Entity values, in input order;
/// null after the last one.
/// </summary>
internal sealed class EntityIterator
{
    private readonly HtmlEntityTokenizer _tokenizer;

    public EntityIterator(string value)
    {
        _tokenizer = new HtmlEntityTokenizer(value);
    }

    public Entity NextEntity()
    {
        var token = _tokenizer.NextToken();
        if (token == null)
            return null;
        var t = token.Value;
        return new Entity { Start = t.Start, End = t.End, Text = t.Text, Kind = ToKind(t.Kind) };
    }

    private static EntityKind ToKind(HtmlEntityTokenKind kind)
    {
        switch (kind)
        {
            case HtmlEntityTokenKind.Numeric: return EntityKind.Numeric;
            case HtmlEntityTokenKind.HexNumeric: return EntityKind.HexNumeric;
            case HtmlEntityTokenKind.Named: return EntityKind.Named;
            default: return EntityKind.Text;
        }
    }
}
