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
        return new Entity { Start = t.a, End = t.b, Text = t.c, Kind = ToKind(t.d) };
    }

    private static EntityKind ToKind(h kind)
    {
        switch (kind)
        {
            case h.b: return EntityKind.Numeric;
            case h.c: return EntityKind.HexNumeric;
            case h.d: return EntityKind.Named;
            default: return EntityKind.Text;
        }
    }
}
