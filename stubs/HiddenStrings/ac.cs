// STAND-IN: the obfuscator's hidden-string accessor. The first commit's code calls ac.a(n) where its
// own strings (Knockout binding keys and the like) were hidden; the accessor and its encrypted string
// table are not part of the sources. By the project's rules these strings are not decoded and no plain
// text is put in their place, so this stand-in decodes nothing: it answers a placeholder that names the
// index, which lets the callers compile and run. Output built from such a string shows the placeholder.

/// <summary>
/// Hidden-string accessor (stand-in, no decoding).
/// </summary>
public static class ac
{
    /// <summary>
    /// Returns the placeholder "ac(n)" for hidden string number n.
    /// </summary>
    public static string a(int n)
    {
        return "ac(" + n + ")";
    }
}
