namespace System.Net;

// ReSharper disable once InconsistentNaming
// ReSharper disable once IdentifierTypo
internal class HtmlEntity
{
    /// <summary>
    /// The reference name without '&amp;' or ';'.
    /// </summary>
    public string Entity;
    /// <summary>
    /// When true, encoding writes the decimal code instead of the name.
    /// </summary>
    public bool IsLegacy;
}
