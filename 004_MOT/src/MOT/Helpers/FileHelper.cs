/*
 * Checks and builds file names: AttachFileName reports whether a name has content, according to
 * Extentions.IsNullOrEmptyTrimmed. SanitizeFileName rewrites a name by encoding reserved,
 * punctuation and control characters and prefixing short device names. CheckFileName accepts a
 * name only when sanitizing leaves it unchanged.
 */
using EvviRel.AppBase.Utils;
using System;

namespace MOT.Helpers
{
    public static class FileHelper
    {
        public static bool AttachFileName(string name)
        {
            return !Extentions.IsNullOrEmptyTrimmed(name);
        }

        public static bool CheckFileName(string filename)
        {
            // Any name that SanitizeFileName would change fails. For example, "a:b" becomes
            // "a_58_b" and fails. Null also fails, because it becomes "EmptyFileName".
            return filename == SanitizeFileName(filename);
        }

        public static string SanitizeFileName(string filename)
        {
            // Null or whitespace-only input gets a fixed placeholder name instead of an empty
            // result.
            if (filename == null || filename.Trim().Length == 0)
                return "EmptyFileName";

            string sanitized = "";
            for (int i = 0; i < filename.Length; ++i)
            {
                char c = filename[i];
                switch (c)
                {
                    case '"':
                    case '*':
                    case '/':
                    case ':':
                    case '<':
                    case '>':
                    case '?':
                    case '\\':
                    case '|':
                    case '\n':
                    case '\r':
                    case '!':
                    case ',':
                    case ';':
                    case '=':
                    case '&':
                    case '[':
                    case ']':
                    case '@':
                         // Each listed character is replaced by its decimal code between
                         // underscores, so '?' becomes "_63_".
                         sanitized += "_" + ((int)c) + "_";
                         break;

                    default:
                        // Characters below a space (codes 0 to 31) are encoded the same way, so a
                        // tab becomes "_9_".
                        if (c < ' ') // isControl
                             sanitized += "_" + ((int)c) + "_";
                        else
                             sanitized += c;
                        break;
                }
            }

            // Device names are checked only for names up to four characters, and the comparison
            // ignores case.
            if (filename.Length <= 4)
            {
                if ("con".Equals(filename.ToLower()) || "nul".Equals(filename.ToLower()) || "prn".Equals(filename.ToLower()))
                {
                    sanitized = "_no_redirect_" + sanitized;
                }

                var fn = filename.ToLower();
                if (fn.StartsWith("com") || fn.StartsWith("lpt"))
                {
                    if (fn.Length == 4)
                    {
                        var digit = fn[3];
                        if (digit >= '0' && digit <= '9')
                        {
                            // The digit is appended again after the sanitized text, so "COM1"
                            // becomes "_no_redirect_COM11".
                            sanitized = "_no_redirect_" + sanitized + digit;
                        }
                    }
                }
            }
            return sanitized;
        }
    }
}
