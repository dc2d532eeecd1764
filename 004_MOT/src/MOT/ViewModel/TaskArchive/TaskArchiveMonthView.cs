/*
 * Holds one month of task archive entries and a list of totals for display. It raises
 * PropertyChanged when Entries or Totals are replaced. UpdateTotals is an empty hook that
 * subclasses override to fill Totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MOT.Communication.Datatypes;

namespace MOT.ViewModel.TaskArchive
{
    public class TaskArchiveMonthView : INotifyPropertyChanged
    {
        /// <summary>
        /// Protected so subclasses can read the entries without going through the notifying
        /// property.
        /// </summary>
        protected IEnumerable<TaskArchiveEntry> _entries = null;
        private List<KVP> _totals;

        /// <summary>
        /// Start of the month this page covers; TaskArchiveViewModel sets it to a month start.
        /// </summary>
        public DateTime Date { get; set; }

        public IEnumerable<TaskArchiveEntry> Entries
        {
            get { return _entries; }
            set
            {
                _entries = value;
                OnPropertyChanged("Entries");
            }
        }

        public List<KVP> Totals
        {
            get
            {
                return _totals;
            }
            // Only subclasses can set the totals, typically from UpdateTotals.
            protected set
            {
                _totals = value;
                OnPropertyChanged("Totals");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps the null check and the call consistent if a
            // subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Does nothing here, so Totals stay null unless a subclass overrides this.
        /// </summary>
        public virtual void UpdateTotals(IEnumerable<TaskArchiveEntry> list)
        {
        }
    }
}
