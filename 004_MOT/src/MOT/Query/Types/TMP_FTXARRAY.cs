/*
 * Builds a list of wildcard search terms from words. Add splits its text on spaces and stores each
 * non-empty word with wildcards, and Value joins the terms with " AND ", or gives "*" when there
 * are none.
 */
using System.Collections.Generic;
using System.Linq;

namespace MOT.Query.Types
{
    public class TMP_FTXARRAY
    {
        public List<string> Data { get; set; } = new List<string>();

        public void Add(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            var parts = value.Split(' ');
            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part))
                    continue;
                // A word whose first character is not a digit and is unchanged by upper-casing
                // gets only a trailing wildcard: "Foo" gives "Foo*", while "foo" and "7x" give
                // "*foo*" and "*7x*".
                if (!char.IsDigit(part[0]) && part[0] == char.ToUpper(part[0]))
                    Data.Add(part + "*");
                else
                    Data.Add("*" + part + "*");
            }
        }

        public bool Any()
        {
            return Data != null && Data.Any();
        }

        public string Value
        {
            get
            {
                if (Any())
                    return string.Join(" AND ", Data);
                return "*";
            }
        }

        private string Print()
        {
            if (Data == null || Data.Count == 0)
                return "*";
            return string.Join(" AND ", Data);
        }
    }
}
