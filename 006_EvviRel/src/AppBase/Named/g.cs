namespace AppBase.Named;

#pragma warning disable 1591

/// <summary>
/// This is a value type, so assigning it copies every field, string reference included.
/// </summary>
internal struct g
{
    public int a;

    public int b;

    public string c;

    public h d;
}
