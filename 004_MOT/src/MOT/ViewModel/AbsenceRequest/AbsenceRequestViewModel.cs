/*
 * Loads pending and rejected absence requests plus accepted absences, merges runs of long accepted
 * absences, and shows them grouped by month, with a status filter, a reversible sort order and
 * entry points to create, edit and delete requests. Init runs GetAbsenceRequestsBack, which fills
 * CalendarItems, snapshots it into InitialCalendarItems and builds StatusList and FilterTypeList.
 * GetAbsenceRequestsPost then builds GroupedItems. CalendarItems is the working list shared by
 * every path: the status filter, the delete confirmation and the editor callback each change it
 * and then call GenerateGroupedItems. That rebuild also resets the selection and the navigation
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Calendar;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using MOT.Sql.calendar;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.AbsenceRequest
{
    public class AbsenceRequestViewModel : XViewModel
    {
        /// <summary>
        /// Navigation marker that deletion, selection and the editor callback return to through
        /// BackToPreviousMarker.
        /// </summary>
        public const string StackMark = "AbsenceRequest";

        private bool _checkedOrderAsc;
        /// <summary>
        /// Minimum length in hours an accepted absence must have before MergeConsecutiveAcceptedAbs
        /// may join it to the previous entry.
        /// </summary>
        private int _consecutiveHoursToMerge = 8;
        private bool _extendedInformationAllowed;
        /// <summary>
        /// Set only by SetSelectedAbsenceById. Accepted items are held here as a copy built from
        /// the QrAcceptedAbsenceRequest.
        /// </summary>
        protected QrAbsenceRequest SelectedAbsence;

        private ObservableRangeCollection<GroupedCalendarItem> _groupedItems;
        public MMenuCommand NewRequestCommand { get; private set; }

        public List<ICalendarItem> CalendarItems { get; set; }
        public List<ICalendarItem> InitialCalendarItems { get; set; }

        /// <summary>
        /// Every assignment calls ReverseGroups, which flips whatever order is currently shown.
        /// GenerateGroupedItems later reapplies the stored flag after rebuilding in descending
        /// order.
        /// </summary>
        public bool CheckedOrderAsc
        {
            get { return _checkedOrderAsc; }
            set
            {
                _checkedOrderAsc = value;
                ReverseGroups();
            }
        }

        public int ConsecutiveHoursToMerge
        {
            get { return _consecutiveHoursToMerge; }
            set { _consecutiveHoursToMerge = value; }
        }

        public List<MLOVEntry> FilterTypeList { get; set; }

        public CalendarActivityConverter CalendarActivityConverter { get; set; }

        public bool ExtendedInformationAllowed
        {
            get { return _extendedInformationAllowed; }
            set { SetProperty(ref _extendedInformationAllowed, value, "ExtendedInformationAllowed"); }
        }

        public ObservableRangeCollection<GroupedCalendarItem> GroupedItems
        {
            get { return _groupedItems; }
            set { SetProperty(ref _groupedItems, value, "GroupedItems"); }
        }

        /// <summary>
        /// Cache of the general absence list of values, filled on the first GetAbsenceLov call and
        /// reused afterwards.
        /// </summary>
        protected List<BindableBase> GeneralAbsence = new List<BindableBase>();

        public int AbsenceRequestStatusAccepted
        {
            get { return (int) MAbsenceRequestStatus.ACCEPTED; }
        }

        public int AbsenceRequestStatusWaitingApproval
        {
            get { return (int) MAbsenceRequestStatus.WAITING_APPROVAL; }
        }

        public bool ShowTimeZone { get; set; }
        public List<MLOVEntry> StatusList { get; set; }

        protected MLOVEntry _selectedStatus = new MLOVEntry();

        public string SelectedStatusCode
        {
            get { return _selectedStatus != null ? _selectedStatus.Code : null; }
            set { SetSelectedStatusCode(value); }
        }

        /// <summary>
        /// Rebuilds CalendarItems from the unfiltered snapshot on every change, so the filters do
        /// not stack. A non-empty code keeps only items whose Status equals its integer value.
        /// Example: code "2" keeps requests and accepted entries with Status 2; an empty code keeps
        /// everything.
        /// </summary>
        private void SetSelectedStatusCode(string value)
        {
            _selectedStatus = StatusList.FirstOrDefault(r => r.Code == value);
            
            CalendarItems.Clear();
            if (InitialCalendarItems != null)
            {
                CalendarItems.AddRange(InitialCalendarItems);
            }

            if (!value.IsNullOrEmpty())
            {
                // Status codes in StatusList are built with Convert.ToString of the enum values,
                // so they parse back to the same integers.
                int status = Convert.ToInt32(value);
                List<ICalendarItem> matching = new List<ICalendarItem>();
                
                foreach (var item in CalendarItems)
                {
                    if (item is QrAbsenceRequest)
                    {
                        if (((QrAbsenceRequest) item).Status == status)
                        {
                            matching.Add(item);
                        }
                    }
                    else if (item is QrAcceptedAbsenceRequest && ((QrAcceptedAbsenceRequest) item).Status == status)
                    {
                        matching.Add(item);
                    }
                }

                CalendarItems.Clear();
                if (matching != null)
                {
                    CalendarItems.AddRange(matching);
                }
            }

            GenerateGroupedItems();
        }

        public AbsenceRequestViewModel()
        {
            // All lists are created empty here, so filtering and grouping can run before Init has
            // loaded anything.
            NewRequestCommand = new MMenuCommand(
                MApplication.GuiTranslate("AbsenceRequest_NewRequest", "New Request"),
                OnRequestAbsence, null, null);

            CalendarItems = new List<ICalendarItem>();
            InitialCalendarItems = new List<ICalendarItem>();
            GroupedItems = new ObservableRangeCollection<GroupedCalendarItem>();
            FilterTypeList = new List<MLOVEntry>();
            StatusList = new List<MLOVEntry>();
        }

        /// <summary>
        /// Runs the loading work and then GetAbsenceRequestsPost, which builds the grouped view
        /// from the loaded items.
        /// </summary>
        public void Init()
        {
            MLApplication.MLInstance.Platform.ExecuteEvent(
                new MEventHandler(GetAbsenceRequestsBack, GetAbsenceRequestsPost));
        }

        protected virtual void GetAbsenceRequestsPost(MEvent ev, EventResult eventResult)
        {
            GenerateGroupedItems();
        }

        /// <summary>
        /// Replaces CalendarItems with fresh query results, pending and rejected requests first and
        /// then merged accepted absences. Grouping later re-sorts them by date, so this order does
        /// not reach the view.
        /// </summary>
        protected virtual EventResult GetAbsenceRequestsBack(MEvent ev, EventResult eventResult)
        {
            QueryList<QrAbsenceRequest> qrAbsenceRequestList = ExecuteQrAbsenceRequest();
            QueryList<QrAcceptedAbsenceRequest> qrAcceptedAbsenceRequestList = ExecuteQrAcceptedAbsenceRequest();

            CalendarItems.Clear();
            if (qrAbsenceRequestList.Any())
            {
                 CalendarItems.AddRange(qrAbsenceRequestList);
            }
                
            if (qrAcceptedAbsenceRequestList.Any())
            {
                CalendarItems.AddRange(qrAcceptedAbsenceRequestList);
            }

            // Keeps an unfiltered snapshot that the status filter restores from. Items added or
            // removed later through edit or delete are applied to it as well.
            InitialCalendarItems = Cloner.Clone(CalendarItems);
            
            // Puts the default entry first and then the statuses that can be filtered on. OBSOLETE
            // has a label in GetStatusLabel but is not offered here.
            StatusList.Insert(0, new DefaultMLOVEntry());
            StatusList.Add(new MLOVEntry() { Id = (int)MAbsenceRequestStatus.WAITING_APPROVAL, Text = GetStatusLabel((int)MAbsenceRequestStatus.WAITING_APPROVAL), Code = Convert.ToString((int)MAbsenceRequestStatus.WAITING_APPROVAL) });
            StatusList.Add(new MLOVEntry() { Id = (int)MAbsenceRequestStatus.ACCEPTED, Text = GetStatusLabel((int)MAbsenceRequestStatus.ACCEPTED), Code = Convert.ToString((int)MAbsenceRequestStatus.ACCEPTED) });
            StatusList.Add(new MLOVEntry() { Id = (int)MAbsenceRequestStatus.REJECTED, Text = GetStatusLabel((int)MAbsenceRequestStatus.REJECTED), Code = Convert.ToString((int)MAbsenceRequestStatus.REJECTED) });

            FilterTypeList.AddRange(GetAbsenceLov());

            return EventResult.OK(null);
        }

        /// <summary>
        /// Accepted absences are read from two days back to two years ahead, filtered by the extra
        /// where clause. They are then merged in place before being returned.
        /// </summary>
        protected virtual QueryList<QrAcceptedAbsenceRequest> ExecuteQrAcceptedAbsenceRequest()
        {
            List<String> whereClauses = AddWhereClauseForAccepted();
            QueryList<QrAcceptedAbsenceRequest> qrAcceptedAbsenceRequestList = QrAcceptedAbsenceRequest.GetListSynchrounous<QrAcceptedAbsenceRequest>(DateTime.Now.AddDays(-2), DateTime.Now.AddYears(2),
               whereClauses, null, null, null);

            MergeConsecutiveAcceptedAbs(qrAcceptedAbsenceRequestList);
            return qrAcceptedAbsenceRequestList;
        }

        /// <summary>
        /// Queries only REJECTED and WAITING_APPROVAL requests, from two months back to two years
        /// ahead. Accepted entries come from the separate accepted query.
        /// </summary>
        protected virtual QueryList<QrAbsenceRequest> ExecuteQrAbsenceRequest()
        {
            var activeStatuses = new[] {
                (int)MAbsenceRequestStatus.REJECTED,
                (int)MAbsenceRequestStatus.WAITING_APPROVAL
            };

            var language = MLApplication.MLInstance.Preferences.Language;
            var country = MLApplication.MLInstance.Preferences.Country;

            return QrAbsenceRequest.GetListSynchrounous<QrAbsenceRequest>(
                DateTime.Now.AddMonths(-2), DateTime.Now.AddYears(2), activeStatuses);
        }

        /// <summary>
        /// The fragment starts with AND, so it is appended to a condition the query already has.
        /// Overrides can widen or narrow the accepted query here.
        /// </summary>
        protected virtual List<String> AddWhereClauseForAccepted()
        {
            return new List<String>{" AND \"CalendarActivityAbsence\" = 1 "};
        }

        /// <summary>
        /// Joins each accepted absence into the entry before it when all of these hold: it lasts at
        /// least ConsecutiveHoursToMerge hours, it has the same OperationType and ActivityId, the
        /// previous entry is not marked IsLastGroupable == 1, and it ends no later than one day
        /// after the previous end. The list is replaced in place with the result.
        /// </summary>
        protected void MergeConsecutiveAcceptedAbs(QueryList<QrAcceptedAbsenceRequest> acceptedReqList)
        {
            var newList = new QueryList<QrAcceptedAbsenceRequest>();
            if (acceptedReqList == null || !acceptedReqList.Any())
            {
                 return;
            }
            // Merging relies on Begin order; only the immediately preceding result entry is ever
            // considered.
            var orderedList = acceptedReqList.OrderBy(x => x.Begin).ToList();

            QrAcceptedAbsenceRequest previousClone = null;
            QrAcceptedAbsenceRequest item = null;

            for (int i = 0; i < orderedList.Count; i++)
            {
                if (i != 0)
                {
                    // After an item is added, previousClone is null and is reloaded as that new
                    // last entry. After a merge it keeps pointing at the grown entry, so a run of
                    // several absences collapses into one.
                    previousClone = previousClone ?? newList.Last();
                }

                // Items are cloned so merging changes copies, never the objects returned by the
                // query.
                item = Cloner.Clone(orderedList[i]);

                // longestThenTotHours runs before End.Value is read and returns false for a
                // missing End or Begin, so such items are added unmerged. Example with 8 hours: A
                // Mon 08:00–17:00 and B Tue 08:00–17:00 merge, because Tue 17:00 is not later than
                // A.End + 1 day. C Thu 08:00–17:00 starts a new entry.
                if (previousClone == null || !longestThenTotHours(item) || 
                    item.OperationType != previousClone.OperationType ||
                    previousClone.IsLastGroupable == 1 || 
                    item.ActivityId != previousClone.ActivityId || 
                    item.End.Value > previousClone.End.Value.AddDays(1))
                {
                    newList.Add(item);
                    previousClone = null;
                }
                else
                {
                    previousClone.End = item.End;
                    // The merged entry takes the flag of its last part, so an item flagged
                    // IsLastGroupable == 1 ends the run for the items after it.
                    previousClone.IsLastGroupable = item.IsLastGroupable;

                    // Descriptions are joined with CRLF, skipping empty ones and ones equal to the
                    // text already accumulated.
                    if (!item.Description.IsNullOrEmpty() && !item.Description.Equals(previousClone.Description))
                    {
                        if (!previousClone.Description.IsNullOrEmpty())
                        {
                             previousClone.Description += "\r\n";
                        }

                        previousClone.Description += item.Description;
                    }

                }
            }

            acceptedReqList.Clear();
            acceptedReqList.AddRange(newList);
        }

        /// <summary>
        /// True when End − Begin is at least ConsecutiveHoursToMerge hours. With 8: exactly 8:00
        /// gives a zero difference and true; 7:59 gives a negative one and false.
        /// </summary>
        protected bool longestThenTotHours(QrAcceptedAbsenceRequest item)
        {
            if (item.End == null || item.Begin == null)
            {
                return false;
            }
            var diff = (TimeSpan)(item.End - item.Begin) - new TimeSpan(ConsecutiveHoursToMerge, 0, 0);

            return diff.Ticks >= 0;
        }

        /// <summary>
        /// Sets the display fields the view binds to. Pending and rejected requests show the
        /// rejection reason as AbsenceDescription.
        /// </summary>
        private ICalendarItem ExtendQrAbsenceRequest(QrAbsenceRequest ci)
        {
            ci.SetField("StatusLabel", GetStatusLabel(ci.Status));
            ci.SetField("AbsenceDescription", ci.RejectionReason);
            ci.SetField("Comment", ci.Description);
            // Same id as a string. OnEditAbsenceRequest and OnRemoveAbsenceRequest parse such
            // strings with long.Parse and match them against MotId.
            ci.SetField("MotIdStr", ci.MotId.ToString());
            return ci;
        }

        private ICalendarItem ExtendQrAcceptedAbsenceRequest(QrAcceptedAbsenceRequest ci)
        {
            ci.SetField("StatusLabel", GetStatusLabel(ci.Status));
            ci.SetField("AbsenceDescription", null);
            ci.SetField("Comment", ci.Description);
            ci.SetField("MotIdStr", ci.MotId.ToString());
            return ci;
        }

        protected virtual String GetAlternativeTxt(String code)
        {
            return "--";
        }

        /// <summary>
        /// Dispatches on the concrete type; any other ICalendarItem maps to null.
        /// </summary>
        protected ICalendarItem ExtendAbsenceRequest(ICalendarItem ci)
        {
            if (ci is QrAbsenceRequest)
            {
                return ExtendQrAbsenceRequest(ci as QrAbsenceRequest);
            }
            if (ci is QrAcceptedAbsenceRequest)
            {
                return ExtendQrAcceptedAbsenceRequest(ci as QrAcceptedAbsenceRequest);
            }
            return null;
        }

        /// <summary>
        /// Entries in the cache that are not MLOVEntry are skipped. The caller always gets a new
        /// list, so changing it leaves the cache untouched.
        /// </summary>
        protected virtual List<MLOVEntry> GetAbsenceLov()
        {
            if (GeneralAbsence == null || !GeneralAbsence.Any())
            {
                GeneralAbsence = new List<BindableBase>();
                GeneralAbsence.AddRange(GetAbsLov());
            }

            List<MLOVEntry> out1 = new List<MLOVEntry>();
            foreach (var entry in GeneralAbsence)
            {
                var e = entry as MLOVEntry;
                if (e != null)
                {
                    out1.Add(e);
                }
            }

            return out1;
        }

        protected virtual List<MLOVEntry> GetAbsLov()
        {
            return MLApplication.MLInstance.CalendarActivityManager.GetLov("GENERAL_ABSENCE");
        }

        /// <summary>
        /// Sorts newest first before grouping. GroupBy keeps first-appearance order, so months run
        /// newest to oldest and each month's items run newest to oldest. Example: items on 3 Mar,
        /// 20 Feb and 10 Mar give a March group [10 Mar, 3 Mar] and then a February group [20 Feb].
        /// </summary>
        protected virtual void GenerateGroupedItems()
        {
            ExtendedInformationAllowed = AbsencePreferencesVm.GetExtendedInfoPref();
            var grouped = CalendarItems.OrderByDescending(c => c.Begin)
                    .Select(ExtendAbsenceRequest)
                    .GroupBy(c => c.Begin.Value.ToBeginOfMonth())
                    .Select(x => new GroupedCalendarItem { 
                        Date = x.Key,
                        Items = x.ToList()
                    });

            GroupedItems.ReplaceRange(grouped);
            // The groups were just built in descending order, so a single reversal gives ascending
            // order when the flag is set.
            if (_checkedOrderAsc)
            {
                ReverseGroups();
            }

            // Clears the selection after each rebuild and returns navigation to StackMark; -1
            // selects nothing unless some item has MotId -1.
            SetSelectedAbsenceById(-1);
        }

        /// <summary>
        /// Reverses the order of the groups and the item order inside each group in place, so two
        /// calls restore the original order.
        /// </summary>
        protected virtual void ReverseGroups()
        {
            GroupedCalendarItem[] list = new GroupedCalendarItem[GroupedItems.Count];

            for (int i = GroupedItems.Count - 1; i >= 0; i--)
            {
                GroupedCalendarItem item = GroupedItems[i];
                item.Items.Reverse();

                list[GroupedItems.Count - 1 - i] = item;
            }

            GroupedItems.Set(list);

            OnPropertyChanged("GroupedItems");
        }

        /// <summary>
        /// Unknown status values get an empty label.
        /// </summary>
        public static string GetStatusLabel(int status)
        {
            switch (status)
            {
                case (int)MAbsenceRequestStatus.ACCEPTED:
                    return MApplication.Translate("AbsenceRequestCalendarStatusAccepted", "Accepted");
                case (int)MAbsenceRequestStatus.OBSOLETE:
                    return MApplication.Translate("AbsenceRequestCalendarStatusObsolete", "Obsolete");
                case (int)MAbsenceRequestStatus.WAITING_APPROVAL:
                    return MApplication.Translate("AbsenceRequestCalendarStatusPending", "Pending");
                case (int)MAbsenceRequestStatus.REJECTED:
                    return MApplication.Translate("AbsenceRequestCalendarStatusRejected", "Rejected");
                default:
                    return "";
            }
        }

        /// <summary>
        /// The id must be a decimal long, since long.Parse throws otherwise. Unknown ids do
        /// nothing.
        /// </summary>
        public void OnRemoveAbsenceRequest(string idStr)
        {
            var id = long.Parse(idStr);
            SetSelectedAbsenceById(id);
            if (SelectedAbsence == null)
            {
                return;
            }

            MEventHandler eventHandlerPre = new MEventHandler((MEvent eve) => EventResult.Canceled(), null, null);
            // The first delegate sends the removal to the service only for non-accepted requests
            // and returns navigation to StackMark. The second removes the request locally from
            // both lists and regroups.
            MEventHandler eventHandlerPost = new MEventHandler((MEvent @event, EventResult result) =>
            {
                var absenceRequest = SelectedAbsence;
                if (absenceRequest.Status != (int)MAbsenceRequestStatus.ACCEPTED)
                {
                    MLApplication.MLInstance.MonoService.RemoveAbsenceRequest(new RemoveAbsenceHandler(), absenceRequest.Id, Convert.ToInt64(absenceRequest.MotId));
                }
                XApplication.Instance.BackToPreviousMarker(StackMark);

                return EventResult.OK(null);
            }, (MEvent ev, EventResult result) => 
            {
                var items = new List<ICalendarItem>();
                
                // Only QrAbsenceRequest items with the selected MotId are dropped. Accepted
                // entries are QrAcceptedAbsenceRequest objects in CalendarItems, so this filter
                // keeps them.
                foreach (var item in CalendarItems)
                {
                    if (!(item is QrAbsenceRequest) || ((QrAbsenceRequest) item).MotId != SelectedAbsence.MotId)
                    {    
                         items.Add(item);
                    }
                }
                
                CalendarItems.Clear();
                CalendarItems.AddRange(items);
                RemoveInitialItem(SelectedAbsence);
                GenerateGroupedItems();
            });
            MApplication.Instance.ShowConfirmMessage(
                MApplication.Translate("Confirm", "Confirm"),
                MApplication.Translate("NewAbsenceRequest_ConfirmDeletingSelectedAbsenceRequest", "Delete this absence request?"), 
                eventHandlerPost, 
                eventHandlerPre);
        }

        /// <summary>
        /// Opens the request editor on the selected item, passing CalendarItems itself and the
        /// absence types. Requests that are not waiting for approval go through CustomizeVm, which
        /// by default makes them read-only.
        /// </summary>
        public void OnEditAbsenceRequest(string idStr)
        {
            var id = long.Parse(idStr);
            SetSelectedAbsenceById(id);
            if (SelectedAbsence == null)
            {
                return;
            }

            NewAbsenceRequestViewModel nrVm = MLApplication.MLInstance.MLViewModelFactory.CreateNewAbsenceRequestViewModel(
                SelectedAbsence, FilterTypeList, ShowTimeZone, CalendarItems);

            nrVm.OnAbsenceRequestDone = OnAbsenceRequestDone;

            if (SelectedAbsence.Status != (int)MAbsenceRequestStatus.WAITING_APPROVAL)
            {
                CustomizeVm(nrVm);
            }

            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/resource/NewAbsenceRequest.html", nrVm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        protected virtual void CustomizeVm(NewAbsenceRequestViewModel vm)
        {
            vm.IsAbsenceRequestEditable = false;
        }

        /// <summary>
        /// Editor callback for the create, edit and delete paths. It changes CalendarItems under a
        /// lock on the list and mirrors each change into InitialCalendarItems so the status filter
        /// stays consistent.
        /// </summary>
        private void OnAbsenceRequestDone(QrAbsenceRequest qrAbsenceRequest, NewAbsenceRequestViewModel.EditState editState)
        {
            lock (CalendarItems)
            {
                switch (editState)
                {
                    case NewAbsenceRequestViewModel.EditState.New:
                        CalendarItems.Add(qrAbsenceRequest);
                        if (InitialCalendarItems != null) InitialCalendarItems.Add(qrAbsenceRequest);
                        break;
                    case NewAbsenceRequestViewModel.EditState.Deleted:
                        // Removes by reference, so it only acts when the editor hands back the
                        // same object that is in CalendarItems.
                        CalendarItems.Remove(qrAbsenceRequest);
                        RemoveInitialItem(qrAbsenceRequest);
                        break;
                    // Finds the first request with the same MotId; if none is found, rm stays null
                    // and List.Remove(null) just returns false.
                    case NewAbsenceRequestViewModel.EditState.Failed:
                        QrAbsenceRequest rm = null;
                        foreach (var item in CalendarItems)
                        {
                            var itemReq = item as QrAbsenceRequest;
                            if (itemReq != null && itemReq.MotId == qrAbsenceRequest.MotId)
                            {
                                rm = itemReq;
                                break;
                            }
                        }
                        CalendarItems.Remove(rm);
                        RemoveInitialItem(qrAbsenceRequest);
                        break;
                }

                GenerateGroupedItems();
            }

            XApplication.Instance.BackToPreviousMarker(StackMark);
        }

        /// <summary>
        /// Removes every QrAbsenceRequest in the snapshot that shares the request's MotId, not only
        /// the same object.
        /// </summary>
        private void RemoveInitialItem(QrAbsenceRequest request)
        {
            if (InitialCalendarItems != null && request != null)
            {
                InitialCalendarItems.RemoveAll(c => c is QrAbsenceRequest && ((QrAbsenceRequest) c).MotId == request.MotId);
            }
        }

        /// <summary>
        /// Always returns the navigation to StackMark first. An accepted item is wrapped in a new
        /// QrAbsenceRequest with ACCEPTED status, so changes to SelectedAbsence do not reach the
        /// list item. If nothing matches, the selection is cleared.
        /// </summary>
        protected void SetSelectedAbsenceById(long id)
        {
            XApplication.Instance.BackToPreviousMarker(StackMark);
            SelectedAbsence = null;

            foreach (var item in CalendarItems)
            {
                if (item is QrAbsenceRequest)
                {
                    QrAbsenceRequest ridentified = item as QrAbsenceRequest;
                    if (ridentified.MotId != id)
                    {
                        continue;
                    }
                    SelectedAbsence = ridentified;
                    return;
                }

                if (item is QrAcceptedAbsenceRequest)
                {
                    QrAcceptedAbsenceRequest raccepted = item as QrAcceptedAbsenceRequest;
                    if (raccepted.MotId == id)
                    {
                        SelectedAbsence = new QrAbsenceRequest()
                        {
                            AbsenceType = raccepted.AbsenceType,
                            Title = raccepted.Title,
                            Begin = raccepted.Begin,
                            Cid = raccepted.Cid,
                            Color = raccepted.Color,
                            ContinuousInterval = false,
                            Description = raccepted.Description,
                            End = raccepted.End,
                            Id = raccepted.Id,
                            MotId = raccepted.MotId,
                            OperationType = raccepted.OperationType,
                            RejectionReason = "",
                            Status = (int)MAbsenceRequestStatus.ACCEPTED,
                            HomeGeoLoc = raccepted.HomeGeoLoc
                        };
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Opens an empty editor for a new request. The result comes back through
        /// OnAbsenceRequestDone as EditState.New.
        /// </summary>
        private EventResult OnRequestAbsence(MEvent ev)
        {
            XApplication.Instance.BackToLastScreenModel(this);

            NewAbsenceRequestViewModel nrVm = MLApplication.MLInstance.MLViewModelFactory.CreateNewAbsenceRequestViewModel(null, FilterTypeList, ShowTimeZone, CalendarItems);
            nrVm.OnAbsenceRequestDone = OnAbsenceRequestDone;

            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/resource/NewAbsenceRequest.html", nrVm);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);

            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(NewRequestCommand);
        }

        /// <summary>
        /// On failure the removal callback logs the exception and shows its message. Success needs
        /// nothing here, because the confirmation handler updates the lists.
        /// </summary>
        private class RemoveAbsenceHandler : IAsyncResultHandler<MRemoveCalendarResponse>
        {
            public void AsyncResultHandler(MRpcMessage msg, MRemoveCalendarResponse result, Exception exception)
            {
                if (exception != null)
                {
                    Logger.error(exception);
                    MApplication.Instance.ShowMessage(
                        MApplication.Translate("Error", "Error"),
                        exception.Message, MessageType.Error);
                }
            }
        } 
    }
}
