namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets the compiler emit init-only setters (records) for net48, whose library lacks this type.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
