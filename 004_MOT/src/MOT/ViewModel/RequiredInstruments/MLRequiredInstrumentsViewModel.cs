/*
 * Builds the instruments needed by a list of tasks, grouped by the calendar day each task starts
 * on, and keeps a running total of pieces. Either constructor picks the task source and calls
 * Init, which subscribes to that collection and does a first rebuild. Every later change to the
 * collection rebuilds the whole grouping from scratch. Within a day, instruments are merged by
 * article number, keeping the largest quantity any task asks for rather than the sum. Groups are
 * then sorted by day and empty ones are dropped.
 */
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.RequiredInstruments
{
    public class MLRequiredInstrumentsViewModel : XViewModel
	{
        /// <summary>
        /// One day's bucket of merged instruments. When RebuildInstrumentsList builds it, Key is
        /// the day at its start, or DateTime(0) for tasks without a schedule.
        /// </summary>
        public class InstrumentsGroup
        {
            public DateTime? Key { get; private set; }
            public String KeyStringValue { 
                get
                {
                    if(!Key.HasValue)
                    {
                        return "";
                    }
                    return Key.Value.ToString("D");
                } 
            }

            public List<MTaskRequiredInstrument> Instruments { get; private set; }

            public InstrumentsGroup(DateTime? key)
            {
                Key = key;
                Instruments = new List<MTaskRequiredInstrument>();
            }
        };


        private ObservableRangeCollection<MTask> scheduledTasks;
        private ObservableRangeCollection<InstrumentsGroup> _requiredInstruments;

        public ObservableRangeCollection<InstrumentsGroup> RequiredInstruments
        {
            get { return _requiredInstruments; }
            set { SetProperty(ref _requiredInstruments, value, "RequiredInstruments"); }
        }

        private bool _isSingleTask;
        public bool IsSingleTask
        {
            get { return _isSingleTask; }
            set { SetProperty(ref _isSingleTask, value, "IsSingleTask"); }
        }

        /// <summary>
        /// Sum over all groups of the merged quantities, so the same article needed on two
        /// different days is counted once for each day.
        /// </summary>
        private int _numRequiredInstruments;
        public int NumRequiredInstruments
        {
            get { return _numRequiredInstruments; }
            set { SetProperty(ref _numRequiredInstruments, value, "NumRequiredInstruments"); }
        }

        public MLRequiredInstrumentsViewModel()
        {
            scheduledTasks = MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks;
            IsSingleTask = false;
            Init();
        }

        /// <summary>
        /// Shows one task only. The list is private to this instance, so after Init nothing here
        /// changes it and no further rebuild comes from it.
        /// </summary>
        public MLRequiredInstrumentsViewModel(MTask task)
        {
            this.scheduledTasks = new ObservableRangeCollection<MTask> { task };
            IsSingleTask = true;
            Init();
        }

        private void Init()
        {
            this.scheduledTasks.CollectionChanged += OnScheduledTasksChanged;
            RebuildInstrumentsList();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unsubscribes so the shared task collection stops calling back into, and referencing,
            // this view model after disposal.
            this.scheduledTasks.CollectionChanged -= OnScheduledTasksChanged;
        }

        private void OnScheduledTasksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildInstrumentsList();
        }

        private void RebuildInstrumentsList()
        {
            // Reset first, because addInstruments only ever adds to the total while it merges.
            NumRequiredInstruments = 0;

            Dictionary<DateTime?, InstrumentsGroup> dict = new Dictionary<DateTime?, InstrumentsGroup>();

            foreach (MTask task in scheduledTasks)
            {
                InstrumentsGroup group = null;

                DateTime? key = TaskDateTimeOrdering(task);
                if (!key.HasValue)
                {
                    // tasks are ordered first
                    key = new DateTime(0);
                }

                // Tasks starting at different hours of the same day share one group, because the
                // key is already rounded to the day.
                if (!dict.TryGetValue(key, out group))
                {
                    group = new InstrumentsGroup(key);
                    dict.Add(key, group);
                }

                addInstruments(group.Instruments, task);
            }

            // A new collection is assigned on each rebuild, so the property setter signals the
            // change and views rebind.
            this.RequiredInstruments = new ObservableRangeCollection<InstrumentsGroup>(dict.Values.ToList());
            this.RequiredInstruments.Sort(new InstrumentGroupComparer());
            // Tasks with a null or empty instrument list leave their group empty, and such groups
            // are removed after sorting.
            this.RequiredInstruments.RemoveAll((x) => {
                return x.Instruments.Count == 0;
            });
        }

        private void addInstruments(List<MTaskRequiredInstrument> instruments, MTask task)
        {
            if (task.TaskRequiredInstruments == null)
            {
                return;
            }
            foreach (MTaskRequiredInstrument instrument in task.TaskRequiredInstruments)
            {
                // Merge by article number. Example: task A needs 2 of an article and task B on the
                // same day needs 3. The entry starts at 2 and is raised to 3, while the total
                // grows by 2 and then by 1, ending at 3 rather than 5.
                MTaskRequiredInstrument existingInstrument = instruments.FirstOrDefault(x => string.Equals(x.ArticleNumber, instrument.ArticleNumber));
                if (existingInstrument == null)
                {
                    // add new instrument
                    instruments.Add(new MTaskRequiredInstrument
                    {
                        ArticleDesc = instrument.ArticleDesc,
                        ArticleNumber = instrument.ArticleNumber,
                        Qty = instrument.Qty
                    });
                    NumRequiredInstruments += instrument.Qty;
                }
                else
                {
                    // update the instrument
                    if (instrument.Qty > existingInstrument.Qty)
                    {
                        NumRequiredInstruments += (instrument.Qty - existingInstrument.Qty);
                        existingInstrument.Qty = instrument.Qty;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the start of the task's resource calendar period, rounded to the beginning of
        /// its day, or null when the task has no schedule or calendar.
        /// </summary>
        private DateTime? TaskDateTimeOrdering(MTask task)
        {
            // for sorting, just compare day
            if(task.ScheduleInfo != null && task.ScheduleInfo.ResourceCalendar != null) {
                DateTime? temp = task.ScheduleInfo.ResourceCalendar.Period.StartTime;
                return temp.Value.RoundToBeginOfDay();
            }
            return null;
        }

        private class InstrumentGroupComparer : Comparer<InstrumentsGroup>
        {
            /// <summary>
            /// A missing key compares as DateTime(0), the same value RebuildInstrumentsList uses,
            /// so unscheduled groups sort before all dated ones.
            /// </summary>
            public override int Compare(InstrumentsGroup ix, InstrumentsGroup iy)
            {
                DateTime x = ix.Key ?? new DateTime(0);
                DateTime y = iy.Key ?? new DateTime(0);

                return x.CompareTo(y);
            }
        }

	}
}
