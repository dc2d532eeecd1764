/*
 * Extension methods on MLOVEntry list-of-values entries that tolerate null input. They compare
 * entries by Code, read Code or Text, and look up an entry by code in a sequence. GetLanguageText
 * picks a language-specific text and falls back to Text. GetSelectedText and
 * GetSelectedLanguageText first find the entry through GetByCode, and the latter then calls
 * GetLanguageText on it.
 */
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Lov;
using EvviRel.AppBase.Utils;

namespace MOT.Helpers
{
    public static class LovHelper
    {
        /// <summary>
        /// Two null entries count as the same, while a null and a non-null entry never do.
        /// </summary>
        public static bool Same(this MLOVEntry lov, MLOVEntry lov2)
        {
            if (lov == null && lov2 == null)
                return true;

            if (lov is null)
                return false;

            if (lov2 is null)
                return false;

            // Plain ordinal Equals on the codes; a null Code on either entry is compared, not dereferenced.
            return string.Equals(lov.Code, lov2.Code);
        }

        public static string GetCode(this MLOVEntry lov)
        {
            return lov?.Code;
        }

        public static string GetText(this MLOVEntry lov)
        {
            return lov?.Text;
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive match, and the first match wins when codes repeat. A
        /// null sequence gives null, and a null code matches an entry whose Code is null.
        /// </summary>
        public static T GetByCode<T>(this IEnumerable<T> entries, string code) where T : MLOVEntry
        {
            if (entries == null)
                return default(T);
            return entries.FirstOrDefault(e => string.CompareOrdinal(e.Code, code) == 0);
        }

        /// <summary>
        /// A null sequence or an unknown code yields null, because GetByCode returns null for both.
        /// </summary>
        public static string GetSelectedText<T>(this IEnumerable<T> entries, string code) where T : MLOVEntry
        {
            MLOVEntry e = entries.GetByCode(code);
            return e?.Text;
        }

        public static string GetLanguageText(this MLOVEntry lov, string language)
        {
            string result = null;

            if (lov != null)
            {
                // Only "it", "en", "fr" and "de" select a translation, and any other language
                // leaves result null.
                switch (language)
                {
                    case "it":
                        result = lov.Text_it;
                        break;
                    case "en":
                        result = lov.Text_en;
                        break;
                    case "fr":
                        result = lov.Text_fr;
                        break;
                    case "de":
                        result = lov.Text_de;
                        break;
                }
                // A missing or empty translation falls back to Text, so "fr" with an empty Text_fr
                // returns Text.
                if (result.IsNullOrEmpty())
                {
                    result = lov.Text;
                }
            }
            return result;
        }

        public static string GetSelectedLanguageText(this IEnumerable<MLOVEntry> entries, string code, string language)
        {
            MLOVEntry e = entries.GetByCode(code);
            // An entry found with an empty or null Code is treated as not found.
            if (e == null || e.Code.IsNullOrEmpty())
            {
                return null;
            }
            return e.GetLanguageText(language);
        }
    }
}
