/*
 * A lazily created singleton that reads environment-code LOVs from EnvCodeManager.Instance and can
 * put a placeholder row first.
 */
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Lov;

namespace MOT.Managers
{
    public class LOVManagerNew
    {
        private static LOVManagerNew _instance;
        public static LOVManagerNew Instance => _instance ??= new LOVManagerNew();

        private EnvCodeManager _envCodeManager => EnvCodeManager.Instance;

        private LOVManagerNew()
        {
        }

        public IEnumerable<MLOVEntry> GetEnvLov(string mastertype, string codetype, bool addEmptyRow = false)
        {
            // ToList builds a new list, so inserting the placeholder does not change
            // EnvCodeManager's sequence.
            var entries = _envCodeManager.GetLov(mastertype, codetype).ToList();

            if (addEmptyRow)
            {
                addEmpty(entries);
            }

            return entries;
        }

        public IEnumerable<MLOVEntry> GetEnvLov(string mastertype, string codeValue, string codetype, bool addEmptyRow)
        {
            var entries = _envCodeManager.GetLov(mastertype, codeValue, codetype).ToList();

            if (addEmptyRow)
            {
                addEmpty(entries);
            }

            return entries;
        }

        private void addEmpty(List<MLOVEntry> entries)
        {
            // This placeholder has an empty Code and "-" as its text, unlike DefaultMLOVEntry,
            // whose Code is null.
            entries.Insert(0, new MLOVEntry() { Code = "", Text = "-" });
        }
    }
}
