/*
 * Splits a string into tokens, each either plain text or an HTML entity reference classified as
 * named, decimal or hex numeric. NextToken is called repeatedly until it returns null; a cursor
 * starting at -1 marks the last consumed character, and Peek looks ahead from it. An '&' starts an
 * entity only if a ';' follows with at least one character between and no other '&' before it;
 * otherwise it is read as text. Entity token text holds only the body, without '&', '#', 'x' or
 * ';', so "&#x41;" yields "41".
 */
using System;
using System.Text;
using AppBase.Named;

internal class HtmlEntityTokenizer
{
  private readonly string _input;
  private HtmlEntityTokenKind _tokenKind;
  private readonly StringBuilder _buffer = new StringBuilder();
  private int _position = -1;
  public HtmlEntityTokenizer(string input) => this._input = input;

  public HtmlEntityToken? NextToken()
  {
    this._buffer.Clear();
    int start = this._position;
    if (!this.ReadToken())
      return null;
    HtmlEntityToken token = new HtmlEntityToken();
    // Token bounds are offsets into the input: Start is the first character, End one past the last
    // consumed, including the closing ';' of an entity.
    token.Start = start + 1;
    token.End = this._position + 1;
    token.Kind = this._tokenKind;
    token.Text = this._buffer.ToString();
    return token;
  }

  private bool ReadToken()
  {
    // Entity comes first. ReadText stops at '&', but its first Consume takes any character, so an
    // '&' rejected as an entity becomes the start of a text token.
    if (this.ReadEntity() || this.ReadText())
      return true;
    return false;
  }

  private bool ReadText()
  {
    if (!this.Consume())
      return false;
    this.ReadWhile(ch => ch != '&');
    this._tokenKind = HtmlEntityTokenKind.Text;
    return true;
  }

  private bool ReadEntity()
  {
    if (this.Peek() != '&')
      return false;
    int? end = this.FindEntityEnd();
    if (!end.HasValue)
      return false;
    this.Advance();
    if (!this.ReadNumericEntity())
      this.ReadNamedEntity();
    // Skips the ';' that FindEntityEnd guaranteed; the body readers stop before it because no '&'
    // can precede it.
    this.Advance();
    return true;
  }

  private void ReadNamedEntity()
  {
    this.ReadWhile(ch => ch != ';');
    this._tokenKind = HtmlEntityTokenKind.Named;
  }

  private bool ReadEntityBody() => this.ReadWhile(ch => !HtmlEntityTokenizer.IsDelimiter(ch));

  private bool ReadNumericEntity()
  {
    if (!this.Accept('#'))
      return false;
    if (!this.ReadHexEntity())
      this.ReadDecimalEntity();
    return true;
  }

  private bool ReadHexEntity()
  {
    if (!this.Accept('x') && !this.Accept('X'))
      return false;
    this.ReadEntityBody();
    this._tokenKind = HtmlEntityTokenKind.HexNumeric;
    return true;
  }

  private void ReadDecimalEntity()
  {
    this.ReadEntityBody();
    this._tokenKind = HtmlEntityTokenKind.Numeric;
  }

  private int? FindEntityEnd()
  {
    // Offset 1 is the '&' itself; a ';' at offset 2 means an empty body, as in "&;", which is
    // rejected.
    int offset = 2;
    while (true)
    {
      char? ch = this.Peek(offset);
      if (!ch.HasValue || ch == '&')
        return null;
      if (ch == ';')
        return offset == 2 ? null : this._position + offset;
      ++offset;
    }
  }

  private bool ReadWhile(Func<char, bool> predicate)
  {
    char? next = this.Peek();
    if (!next.HasValue || !predicate(next.Value))
      return false;
    do
    {
      this.Consume();
      next = this.Peek();
    }
    while (next.HasValue && predicate(next.Value));
    return true;
  }

  private char? Peek(int offset = 1) => this._position + offset >= this._input.Length ? null : this._input[this._position + offset];

  private bool Consume()
  {
    char? next = this.Peek();
    if (!next.HasValue)
      return false;
    this._buffer.Append(next.Value);
    this.Advance();
    return true;
  }

  private bool Accept(char expected)
  {
    if (this.Peek() != expected)
      return false;
    this.Advance();
    return true;
  }

  private void Advance() => ++this._position;

  private static bool IsDelimiter(char ch) => ch == ';' || ch == '&';
}
