/*
 * Task list view model with three views chosen by ShowTodayListFlag. With "T" it shows today's
 * groups from the base item source, and with "F" it shows the other days' groups. Any other value
 * ("R") loads a paged, filterable list of future tasks in the region from the server. The server
 * results are grouped by plan date in GroupingList, then pushed into CurrentItems and the base
 * item source. The increment, decrement and filter commands move CurrentPageNr and repeat that
 * fetch. Menu commands fetch PDF versions of today's list or the future lists and open them
 * through the platform file service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using ch.evvirel.mlogistics.core;
using MOT;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Query;
using MOT.Query.Types;
using MOT.Sql;
using MOT.ViewModel;
using MOT.ViewModel.TaskList;
using MOT.ViewModel.Task;
using MOT.Storage;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.ViewModel.TaskList;
using EvveTra.Sql.SE;
using LordaTia.ViewModel.Task;

namespace LordaTia.ViewModel.TaskList
{
    public class LordaTiaTaskListViewModel : EvveTraTaskListViewModel
    {
        /// <summary>
        /// Fetches today's list PDF; its pre handler is set in the constructor.
        /// </summary>
        private readonly MMenuCommand getTodayListPDFDocument = new MMenuCommand(
            MApplication.GuiTranslate("GetTodayPDF", "Get Today PDF"), null
        );
        /// <summary>
        /// Its handler calls the region variant of the PDF retrieval.
        /// </summary>
        private readonly MMenuCommand getFutureListPDFDocument = new MMenuCommand(
            MApplication.GuiTranslate("GetFuturePDF", "Get Future PDF"), null
        );
        /// <summary>
        /// Its handler calls the plain PDF retrieval with OnlyForResource set.
        /// </summary>
        private readonly MMenuCommand getFutureListForResourcePDFDocument = new MMenuCommand(
            MApplication.GuiTranslate("GetFuturePDFForResource", "Get Future PDF for Resource"), null
        );

        // Pagination fields
        private int _currentPageNr = 1;
        /// <summary>
        /// Rows per page for the server query. It comes from the PAGESIZE_FUTURETASKLIST parameter,
        /// or 10 when the parameter is missing or not an integer.
        /// </summary>
        private int _pageSizeParam;
        /// <summary>
        /// Set from the server's row count. It stays 0 until the first result arrives, so
        /// IncrementPageNr does nothing before then.
        /// </summary>
        private int _pageCount;
        /// <summary>
        /// "T" means today, "F" means the other days from local data, and any other value means the
        /// server-side paged region list.
        /// </summary>
        private string _showTodayListFlag;

        // Filter field
        private string _searchFilter;

        public LordaTiaTaskListViewModel(MLTaskListType taskListType) : base(taskListType)
        {
            // SE Only
            getTodayListPDFDocument.OnEvent.OnEventPre = OnGetPDFPre;
            getFutureListPDFDocument.OnEvent.OnEventPre = OnGetFuturePDFPre;
            getFutureListForResourcePDFDocument.OnEvent.OnEventPre = OnGetFuturePDFForResourcePre;

            // This assignment already runs the setter, so RebuildData and the postponed navigation
            // back to "MLTaskList" happen during construction.
            ShowTodayListFlag = "T";

            // Closed lists, or a CLOSED_TASK_LIST_DAYS parameter of "0", show only today.
            ShowOnlyToday = taskListType == MLTaskListType.Closed || "0".Equals(ParametersStorage.Instance.Get("CLOSED_TASK_LIST_DAYS"));
            ShowFuture = MLUserGrants.hasGrant("MonoMOT.SHOW_FUTURE_TASK_LIST");

            // Setting pagination commands
            if (!int.TryParse(ParametersStorage.Instance.Get("MonoMOT", "PAGESIZE_FUTURETASKLIST"), out _pageSizeParam))
            {
                _pageSizeParam = 10;
            }
            IncrementPageCommand = new RelayCommand(IncrementPageNr);
            DecrementPageCommand = new RelayCommand(DecrementPageNr);
            ApplyFilterCommand = new RelayCommand(ApplyFilter);
        }

        public int CurrentPageNr
        {
            get => _currentPageNr;
            set => SetProperty(ref _currentPageNr, value);
        }

        public int PageCount
        {
            get => _pageCount;
            set => SetProperty(ref _pageCount, value);
        }

        public string ShowTodayListFlag
        {
            get => _showTodayListFlag;
            set
            {
                SetProperty(ref _showTodayListFlag, value);
                // "T" and "F" only re-filter data already loaded. Any other value starts a new
                // server fetch for the current page.
                if ("T".Equals(value) || "F".Equals(value))
                {
                    RebuildData();
                }
                else
                {
                    OnOpenFutureListRegion();
                }
                
                // Navigation is queued on the UI thread rather than run inline, so it happens
                // after this setter returns.
                MLApplication.MLInstance.PostponeExecuteInUI(() => XApplication.Instance.BackToPreviousMarker("MLTaskList"));
                // Raised for both branches because both may change CurrentItems; in the server
                // branch the fetched data raises it again later.
                OnPropertyChanged("CurrentItems");
            }
        }

        public bool ShowOnlyToday { get; private set; }

        public bool ShowFuture { get; private set; }

        public IEnumerable<TaskListGrouping> CurrentItems { get; private set; }

        public RelayCommand IncrementPageCommand { get; private set; }

        public RelayCommand DecrementPageCommand { get; private set; }

        public RelayCommand ApplyFilterCommand { get; private set; }

        public string SearchFilter
        {
            get => _searchFilter;
            set => SetProperty(ref _searchFilter, value);
        }

        private void IncrementPageNr(object userData)
        {
            // Only moves forward while there is a later page. With PageCount 3, page 3 stays at 3.
            if (CurrentPageNr < PageCount)
            {
                CurrentPageNr++;
                OnPropertyChanged("CurrentPageNr");

                // Effettua una chiamata al server per recuperare la nuova pagina
                OnOpenFutureListRegion();
            }
        }

        private void DecrementPageNr(object userData)
        {
            // Never goes below page 1.
            if (CurrentPageNr > 1)
            {
                CurrentPageNr--;
                OnPropertyChanged("CurrentPageNr");

                // Effettua una chiamata al server per recuperare la nuova pagina
                OnOpenFutureListRegion();
            }
        }

        private void ApplyFilter(object userData)
        {

            // Resets the page so that a new filter starts from its first record, not from a page
            // number that may exceed the new PageCount.
            CurrentPageNr = 1;
            OnOpenFutureListRegion();
        }

        protected override TaskInfoConverter CreateDefaultTaskInfoConverter()
        {
            // Supplies the EvveTra converter for the base class's task info conversion.
            return new EvveTraTaskInfoConverter();
        }

        public override void RebuildData()
        {
            base.RebuildData();
            
            // Closed lists skip the today/other-day split and show the whole item source.
            if (TaskListType == MLTaskListType.Closed)
            {
                CurrentItems = ItemsSource;
                return;
            }
    
            // In "R" mode CurrentItems is left as set by the last server result, because the base
            // rebuild does not touch it.
            if (!"R".Equals(ShowTodayListFlag))
            {
                // Each group's key is cast to DateTime? and read with .Value, so every group key
                // here must be a non-null date. "T" keeps only today's group; "F" keeps every
                // other date.
                CurrentItems = ItemsSource.Where(i => "T".Equals(ShowTodayListFlag)
                    ? ((DateTime?)i.Key).Value.Date == DateTime.Today
                    : ((DateTime?)i.Key).Value.Date != DateTime.Today);
            }
        }

        private void OnOpenFutureListRegion()
        {
            // NumDays -1 with a start of tomorrow's midnight asks for everything from tomorrow on.
            // A "*" in the filter becomes the SQL wildcard "%", so "Ro*" is sent as "Ro%".
            MTaskListDocRequest request = new MTaskListDocRequest
            {
                NumDays = -1,
                StartDate = DateTimeUtils.RoundToBeginOfDay(DateTime.Now).AddDays(1),
                SearchFilter = _searchFilter?.Replace("*", "%")
            };

            // The query is started from the background queue, off the UI thread.
            MApplication.Instance.PostponeExecuteBack(() => RetrieveTaskListForResourceInRegion(request));
        }

        private ObservableRangeCollection<TaskListGrouping> GroupingList(List<QrRetrieveTaskListForResourceInRegion> taskList)
        {
            // One group per plan date. Rows arrive unordered by date, so the dictionary gathers
            // them before sorting.
            Dictionary<DateTime?, TaskListGrouping> dic = new Dictionary<DateTime?, TaskListGrouping>();

            foreach (var taskItem in taskList)
            {
                TaskListGrouping gItem = null;

                DateTime? currentDate = taskItem.PlanDt.Date;

                if (currentDate == null)
                {
                    currentDate = new DateTime(0);
                }

                // The first row seen for a date creates the group and sets its partition and
                // region names; later rows of that date only add tasks.
                if (!dic.TryGetValue(currentDate, out gItem))
                {
                    gItem = new TaskListGrouping(currentDate, GroupingBy.Date);
                    gItem.PartitionName = taskItem.SchedPartitionName;
                    gItem.Region = taskItem.RegionName;

                    dic.Add(currentDate, gItem);
                }

                // The rest of the loop turns the flat query row into nested task objects:
                // location, contact, execution location and schedule.
                MLocation loc1 = new MLocation
                {
                    Latitude = taskItem.GeoLatitude,
                    Longitude = taskItem.GeoLongitude
                };

                MContactInformation ci = new MContactInformation
                {
                    FirstName = taskItem.FirstName,
                    LastName = taskItem.LastName,
                    Street = taskItem.Street,
                    HouseNr = taskItem.HouseNr,
                    AdditionalLine = taskItem.AdditionalLine,
                    City = taskItem.City,
                    Zipcode = taskItem.Zipcode,
                    Phone = taskItem.Phone,
                    Phone2 = taskItem.Phone2
                };

                MExecutionLocation eloc = new MExecutionLocation
                {
                    Description = taskItem.Description,
                    LocationName = taskItem.LocationName,
                    Location = loc1,
                    CustomerInformation = ci
                };

                // Define the task's schedule parameters
                MScheduleInfo sch = new MScheduleInfo()
                {
                    ScheduledInterval = new MTimeInterval()
                    {
                        StartTime = taskItem.PlanDt,
                        EndTime = taskItem.DeadlineDt
                    }
                };

                // Builds the SE task type with an empty FieldMap and a fresh MTaskType; the row's
                // plan and deadline dates fill both the task and its schedule interval.
                MWCTaskSe mt = new MWCTaskSe
                {
                    Id = taskItem.Id,
                    Hid = taskItem.THID,
                    TaskType = new MTaskType(),
                    ExternalId2 = taskItem.ExternalId2,
                    ApplianceCommercialCode = taskItem.ApplianceCommercialCod,
                    ApplianceModelNumber = taskItem.ApplianceModelNumber,
                    ApplianceProductFamily = taskItem.ApplianceProductFamily,
                    ApplianceBrand = taskItem.ApplianceBrand,
                    JobNotes = taskItem.JobNotes,
                    RequiredMatInMinimalInfo = taskItem.RequiredMatInMinimalInfo,
                    PlanDt = taskItem.PlanDt,
                    DeadlineDt = taskItem.DeadlineDt,
                    CallTime = taskItem.CallDt,
                    Duration = taskItem.Duration,
                    InfoSe = taskItem.InfoSe,
                    ExecutionLocation = eloc,
                    FieldMap = new Dictionary<string, object>(),
                    ScheduleInfo = sch
                };

                gItem.Tasks.Add(mt);
            }

            // sort unscheduled tasks to the date = 0000 (must be first in list)
            List<TaskListGrouping> tlgList = dic.Values.ToList();
            // Groups are ordered with the base class's date sorter.
            var tlgComparer = ChooseSorter(GroupingBy.Date);
            tlgList.Sort(tlgComparer);

            foreach (TaskListGrouping item in tlgList)
            {
                TaskComparer tc = null;

                // For working countries DE, AT and CH, tasks within a day are ordered by zip and
                // city; elsewhere the default TaskComparer applies.
                if (new List<string> { "DE", "AT", "CH" }
                    .Contains(MLApplication.MLInstance.Preferences.WorkingCountry))
                {
                    tc = new EvveTraFutureListTaskComparer();
                }
                else
                {
                    tc = new TaskComparer();
                }

                item.Tasks.Sort(tc);
            }

            // The sorted groups are copied into a new observable collection for binding.
            ObservableRangeCollection<TaskListGrouping> resultList = new ObservableRangeCollection<TaskListGrouping>();
            resultList.Set(tlgList);

            return resultList;
        }

        /// <summary>
        /// Finds the task by id in the list the current mode shows. It returns null if no task with
        /// that id is found.
        /// </summary>
        protected override MTask GetTaskFromSource(int taskId)
        {
            // Retrieve tasks from source
            MTask ct = null;

            // Today and other-day modes search the flat base list, which holds every loaded task.
            if ("T".Equals(ShowTodayListFlag) || "F".Equals(ShowTodayListFlag))
            {
                // SE extensions ShowOnlyToday list
                ct = ViewListItemSource.FirstOrDefault(t => t.Id == taskId);
            }
            else
            {
                // MOT's default behavior
                foreach (var tgCur in CurrentItems)
                {
                    // The region list is only available grouped, so each group is searched in turn
                    // and the search stops at the first match.
                    ct = tgCur.Tasks.FirstOrDefault(t => t.Id == taskId);
                    if (ct != null)
                    {
                        break;
                    }
                }
            }

            return ct;
        }
        
        private EventResult OnGetFuturePDFForResourcePre(MEvent ev)
        {
            // Future list for this resource only: from tomorrow, open-ended.
            MTaskListDocRequest request = new MTaskListDocRequest
            {
                NumDays = -1,
                StartDate = DateTimeUtils.RoundToBeginOfDay(DateTime.Now).AddDays(1),
                OnlyForResource = true
            };

            RetrieveTaskListPDF(request);
            // All the work of this command happens in the pre phase. The retrieval keeps running
            // asynchronously after the Canceled result is returned.
            return EventResult.Canceled();
        }
        
        private EventResult OnGetFuturePDFPre(MEvent ev)
        {
            // Future list from tomorrow, sent to the region PDF service.
            MTaskListDocRequest request = new MTaskListDocRequest
            {
                NumDays = -1,
                StartDate = DateTimeUtils.RoundToBeginOfDay(DateTime.Now).AddDays(1)
            };

            RetrieveTaskListPDFForResourceInRegion(request);
            return EventResult.Canceled();
        }
        
        private EventResult OnGetPDFPre(MEvent ev)
        {
            // Today's list only: NumDays 1 from today's midnight.
            MTaskListDocRequest request = new MTaskListDocRequest
            {
                NumDays = 1,
                StartDate = DateTimeUtils.RoundToBeginOfDay(DateTime.Now)
            };

            RetrieveTaskListPDF(request);
            return EventResult.Canceled();
        }
        
        private async void RetrieveTaskListPDFForResourceInRegion(MTaskListDocRequest request)
        {
            // The activity screen supplies the cancellation token handed to the service call.
            CancellationToken? ct = MApplication.Instance.Platform.ShowActivityScreen();
            MTaskListDocResponse response = null;
            try
            {
                // The blocking service call runs on a thread-pool thread; the await then resumes
                // here.
                response = await System.Threading.Tasks.Task.Run(() =>
                {
                    var res = MonoServiceEvveTra.EvveTraInstance.RetrieveSERegionTaskList(ct, request);
                    return res;
                });
            }
            catch (Exception e)
            {
                // On failure the error is only logged; response stays null and the user gets no
                // message.
                Logger.error(e);
            }
            finally
            {
                // The activity screen is hidden whether the call succeeded or failed.
                MApplication.Instance.Platform.HideActivityScreen();
            }

            if (response != null)
            {
                // A zero Size means the requested list was empty. The user gets an info message
                // instead of an empty file.
                if (response.Size > 0)
                {
                    // The body is written to a temp file named from the response's filename and
                    // extension, then opened by the platform.
                    string tempFilename = MApplication.Instance.Platform.FileSystemService.buildtempFilename(
                        -1, -1, -1, response.Filename,
                        response.FileExtension);

                    MApplication.Instance.Platform.FileSystemService.OpenFile(tempFilename, response.Body);
                }
                else
                {
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                        MApplication.Translate("LordaTiaTaskListViewModel_TaskListPDF_Empty",
                            "The PDF is not avaliable because the list required is empty."),
                        MessageType.Info);
                }
            }
        }
        
        /// <summary>
        /// Same flow as the region variant, but it calls RetrieveSETaskList. The request's
        /// OnlyForResource flag decides the scope.
        /// </summary>
        private async void RetrieveTaskListPDF(MTaskListDocRequest request)
        {
            CancellationToken? ct = MApplication.Instance.Platform.ShowActivityScreen();
            MTaskListDocResponse response = null;
            try
            {
                response = await System.Threading.Tasks.Task.Run(() =>
                {
                    var res = MonoServiceEvveTra.EvveTraInstance.RetrieveSETaskList(ct, request);
                    return res;
                });
            }
            catch (Exception e)
            {
                Logger.error(e);
            }
            finally
            {
                MApplication.Instance.Platform.HideActivityScreen();
            }

            if (response != null)
            {
                if (response.Size > 0)
                {
                    string tempFilename = MApplication.Instance.Platform.FileSystemService.buildtempFilename(
                        -1, -1, -1, response.Filename,
                        response.FileExtension);

                    MApplication.Instance.Platform.FileSystemService.OpenFile(tempFilename, response.Body);
                }
                else
                {
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                        MApplication.Translate("LordaTiaTaskListViewModel_TaskListPDF_Empty",
                            "The PDF is not avaliable because the list required is empty."),
                        MessageType.Info);
                }
            }
        }

        private async void RetrieveTaskListForResourceInRegion(MTaskListDocRequest request)
        {
            try
            {
                // The query is limited to tasks in the Accepted, InWork or OnHold status.
                MOT.Query.Types.T_INTARRAY m = new MOT.Query.Types.T_INTARRAY
                {
                    Data = new[]
                    {
                        TaskStatus.Accepted.ToInt(),
                        TaskStatus.InWork.ToInt(),
                        TaskStatus.OnHold.ToInt()
                    }
                };

                // The query takes the start date, the day before it, and the converted search
                // filter.
                QueryRequest qrTimeline = QrRetrieveTaskListForResourceInRegion
                    .GetQueryRequest(m, request.StartDate.Value, request.StartDate.Value.AddDays(-1),
                        request.SearchFilter);
                // Results arrive through OnQrRetrieveTaskListForResourceInRegion, not through the
                // return value of this method.
                qrTimeline.onResult += OnQrRetrieveTaskListForResourceInRegion;
                // The record window is 1-based and inclusive. With page 3 and page size 10,
                // MinRecord is 21 and MaxRecord is 30.
                qrTimeline.MinRecord = (CurrentPageNr - 1) * _pageSizeParam + 1;
                qrTimeline.MaxRecord = qrTimeline.MinRecord + _pageSizeParam - 1;
                qrTimeline.execute();
            }
            catch (Exception e)
            {
                // Errors while building or starting the query are logged only.
                Logger.error(e);
            }
        }

        public void OnQrRetrieveTaskListForResourceInRegion(QueryResult qresult)
        {
            // A null result leaves the page count and the list unchanged.
            if (qresult == null) return;
            // RowCount is the total number of matches, not the page size. With 25 rows and a page
            // size of 10, the ceiling of 2.5 gives 3 pages.
            PageCount = (int)Math.Ceiling((double)qresult.RowCount / _pageSizeParam);

            QueryList<QrRetrieveTaskListForResourceInRegion> qBoardTaskList =
                MOT.Sql.BaseClass.ParseResultList<QrRetrieveTaskListForResourceInRegion>(qresult);
            CurrentItems = GroupingList(qBoardTaskList);
            // The base item source is also updated so that other base-class logic sees the fetched
            // tasks.
            UpdateItemSource(CurrentItems.ToList());
            OnPropertyChanged("CurrentItems");
        }

        protected override MLTaskDetailsViewModel CreateTaskDetailsViewModel(MTask t)
        {
            MLTaskDetailsViewModel mlTaskDetailsViewModel = base.CreateTaskDetailsViewModel(t);

            // Early activation in a details screen is watched so that the list can switch back to
            // today.
            if (mlTaskDetailsViewModel is LordaTiaTaskDetailsViewModel lordaTiaTaskDetailsViewModel)
            {
                lordaTiaTaskDetailsViewModel.EarlyActivated += OnEarlyActivated;
            }

            // Any details model that is not a LordaTiaTaskDetailsViewModel comes back as null
            // here.
            return mlTaskDetailsViewModel as LordaTiaTaskDetailsViewModel;
        }

        private void OnEarlyActivated(object sender, EventArgs args)
        {
            // Switching to "T" rebuilds today's list locally, so an early-started task appears
            // there.
            ShowTodayListFlag = "T";
            var detailsModel = sender as LordaTiaTaskDetailsViewModel;
            // Unsubscribes so each details model triggers this handler at most once.
            detailsModel.EarlyActivated -= OnEarlyActivated;
        }

        protected override void SetMenuCommandVisibility()
        {
            base.SetMenuCommandVisibility();
            // All three PDF commands are shown only on the plannable list.
            getTodayListPDFDocument.Visible = TaskListType == MLTaskListType.Plannable;
            getFutureListPDFDocument.Visible = TaskListType == MLTaskListType.Plannable;
            getFutureListForResourcePDFDocument.Visible = TaskListType == MLTaskListType.Plannable;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // base.AssignMenuCommands is not called, so this override adds only the three PDF
            // commands.
            xcs.AddMenuElement(getTodayListPDFDocument);
            xcs.AddMenuElement(getFutureListPDFDocument);
            xcs.AddMenuElement(getFutureListForResourcePDFDocument);
        }
    }

    /// <summary>
    /// Orders tasks by their customer's zip and city, compared ordinally.
    /// </summary>
    internal class EvveTraFutureListTaskComparer : TaskComparer
    {
        public override int Compare(MTask tx, MTask ty)
        {
            // A null task on either side compares as equal, so it keeps no defined position.
            if (tx == null || ty == null)
            {
                return 0;
            }

            // Ordinal comparison uses character codes, so "1000 X" sorts before "2000 A" because
            // '1' comes before '2'.
            return String.CompareOrdinal(tx.ExecutionLocation.CustomerInformation.ZipAndCity,
                ty.ExecutionLocation.CustomerInformation.ZipAndCity);
        }
    }
}
