/*
 * Edits one absence request and turns the form values into a calendar creation request sent to the
 * service. Validation runs first in OnSavePre. OnSaveBackground then builds the start and end, and
 * for an existing request it removes the old one after sending the new one. OnDonePost navigates
 * back and passes the resulting request and its EditState to OnAbsenceRequestDone. The time
 * interval code decides whether the absence covers whole days or a single day with a start and end
 * time, and most derived properties follow from that choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Calendar;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Sql.calendar;

namespace MOT.ViewModel.AbsenceRequest
{
    /// <summary>
    /// Page of one absence request (NewAbsenceRequestView). A new request (absenceRequest null) is
    /// entered and sent as a calendar of the chosen absence type (MonoService.CreateResourceCalendars);
    /// an existing one may be deleted (MonoService.RemoveAbsenceRequest) or, while editable, sent anew in place of the old one. The result goes
    /// to OnAbsenceRequestDone.
    /// </summary>
    public class NewAbsenceRequestViewModel : XViewModel
    {
        /// <summary>
        /// This is the outcome handed to OnAbsenceRequestDone: New or Edited after a save, or
        /// Deleted after a delete.
        /// </summary>
        public enum EditState { New, Edited, Deleted, Failed }

        public const string TIMEINTERVAL_FULLDAY = "FULLDAY";
        public const string TIMEINTERVAL_FIXED = "FIXED";

        private string _selectedTypeCode;
        /// <summary>
        /// A new request starts as full day, with both dates set to today and no times.
        /// </summary>
        private string _selectedTimeIntervalCode = TIMEINTERVAL_FULLDAY;
        private string _selectedNoticeCode;
        private DateTime? _beginDate = DateTime.Today;
        private DateTime? _beginTime;
        private DateTime? _endDate = DateTime.Today;
        private DateTime? _endTime;
        private string _comment;
        private string _description;
        private string _deletingNotice;
        private string _timeZone;

        public QrAbsenceRequest AbsenceRequest { get; }
        public List<ICalendarItem> CalendarItems { get; }

        public Action<QrAbsenceRequest, EditState> OnAbsenceRequestDone { get; set; }
        public bool IsFromCalendarView { get; set; }

        public List<MLOVEntry> TypeList { get; }
        public List<MLOVEntry> TimeIntervalList { get; }
        public List<MLOVEntry> DeletingNoticeList { get; protected set; } = new List<MLOVEntry>();
        public List<MLOVEntry> TimeZoneLov { get; }
        public bool ShowTimeZone { get; }

        public MMenuCommand SaveCommand { get; }
        public MMenuCommand DeleteCommand { get; }

        public NewAbsenceRequestViewModel(QrAbsenceRequest absenceRequest, List<MLOVEntry> filterTypeList = null, bool showTimeZone = false, List<ICalendarItem> calendarItems = null)
        {
            AbsenceRequest = absenceRequest;
            CalendarItems = calendarItems ?? new List<ICalendarItem>();
            // When no filtered list is given, the absence types come from the calendar activity
            // list of general absences; each entry's Code must parse as an integer, which
            // OnSavePre checks.
            TypeList = filterTypeList ?? MLApplication.MLInstance.CalendarActivityManager.GetLov(MOT.Mangers.CalendarActivityManager.GENERAL_ABSENCE);
            ShowTimeZone = showTimeZone;
            // The time zone list is loaded only when the page shows a time zone choice, and it
            // asks for all entries through count = int.MaxValue.
            TimeZoneLov = showTimeZone ? MLApplication.MLInstance.LOVManager.GetLov("TIME_ZONE", "TIME_ZONE", new LovParameters(false) { count = int.MaxValue }) : new List<MLOVEntry>();
            TimeIntervalList = new List<MLOVEntry>
            {
                new MLOVEntry() { Code = TIMEINTERVAL_FULLDAY, Text = MApplication.Translate("NewAbsenceRequest_FullDay", "Full day") },
                new MLOVEntry() { Code = TIMEINTERVAL_FIXED, Text = MApplication.Translate("NewAbsenceRequest_TimeFrame", "Time frame") }
            };

            // For an existing request, Begin and End each fill both the date and the time field,
            // and the form later uses only the part it needs.
            if (absenceRequest != null)
            {
                _selectedTypeCode = absenceRequest.AbsenceType.ToString();
                _beginDate = absenceRequest.Begin;
                _beginTime = absenceRequest.Begin;
                _endDate = absenceRequest.End;
                _endTime = absenceRequest.End;
                _description = absenceRequest.Description;
                _timeZone = absenceRequest.TimeZone;
                // A continuous interval maps to full day, and any other interval maps to a fixed
                // time frame.
                _selectedTimeIntervalCode = absenceRequest.ContinuousInterval ? TIMEINTERVAL_FULLDAY : TIMEINTERVAL_FIXED;
            }
            else
            {
                // A new request preselects the first type; if the list is empty, the selection
                // stays null and saving is refused.
                _selectedTypeCode = TypeList.FirstOrDefault()?.Code;
            }

            SaveCommand = new MMenuCommand(MApplication.GuiTranslate("Save", "Save"), OnSavePre, OnSaveBackground, OnDonePost);
            DeleteCommand = new MMenuCommand(MApplication.GuiTranslate("Delete", "Delete"), null, OnDeleteBackground, OnDonePost);
            // Only an existing request can be deleted.
            DeleteCommand.IsVisible = !CreatingNewAbsence;
        }

        public bool CreatingNewAbsence => AbsenceRequest == null;

        private bool _isAbsenceRequestEditable = true;

        /// <summary>
        /// A request may be changed unless the opener says otherwise (AbsenceRequestViewModel.CustomizeVm
        /// for requests no longer waiting for approval). A changed request is sent anew and the old one removed.
        /// </summary>
        public bool IsAbsenceRequestEditable
        {
            get => _isAbsenceRequestEditable;
            // When a request cannot be edited, the save button is hidden along with the change.
            set { SetProperty(ref _isAbsenceRequestEditable, value); SaveCommand.IsVisible = value; }
        }

        public string Status => AbsenceRequest == null ? null : AbsenceRequestViewModel.GetStatusLabel(AbsenceRequest.Status);
        public string StatusColor => AbsenceRequest?.Color;

        public bool AdditionalinfoIsPresent => !string.IsNullOrEmpty(AbsenceRequest?.RejectionReason);
        public bool AllowMultipleDaySelection => !TimeFixed;
        public bool TimeFixed => SelectedTimeIntervalCode == TIMEINTERVAL_FIXED;
        /// <summary>
        /// The deletion notice is offered only for an accepted request, and only when notices are
        /// available.
        /// </summary>
        public bool ShowNoticeForDeletingAccepted => AbsenceRequest != null && AbsenceRequest.Status == (int)MAbsenceRequestStatus.ACCEPTED && DeletingNoticeList.Any();

        public string SelectedTypeCode { get => _selectedTypeCode; set => SetProperty(ref _selectedTypeCode, value); }
        public string SelectedTimeIntervalCode
        {
            get => _selectedTimeIntervalCode;
            set
            {
                SetProperty(ref _selectedTimeIntervalCode, value);
                // TimeFixed and AllowMultipleDaySelection are computed from the interval code, so
                // the bound page is told about them here.
                OnPropertyChanged(nameof(TimeFixed));
                OnPropertyChanged(nameof(AllowMultipleDaySelection));
            }
        }
        public string SelectedNoticeCode { get => _selectedNoticeCode; set => SetProperty(ref _selectedNoticeCode, value); }
        public DateTime? BeginDate { get => _beginDate; set => SetProperty(ref _beginDate, value); }
        public DateTime? BeginTime { get => _beginTime; set => SetProperty(ref _beginTime, value); }
        public DateTime? EndDate { get => _endDate; set => SetProperty(ref _endDate, value); }
        public DateTime? EndTime { get => _endTime; set => SetProperty(ref _endTime, value); }
        public string Comment { get => _comment; set => SetProperty(ref _comment, value); }
        public string Description { get => _description; set => SetProperty(ref _description, value); }
        public string DeletingNotice { get => _deletingNotice; set => SetProperty(ref _deletingNotice, value); }
        public string TimeZone { get => _timeZone; set => SetProperty(ref _timeZone, value); }

        protected virtual EventResult OnSavePre(MEvent ev)
        {
            // With a fixed time frame the absence lies within BeginDate, so EndDate is ignored and
            // the end day is the begin day.
            DateTime? end = TimeFixed ? BeginDate : EndDate;
            // The request is refused when a date is missing, when the end day is before the begin
            // day, or when the type code is not an integer. A time frame is also refused if a time
            // is missing or the end is not after the start; for example, 09:00 to 09:00 fails.
            if (BeginDate == null || end == null || end.Value.Date < BeginDate.Value.Date || !int.TryParse(SelectedTypeCode, out _)
                || (TimeFixed && (BeginTime == null || EndTime == null || EndTime.Value.TimeOfDay <= BeginTime.Value.TimeOfDay)))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("NewAbsenceRequest_InvalidInterval", "Check the type and the dates of the absence."));
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        protected virtual EventResult OnSaveBackground(MEvent ev, EventResult pre)
        {
            // OnSavePre already checked these values, so the Value accesses here assume it ran and
            // passed.
            DateTime begin = BeginDate.Value.Date;
            DateTime end = (TimeFixed ? BeginDate : EndDate).Value.Date;
            // A full day request runs from 00:00 on the begin day to 23:59 on the end day. A time
            // frame from 08:30 to 12:15 gives StartHour 8, StartMinute 30, EndHour 12 and
            // EndMinute 15 on the begin day.
            var request = new MResourceCalendarCreationRequest()
            {
                CalendarActivityId = int.Parse(SelectedTypeCode),
                StartDate = begin,
                EndDate = end,
                StartHour = TimeFixed ? BeginTime.Value.Hour : 0,
                StartMinute = TimeFixed ? BeginTime.Value.Minute : 0,
                EndHour = TimeFixed ? EndTime.Value.Hour : 23,
                EndMinute = TimeFixed ? EndTime.Value.Minute : 59,
                TimeZone = TimeZone,
                Comments = Comment
            };
            // Only the first calendar returned is used; if there is no answer, the local request
            // keeps Id 0 and MotId 0.
            var answer = MLApplication.MLInstance.MonoService.CreateResourceCalendars(request)?.FirstOrDefault();

            // The local copy is rebuilt from the request's own hour and minute values, so its
            // Begin and End match what was sent. It always starts out waiting for approval.
            var created = new QrAbsenceRequest()
            {
                Id = answer?.Id ?? 0,
                MotId = Convert.ToInt64(answer?.MotId ?? "0"),
                Title = TypeList.FirstOrDefault(t => t.Code == SelectedTypeCode)?.Text,
                AbsenceType = request.CalendarActivityId,
                Begin = begin.AddHours(request.StartHour).AddMinutes(request.StartMinute),
                End = end.AddHours(request.EndHour).AddMinutes(request.EndMinute),
                Description = Comment,
                TimeZone = TimeZone,
                Status = (int)MAbsenceRequestStatus.WAITING_APPROVAL
            };
            // A new request ends here; an edited one goes on to have its old version removed.
            if (CreatingNewAbsence)
                return EventResult.OK(Tuple.Create(created, EditState.New));
            // The old request is removed only after the new one has been created. The removal
            // reports its outcome through RemoveAbsenceHandler, so this step returns Edited
            // without waiting for it.
            MLApplication.MLInstance.MonoService.RemoveAbsenceRequest(new RemoveAbsenceHandler(), AbsenceRequest.Id, AbsenceRequest.MotId);
            return EventResult.OK(Tuple.Create(created, EditState.Edited));
        }

        protected virtual EventResult OnDeleteBackground(MEvent ev, EventResult pre)
        {
            // The Deleted result is returned straight away with the original request, while any
            // error from the removal appears later through RemoveAbsenceHandler.
            MLApplication.MLInstance.MonoService.RemoveAbsenceRequest(new RemoveAbsenceHandler(), AbsenceRequest.Id, AbsenceRequest.MotId);
            return EventResult.OK(Tuple.Create(AbsenceRequest, EditState.Deleted));
        }

        /// <summary>
        /// Goes back and hands the result on; the callback is taken first, since going back
        /// disposes this view model, which clears its delegates.
        /// </summary>
        protected virtual void OnDonePost(MEvent ev, EventResult result)
        {
            var done = result?.ResultValue as Tuple<QrAbsenceRequest, EditState>;
            var onDone = OnAbsenceRequestDone;
            XApplication.Instance.BackToPreviousScreen();
            // Only a result tuple from one of the background steps reaches the callback; any other
            // result just navigates back.
            if (done != null)
                onDone?.Invoke(done.Item1, done.Item2);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(SaveCommand);
            screen.AddMenuElement(DeleteCommand);
        }

        private class RemoveAbsenceHandler : IAsyncResultHandler<MRemoveCalendarResponse>
        {
            public void AsyncResultHandler(MRpcMessage msg, MRemoveCalendarResponse result, Exception exception)
            {
                // A failed removal is logged and shown to the user; success needs no action.
                if (exception != null)
                {
                    Logger.error(exception);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                }
            }
        }
    }
}
