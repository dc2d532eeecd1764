/*
 * Summarizes calendar items for a day, week or month into four categories: work, planned, absence
 * and pull task time, each with a total duration. UpdateData keeps the items overlapping the
 * chosen range and splits multi-day items into per-day pieces. It sorts those pieces into the four
 * collections and recomputes the totals. For a day view it also starts a background query of work
 * activity records, which can replace WorkTimes with pieces cut at each start and pause. A
 * cancellation token and a lock let only the latest call's result be applied, and the virtual
 * methods let subclasses change splitting, categorizing and totals.
 */
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Sql.calendar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Log = EvviRel.AppBase.Log;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.ResourceCalendar
{
	public class WorkTimeSummaryViewModel : XViewModel
	{
		public static readonly String WebViewName = "/resource/WorkTimeSummary.html";

		private String _type;
		/// <summary>
		/// Token of the most recent background work activity lookup. It is cancelled by each new
		/// UpdateData call and by Dispose.
		/// </summary>
		private CancellationTokenSource cancelationToken;
		/// <summary>
		/// Guards the cancellation and the background replacement of WorkTimes with its totals. A
		/// result is either applied before a newer call cancels it, or not at all.
		/// </summary>
		private readonly object workTimesLock = new object();

		public String Type
		{
			get { return _type; }
			set { SetProperty(ref _type, value, "Type"); }
		}

		public ObservableRangeCollection<ICalendarItem> WorkTimes { get; private set; }
		public ObservableRangeCollection<ICalendarItem> PlannedTimes { get; private set; }
		public ObservableRangeCollection<ICalendarItem> AbsenceTimes { get; private set; }
        public ObservableRangeCollection<ICalendarItem> PullTaskTimes { get; private set; }

		private TimeSpan _totalWorkTime;
		private TimeSpan _totalPlannedTime;
		private TimeSpan _totalAbsenceTime;
		private TimeSpan _totalPullTaskTime;

		public TimeSpan TotalWorkTime
		{
			get { return _totalWorkTime; }
			set { SetProperty(ref _totalWorkTime, value, "TotalWorkTime"); }
		}

		public TimeSpan TotalPlannedTime
		{
			get { return _totalPlannedTime; }
			set { SetProperty(ref _totalPlannedTime, value, "TotalPlannedTime"); }
		}

		public TimeSpan TotalAbsenceTime
		{
			get { return _totalAbsenceTime; }
			set { SetProperty(ref _totalAbsenceTime, value, "TotalAbsenceTime"); }
		}

        public TimeSpan TotalPullTaskTime
		{
			get { return _totalPullTaskTime; }
			set { SetProperty(ref _totalPullTaskTime, value, "TotalPullTaskTime"); }
		}

		public WorkTimeSummaryViewModel()
		{
			WorkTimes = new ObservableRangeCollection<ICalendarItem>();
			PlannedTimes = new ObservableRangeCollection<ICalendarItem>();
			AbsenceTimes = new ObservableRangeCollection<ICalendarItem>();
            PullTaskTimes = new ObservableRangeCollection<ICalendarItem>();
		}

		/// <summary>
		/// The type selects the range around date. An unknown type is logged and leaves the range
		/// as the single instant date, so only items spanning that moment are kept.
		/// </summary>
		public virtual void UpdateData(String type, DateTime date, IEnumerable<ICalendarItem> calendarItems)
		{
			Type = type;

			DateTime from = date, to = date;
            switch (type)
            {
                case "day":
                    from = from.RoundToBeginOfDay();
                    to = to.RoundToEndOfDay();
                    break;
                case "week":
                    from = from.StartOfWeek(DayOfWeek.Monday);
                    to = to.EndOfWeek(DayOfWeek.Monday);
                    break;
                case "month":
                    from = from.ToBeginOfMonth();
                    to = to.ToEndOfMonth();
                    break;
                default:
                    Logger.error("Unknown type");
                    break;
            }

			// Overlap test on the unsplit items: an item counts if any part of it falls inside the
			// range. These items also supply the calendar ids for the day lookup.
			List<ICalendarItem> currentCalendarItems = calendarItems.Where(x => x.End > from && x.Begin < to).ToList();

			List<ICalendarItem> calendarItemsTmp = new List<ICalendarItem>();
			foreach (ICalendarItem ci in currentCalendarItems)
			{
				calendarItemsTmp.AddRange(SplitCalendarItem(ci));
			}
			// Splitting can produce day pieces outside the range, such as the earlier days of a
			// multi-day absence seen in a day view. Those pieces are dropped here.
			calendarItemsTmp.RemoveAll(x => x.End <= from || x.Begin >= to);

            lock (workTimesLock)
            {
                if (cancelationToken != null)
                {
                    cancelationToken.Cancel();
                }
            }
            // Runs on the calling thread and fills all four collections before any background
            // result can arrive.
            CategorizeCalendarItems(calendarItemsTmp);

            int[] currentCalendarsIds = currentCalendarItems.Select(e => e.Id).ToArray();

            // Only the day view refines work times from activity records. Week and month views
            // keep the categorized values.
            if(Type == "day"){

                // With no items for the day there is nothing to look up, so WorkTimes is emptied
                // and the totals are computed at once.
                if(currentCalendarsIds.IsNullOrEmpty()){
                    this.WorkTimes.Clear();
			        ComputeTotalTimes();
                    return;
                }else{
                    // The lookup of any earlier call was cancelled above, so a slow older request does
                    // not keep running; its token is replaced before the new task starts.
                    cancelationToken = new CancellationTokenSource();
                    CancellationToken token = cancelationToken.Token;
                    // Copied before the task starts, so the background code reads a fixed list
                    // even if a later call replaces WorkTimes in the meantime.
                    List<ICalendarItem> workTimesSnapshot = WorkTimes.ToList();

                    System.Threading.Tasks.Task.Run(() =>
			        {
                        
                        if(currentCalendarsIds.IsNullOrEmpty()){
                            currentCalendarsIds = new[]{-1};
                        }
				        // Blocking query for the activity records of the day's calendar ids. It is
				        // given the token so a superseded lookup can stop.
				        var qrWorkActivityIdLists =  QrWorkActivityIdList.GetListSynchrounous<QrWorkActivityIdList>(currentCalendarsIds,token);

                        List<ICalendarItem> workTimesTmp = new List<ICalendarItem>();
				        // If the query returns nothing, WorkTimes keeps what
				        // CategorizeCalendarItems put there.
				        if (qrWorkActivityIdLists != null && qrWorkActivityIdLists.Count > 0)
				        {
					        foreach (ICalendarItem elem in workTimesSnapshot)
					        {
						        // The entries for one calendar item are walked in the order the
						        // query returns them.
						        var StartEndsTimes = qrWorkActivityIdLists.Where(x => x.CalendarId == elem.Id).ToList();
						        if (StartEndsTimes.Count == 2 && StartEndsTimes[0].Status == EMCalendarWorkActivityStatus.Started && StartEndsTimes[1].Status == EMCalendarWorkActivityStatus.Stopped)
						        {
							        // exist two qrWorkActivity with same calendarid, time oldest must be work start, latest must be work end
                                    workTimesTmp.Add(elem);
						        }
						        else
						        {
							        // Otherwise the item is cut into pieces. Each entry sets the
							        // start of the current clone, and a Stopped or InPause entry
							        // following Started or Finished closes it. Example: Started
							        // 08:00 then InPause 10:00 adds a clone with FirstWorkStart
							        // 08:00, LastWorkEnd 10:00 and WorkTime 120, and a fresh clone
							        // starts at 10:00.
							        int previousStatus = -1;
							        QrPlannedCalendar qrpc = Cloner.Clone(elem) as QrPlannedCalendar;
							        foreach (var val in StartEndsTimes)
							        {
								        if (previousStatus == EMCalendarWorkActivityStatus.Started && (val.Status == EMCalendarWorkActivityStatus.Stopped || val.Status == EMCalendarWorkActivityStatus.InPause) || //start and end
								            previousStatus == EMCalendarWorkActivityStatus.Finished && (val.Status == EMCalendarWorkActivityStatus.Stopped || val.Status == EMCalendarWorkActivityStatus.InPause) // pause start

								        )
								        {
									        if (qrpc != null)
									        {
										        qrpc.LastWorkEnd = val.Time;
										        qrpc.WorkTime = (int)Math.Round((qrpc.LastWorkEnd - qrpc.FirstWorkStart).Value.TotalMinutes);
                                                workTimesTmp.Add(qrpc);
									        }
									        qrpc =  Cloner.Clone(elem) as QrPlannedCalendar;
								        }

								        qrpc.FirstWorkStart = val.Time;
								        previousStatus = val.Status;
							        } 
						        }
					        }

                            lock (workTimesLock)
                            {
                                // A newer UpdateData call or Dispose cancels under the same lock,
                                // so a stale result is not written after that.
                                if (!token.IsCancellationRequested)
                                {
                                    WorkTimes.ReplaceRange(workTimesTmp);
                                    ComputeTotalTimes();
                                }
                            }
				        }
				        
			        }); 
                }
                
            }
			// Also reached in the day view right after the background task starts. It gives totals
			// for the categorized values until the refined ones arrive.
			lock (workTimesLock)
			{
				ComputeTotalTimes();
			}
		}

	    protected override void Dispose(bool disposing)
	    {
	        base.Dispose(disposing);
	        if (cancelationToken != null)
	        {
	            cancelationToken.Cancel();
	        }
	    }

        protected virtual void CategorizeCalendarItems(List<ICalendarItem> calendarItems)
        {
            List<ICalendarItem> tmpWorkTimes = new List<ICalendarItem>();
            List<ICalendarItem> tmpPlannedTimes = new List<ICalendarItem>();
            List<ICalendarItem> tmpAbsenceTimes = new List<ICalendarItem>();
            List<ICalendarItem> tmpPullTaskTimes = new List<ICalendarItem>();

            // Sorts the caller's list in place by Begin, so each category keeps chronological
            // order.
            calendarItems.Sort(SortCalendarItem);

            foreach (ICalendarItem ci in calendarItems)
            {
                QrAbsenceRequest ar = ci as QrAbsenceRequest;
                QrPlannedCalendar pc = ci as QrPlannedCalendar;

                // Tests run in order and the first match wins: pull task (Support 1), then
                // absence, then finished work, then planned. Items matching none of them are left
                // out of all four collections.
                if (ci is QrTaskWork t && t.Support == 1)
                {
                    tmpPullTaskTimes.Add(ci);
                }
                else if (ar != null || (pc != null && pc.Absence == true))
                {
                    AddInTmpAbsenceTimes(tmpAbsenceTimes, ci);
                }
                else if (pc != null && pc.Ended
                     && pc.LastWorkEnd < DateTime.Now)
                {
                    tmpWorkTimes.Add(ci);
                }
                else if (ci.Begin < DateTime.Now || ci.End > DateTime.Now)
                {
                    tmpPlannedTimes.Add(ci);
                }
            }

            WorkTimes.ReplaceRange(tmpWorkTimes);
            PlannedTimes.ReplaceRange(tmpPlannedTimes);
            AbsenceTimes.ReplaceRange(tmpAbsenceTimes);
            PullTaskTimes.ReplaceRange(tmpPullTaskTimes);
        }

		/// <summary>
		/// Hook for subclasses to filter or reshape absence items. Here each item is added
		/// unchanged.
		/// </summary>
		protected virtual void AddInTmpAbsenceTimes(List<ICalendarItem> tmpAbsenceTimes, ICalendarItem ci)
		{
			tmpAbsenceTimes.Add(ci);
		}

		/// <summary>
		/// Orders by Begin ascending. With lifted comparisons a null Begin is neither less nor
		/// greater, so it compares equal to everything.
		/// </summary>
		protected int SortCalendarItem(ICalendarItem item1, ICalendarItem item2)
		{
			if (item1.Begin < item2.Begin)
			{
				return -1;
			}
			if(item1.Begin > item2.Begin)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Planned calendars stay whole. Other items become one clone per calendar day, so the
		/// original item is not modified.
		/// </summary>
		protected virtual List<ICalendarItem> SplitCalendarItem(ICalendarItem ci)
		{
			DateTime currentDate = ci.Begin.Value;
			List<ICalendarItem> list = new List<ICalendarItem>();

            if (ci is QrPlannedCalendar)
            {
                list.Add(ci);
                return list;
            }

			while (currentDate < ci.End)
			{
				DateTime beginTime;
				DateTime endTime;
				// On the item's last day the piece runs to the item's own End.
				if (currentDate.RoundToBeginOfDay() == ci.End.Value.RoundToBeginOfDay())
				{
					beginTime = currentDate;
					endTime = ci.End.Value;
				}
				else if (ci is QrAbsenceRequest && ((QrAbsenceRequest)ci).ContinuousInterval == false)
				{
					// Duplicate not all day absence the same
					QrAbsenceRequest ar = ((QrAbsenceRequest)ci);
					currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, ar.StartHour, ar.StartMin, 0);
					beginTime = currentDate;
					endTime = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, ar.EndHour, ar.EndMin, 0);
				}
				else
				{
					beginTime = currentDate;
					endTime = currentDate.RoundToEndOfDay();
				}

				ICalendarItem newICalendarItem = Cloner.Clone(ci);
				newICalendarItem.Begin = beginTime;
				newICalendarItem.End = endTime;

				list.Add(newICalendarItem);
				currentDate = currentDate.RoundToEndOfDay();
			}
			return list;
		}

		protected virtual void ComputeTotalTimes()
		{
			TotalWorkTime = TotalTime(WorkTimes);
			TotalPlannedTime = TotalTime(PlannedTimes);
			TotalAbsenceTime = TotalTime(AbsenceTimes);
            TotalPullTaskTime = TotalTime(PullTaskTimes);
		}

		/// <summary>
		/// Ended planned calendars count their recorded WorkTime minutes instead of their calendar
		/// span; for example, 90 gives 1:30. Every other item counts End minus Begin.
		/// </summary>
		protected TimeSpan TotalTime(IEnumerable<ICalendarItem> calendarItems)
		{
			TimeSpan result = new TimeSpan(0);

            foreach (ICalendarItem element in calendarItems)
            {
                if (element is QrPlannedCalendar && ((QrPlannedCalendar)element).Ended == true)
                {
                    result += new TimeSpan(0, 0, ((QrPlannedCalendar)element).WorkTime,0);
                }
                else
                {
                    result += element.End.Value - element.Begin.Value;
                }
            }

			return result;
		}

		public override void AssignMenuCommands(XScreen xcs)
		{
			base.AssignMenuCommands(xcs);
		}
	}
}
