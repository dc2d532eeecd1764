/*
 * Turns a form field's comma-separated value into check boxes and back. SetField splits the stored
 * codes and builds one CheckboxItem per list-of-values entry that has a code, checked when its
 * code was stored, then hooks each item's PropertyChanged. Every later tick rewrites Value from
 * the checked items in list order and raises CheckedAll. Codes in the stored value that the list
 * lacks are dropped at the next rewrite.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Check list: one check box per entry of the field's list of values; the value is the codes
    /// of the checked entries, separated by commas. "Select all" checks or clears every entry.
    /// </summary>
    public class UICheckListField : UIFieldBase
    {
        public const char Separator = ',';
        /// <summary>
        /// Mutes OnEntryChanged while CheckedAll sets every entry, so Value is written once rather
        /// than once per entry.
        /// </summary>
        private bool _updating;

        public ObservableRangeCollection<CheckboxItem> Entries { get; } = new ObservableRangeCollection<CheckboxItem>();

        public bool CheckedAll
        {
            // An empty list counts as not all checked, so the select-all box stays clear when
            // there are no entries.
            get { return Entries.Count > 0 && Entries.All(e => e.Checked); }
            set
            {
                _updating = true;
                foreach (var entry in Entries)
                    entry.Checked = value;
                _updating = false;
                UpdateValue();
            }
        }

        protected override void SetField(IFormField value)
        {
            base.SetField(value);
            // Read after base.SetField so ValueStr belongs to the new field; empty parts from ",,"
            // or a blank value are skipped.
            var selected = new HashSet<string>((ValueStr ?? "").Split(Separator).Where(s => s.Length > 0));
            // Mastertype falls back to Codetype when null; with neither set, or with a null field,
            // the list is empty.
            var entries = value == null || (value.Codetype.IsNullOrEmpty() && value.Mastertype.IsNullOrEmpty())
                ? new List<CheckboxItem>()
                : MLApplication.MLInstance.LOVManager.GetLov(value.Mastertype ?? value.Codetype, value.Codetype)
                    .Where(l => !l.Code.IsNullOrEmpty())
                    .Select(l => new CheckboxItem { Code = l.Code, Text = l.Text, Checked = selected.Contains(l.Code) })
                    .ToList();
            // Handlers come off the old items before the swap, so replaced items can no longer
            // rewrite Value.
            foreach (var entry in Entries)
                entry.PropertyChanged -= OnEntryChanged;
            Entries.Set(entries);
            foreach (var entry in Entries)
                entry.PropertyChanged += OnEntryChanged;
        }

        private void OnEntryChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_updating && e.PropertyName == nameof(CheckboxItem.Checked))
                UpdateValue();
        }

        private void UpdateValue()
        {
            // Example: entries A, B and C with A and C checked give "A,C"; none checked gives an
            // empty string.
            Value = string.Join(Separator.ToString(), Entries.Where(x => x.Checked).Select(x => x.Code));
            OnPropertyChanged(nameof(CheckedAll));
        }
    }
}
