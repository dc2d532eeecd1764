/*
 * Holds a list of value entries and a selected code for a combo box. It derives the selected
 * entry's text, code text, additional info and restriction by matching Code against SelectedEntry.
 * Every assignment to SelectedEntry raises a change for SelectedAdditionalInfo and fires
 * UpdateSelectedEntryEvent. HierarchicalComboInfo listens to that event to refill a child list
 * from the parent's selected entry, so a chain of such combos cascades downward.
 */
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Lov;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Utility
{
    public class ComboInfo : BindableBase
    {
        private string _selectedEntry;
        private List<MLOVEntry> _listLOV;
        private bool _enabled;

        public event UpdateSelectedEntryHandler UpdateSelectedEntryEvent;

        /// <summary>
        /// Runs after every SelectedEntry assignment, whether the value changed or not. The handler
        /// is copied to a local before the null check, so an unsubscribe in between cannot leave a
        /// null delegate being invoked.
        /// </summary>
        protected virtual void OnOnUpdateSelectedEntry()
        {
            OnPropertyChanged("SelectedAdditionalInfo");
            UpdateSelectedEntryHandler handler = UpdateSelectedEntryEvent;
            handler?.Invoke(this);
        }

        public ComboInfo()
        {
            _listLOV = new List<MLOVEntry>();
        }

        public string SelectedEntry
        {
            get { return _selectedEntry; }
            set
            {
                SetProperty(ref _selectedEntry, value);
                OnOnUpdateSelectedEntry();
            }
        }

        public void InitSelectedEntry(string value)
        {
            SelectedEntry = value;
        }

        public List<MLOVEntry> ListLOV
        {
            get { return _listLOV; }
            set
            {
                SetProperty(ref _listLOV, value);
                OnListLOVChange();
            }
        }

        public IEnumerable<MLOVEntry> Items
        {
            get { return _listLOV.AsEnumerable(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { SetProperty(ref _enabled, value); }
        }

        /// <summary>
        /// Each GetSelected method looks in ListLOV for the first entry whose Code equals
        /// SelectedEntry, and returns null when none matches, for example when the list is empty.
        /// </summary>
        public string GetSelectedEntryCode()
        {
            MLOVEntry ret = ListLOV.Find(le => (le.Code == SelectedEntry));
            return ret?.Code;
        }

        public string GetSelectedEntryText()
        {
            MLOVEntry ret = ListLOV.Find(le => (le.Code == SelectedEntry));
            return ret?.Text;
        }

        public string GetSelectedEntryCodeText()
        {
            MLOVEntry ret = ListLOV.Find(le => (le.Code == SelectedEntry));
            return ret?.CodeText;
        }

        public string GetSelectedEntryAdditionalInfo()
        {
            MLOVEntry ret = ListLOV.Find(le => (le.Code == SelectedEntry));
            return ret?.Additionalinfo;
        }

        public MLOVEntryRestriction? GetSelectedRestriction()
        {
            MLOVEntry ret = ListLOV.Find(le => (le.Code == SelectedEntry));
            return (MLOVEntryRestriction?)ret?.Restrictioncode;
        }
        public string SelectedAdditionalInfo
        {
            get { return GetSelectedEntryAdditionalInfo(); }
        }

        public string SelectedText
        {
            get { return GetSelectedEntryText(); }
        }

        public MLOVEntry Selected
        {
            get
            {
                return _listLOV.FirstOrDefault(l => l.Code ==  _selectedEntry);
            }
        }

        /// <summary>
        /// Hook called after ListLOV is replaced; it is empty here so that subclasses can react.
        /// </summary>
        protected virtual void OnListLOVChange() { }
    }

    public class HierarchicalComboInfo : ComboInfo
    {
        public HierarchicalComboInfo(ComboInfo father)
        {
            // Subscribes first, then fills the list once from the parent's current selection, so
            // the list is correct without waiting for a parent change.
            father.UpdateSelectedEntryEvent += UpdateListLov;
            UpdateListLov(father);
        }

        private void UpdateListLov(ComboInfo father)
        {
            // The child's selection is cleared first, which fires this combo's own event so its
            // dependents reset too. A missing parent selection gives an empty list rather than
            // null.
            SelectedEntry = null;
            MLOVEntry fatherLovEntry = father.Selected;
            ListLOV = (fatherLovEntry != null) ? fatherLovEntry.SubLOVList : Enumerable.Empty<MLOVEntry>().ToList();
        }
    }
}
