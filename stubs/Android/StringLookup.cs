// STAND-IN: 009's hidden-string accessor. The first commit's Android code calls StringLookup.a(n) where
// its own strings were hidden by the obfuscator; the accessor and its string table are not part of the
// sources. By the project's rules these strings are not decoded and no plain text is put in their place,
// so this decodes nothing: it answers a placeholder that names the index, which lets the callers compile
// and run (like ac.a(n) of 006's stand-in). Where such a string is an intent action or a statistics key,
// the placeholder matches nothing the system sends.

/// <summary>Hidden-string accessor of the Android part (stand-in, no decoding).</summary>
public static class StringLookup
{
	/// <summary>Returns the placeholder "StringLookup(n)" for hidden string number n.</summary>
	public static string a(int n)
	{
		return "StringLookup(" + n + ")";
	}
}
