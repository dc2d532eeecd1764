/*
 * Turns the choices on a screen into a request that creates resource calendars, and sends that
 * request to a service. The constructor fills the lookup lists and the defaults, and puts a
 * placeholder entry with Id -1 at the head of the partition list and of each region list. Choosing
 * Confirm runs OnConfirm, which works out TimeZoneOffset from the chosen zone. It then runs an
 * event handler: OnConfirmPre validates through EnsureDatesConsistency, OnConfirmBack builds the
 * request with CreateRequest and calls the service, and OnConfirmPost reports the calendar list
 * that OnConfirmBack returned. TimeZoneOffset is the shared state that links OnConfirm to both the
 * validation and the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Calendar;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Scheduling;
using MOT.Managers;
using MOT.Sql.QrTimeZoneOffset.sql;
using MOT.Storage;

namespace MOT.ViewModel.ResourceStatus
{
    public class ResourceCalendarViewModel : XViewModel
    {
        /// <summary>
        /// Each entry's Code is the enum's integer written as a string, and SetSelectedOccurrency
        /// parses it back. The code from OccurrencyTypeDaily therefore gives OccurrencyType.Daily.
        /// The Text is translated once, when the type is initialized.
        /// </summary>
        public static readonly MLOVEntry OccurrencyTypeOnce = new MLOVEntry
        {
            Code = ((int)OccurrencyType.Once).ToString(),
            Text = MApplication.Translate("ResourceCalendar_OccurrencyTypeOnce", "Once")
        };
        public static readonly MLOVEntry OccurrencyTypeDaily = new MLOVEntry
        {
            Code = ((int)OccurrencyType.Daily).ToString(),
            Text = MApplication.Translate("ResourceCalendar_OccurrencyTypeDaily", "Daily")
        };
        public static readonly MLOVEntry OccurrencyTypeWeekly = new MLOVEntry
        {
            Code = ((int)OccurrencyType.Weekly).ToString(),
            Text = MApplication.Translate("ResourceCalendar_OccurrencyTypeWeekly", "Weekly")
        };

        /// <summary>
        /// The codes of these entries go back through SetSelectedCollision and are sent unchanged
        /// as the request's integer CollisionStrategy.
        /// </summary>
        public static readonly MLOVEntry CollisionTypeNotFail = new MLOVEntry
        {
            Code = ((int)CollisionType.NotFail).ToString(),
            Text = MApplication.Translate("ResourceCalendar_CollisionTypeFail", "Fail")
        };
        public static readonly MLOVEntry CollisionTypeNotCreate = new MLOVEntry
        {
            Code = ((int)CollisionType.NotCreate).ToString(),
            Text = MApplication.Translate("ResourceCalendar_CollisionTypeNotCreate", "Not create")
        };
        public static readonly MLOVEntry CollisionTypeDeleteExisting = new MLOVEntry
        {
            Code = ((int)CollisionType.DeleteExisting).ToString(),
            Text = MApplication.Translate("ResourceCalendar_CollisionTypeDeleteExisting", "Delete Existing")
        };
        public static readonly MLOVEntry CollisionTypeAdaptNew = new MLOVEntry
        {
            Code = ((int)CollisionType.AdaptNew).ToString(),
            Text = MApplication.Translate("ResourceCalendar_CollisionTypeAdaptNew", "Adapt New")
        };
        public static readonly MLOVEntry CollisionTypeAdaptExisting = new MLOVEntry
        {
            Code = ((int)CollisionType.AdaptExisting).ToString(),
            Text = MApplication.Translate("ResourceCalendar_CollisionTypeAdaptExisting", "Adapt Existing")
        };

        private MLOVEntry _selectedType;
        private MSchedulerPartition _selectedPartition;
        private MRegion _selectedRegion;
        private bool _showTimeZones;
        private string _timeZone;
        /// <summary>
        /// OnConfirm sets this field, and both EnsureDatesConsistency and CreateRequest read it.
        /// When it is null or empty, neither of them shifts any date.
        /// </summary>
        protected string TimeZoneOffset;
        private bool _workDayOnly;
        private DateTime? _beginDate;
        private DateTime? _beginTime;
        private DateTime? _endTime;
        private DateTime? _repeatUntilDate;

        public List<MLOVEntry> TypeList { get; set; }
        public MSchedulerPartition SelectedPartition
        {
            get { return _selectedPartition; }
            set { SetProperty(ref _selectedPartition, value, "SelectedPartition"); }
        }
        public List<MSchedulerPartition> PartitionList { get; set; }
        public List<MLOVEntry> OccurrencyList { get; set; }
        public OccurrencyType SelectedOccurrency { get; set; }
        /// <summary>
        /// int.Parse throws on a code that is not a number. Any integer is cast to the enum without
        /// a range check.
        /// </summary>
        public void SetSelectedOccurrency(string code)
        {
            int id = int.Parse(code);
            SelectedOccurrency = (OccurrencyType)id;
        }
        public List<MLOVEntry> CollisionList { get; set; }
        public CollisionType SelectedCollision { get; set; }
        public void SetSelectedCollision(string code)
        {
            int id = int.Parse(code);
            SelectedCollision = (CollisionType)id;
        }

        public List<MLOVEntry> AllTimeZoneLov { get; private set; }
        /// <summary>
        /// The constructor creates this collection empty. AllTimeZoneLov holds the full list of
        /// zones loaded there.
        /// </summary>
        public ObservableRangeCollection<MLOVEntry> TimeZoneLov { get; protected set; }
        public bool ShowTimeZones
        {
            get { return _showTimeZones; }
            set { SetProperty(ref _showTimeZones, value, "ShowTimeZones"); }
        }
        public string TimeZone
        {
            get { return _timeZone; }
            set { SetProperty(ref _timeZone, value, "TimeZone"); }
        }
        public int Every { get; set; }
        public bool WorkDayOnly
        {
            get {return _workDayOnly;} 
            set {SetProperty(ref _workDayOnly, value, "WorkDayOnly");}
        }
        /// <summary>
        /// CreateRequest maps these flags to week days: CheckedThu goes to Tuesday and CheckedThr
        /// goes to Thursday. A weekly calendar passes validation only if at least one flag is set.
        /// </summary>
        public bool CheckedMon { get; set; }
        public bool CheckedThu { get; set; }
        public bool CheckedWed { get; set; }
        public bool CheckedThr { get; set; }
        public bool CheckedFri { get; set; }
        public bool CheckedSat { get; set; }
        public bool CheckedSun { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// If the id is already selected, the method returns at once and keeps the current region.
        /// Otherwise it looks the partition up, and an unknown id sets SelectedPartition to null.
        /// The region is then cleared, so validation asks for a region again.
        /// </summary>
        public virtual void SetSelectedPartitionId(int id)
        {
            if (SelectedPartition.Id == id)
            {
                return;
            }
            SelectedPartition = PartitionList.FirstOrDefault(p => p.Id == id);
            SelectedRegion = null;
        }

        public virtual void SetSelectedRegionId(int id)
        {
            // The search covers only the current partition's Regions, which include the
            // placeholder -1. An unknown id gives null, and validation rejects a null region.
            SelectedRegion = SelectedPartition.Regions.FirstOrDefault(r => r.Id == id);
        }

        public string SelectedType
        {
            // The getter exposes only the code. The setter looks the code up in TypeList and
            // stores null when nothing matches. A null type fails validation with the "type not
            // valid" message, and no change notification is raised.
            get { return _selectedType == null ? null : _selectedType.Code; }
            set
            {
                _selectedType = TypeList.FirstOrDefault(r => r.Code == value);
            }
        }

        /// <summary>
        /// The setter only stores the value and raises no property-change notification, unlike the
        /// date and time properties.
        /// </summary>
        public MRegion SelectedRegion
        {
            get { return _selectedRegion; }
            set { _selectedRegion = value; }
        }

        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set { SetProperty(ref _beginDate, value, "BeginDate"); }
        }
        
        public DateTime? BeginTime
        {
            get { return _beginTime; }
            set { SetProperty(ref _beginTime, value, "BeginTime"); }
        }

        public DateTime? EndTime
        {
            get { return _endTime; }
            set { SetProperty(ref _endTime, value, "EndTime"); }
        }

        public DateTime? RepeatUntilDate
        {
            get { return _repeatUntilDate; }
            set { SetProperty(ref _repeatUntilDate, value, "RepeatUntilDate"); }
        }

        public MMenuCommand ConfirmCommand = new MMenuCommand(MApplication.GuiTranslate("ResourceCalendar_Confirm", "Confirm"));

        public ResourceCalendarViewModel()
        {
            SelectedOccurrency = OccurrencyType.Once;

            // The placeholder partition is inserted before the loop runs, so it also gets its own
            // placeholder region. A partition whose Regions is null gets an empty list first, so
            // every partition ends up with the placeholder at index 0.
            PartitionList = SchedulerPartitionsStorage.Instance.FindAll();
            PartitionList.Insert(0, new MSchedulerPartition { Id = -1, Name = MApplication.Translate("ResourceCalendar_DefaultOptionValue", "Select Entry"), Regions = new List<MRegion>() });
            foreach(MSchedulerPartition p in PartitionList)
            {
                if(p.Regions == null)
                {
                    p.Regions = new List<MRegion>();
                }
                
                p.Regions.Insert(0, new MRegion { Id = -1, Name = MApplication.Translate("ResourceCalendar_DefaultOptionValue", "Select Entry") });
            }

            // Starting on the placeholder means validation rejects Confirm until the user picks a
            // real partition.
            SelectedPartition = PartitionList.FirstOrDefault(p => p.Id == -1);

            BeginDate = DateTime.Now;
            BeginTime = DateTimeUtils.RoundToNextQuarterHour(DateTime.Now);
            // The end time starts 15 minutes after the rounded begin time. For example, a begin
            // time of 10:15 gives an end time of 10:30.
            EndTime = BeginTime.Value.AddMinutes(15);
            RepeatUntilDate = DateTime.Now;

            // The default type chosen below uses First(), which throws if this list comes back
            // empty.
            TypeList = MLApplication.MLInstance.CalendarActivityManager.GetLov("ALL", true);
            OccurrencyList = new List<MLOVEntry>
            {
                OccurrencyTypeOnce,
                OccurrencyTypeDaily,
                OccurrencyTypeWeekly
            };

            CollisionList = new List<MLOVEntry>
            {
                CollisionTypeNotFail,
                CollisionTypeNotCreate,
                CollisionTypeDeleteExisting,
                CollisionTypeAdaptNew,
                CollisionTypeAdaptExisting
            };

            _selectedType = TypeList.First();
            Comment = "";
            Every = 1;
            // CreateRequest can send false instead: it always does for a single calendar, and it
            // does for a weekly calendar that includes Saturday or Sunday.
            WorkDayOnly = true;
            CheckedMon = false;
            CheckedThu = false;
            CheckedWed = false;
            CheckedThr = false;
            CheckedFri = false;
            CheckedSat = false;
            CheckedSun = false;

            // OnConfirm is bound as the command's action, together with the text of a confirmation
            // message.
            ConfirmCommand.Set(MApplication.Translate("ResourceCalendar_ConfirmationMessage", "Confirm creation of calendars?"), null, OnConfirm);
            // The whole time zone list is requested, with count set to int.MaxValue.
            AllTimeZoneLov = MLApplication.MLInstance.LOVManager.GetLov("TIME_ZONE", "TIME_ZONE", new LovParameters(false) { count = int.MaxValue });
            TimeZoneLov = new ObservableRangeCollection<MLOVEntry>();
        }

        /// <summary>
        /// Resets TimeZoneOffset first, so an offset from an earlier confirmation is not reused. It
        /// then starts the event chain and itself returns Canceled.
        /// </summary>
        private EventResult OnConfirm(MEvent ev, EventResult preResult)
        {
            // The offset is worked out only when time zones are shown and a begin date, a begin
            // time and a zone are all set. Otherwise TimeZoneOffset stays empty.
            TimeZoneOffset = null;
            if (ShowTimeZones)
            {
                if (BeginDate.HasValue)
                {
                    if (BeginTime.HasValue && !string.IsNullOrEmpty(TimeZone))
                    {
                        // The prefix test ignores case, but the text is cut from the original
                        // string. For example, "GMT+02:00" gives "+02:00", and a bare "GMT" gives
                        // "+00:00".
                        if (TimeZone.ToUpperInvariant().StartsWith("GMT"))
                        {
                            TimeZoneOffset = TimeZone.Substring(3);
                            if (TimeZoneOffset.IsNullOrEmpty())
                            {
                                TimeZoneOffset = "+00:00";
                            }
                        }
                        // For a named zone, the offset is queried for the chosen begin date and
                        // time, with seconds set to zero and the value converted by
                        // ToOldMotDateTimeServer. If the query finds no row, the offset stays null
                        // and no shift is applied.
                        if (TimeZoneOffset.IsNullOrEmpty())
                        {
                            var datetime = new DateTime(_beginDate.Value.Year, _beginDate.Value.Month, _beginDate.Value.Day, _beginTime.Value.Hour, _beginTime.Value.Minute, 0);
                            DateTimeUtils.ToOldMotDateTimeServer(datetime);
                            QrTimeZoneOffset tz = QrTimeZoneOffset.GetSingleSynchronous<QrTimeZoneOffset>(DateTimeUtils.ToOldMotDateTimeServer(datetime), TimeZone);
                            TimeZoneOffset = tz == null ? null : tz.Offset;
                        }
                    }
                }
            }

            // OnConfirmPost reads the calendar list that OnConfirmBack returns as its result
            // value.
            var realize = new MEventHandler(OnConfirmPre, OnConfirmBack, OnConfirmPost);
            MLApplication.MLInstance.ExecuteEvent(realize);
            return EventResult.Canceled();
        }

        /// <summary>
        /// The checks run in a fixed order. The first one that fails shows a message and returns
        /// false, so only one error appears at a time.
        /// </summary>
        protected virtual bool EnsureDatesConsistency()
        {
            if (!_beginDate.HasValue)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidBeginDate", "Begin date not valid"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            if (!_beginTime.HasValue)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidBeginTime", "Begin time not valid"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            if (!_endTime.HasValue)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidEndTime", "End time not valid"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            // When time zones are shown, a zone is required before any date arithmetic is done.
            if (ShowTimeZones && string.IsNullOrEmpty(TimeZone))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidEndTime", "End time not valid"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            // Both the begin time and the end time are placed on the begin date, with seconds set
            // to zero. Because an end before the begin is rejected below, an interval such as
            // 22:00 to 01:00 cannot pass, while an equal begin and end can.
            var beginDateTime = new DateTime(_beginDate.Value.Year, _beginDate.Value.Month, _beginDate.Value.Day, _beginTime.Value.Hour, _beginTime.Value.Minute, 0);
            var endDateTime = new DateTime(_beginDate.Value.Year, _beginDate.Value.Month, _beginDate.Value.Day, _endTime.Value.Hour, _endTime.Value.Minute, 0);
            if (!string.IsNullOrEmpty(TimeZoneOffset))
            {
                beginDateTime = beginDateTime.SetOffset(TimeZoneOffset);
                endDateTime = endDateTime.SetOffset(TimeZoneOffset);
            }

            // The comparison uses the local DateTime.Now after any offset shift, so both ends must
            // lie in the future.
            if (beginDateTime < DateTime.Now || endDateTime < DateTime.Now)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_IntervalInThePast", "Begin or end datetime is in the past!"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            if (endDateTime < beginDateTime)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidTimeInterval", "The selected time interval is not valid"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            if (_selectedType == null || _selectedType.Code == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidType", "The selected type is not valid"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            // Id -1 is the placeholder added in the constructor.
            if (SelectedPartition.Id == -1)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_NotSelectedPartition", "Work partion mandatory for calendar"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            if (SelectedRegion == null || SelectedRegion.Id == -1)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_NotSelectedRegion", "Work region mandatory for calendar"), EvviRel.AppBase.MessageType.Error);
                return false;
            }

            // A repeating calendar needs an until date strictly later than the begin date. The
            // comparison uses the full DateTime values as stored, so their time-of-day parts
            // count.
            if (SelectedOccurrency != OccurrencyType.Once) // multiple calendar?
            {
                if (_repeatUntilDate == null)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidEndDay", "The selected end date is not valid"), EvviRel.AppBase.MessageType.Error);
                    return false;
                }
                if (_repeatUntilDate <= _beginDate)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidBeginEndDay", "The selected end date is early of the begin date"), EvviRel.AppBase.MessageType.Error);
                    return false;
                }
            }

            // A daily calendar needs an interval of at least 1, which is sent as Days.
            if ((SelectedOccurrency == OccurrencyType.Daily) && (Every < 1))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_UnvalidEvery", "Invalid Every param"), EvviRel.AppBase.MessageType.Error);
                return false;
            }
            if ((SelectedOccurrency == OccurrencyType.Weekly) && (CheckedMon == false && CheckedThu == false && CheckedWed == false && CheckedThr == false && CheckedFri == false && CheckedSat == false && CheckedSun == false))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_checkedDayError", "No checked days. Select almost one day."), EvviRel.AppBase.MessageType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Puts the Confirm command on the screen's menu.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(ConfirmCommand);
        }

        private EventResult OnConfirmPre(MEvent ev)
        {
            // Returns Canceled when validation fails and OK otherwise.
            if (!EnsureDatesConsistency())
            {
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        private EventResult OnConfirmBack(MEvent ev, EventResult param)
        {
            // After the service call, a synchronization of "RESOURCESTATUS" is forced. The
            // returned calendar list becomes this step's result value.
            MResourceCalendarCreationRequest request = CreateRequest();
            List<MCalendarItem> calendars = MLApplication.MLInstance.MonoService.CreateResourceCalendars(request);
            MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(new[] { "RESOURCESTATUS" });
            return EventResult.OK(calendars);
        }

        private void OnConfirmPost(MEvent ev, EventResult param)
        {
            // A list that is null or empty counts as failure and shows the error message.
            List<MCalendarItem> responses = (List<MCalendarItem>)param.ResultValue;
            if (responses != null && responses.Any())
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Result", "Result"), MApplication.Translate("ResourceCalendar_Calendar created", "Calendar created"));
            }
            else
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("ResourceCalendar_CalenderNotCreated", "The calendar was not created!"), EvviRel.AppBase.MessageType.Error);
            }
        }

        /// <summary>
        /// This method relies on validation having passed. BeginDate, BeginTime and EndTime must
        /// hold values, the type code must be numeric and a region must be chosen. Otherwise
        /// .Value, int.Parse or the region access throws.
        /// </summary>
        private MResourceCalendarCreationRequest CreateRequest()
        {
            MResourceCalendarCreationRequest request = new MResourceCalendarCreationRequest();
            request.CalendarActivityId = int.Parse(_selectedType.Code);
            // The begin date passes through RoundToBeginOfDay, and then the begin hour and minute
            // are added. A begin date of the 5th with a begin time of 09:30 therefore gives the
            // 5th at 09:30, with seconds dropped.
            request.StartDate = BeginDate.Value.RoundToBeginOfDay().AddHours(BeginTime.Value.Hour).AddMinutes(BeginTime.Value.Minute);
            request.EndDate = RepeatUntilDate;
            // The same offset that validation used is applied to the start date and, if one is
            // set, to the until date.
            if (!string.IsNullOrEmpty(TimeZoneOffset))
            {
                request.StartDate = request.StartDate.Value.SetOffset(TimeZoneOffset);
                if (RepeatUntilDate.HasValue)
                {
                    request.EndDate = RepeatUntilDate.Value.SetOffset(TimeZoneOffset);
                }
            }

            // The hours and minutes of the times are also sent separately from the dates.
            request.StartHour = BeginTime.Value.Hour;
            request.StartMinute = BeginTime.Value.Minute;
            request.EndHour = EndTime.Value.Hour;
            request.EndMinute = EndTime.Value.Minute;
            request.TimeZone = TimeZone;

            OccurrencyType pattern = SelectedOccurrency;
            // A single calendar is sent as Unique, with EndDate equal to StartDate. WorkDayOnly is
            // cleared through its property, so the screen flag changes as well.
            if (pattern == OccurrencyType.Once) //single calendar (assign Unique to recurrency calss)
            {
                request.EndDate = request.StartDate;
                pattern = OccurrencyType.Unique;
                WorkDayOnly = false;
            }

            request.Pattern = (int)pattern;
            request.SchedulerPartitionId = SelectedPartition.Id;
            request.RegionId = _selectedRegion.Id;
            request.Comments = Comment;
            request.Days = Every;
            request.OnlyWorkingDays = WorkDayOnly;

            // The week-day flags are copied as they are, including for patterns other than weekly.
            request.Monday = CheckedMon;
            request.Tuesday = CheckedThu;
            request.Wednesday = CheckedWed;
            request.Thursday = CheckedThr;
            request.Friday = CheckedFri;
            request.Saturday = CheckedSat;
            request.Sunday = CheckedSun;
            // For a weekly calendar with Saturday or Sunday checked, OnlyWorkingDays is cleared on
            // the request only. The WorkDayOnly property keeps its value.
            if (SelectedOccurrency == OccurrencyType.Weekly)
            {
                if (request.Saturday || request.Sunday)
                {
                    request.OnlyWorkingDays = false;
                }
            }

            // The chosen collision enum is sent as its integer value.
            request.CollisionStrategy = (int)SelectedCollision;
            return request;
        }
    }
}
