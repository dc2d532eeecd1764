/*
 * Lists plannable tasks for one screen. A concrete subclass supplies ExecuteQuery, and this base
 * class turns the chosen sort code and filter text into rows, wraps them in a single
 * TaskListGrouping and publishes that group through ItemsSource. Setting SortingSelected or
 * calling Search starts RebuildData, which queries and regroups inside a platform event handler's
 * background callback and then recomputes IsSearchEnabled. Selecting a task by id first asks the
 * user to confirm. It then looks up that row's THID in ViewListItemSource and loads the full task
 * through the task model, and on success it returns to the list marker and opens the task overview
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Sql;
using MOT.ViewModel.Task;

namespace MOT.ViewModel.TaskList
{
    public abstract class MLPlannableTasksListViewModel : XViewModel
    {
        /// <summary>
        /// UpdateTaskScreen returns to the screen-stack position tagged with this marker before it
        /// opens the detail screen.
        /// </summary>
        public const string Stackmark = "MLPlannableTaskList";

        /// <summary>
        /// Subclasses receive the numeric sort code (10, 20, 30 or 40 from SortingList) and the
        /// current Filter, and return the rows to show; a null or empty result leaves the list
        /// empty.
        /// </summary>
        protected abstract List<BaseClass> ExecuteQuery(int sortValue, string filter);

        #region Properties

        /// <summary>
        /// Each Code is a numeric string that is parsed into SortingSelected.
        /// </summary>
        public List<MLOVEntry> SortingList { get; set; }
        /// <summary>
        /// Flat rows from the last query; SetSelectedTaskById scans them to find a row's THID.
        /// </summary>
        public ObservableRangeCollection<BaseClass> ViewListItemSource { get; protected set; }
        /// <summary>
        /// Grouped form of ViewListItemSource; RebuildData always replaces it with exactly one
        /// group.
        /// </summary>
        public ObservableRangeCollection<TaskListGrouping> ItemsSource { get; protected set; }

        private bool _isSearchEnabled;

        public bool IsSearchEnabled
        {
            get
            {
                return _isSearchEnabled;
            }
            set
            {
                SetProperty(ref _isSearchEnabled, value);
            }
        }

        private int _sortingSelected;
        /// <summary>
        /// RebuildData is called after SetProperty on every assignment, so even setting the same
        /// value runs the query again.
        /// </summary>
        public int SortingSelected
        {
            get
            {
                return _sortingSelected;
            }
            set
            {
                SetProperty(ref _sortingSelected, value);
                RebuildData();
            }
        }

        private string _filter;
        /// <summary>
        /// Changing the filter alone does not run a new query; Search must be called to apply it.
        /// </summary>
        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                SetProperty(ref _filter, value);
            }
        }

        private MTask _currentSelectedTask;
        /// <summary>
        /// The setter skips SetProperty and always raises the change notification through
        /// SetCurrentSelectedTask.
        /// </summary>
        public MTask CurrentSelectedTask
        {
            get
            {
                return _currentSelectedTask;
            }
            set
            {
                SetCurrentSelectedTask(value);
            }
        }

        #endregion

        /// <summary>
        /// Builds the four sort options and then selects code 10, so constructing the view model
        /// already starts a first rebuild through the subclass's ExecuteQuery.
        /// </summary>
        protected MLPlannableTasksListViewModel()
        {
            SortingList = new List<MLOVEntry>();
            // Inserting at 0, 1, 2 and 3 in turn keeps the display order Standard, Id desc, Id
            // asc, Location.
            SortingList.Insert(0, new MLOVEntry
            {
                Code = "10",
                Text = MApplication.Translate("HlgTaskList_OrderBy_Standard", "Standard")
            });

            SortingList.Insert(1, new MLOVEntry
            {
                Code = "20",
                Text = MApplication.Translate("HlgTaskList_OrderBy_IdDesc", "Id desc")
            });

            SortingList.Insert(2, new MLOVEntry
            {
                Code = "30",
                Text = MApplication.Translate("HlgTaskList_OrderBy_IdAsc", "Id asc")
            });

            SortingList.Insert(3, new MLOVEntry
            {
                Code = "40",
                Text = MApplication.Translate("HlgTaskList_Order_LocName", "Location")
            });

            ItemsSource = new ObservableRangeCollection<TaskListGrouping>();

            ViewListItemSource = new ObservableRangeCollection<BaseClass>();
            // Here SortingSelected is still 0 and ItemsSource is empty, so this gives false until
            // a rebuild has run.
            IsSearchEnabled = CheckIfSearchIsEnabled();

            var searchableSortList = SortingList.FirstOrDefault(it => it.Code == "10");

            if (searchableSortList != null && !searchableSortList.Code.IsNullOrEmpty())
            {
                // int.Parse("10") gives 10, and the assignment goes through the setter, which runs
                // RebuildData.
                SortingSelected = int.Parse(searchableSortList.Code);
            }
        }

        /// <summary>
        /// Runs the query again with the current SortingSelected and Filter.
        /// </summary>
        public void Search()
        {
               RebuildData();
        }

        /// <summary>
        /// Search is always enabled once a sort code above zero is selected; with no sort chosen it
        /// is enabled only if some group holds at least one task.
        /// </summary>
        private bool CheckIfSearchIsEnabled()
        {
            if (SortingSelected <= 0)
            {
                return ItemsSource != null && ItemsSource.Count > 0 && 
                    ItemsSource.Any(group => group.Tasks != null &&  group.Tasks.Count > 0);
            }
            else { return true; }
        }

        /// <summary>
        /// Drops the row list reference after the base class has disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            ViewListItemSource = null;
        }

        /// <summary>
        /// Clears the rows, queries only when a sort code is set, and then rebuilds the grouping
        /// and the search state, all inside the event's background callback.
        /// </summary>
        protected virtual void RebuildData()
        {
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler
            {
                OnEventBackground = (ev, param) =>
                {
                    ViewListItemSource.Clear();

                    // With SortingSelected at 0 no query runs and the list stays empty.
                    if (SortingSelected > 0)
                    {
                        var allRows = ExecuteQuery(SortingSelected, Filter);

                        if (allRows != null && allRows.Any())
                        {
                            ViewListItemSource.AddRange(allRows);
                        }
                    }

                    var _groups = new List<TaskListGrouping>();

                    // A single catch-all group keyed at tick 0; KeyString treats zero ticks as no
                    // date, so this group's header text is empty.
                    _groups.Add(new TaskListGrouping(new DateTime(0)));
                    _groups[0].Tasks.AddRange(ViewListItemSource);

                    // Set replaces the whole group collection instead of adding to it.
                    ItemsSource.Set(_groups);
                    // Recomputed after ItemsSource is filled, so the check sees the new groups.
                    IsSearchEnabled = CheckIfSearchIsEnabled();
                    return EventResult.OK(null);
                }
            });
        }

        private void SetCurrentSelectedTask(MTask t)
        {
            _currentSelectedTask = t;
            OnPropertyChanged("CurrentSelectedTask");
        }

        /// <summary>
        /// Sets the current selected task based on its Id
        /// </summary>
        /// <param name="taskId"></param>
        public void SetSelectedTaskById(int taskId)
        {
            // Walks the rows until it reaches the one whose ID equals taskId, keeping that row's
            // THID as the partition name, then loads the full task for that id and partition. If
            // no row matches, partitionName ends as the THID of the last row read, and a row whose
            // ID or THID cannot be read stops the scan early.
            MEventHandler onOkEvent = new MEventHandler
            {
                OnEventBackground = (ev, result) =>
                {

                    string partitionName = null;
                    int id = -1;
                    foreach (var row in ViewListItemSource)
                    {
                        try
                        {
                            id = int.Parse(row.GetField("ID").ToString());
                        }
                        catch
                        {
                            break;
                        }

                        try
                        {
                            partitionName = row.GetField("THID")?.ToString();
                        }
                        catch
                        {
                            break;
                        }

                        if (taskId == id)
                        {
                            break;
                        }
                    }
                    return EventResult.OK(MLApplication.MLInstance.MOTModel.TaskModel.RetrieveCompleteTask(taskId, partitionName, false, false));
                },
                OnEventPost = (ev, result) =>
                {
                    // A null or non-MTask result is logged and shown to the user as task not
                    // found.
                    MTask task = result.ResultValue as MTask;
                    if (task != null)
                    {
                        TaskListSelectionChanged(task);
                    }
                    else
                    {
                        Logger.error("-- SetSelectedTaskById -- Task #{0} not found calling MonoService.Instance.GetTask", taskId);
                        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLPlannableTasksListViewModel_ErrorTaskNotFound", "Unable to find task '{0}'. Try to synch.", taskId), MessageType.Error);
                    }
                }
            };

            // Cancelling the confirmation only returns a canceled result, and nothing is loaded.
            MEventHandler onCancelEvent = new MEventHandler(@event => EventResult.Canceled());

            // The lookup and the download run only after the user confirms.
            MApplication.Instance.ShowConfirmMessage(
                MApplication.Translate("Confirm", "Confirm"),
                MApplication.Translate("MLPlannableTasksListViewModel_Confirm_Download_Task", "Do you want receive selected task?"), onOkEvent, onCancelEvent);
        }

        /// <summary>
        /// Stores the task, which raises its change notification, and then opens its overview
        /// screen.
        /// </summary>
        public void TaskListSelectionChanged(MTask selectedMTask)
        {
            CurrentSelectedTask = selectedMTask;
            UpdateTaskScreen();
        }

        /// <summary>
        /// Builds a detail view model for CurrentSelectedTask marked as Plannable and navigates to
        /// its overview view.
        /// </summary>
        protected void UpdateTaskScreen()
        {
            // back to list of Tasks
            XApplication.Instance.BackToPreviousMarker(Stackmark, false, null, true);

            MLTaskDetailsViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(CurrentSelectedTask);
            vm.TaskOverviewType = TaskOverviewType.Plannable;

            XScreen ms = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(vm);

            XApplication.Instance.NavigateTo(ms, NavigationType.Back);
        }

        /// <summary>
        /// Adds no menu entries to the screen.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            
        }

        #region TaskListGrouping

        /// <summary>
        /// Header-plus-rows bucket used by ItemsSource, where Key is the date shown in the header.
        /// </summary>
        public class TaskListGrouping
        {
            /// <summary>
            /// Task planned date
            /// </summary>
            public DateTime? Key { get; private set; }

            /// <summary>
            /// Date string formated using user's culture info
            /// </summary>
            public String KeyString
            {
                get
                {
                    // The culture name is Language + "-" + Country, so "de" and "CH" give "de-CH",
                    // and "D" is the long date pattern; a null key or one at tick 0 gives an empty
                    // string.
                    return Key.HasValue && Key.Value.Ticks != 0 ? Key.Value.ToString("D", new CultureInfo(MLApplication.MLInstance.Preferences.Language + "-" + MLApplication.MLInstance.Preferences.Country)) : "";
                }
            }

            /// <summary>
            /// Date string formated using user's culture info
            /// </summary>
            public String KeyStringValue
            {
                // PartitionName and Region are appended, each after a space, when they are set: a
                // date with PartitionName "P1" and Region "North" gives "<long date> P1 North".
                // Without a date the whole value is empty, whatever the other two hold.
                get
                {
                    String keyString = KeyString;

                    if (String.IsNullOrEmpty(keyString))
                    {
                        return "";
                    }

                    if (!String.IsNullOrEmpty(PartitionName))
                    {
                        keyString = $"{keyString} {PartitionName}";
                    }

                    if (!String.IsNullOrEmpty(Region))
                    {
                        keyString = $"{keyString} {Region}";
                    }

                    return keyString;
                }
            }

            /// <summary>
            /// Task list associated with planned date
            /// </summary>
            public List<BaseClass> Tasks { get; private set; }

            /// <summary>
            /// Additional column, for UI purposes
            /// </summary>
            public string PartitionName { get; set; }

            /// <summary>
            /// Additional column, for UI purposes
            /// </summary>
            public string Region { get; set; }

            public TaskListGrouping(DateTime? key)
            {
                Key = key;
                // Tasks starts as an empty list that callers fill with AddRange.
                Tasks = new List<BaseClass>();
            }
        }

        #endregion

    }
}
