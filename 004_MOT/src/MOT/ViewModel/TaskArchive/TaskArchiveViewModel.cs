/*
 * Loads the task archive for the current month and the five before it and builds one month page
 * for each. It requests the whole interval in one remote call and then groups the entries by month
 * start. Every month gets a page, even with no entries, in chronological order. Setting
 * CurrentPage recalculates that page's totals, and the constructor selects the current month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.ViewModel;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;

namespace MOT.ViewModel.TaskArchive
{
    public class TaskArchiveViewModel : XViewModel
    {
        private TaskArchiveMonthView _currentPage;

        public TaskArchiveMonthView CurrentPage
        {
            get
            {
                return _currentPage;
            }
            
            set
            {
                SetProperty(ref _currentPage, value);
                // Totals are recalculated each time a page becomes current, from that page's own
                // entries.
                CurrentPage.UpdateTotals(_currentPage.Entries);
            }
        }

        public ObservableRangeCollection<TaskArchiveMonthView> TaskArchiveCollection { get; private set; }

        public DateTime CurrentDate { get; private set; }

        protected virtual TaskArchiveMonthView CreateMonthView(DateTime m, IEnumerable<TaskArchiveEntry> entries)
        {
            return new TaskArchiveMonthView
            {
                Date = m,
                Entries = entries
            };
        }
        
        public TaskArchiveViewModel()
        {
            CurrentDate = DateTimeUtils.ToBeginOfMonth(DateTime.Now);
            
            // Runs from the first day of the month five months back to the end of the current
            // month, so it covers six months.
            MTimeInterval ti = new MTimeInterval
            {
                StartTime = CurrentDate.AddMonths(-5),
                EndTime = DateTimeUtils.ToEndOfMonth(CurrentDate)
            };
            
            // Inclusive month count. For example, a start in month 10 and an end in month 3 of the
            // next year give 1*12 + (3 - 10) + 1 = 6.
            int numMonths = ((ti.EndTime.Value.Year - ti.StartTime.Value.Year) * 12) + (ti.EndTime.Value.Month - ti.StartTime.Value.Month) + 1;
            var last = Enumerable.Range(0, numMonths)
                .Select(m => ti.StartTime.Value.AddMonths(m));

            var res = MLApplication.MLInstance.MonoService.GetTaskArchive(ti);
            // A null entry list from the service is treated as empty.
            var entries = res.TaskArchiveMonthEntries ?? Enumerable.Empty<TaskArchiveEntry>();
            // GroupJoin keeps every month, in order, even months with no entries. Entries join by
            // their own month start, and CreateMonthView builds each page from the month and its
            // entries.
            var eventGroups = last.GroupJoin(
                entries,
                m => m,
                e => DateTimeUtils.ToBeginOfMonth(e.Date.Value),
                CreateMonthView
                );
            
            TaskArchiveCollection = new ObservableRangeCollection<TaskArchiveMonthView>(eventGroups);
            // The last page is the current month.
            CurrentPage = TaskArchiveCollection.Last();
        }
    }
}
