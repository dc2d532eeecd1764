namespace System.Net;
// ReSharper disable once InconsistentNaming
// ReSharper disable once IdentifierTypo
internal enum EntityKind
{
    /// <summary>
    /// The decoder writes Text as is and resolves the other kinds to characters.
    /// </summary>
    Text,
    Named,
    Numeric,
    /// <summary>
    /// Parsed with AllowHexSpecifier, so digits only with no "0x" prefix.
    /// </summary>
    HexNumeric
}
