namespace AppBase.Named;

#pragma warning disable 1591

/// <summary>
/// The values are fixed explicitly, so stored numbers stay stable if members are reordered.
/// </summary>
internal enum h
{
    a = 0,
    b = 1,
    c = 2,
    d = 3,
}
