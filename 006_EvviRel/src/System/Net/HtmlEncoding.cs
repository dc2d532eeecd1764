/*
 * Builds two shared lookup tables once, in the static constructor, and routes encode and decode
 * calls through them. The character table maps each character that encoding must escape to its
 * name and a legacy flag. The name table maps every known entity name, case-sensitively, back to
 * its character. HtmlEncode wraps the character table in a new EncodingState, and HtmlDecode wraps
 * the input and the name table in a new DecodingState. Arguments are not checked here, so callers
 * must pass a non-null value and a non-null writer.
 */
using System.Collections.Generic;
using System.IO;

namespace System.Net;

internal static class HtmlEncoding
{
    /// <summary>
    /// EncodingState looks up every input unit here, so the keys of this table decide exactly which
    /// characters get escaped.
    /// </summary>
    private static readonly Dictionary<char, HtmlEntity> s_htmlEntitiesByCharacter;
    /// <summary>
    /// Uses the default ordinal string comparer, so "ETH" and "eth", or "Prime" and "prime", are
    /// separate keys for different characters.
    /// </summary>
    private static readonly Dictionary<string, char> s_htmlEntitiesByName;

    internal const char AmpersandChar = '&';
    internal const char SemicolonChar = ';';
    internal const char NumberSignChar = '#';
    internal const char LowercaseXChar = 'x';
    internal const char UppercaseXChar = 'X';

    /// <summary>
    /// This runs once, before the first use of the class. An exception thrown here, such as one
    /// from a duplicate key, makes every later use of HtmlEncoding fail with a
    /// TypeInitializationException.
    /// </summary>
    static HtmlEncoding()
    {
        s_htmlEntitiesByCharacter = new Dictionary<char, HtmlEntity>();

        // Entries with hasSemicolon false go only into the name table. They can be decoded but are
        // never produced by encoding, so 'α' encodes as itself while "&alpha;" decodes to 'α'.
        static void AddHtmlEntity(char character, string entity, bool hasSemicolon, bool isLegacy)
        {
            // isLegacy is read only on this branch, so its value has no effect for semicolon-free
            // entries.
            if (hasSemicolon)
            {
                // Add throws on a repeated key, so no character may be listed twice with
                // hasSemicolon true.
                s_htmlEntitiesByCharacter.Add(character, new HtmlEntity
                {
                    Entity = entity,
                    IsLegacy = isLegacy
                });
            }

            // Every entry lands here, whether or not it can be encoded, so each name must be
            // unique under ordinal comparison.
            s_htmlEntitiesByName.Add(entity, character);
        }

        // This must run before the first AddHtmlEntity call, because the local function writes to
        // this field. The declaration above executes nothing, so the function may be declared
        // ahead of this line.
        s_htmlEntitiesByName = new Dictionary<string, char>();
        // Only these four are neither legacy nor semicolon-free, so they are the only characters
        // encoded by name: "&quot;", "&lt;", "&gt;", "&amp;".
        AddHtmlEntity('"', "quot", true, false);
        // These four round-trip by name: '<' encodes as "&lt;", and the name "lt" decodes back to
        // '<'.
        AddHtmlEntity('<', "lt", true, false);
        AddHtmlEntity('>', "gt", true, false);
        // '&' itself is escaped, so every '&' in encoded output begins an entity written by
        // WriteEntity.
        AddHtmlEntity('&', "amp", true, false);
        // The apostrophe is legacy, so encoding writes "&#39;". Decoding still accepts "&apos;".
        AddHtmlEntity('\'', "apos", true, true);
        // From here through 'ÿ' every entry is legacy, so each is encoded as its decimal code. For
        // example 'é' becomes "&#233;" and the no-break space becomes "&#160;".
        AddHtmlEntity('\u00A0', "nbsp", true, true);
        // Each entry in this run also decodes by name, so both the name "copy" and decimal 169
        // yield '©'.
        AddHtmlEntity('¡', "iexcl", true, true);
        AddHtmlEntity('¢', "cent", true, true);
        AddHtmlEntity('£', "pound", true, true);
        AddHtmlEntity('¤', "curren", true, true);
        AddHtmlEntity('¥', "yen", true, true);
        AddHtmlEntity('¦', "brvbar", true, true);
        AddHtmlEntity('§', "sect", true, true);
        AddHtmlEntity('¨', "uml", true, true);
        AddHtmlEntity('©', "copy", true, true);
        AddHtmlEntity('ª', "ordf", true, true);
        AddHtmlEntity('«', "laquo", true, true);
        AddHtmlEntity('¬', "not", true, true);
        // The soft hyphen is still escaped, as "&#173;", so it shows up in encoded output.
        AddHtmlEntity('\u00AD', "shy", true, true);
        AddHtmlEntity('®', "reg", true, true);
        AddHtmlEntity('¯', "macr", true, true);
        AddHtmlEntity('°', "deg", true, true);
        AddHtmlEntity('±', "plusmn", true, true);
        AddHtmlEntity('²', "sup2", true, true);
        AddHtmlEntity('³', "sup3", true, true);
        AddHtmlEntity('´', "acute", true, true);
        AddHtmlEntity('µ', "micro", true, true);
        AddHtmlEntity('¶', "para", true, true);
        AddHtmlEntity('·', "middot", true, true);
        AddHtmlEntity('¸', "cedil", true, true);
        AddHtmlEntity('¹', "sup1", true, true);
        AddHtmlEntity('º', "ordm", true, true);
        AddHtmlEntity('»', "raquo", true, true);
        AddHtmlEntity('¼', "frac14", true, true);
        AddHtmlEntity('½', "frac12", true, true);
        AddHtmlEntity('¾', "frac34", true, true);
        AddHtmlEntity('¿', "iquest", true, true);
        // Capital letters here encode as decimal: 'À' becomes "&#192;" and its lowercase 'à'
        // becomes "&#224;".
        AddHtmlEntity('À', "Agrave", true, true);
        AddHtmlEntity('Á', "Aacute", true, true);
        AddHtmlEntity('Â', "Acirc", true, true);
        AddHtmlEntity('Ã', "Atilde", true, true);
        AddHtmlEntity('Ä', "Auml", true, true);
        AddHtmlEntity('Å', "Aring", true, true);
        AddHtmlEntity('Æ', "AElig", true, true);
        AddHtmlEntity('Ç', "Ccedil", true, true);
        AddHtmlEntity('È', "Egrave", true, true);
        AddHtmlEntity('É', "Eacute", true, true);
        AddHtmlEntity('Ê', "Ecirc", true, true);
        AddHtmlEntity('Ë', "Euml", true, true);
        AddHtmlEntity('Ì', "Igrave", true, true);
        AddHtmlEntity('Í', "Iacute", true, true);
        AddHtmlEntity('Î', "Icirc", true, true);
        AddHtmlEntity('Ï', "Iuml", true, true);
        AddHtmlEntity('Ð', "ETH", true, true);
        AddHtmlEntity('Ñ', "Ntilde", true, true);
        AddHtmlEntity('Ò', "Ograve", true, true);
        AddHtmlEntity('Ó', "Oacute", true, true);
        AddHtmlEntity('Ô', "Ocirc", true, true);
        AddHtmlEntity('Õ', "Otilde", true, true);
        AddHtmlEntity('Ö', "Ouml", true, true);
        // '×' and '÷' sit among the letters and are encoded the same way, as "&#215;" and
        // "&#247;".
        AddHtmlEntity('×', "times", true, true);
        AddHtmlEntity('Ø', "Oslash", true, true);
        AddHtmlEntity('Ù', "Ugrave", true, true);
        AddHtmlEntity('Ú', "Uacute", true, true);
        AddHtmlEntity('Û', "Ucirc", true, true);
        AddHtmlEntity('Ü', "Uuml", true, true);
        AddHtmlEntity('Ý', "Yacute", true, true);
        AddHtmlEntity('Þ', "THORN", true, true);
        AddHtmlEntity('ß', "szlig", true, true);
        AddHtmlEntity('à', "agrave", true, true);
        AddHtmlEntity('á', "aacute", true, true);
        AddHtmlEntity('â', "acirc", true, true);
        AddHtmlEntity('ã', "atilde", true, true);
        AddHtmlEntity('ä', "auml", true, true);
        AddHtmlEntity('å', "aring", true, true);
        AddHtmlEntity('æ', "aelig", true, true);
        AddHtmlEntity('ç', "ccedil", true, true);
        AddHtmlEntity('è', "egrave", true, true);
        AddHtmlEntity('é', "eacute", true, true);
        AddHtmlEntity('ê', "ecirc", true, true);
        AddHtmlEntity('ë', "euml", true, true);
        AddHtmlEntity('ì', "igrave", true, true);
        AddHtmlEntity('í', "iacute", true, true);
        AddHtmlEntity('î', "icirc", true, true);
        AddHtmlEntity('ï', "iuml", true, true);
        AddHtmlEntity('ð', "eth", true, true);
        AddHtmlEntity('ñ', "ntilde", true, true);
        AddHtmlEntity('ò', "ograve", true, true);
        AddHtmlEntity('ó', "oacute", true, true);
        AddHtmlEntity('ô', "ocirc", true, true);
        AddHtmlEntity('õ', "otilde", true, true);
        AddHtmlEntity('ö', "ouml", true, true);
        AddHtmlEntity('÷', "divide", true, true);
        AddHtmlEntity('ø', "oslash", true, true);
        AddHtmlEntity('ù', "ugrave", true, true);
        AddHtmlEntity('ú', "uacute", true, true);
        AddHtmlEntity('û', "ucirc", true, true);
        AddHtmlEntity('ü', "uuml", true, true);
        AddHtmlEntity('ý', "yacute", true, true);
        AddHtmlEntity('þ', "thorn", true, true);
        // 'ÿ' is the last encodable entry, so encoding copies every character listed after it
        // unchanged.
        AddHtmlEntity('ÿ', "yuml", true, true);
        // From here on every entry is decode-only, which leaves the character table with 101
        // entries (four named ones, the apostrophe and 96 legacy ones) against 253 in the name
        // table.
        AddHtmlEntity('Œ', "OElig", false, false);
        AddHtmlEntity('œ', "oelig", false, false);
        AddHtmlEntity('Š', "Scaron", false, false);
        AddHtmlEntity('š', "scaron", false, false);
        // 'Ÿ' and "Yuml" differ from 'ÿ' and "yuml": the lowercase letter encodes as "&#255;"
        // while 'Ÿ' passes through unchanged, yet both names decode.
        AddHtmlEntity('Ÿ', "Yuml", false, false);
        AddHtmlEntity('ƒ', "fnof", false, false);
        AddHtmlEntity('ˆ', "circ", false, false);
        AddHtmlEntity('˜', "tilde", false, false);
        // Greek capitals and lowercase letters use names that differ only in their first letter's
        // case, so "Delta" gives 'Δ' and "delta" gives 'δ'.
        AddHtmlEntity('Α', "Alpha", false, false);
        AddHtmlEntity('Β', "Beta", false, false);
        AddHtmlEntity('Γ', "Gamma", false, false);
        AddHtmlEntity('Δ', "Delta", false, false);
        AddHtmlEntity('Ε', "Epsilon", false, false);
        AddHtmlEntity('Ζ', "Zeta", false, false);
        AddHtmlEntity('Η', "Eta", false, false);
        AddHtmlEntity('Θ', "Theta", false, false);
        AddHtmlEntity('Ι', "Iota", false, false);
        AddHtmlEntity('Κ', "Kappa", false, false);
        AddHtmlEntity('Λ', "Lambda", false, false);
        AddHtmlEntity('Μ', "Mu", false, false);
        AddHtmlEntity('Ν', "Nu", false, false);
        AddHtmlEntity('Ξ', "Xi", false, false);
        AddHtmlEntity('Ο', "Omicron", false, false);
        AddHtmlEntity('Π', "Pi", false, false);
        AddHtmlEntity('Ρ', "Rho", false, false);
        AddHtmlEntity('Σ', "Sigma", false, false);
        AddHtmlEntity('Τ', "Tau", false, false);
        AddHtmlEntity('Υ', "Upsilon", false, false);
        AddHtmlEntity('Φ', "Phi", false, false);
        AddHtmlEntity('Χ', "Chi", false, false);
        AddHtmlEntity('Ψ', "Psi", false, false);
        AddHtmlEntity('Ω', "Omega", false, false);
        AddHtmlEntity('α', "alpha", false, false);
        AddHtmlEntity('β', "beta", false, false);
        AddHtmlEntity('γ', "gamma", false, false);
        AddHtmlEntity('δ', "delta", false, false);
        AddHtmlEntity('ε', "epsilon", false, false);
        AddHtmlEntity('ζ', "zeta", false, false);
        AddHtmlEntity('η', "eta", false, false);
        AddHtmlEntity('θ', "theta", false, false);
        AddHtmlEntity('ι', "iota", false, false);
        AddHtmlEntity('κ', "kappa", false, false);
        AddHtmlEntity('λ', "lambda", false, false);
        // The Greek 'μ', named "mu", is a different character from the micro sign, named "micro".
        // Only the micro sign is encoded, as "&#181;".
        AddHtmlEntity('μ', "mu", false, false);
        AddHtmlEntity('ν', "nu", false, false);
        AddHtmlEntity('ξ', "xi", false, false);
        AddHtmlEntity('ο', "omicron", false, false);
        AddHtmlEntity('π', "pi", false, false);
        AddHtmlEntity('ρ', "rho", false, false);
        // Final sigma has its own name, so "sigmaf" maps to 'ς' while "sigma" maps to 'σ'.
        AddHtmlEntity('ς', "sigmaf", false, false);
        AddHtmlEntity('σ', "sigma", false, false);
        AddHtmlEntity('τ', "tau", false, false);
        AddHtmlEntity('υ', "upsilon", false, false);
        AddHtmlEntity('φ', "phi", false, false);
        AddHtmlEntity('χ', "chi", false, false);
        AddHtmlEntity('ψ', "psi", false, false);
        AddHtmlEntity('ω', "omega", false, false);
        AddHtmlEntity('ϑ', "thetasym", false, false);
        AddHtmlEntity('ϒ', "upsih", false, false);
        AddHtmlEntity('ϖ', "piv", false, false);
        // These spacing and format characters are mostly invisible. Decoding "zwj" yields the raw
        // U+200D, and encoding then writes it back raw, not as a name.
        AddHtmlEntity('\u2002', "ensp", false, false);
        AddHtmlEntity('\u2003', "emsp", false, false);
        AddHtmlEntity('\u2009', "thinsp", false, false);
        AddHtmlEntity('\u200C', "zwnj", false, false);
        AddHtmlEntity('\u200D', "zwj", false, false);
        AddHtmlEntity('\u200E', "lrm", false, false);
        AddHtmlEntity('\u200F', "rlm", false, false);
        // Typographic dashes and quotes decode from their names but are not escaped, so encoding
        // '“' or '—' leaves them unchanged.
        AddHtmlEntity('–', "ndash", false, false);
        AddHtmlEntity('—', "mdash", false, false);
        AddHtmlEntity('‘', "lsquo", false, false);
        AddHtmlEntity('’', "rsquo", false, false);
        AddHtmlEntity('‚', "sbquo", false, false);
        AddHtmlEntity('“', "ldquo", false, false);
        AddHtmlEntity('”', "rdquo", false, false);
        AddHtmlEntity('„', "bdquo", false, false);
        AddHtmlEntity('†', "dagger", false, false);
        AddHtmlEntity('‡', "Dagger", false, false);
        AddHtmlEntity('•', "bull", false, false);
        AddHtmlEntity('…', "hellip", false, false);
        AddHtmlEntity('‰', "permil", false, false);
        AddHtmlEntity('′', "prime", false, false);
        AddHtmlEntity('″', "Prime", false, false);
        AddHtmlEntity('‹', "lsaquo", false, false);
        AddHtmlEntity('›', "rsaquo", false, false);
        AddHtmlEntity('‾', "oline", false, false);
        AddHtmlEntity('⁄', "frasl", false, false);
        // '€' has no legacy entry, so it decodes only from "euro" or from a numeric value such as
        // decimal 8364.
        AddHtmlEntity('€', "euro", false, false);
        AddHtmlEntity('ℑ', "image", false, false);
        AddHtmlEntity('℘', "weierp", false, false);
        AddHtmlEntity('ℜ', "real", false, false);
        AddHtmlEntity('™', "trade", false, false);
        AddHtmlEntity('ℵ', "alefsym", false, false);
        AddHtmlEntity('←', "larr", false, false);
        AddHtmlEntity('↑', "uarr", false, false);
        AddHtmlEntity('→', "rarr", false, false);
        AddHtmlEntity('↓', "darr", false, false);
        AddHtmlEntity('↔', "harr", false, false);
        AddHtmlEntity('↵', "crarr", false, false);
        // The double arrows reuse the single-arrow names with a capital second letter, as in
        // "lArr" versus "larr". A case-insensitive comparer on the name table would make Add throw
        // here.
        AddHtmlEntity('⇐', "lArr", false, false);
        AddHtmlEntity('⇑', "uArr", false, false);
        AddHtmlEntity('⇒', "rArr", false, false);
        AddHtmlEntity('⇓', "dArr", false, false);
        AddHtmlEntity('⇔', "hArr", false, false);
        AddHtmlEntity('∀', "forall", false, false);
        AddHtmlEntity('∂', "part", false, false);
        AddHtmlEntity('∃', "exist", false, false);
        AddHtmlEntity('∅', "empty", false, false);
        AddHtmlEntity('∇', "nabla", false, false);
        AddHtmlEntity('∈', "isin", false, false);
        AddHtmlEntity('∉', "notin", false, false);
        AddHtmlEntity('∋', "ni", false, false);
        AddHtmlEntity('∏', "prod", false, false);
        AddHtmlEntity('∑', "sum", false, false);
        // '−' here is the minus sign, not the ASCII hyphen. The hyphen has no entry, so "minus"
        // never decodes to '-'.
        AddHtmlEntity('−', "minus", false, false);
        AddHtmlEntity('∗', "lowast", false, false);
        AddHtmlEntity('√', "radic", false, false);
        AddHtmlEntity('∝', "prop", false, false);
        AddHtmlEntity('∞', "infin", false, false);
        AddHtmlEntity('∠', "ang", false, false);
        AddHtmlEntity('∧', "and", false, false);
        AddHtmlEntity('∨', "or", false, false);
        AddHtmlEntity('∩', "cap", false, false);
        AddHtmlEntity('∪', "cup", false, false);
        AddHtmlEntity('∫', "int", false, false);
        AddHtmlEntity('∴', "there4", false, false);
        AddHtmlEntity('∼', "sim", false, false);
        AddHtmlEntity('≅', "cong", false, false);
        AddHtmlEntity('≈', "asymp", false, false);
        AddHtmlEntity('≠', "ne", false, false);
        AddHtmlEntity('≡', "equiv", false, false);
        AddHtmlEntity('≤', "le", false, false);
        AddHtmlEntity('≥', "ge", false, false);
        // '⊃' is named "sup", while "sup1", "sup2" and "sup3" name the superscript digits. Each is
        // a separate key, so a lookup must give the exact full name.
        AddHtmlEntity('⊂', "sub", false, false);
        AddHtmlEntity('⊃', "sup", false, false);
        AddHtmlEntity('⊄', "nsub", false, false);
        AddHtmlEntity('⊆', "sube", false, false);
        AddHtmlEntity('⊇', "supe", false, false);
        AddHtmlEntity('⊕', "oplus", false, false);
        AddHtmlEntity('⊗', "otimes", false, false);
        AddHtmlEntity('⊥', "perp", false, false);
        AddHtmlEntity('⋅', "sdot", false, false);
        AddHtmlEntity('⌈', "lceil", false, false);
        AddHtmlEntity('⌉', "rceil", false, false);
        AddHtmlEntity('⌊', "lfloor", false, false);
        AddHtmlEntity('⌋', "rfloor", false, false);
        // These angle brackets are not the ASCII '<' and '>', which decode from "lt" and "gt"
        // instead.
        AddHtmlEntity('〈', "lang", false, false);
        AddHtmlEntity('〉', "rang", false, false);
        AddHtmlEntity('◊', "loz", false, false);
        AddHtmlEntity('♠', "spades", false, false);
        AddHtmlEntity('♣', "clubs", false, false);
        AddHtmlEntity('♥', "hearts", false, false);
        // A new entry needs only one more AddHtmlEntity call, but it must not repeat any existing
        // name, nor any existing encodable character.
        AddHtmlEntity('♦', "diams", false, false);
    }

    /// <summary>
    /// Each call gets a new EncodingState that holds only the shared table, so calls share no
    /// per-call state.
    /// </summary>
    public static void HtmlEncode(string value, TextWriter output)
    {
        EncodingState state = new(s_htmlEntitiesByCharacter);
        state.EncodeValue(value, output);
    }

    /// <summary>
    /// DecodingState keeps the input as well as the table, because unresolved entities are copied
    /// back from the input.
    /// </summary>
    public static void HtmlDecode(string value, TextWriter output)
    {
        DecodingState state = new(value, s_htmlEntitiesByName);
        state.Decode(output);
    }
}
