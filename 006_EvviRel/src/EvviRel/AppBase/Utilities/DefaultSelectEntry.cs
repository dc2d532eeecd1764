/*
 * Inserts one translated placeholder string at index zero of a string list or observable
 * collection, so it becomes the first entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvviRel.AppBase.Utilities
{
    public class DefaultSelectEntry
    {
        /// <summary>
        /// Computed once when the class is initialized, so every AddTo call inserts this same
        /// string; calling AddTo twice inserts it twice.
        /// </summary>
        public static readonly string DefaultSelectEntryString = MApplication.Translate("Select", "Select");
        public static void AddTo(List<string> list)
        {
            list.Insert(0, DefaultSelectEntryString);
        }

        public static void AddTo(ObservableCollection<string> list)
        {
            list.Insert(0, DefaultSelectEntryString);
        }
    }
}
