/*
 * Drives the package screens for a task that may be a father with child tasks: it lists the task's
 * locations, keeps one of them selected, and splits the tasks at that location into open and
 * completed rows alongside counters, an SLA end time, info entries and a per-type summary. Update
 * is the central refresh: it detaches handlers from the previous task, reloads locations, derives
 * the selection from the task's actual location, recomputes every derived value, rebuilds rows and
 * then subscribes to status changes of the task, its children and their positions. Changing
 * location goes through SetSelectedLocation, reached from the change-location dialog callback or
 * by name, which persists the change through the task model and then reruns Update. The remaining
 * methods navigate to detail screens bound to this same view model, using
 * STACKMARK_PACKAGE_DETAILS as the back-stack marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using System.Diagnostics.CodeAnalysis;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.WebView;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using System.Collections;
using EvviRel.AppBase.Proxy;

namespace MOT.ViewModel.Task.Package
{
    public class MLLocationsAndPacketDetailsVM : XViewModel
    {
        /// <summary>
        /// Back-stack marker that UpdateActualPosition, OnOpenGeneralPackageDetails and
        /// OnOpenPackageLocationDetails return to before showing another screen.
        /// </summary>
        public static readonly string STACKMARK_PACKAGE_DETAILS = "/task/package/PackageDetails.html";
        /// <summary>
        /// Holds the earliest child deadline computed by SetSlaEndTime; null when there are no
        /// children or none has a deadline.
        /// </summary>
        private DateTime? _SlaEndTime;

        /// <summary>
        /// Filled only by RebuildTaskAtLocation, which splits the rows at the selected location by
        /// their Completed flag into this list and OpenTasksAtLocation.
        /// </summary>
        public ObservableRangeCollection<PackageTaskRowInfo> CompletedTasksAtLocation { get; private set; }
        public ObservableRangeCollection<PackageTaskRowInfo> OpenTasksAtLocation { get; private set; }
        /// <summary>
        /// Replaced only when MTask is a father with children; for any other task it keeps whatever
        /// it held before.
        /// </summary>
        public ObservableRangeCollection<PackageTaskRowInfo> AllTasks { get; private set; }
        /// <summary>
        /// Formatted as matching count over child count, e.g. "2/5"; left unchanged by
        /// CalculateOpenCompletedTasks when the task has no children.
        /// </summary>
        public string CompletedTasksCounter { get; private set; }
        public string OpenTasksCounter { get; private set; }
        public MTask MTask { get; private set; }
        public ObservableRangeCollection<LocationInfo> Locations { get; private set; }
        public ObservableRangeCollection<InfoMotObject> InfoMots { get; private set; }

        public DateTime? SlaEndTime { get => _SlaEndTime; set => SetProperty(ref _SlaEndTime, value); }

        private bool _ChangeLocationEnabled;
        public bool ChangeLocationEnabled
        {
            get => _ChangeLocationEnabled;
            set => SetProperty(ref _ChangeLocationEnabled, value);
        }

        /// <summary>
        /// Starts as a placeholder with Id -1 so that the first HandleActualLocationNullCase fails
        /// its Id &gt; 0 test and falls back to the first location.
        /// </summary>
        private MTaskPosExecution _SelectedLocation;
        public MTaskPosExecution SelectedLocation
        {
            get => _SelectedLocation;
            set
            {
                SetProperty(ref _SelectedLocation, value);
            }
        }

        private string _selectedLocationNameLabel;
        public string SelectedLocationNameLabel
        {
            get => _selectedLocationNameLabel;
            private set => SetProperty(ref _selectedLocationNameLabel, value);
        }

        /// <summary>
        /// Recomputed from MTask on every read and raises no notification itself, so Update and the
        /// location-change paths call OnPropertyChanged for it explicitly.
        /// </summary>
        public string ActualLocation => MTask.GetCumputedActualLocation();

        public string ActualLocationLabel => MTask.GetCumputedActualLocationLabel();
        
        private string _PacketTasksSummary;
        public string PacketTasksSummary
        {
            get => _PacketTasksSummary;
            private set => SetProperty(ref _PacketTasksSummary, value);
        }

        /// <summary>
        /// Parent task-details view model: the screen to return to after a location change, and the
        /// source of IsTaskWork and TaskOverviewType for child task screens.
        /// </summary>
        protected MLTaskDetailsViewModel mlTaskDetVM;

        /// <summary>
        /// Thrown by UpdateActualPosition after it schedules the forced change-location dialog;
        /// Update catches it and skips the rest of its refresh.
        /// </summary>
        public class MissingSelectedLocationException : Exception
        {
            public MissingSelectedLocationException()
            {
            }
        }
        /// <summary>
        /// The collections must exist before Update runs because Update writes into them; MTask is
        /// still null here, so Update skips unsubscribing.
        /// </summary>
        public MLLocationsAndPacketDetailsVM(MTask t, MLTaskDetailsViewModel mlTaskDetVM) {
            this.mlTaskDetVM = mlTaskDetVM;
            _SelectedLocation = new MTaskPosExecution() { Id = -1 };
            CompletedTasksAtLocation = new ObservableRangeCollection<PackageTaskRowInfo>();
            OpenTasksAtLocation = new ObservableRangeCollection<PackageTaskRowInfo>();
            AllTasks = new ObservableRangeCollection<PackageTaskRowInfo>();
            Locations = new ObservableRangeCollection<LocationInfo>();
            InfoMots = new ObservableRangeCollection<InfoMotObject>();

            Update(t);
        }

        /// <summary>
        /// Opens the dialog with its cancel button enabled; UpdateActualPosition uses the protected
        /// overload with false to force a choice.
        /// </summary>
        public void OnChangeLocation()
        {
            OnChangeLocation(true);
        }
        /// <summary>
        /// Override point for restricting which locations the dialog offers; by default all loaded
        /// locations.
        /// </summary>
        protected virtual IEnumerable<LocationInfo> GetChangeLocations()
        {
            return Locations;
        }
        protected virtual void OnChangeLocation(bool allowedCancBtn)
        {
            // The current location name is passed alongside the choices; a null SelectedLocation
            // passes null.
            var dialogViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateChangeLocationDialogViewModel(GetChangeLocations(), SelectedLocation?.LocationName);
            dialogViewModel._miCancel.IsEnabled = allowedCancBtn;
            // Picking an entry runs the full SetSelectedLocation sequence, which ends by
            // navigating back to the parent details screen.
            dialogViewModel.OnCallBackEntrySelected = (LocationInfo li) =>
            {
                SetSelectedLocation(li);
            };

            IXDialogProxy dlg = MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/task/package/ChangeLocationDialogView.html",
                dialogViewModel,
                new EvviRel.AppBase.WebView.WebViewHandler(dialogViewModel));

            var dialog = new XDialog(dlg, dialogViewModel);
            XApplication.Instance.NavigateToDialog(dialog, dialogViewModel);
        }

        /// <summary>
        /// A null li leaves SelectedLocation null, so the call in the try block throws and is only
        /// logged; Update still runs afterwards. After a successful model call the previous
        /// selection is restored and rows rebuilt, then Update derives SelectedLocation again from
        /// the task's actual location.
        /// </summary>
        public virtual void SetSelectedLocation(LocationInfo li)
        {
            // Change location template methods

            // 1. Store previous location
            MTaskPosExecution prevLocation = SelectedLocation;

            // 2. Set selected location
            SelectedLocation = li?.Location;

            // 3. Change task location locally
            RebuildTaskAtLocation();

            try
            {
                // 4. Change task location in DB and send location if necessary
                MLApplication.MLInstance.MOTModel.TaskModel.ChangeTaskLocation(MTask, SelectedLocation.LocationName);

                // 5. Change SelectedLocation back to previous value
                SelectedLocation = prevLocation;

                // 6. Rebuild
                RebuildTaskAtLocation();

            }
            catch (Exception ex)
            {
                EvviRel.AppBase.Log.Logger.error(ex);
            }

            // Reruns the whole refresh so counters, rows and selection reflect the task after
            // ChangeTaskLocation.
            Update(MTask);

            // Deferred to the UI thread so the notification and the return to mlTaskDetVM happen
            // after the current call finishes.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                OnPropertyChanged(nameof(ActualLocation));
                XApplication.Instance.BackToLastScreenModel(mlTaskDetVM);
            });
        }

        /// <summary>
        /// Removes the handler from the task's own positions and then, through UnsubscribeTask,
        /// from the task, its children and their positions.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (MTask.Positions != null)
            {
                foreach (var p in MTask.Positions)
                {
                    p.PropertyChanged -= OnTaskPropertyChanged;
                }
            }

            UnsubscribeTask(MTask);
        }
        /// <summary>
        /// Must mirror the subscriptions added at the end of Update so that a replaced or disposed
        /// task no longer triggers rebuilds on this view model.
        /// </summary>
        private void UnsubscribeTask(MTask task)
        {
            task.PropertyChanged -= OnTaskPropertyChanged;
            if (task.Children != null)
            {
                foreach (MTask t2 in task.Children)
                {
                    t2.PropertyChanged -= OnTaskPropertyChanged;
                    if (t2.Positions != null)
                    {
                        foreach (MTaskPosition p in t2.Positions)
                        {
                            p.PropertyChanged -= OnTaskPropertyChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Derives SelectedLocation from the loaded Locations and the task's actual location, with
        /// fallbacks for a missing or unknown actual location, and can abort Update through
        /// MissingSelectedLocationException.
        /// </summary>
        private void UpdateActualPosition()
        {
            // A child task is only logged; processing continues.
            if (MTask.IsChild)
            {
                EvviRel.AppBase.Log.Logger.warn($"MLLocationsAndPacketDetailsVM.UpdateActualPosition: ChangeLocationEnabled not enable!" +
                    $"TaskId: {MTask.Id} , TaskStatus: {MTask.Status} , IsChild: {MTask.IsChild}");
            }

            // With no locations the selection is left untouched; an open change-location dialog is
            // left by returning to the package details marker, since it has nothing to offer.
            if (Locations.IsNullOrEmpty())
            {
                EvviRel.AppBase.Log.Logger.warn($"MLLocationsAndPacketDetailsVM.UpdateActualPosition: No location!");
                if (MLChangeLocationDialogViewModel.DialogOpen)
                {
                    XApplication.Instance.BackToPreviousMarker(STACKMARK_PACKAGE_DETAILS);
                }

                return;
            }
            // Set selected location
            LocationInfo selectedLocationInfo = null;
            // No actual location: HandleActualLocationNullCase keeps the previous selection by Id
            // or falls back to the first location.
            if (ActualLocation.IsNullOrEmpty())
            {
                HandleActualLocationNullCase(ref selectedLocationInfo);
                SelectedLocation = selectedLocationInfo?.Location;
            }
            else
            {
                // Matching is by exact location name; a name absent from Locations yields a null
                // selection.
                selectedLocationInfo = Locations?.FirstOrDefault(x => x.Location.LocationName == ActualLocation);
                SelectedLocation = selectedLocationInfo?.Location;

                if (SelectedLocation == null)
                {
                    // Recovery runs only when exactly one location exists: with ActualLocation "B"
                    // and Locations holding only "A", "A" is selected and written back to
                    // MTask.ActualPositionLocation.
                    EvviRel.AppBase.Log.Logger.warn($"MLLocationsAndPacketDetailsVM.UpdateActualPosition: ActualLocation <{ActualLocation}> is not present it Locations list! <{Locations?.Count()}>");
                    // Recovery from misssing location (received mtask with actual location and missing locations
                    if (!Locations.IsNullOrEmpty() && Locations.Count == 1)
                    {
                        //set only location
                        SelectedLocation = Locations.First().Location;
                        EvviRel.AppBase.Log.Logger.warn($"MLLocationsAndPacketDetailsVM.UpdateActualPosition: Recove ActualLocation <{ActualLocation}> to < {SelectedLocation?.LocationName}>");
                        MTask.ActualPositionLocation = SelectedLocation?.LocationName;
                    }
                }

            }

            // Dirty fix : force changeActualPosition when task state is changed via MTask.Status
            if ((MTask.Status > TaskStatus.TripStarted.ToInt() && SelectedLocation == null))
            {
                // While the dialog is already open, no second dialog is scheduled.
                if (MLChangeLocationDialogViewModel.DialogOpen)
                {
                    return;
                }
                // Completed-or-later and OnHold tasks are not forced to choose a location.
                if (MTask.Status >= TaskStatus.Completed.ToInt() || MTask.Status == TaskStatus.OnHold.ToInt())
                {
                    return;
                }

                LocationInfo item = Locations.FirstOrDefault();
                SelectedLocation = item?.Location;

                // This reads the value set by the previous Update, because Update recomputes
                // ChangeLocationEnabled only after this method; on the construction call it is
                // still false and no dialog is forced.
                if (ChangeLocationEnabled)
                {
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        OnChangeLocation(false);
                    });
                    // Stops Update here so rows and subscriptions are not built for a location the
                    // user has not chosen yet.
                    throw new MissingSelectedLocationException();
                }
            }
        }


        /// <param name="locationInfo"></param>
        protected virtual void HandleActualLocationNullCase(ref LocationInfo locationInfo)
        {
            // Example: a selection with Id 7 keeps the location whose Id is 7, or null if none has
            // it; the -1 placeholder or a null selection takes the first location.
            locationInfo = SelectedLocation != null && SelectedLocation.Id > 0 ?
                Locations?.FirstOrDefault(x => x.Location.Id == SelectedLocation.Id) :
                Locations?.FirstOrDefault();
        }

        /// <summary>
        /// Replaces the contents of the existing Locations collection rather than assigning a new
        /// one, so bound views keep the same instance.
        /// </summary>
        protected void SetLocations(List<LocationInfo> newLocations)
        {
            Locations.Set(newLocations);
        }
        /// <summary>
        /// Override point for the location source; by default the locations TaskUtils derives from
        /// MTask.
        /// </summary>
        public virtual void LoadLocation()
        {
            SetLocations(TaskUtils.TaskLocations(MTask));
        }
        /// <summary>
        /// Order matters: locations load before UpdateActualPosition uses them, and
        /// ChangeLocationEnabled is computed after the selection step. When the selection step
        /// aborts, MTask is already replaced and its locations loaded, but no handlers are attached
        /// to it in this call.
        /// </summary>
        public void Update(MTask t)
        {
            if (MTask != null)
            {
                UnsubscribeTask(MTask);
            }
            MTask = t;

            LoadLocation();

            // Stopni zpracovani, pokud nenastaveny Locations
            try
            {
                UpdateActualPosition();
            }
            catch (MissingSelectedLocationException)
            {
                return;
            }

            AddInfoMots(t);

            SetSlaEndTime(t);
            CalculateOpenCompletedTasks(t);

            // Enabled only for a non-child task with more than one location and a status no later
            // than InWork.
            ChangeLocationEnabled = IsChangeLocationEnabled();

            #region Tasks at location
            RebuildTaskAtLocation();
            #endregion

            // Handlers of the previous task are removed at the start of Update before these are
            // added; Dispose removes the handlers.
            MTask.PropertyChanged += OnTaskPropertyChanged;

            // Only children and their positions are subscribed here, matching UnsubscribeTask.
            if (MTask.Children != null)
            {
                foreach (MTask t2 in MTask.Children)
                {
                    t2.PropertyChanged += OnTaskPropertyChanged;
                    if (t2.Positions != null)
                    {
                        foreach (MTaskPosition p in t2.Positions)
                        {
                            p.PropertyChanged += OnTaskPropertyChanged;
                        }
                    }
                }
            }

            GeneratePacketTasksSummary();

            // ActualLocation is computed, so views are told explicitly; PacketTasksSummary is
            // notified again although its setter already raises a change.
            OnPropertyChanged(nameof(ActualLocation));
            OnPropertyChanged(nameof(PacketTasksSummary));
        }

        public bool IsChangeLocationEnabled()
        {
            return !MTask.IsChild
                && Locations.Count > 1
                && !(MTask.Status > TaskStatus.InWork.ToInt());
        }
        /// <summary>
        /// Takes each child's SLA end time, or its DeadlineDt when the SLA or its end time is
        /// missing, and keeps the earliest. A null value is skipped once a minimum exists, because
        /// a lifted comparison with null is false; with children valued null, T2, T1 where T1
        /// precedes T2, the result is T1.
        /// </summary>
        private void SetSlaEndTime(MTask t)
        {
            DateTime? minimalStartTime = null;
            if (t.Children != null)
            {
                foreach (var childTask in t.Children)
                {
                    var childTaskDeadlineTime = (childTask.Sla != null && childTask.Sla.EndTime != null) ? childTask.Sla.EndTime : childTask.DeadlineDt;
                    if (minimalStartTime != null)
                    {
                        if (childTaskDeadlineTime < minimalStartTime)
                        {
                            minimalStartTime = childTaskDeadlineTime;
                        }
                    }
                    else
                    {
                        minimalStartTime = childTaskDeadlineTime;
                    }
                }
            }

            SlaEndTime = minimalStartTime;
        }

        /// <summary>
        /// A non-father task with InfoSe gives one entry; otherwise, including a non-father without
        /// InfoSe, one entry is added for each child that has InfoSe.
        /// </summary>
        private void AddInfoMots(MTask t)
        {
            InfoMots.Clear();
            if (!t.IsFather && t.InfoSe != null)
            {
                InfoMots.Add(new InfoMotObject
                {
                    InfoMot = t.InfoSe,
                    TaskId = t.Id,
                });
            }
            else if (t.Children != null && t.Children.Count > 0)
            {
                foreach (var childTask in t.Children)
                {
                    if (childTask.InfoSe != null)
                    {
                        InfoMots.Add(new InfoMotObject
                        {
                            InfoMot = childTask.InfoSe,
                            TaskId = childTask.Id,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Property names are compared case-insensitively; a status or state change rebuilds rows
        /// for the current selection and then reloads Locations.
        /// </summary>
        private void OnTaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToLowerInvariant() == "status" || e.PropertyName.ToLowerInvariant() == "state")
            {
                RebuildTaskAtLocation();
                LoadLocation();
            }
        }

        /// <summary>
        /// Changes local location and sends changes to server
        /// </summary>
        [Obsolete]
        public void OnConfirmChangeLocation()
        {
            // Location not changed
            if (SelectedLocation != null && SelectedLocation.LocationName == ActualLocation)
            {
                return;
            }

            // Local change
            RebuildTaskAtLocation();

            // Sends position to server and change location locally
            MLApplication.MLInstance.MOTModel.TaskModel.ChangeTaskLocation(MTask, SelectedLocation.LocationName);

            // Local change
            Update(MTask);

            OnPropertyChanged(nameof(ActualLocation));

            XApplication.Instance.BackToLastScreenModel(mlTaskDetVM);
        }

        /// <summary>
        /// Set new location from location list selection
        /// Local change, send position to server
        /// </summary>
        /// <param name="locationName"></param>
        public void SetSelectedLocationByName(string locationName)
        {
            // Location not changed
            if (SelectedLocation != null && SelectedLocation.LocationName == locationName)
            {
                return;
            }

            LocationInfo selectedLocationInfo = Locations.FirstOrDefault(x => x.Location.LocationName == locationName);
            SetSelectedLocation(selectedLocationInfo);
        }


        /// <summary>
        /// The warning does not stop the rebuild: with no selection TasksAtLocation receives null
        /// and returns an empty list, so both location lists are cleared.
        /// </summary>
        private void RebuildTaskAtLocation()
        {
            if (Locations.IsNullOrEmpty() || SelectedLocation == null)
            {
                EvviRel.AppBase.Log.Logger.warn($"MLLocationsAndPacketDetailsVM.RebuildTaskAtLocation: Locations isNull: {Locations.IsNullOrEmpty()} , " +
                    $"SelectedLocation isNull {SelectedLocation == null}");
            }

            // A fresh row object is built for each task through the factory's Create, so derived
            // factories can supply derived row types.
            MLPackageTaskRowInfoFactory rowFactory = MLApplication.MLInstance.MLViewModelFactory.CreatePackageTaskRowInfoFactory();
            List<MTask> tasks = TasksAtLocation(SelectedLocation?.LocationName);
            List<PackageTaskRowInfo> completedItems = new();
            List<PackageTaskRowInfo> openItems = new();

            foreach (var t in tasks)
            {
                t.PositionsAtLocation(SelectedLocation?.LocationName);
                // Rows are built relative to the selected location name, and that row's Completed
                // flag decides which list it joins.
                PackageTaskRowInfo item = rowFactory.Create().Build(t, SelectedLocation?.LocationName);

                if (item.Completed)
                {
                    completedItems.Add(item);
                }
                else
                {
                    openItems.Add(item);
                }
            }

            CompletedTasksAtLocation.Set(completedItems);
            OpenTasksAtLocation.Set(openItems);

            #region All tasks (list)
            // AllTasks covers every child regardless of location, each row still built against the
            // selected location name.
            if (MTask.IsFather && MTask.Children != null)
            {
                AllTasks.Set(MTask.Children.Select(x => rowFactory.Create().Build(x, SelectedLocation?.LocationName)));
            }
            #endregion

            GenerateStorageLocationLabel();
            GeneratePacketTasksSummary();

            OnPropertyChanged(nameof(ActualLocationLabel));
        }

        /// <summary>
        /// Street alone is used when it already contains LocNr, e.g. Street "Main 5" with LocNr "5"
        /// gives "Main 5"; Street "Main" gives "Main, 5". A null part concatenates as empty, so a
        /// null LocNr gives "Main, ".
        /// </summary>
        private void GenerateStorageLocationLabel()
        {
            if (SelectedLocation == null)
            {
                SelectedLocationNameLabel = "";
                return;
            }

            string streetLabel = ((SelectedLocation.LocNr != null && SelectedLocation.Street != null)
                && (SelectedLocation.Street.Contains(SelectedLocation.LocNr))) ?
                SelectedLocation.Street :
                SelectedLocation.Street + ", " + SelectedLocation.LocNr;

            string city = SelectedLocation.ZipCode + " " + SelectedLocation.City;

            // Street label and "ZipCode City" are joined by a newline padded with spaces.
            SelectedLocationNameLabel = streetLabel != null ? streetLabel + " \n " + city : city;
        }

        /// <summary>
        /// Counts children that are not PreAssigned and not yet Completed by task type name, one
        /// "count name" line per type; e.g. two open children of type A and one of type B give
        /// lines "2 A" and "1 B". A non-father task keeps the previous summary.
        /// </summary>
        private void GeneratePacketTasksSummary()
        {
            if (MTask.IsFather && MTask.Children != null)
            {
                Dictionary<string, int> packetSummary = new Dictionary<string, int>();
                foreach (MTask t in MTask.Children)
                {
                    int count = 0;
                    if (t.Status != TaskStatus.PreAssigned.ToInt() && t.Status < TaskStatus.Completed.ToInt())
                    {
                        if (!packetSummary.TryGetValue(t.TaskType.Name, out count))
                        {
                            packetSummary.Add(t.TaskType.Name, 1);
                        }
                        else
                        {
                            packetSummary[t.TaskType.Name] = count + 1;
                        }
                    }
                }
                PacketTasksSummary = string.Join("\n", packetSummary.Keys.Select(k => packetSummary[k].ToString() + " " + k));
            }
        }

        /// <summary>
        /// Open and done need not add up to the total: an OnHold child with open positions counts
        /// in neither, so five children may give "2/5" and "2/5".
        /// </summary>
        private void CalculateOpenCompletedTasks(MTask t)
        {
            if (t.Children == null) { return; }

            OpenTasksCounter = GetOpenTaskList(t).ToString() + "/" + t.Children.Count.ToString();
            CompletedTasksCounter = GetDoneTaskList(t).ToString() + "/" + t.Children.Count.ToString();
        }

        /// <summary>
        /// Counts children that are not Completed, OnHold or Canceled and still have at least one
        /// NEW or NONE position.
        /// </summary>
        public int GetOpenTaskList(MTask t)
        {
            int count = 0;

            for (int i = 0; i < t.Children.Count; i++)
            {
                MTask task = t.Children.ElementAt(i);

                if (task.Status != TaskStatus.Completed.ToInt() &&
                    task.Status != TaskStatus.OnHold.ToInt() &&
                    task.Status != TaskStatus.Canceled.ToInt() &&
                    GetAvailablePositionsCount(task) > 0)
                {
                    count += 1;
                }
            }

            return count;
        }

        /// <summary>
        /// Counts children with no NEW or NONE position, whatever their status; a child with null
        /// Positions counts as done.
        /// </summary>
        public int GetDoneTaskList(MTask t)
        {
            int count = 0;

            for (int i = 0; i < t.Children.Count; i++)
            {
                MTask task = t.Children.ElementAt(i);

                if (GetAvailablePositionsCount(task) == 0)
                {
                    count += 1;
                }
            }

            return count;
        }

        /// <summary>
        /// Only NEW and NONE positions count as available; null Positions gives 0.
        /// </summary>
        public int GetAvailablePositionsCount(MTask task)
        {
            if (task.Positions != null)
            {
                return task.Positions.Count(p => (p.State == MTaskPositionStateConstants.NEW
                                        || p.State == MTaskPositionStateConstants.NONE));
            }

            return 0;
        }

        /// <summary>
        /// A null name returns an empty list; a father returns its children at the location, any
        /// other task returns itself if it is at that location.
        /// </summary>
        public List<MTask> TasksAtLocation(string locationName)
        {
            List<MTask> list = new List<MTask>();
            if (locationName == null) { return list; }

            if (MTask.IsFather)
            {
                if (MTask.Children != null)
                {
                    foreach (MTask t in MTask.Children)
                    {
                        if (t.IsAtLocation(locationName))
                        {
                            list.Add(t);
                        }
                    }
                }
            }
            else if (MTask.IsAtLocation(locationName))
            {
                list.Add(MTask);
            }

            return list;
        }

        /// <summary>
        /// Selects the actual location, or null when it is not loaded, without rebuilding rows, and
        /// shows the general details screen bound to this view model after returning to the package
        /// details marker.
        /// </summary>
        public void OnOpenGeneralPackageDetails()
        {
            var li = Locations.FirstOrDefault(x => x.Location.LocationName == ActualLocation);

            SelectedLocation = li == null ? null : li.Location;

            var package_details = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/package/PackageGeneralDetails.html", this);
            XApplication.Instance.BackToPreviousMarker(STACKMARK_PACKAGE_DETAILS);
            XApplication.Instance.NavigateTo(package_details, EvviRel.AppBase.Gui.NavigationType.Back);
        }

        /// <summary>
        /// Rows are rebuilt for the chosen location before navigation so the location screen shows
        /// its tasks; an unknown name leaves no selection and empty lists.
        /// </summary>
        public void OnOpenPackageLocationDetails(string locationName)
        {
            SelectedLocation = Locations.FirstOrDefault(x => x.Location.LocationName == locationName)?.Location;
            RebuildTaskAtLocation();

            var package_details = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/package/PackageLocationDetails.html", this);
            XApplication.Instance.BackToPreviousMarker(STACKMARK_PACKAGE_DETAILS);
            XApplication.Instance.NavigateTo(package_details, EvviRel.AppBase.Gui.NavigationType.Back);
        }

        /// <summary>
        /// Opens a child task's overview; an unknown taskId does nothing. The new view model takes
        /// IsTaskWork and TaskOverviewType from mlTaskDetVM, and the back stack is unwound to
        /// stackmark or, when it is null, to the first screen of mlTaskDetVM.
        /// </summary>
        public void OnOpenPackageTask(int taskId, string stackmark)
        {
            EvviRel.AppBase.Log.Logger.info($"MLLocationsAndPacketDetailsVM.OnOpenPackageTask: taskId: {taskId}");

            MTask task = MTask.Children.FirstOrDefault(x => x.Id == taskId);
            if (task == null)
            {
                return;
            }
            MLTaskDetailsViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(task);
            if (mlTaskDetVM != null && mlTaskDetVM.IsTaskWork)
            {
                viewModel.IsTaskWork = true;
            }
            viewModel.TaskOverviewType = mlTaskDetVM.TaskOverviewType;
            XScreen taskView = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(viewModel);

            if (stackmark != null)
            {
                XApplication.Instance.BackToPreviousMarker(stackmark);
            }
            else
            {
                XApplication.Instance.BackToFirstScreenModel(mlTaskDetVM);
            }

            XApplication.Instance.NavigateTo(taskView, EvviRel.AppBase.Gui.NavigationType.Back);
        }
    }

    /// <summary>
    /// RebuildTaskAtLocation obtains this factory from MLViewModelFactory; overriding Create
    /// changes the row type built for every list.
    /// </summary>
    public class MLPackageTaskRowInfoFactory
    {
        public virtual PackageTaskRowInfo Create()
        {
            return new PackageTaskRowInfo();
        }
    }
}
