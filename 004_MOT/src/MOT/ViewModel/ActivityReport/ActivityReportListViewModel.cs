/*
 * Drives the activity-report list screen. It builds a fixed set of translated column definitions
 * once and offers a menu command that flips the ViewTable flag between its two values. When a row
 * is selected, it creates the details view model with that row and the same column list. It then
 * trims the navigation stack back to this list's marker and navigates to the details screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Sql.reportactivities;
using MOT.ViewModel.Report;
using System.Collections.Generic;

namespace MOT.ViewModel.ActivityReport
{
    internal class ActivityReportListViewModel : ListViewModel<QrReportActivities>
    {
        /// <summary>
        /// Marker for this list screen; the selection callback returns to it before opening
        /// details, so each details screen replaces the previous one instead of piling up.
        /// </summary>
        public const string StackMark = "/resource/ActivityReportList.html";

        /// <summary>
        /// Filled once in the constructor by GetColumns and passed by reference to every details
        /// view model.
        /// </summary>
        public List<MLOVEntry> Entries
        {
            get; set;
        }

        /// <summary>
        /// The menu command toggles this value; it is stored through the base class SetProperty.
        /// </summary>
        public bool ViewTable
        {
            get
            {
                return _viewTable;
            }

            set
            {
                SetProperty(ref _viewTable, value);
            }
        }


        /// <summary>
        /// Starts as true, and the constructor assigns true again.
        /// </summary>
        private bool _viewTable = true;

        #region Commands

        /// <summary>
        /// The only menu command of this screen; it has just a Pre handler and no background or
        /// post step.
        /// </summary>
        private MMenuCommand TableListMi = new MMenuCommand(MApplication.GuiTranslate("TableList", "Switch view"));

        #endregion

        /// <summary>
        /// The list is handed to the base class; the other two base arguments are null.
        /// </summary>
        public ActivityReportListViewModel(ObservableRangeCollection<QrReportActivities> list) : base(list, null, null)
        {
            OnListItemSelected = OnListItemSelectedCallBack;
            _onSearchFilterUpdated = OnSearchFilterUpdatedCallBack;

            Entries = GetColumns();
            ViewTable = true;

            TableListMi.OnEvent.OnEventPre = OnViewModePre;
        }

        /// <summary>
        /// Flips the view mode; for example, true becomes false. It returns OK with no result
        /// value.
        /// </summary>
        private EventResult OnViewModePre(MEvent ev)
        {
            ViewTable = !ViewTable;

            return EventResult.OK(null);
        }

        private void OnSearchFilterUpdatedCallBack(string filter, string ordering)
        {
        }

        /// <summary>
        /// Callback called when a task from list is selected.
        /// We have to navigate to task details page
        /// </summary>
        /// <param name="listItem"></param>
        public void OnListItemSelectedCallBack(QrReportActivities listItem)
        {
            // The details view model gets the selected row and the same Entries list instance.
            var ap = new ActivityReportDetails(listItem, Entries);

            // The screen is created with the details marker, the view model, null, and the details
            // page path.
            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(ActivityReportDetails.StackMark, ap, null, "/resource/ActivityReportDetails.html");

            // We navigate backgbar first
            XApplication.Instance.BackToPreviousMarker(StackMark, true);

            // Navigates with NavigationType.Back after the stack has been cut back to this list's
            // marker.
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        /// <summary>
        /// Returns a new list of 17 entries on each call, each pairing a column code with a header
        /// text; Translate receives a resource key and an English fallback.
        /// </summary>
        private List<MLOVEntry> GetColumns()
        {
            return new List<MLOVEntry>()
            {
                new MLOVEntry(){ Code = "REPORTTYPE", Text = MApplication.Translate("ActivityReport_REPORTTYPE", "Workflow Type")},
                new MLOVEntry(){ Code = "REPORTSTATETXT", Text = MApplication.Translate("RegionalTaskList_REPORTSTATETXT", "Workflow State")},
                new MLOVEntry(){ Code = "ACTIVITYTYPE", Text = MApplication.Translate("ActivityReport_ACTIVITYTYPE", "Activity Type")},
                new MLOVEntry(){ Code = "ACTIVITYDESC", Text = MApplication.Translate("ActivityReport_ACTIVITYDESC", "Activity Description")},
                new MLOVEntry(){ Code = "ASSIGNMENTGROUPNAME", Text = MApplication.Translate("ActivityReport_ASSIGNMENTGROUPNAME", "Assignment Group")},
                new MLOVEntry(){ Code = "TASKID", Text = MApplication.Translate("ActivityReport_TASKID", "Order Id")},
                new MLOVEntry(){ Code = "TASKSTATEVALUE", Text = MApplication.Translate("ActivityReport_TASKREPORTSTATE", "Order State")},
                new MLOVEntry(){ Code = "TASKTYPE", Text = MApplication.Translate("ActivityReport_TASKTYPE", "Order Type")},
                new MLOVEntry(){ Code = "TASKREPORTID", Text = MApplication.Translate("ActivityReport_TASKREPORTID", "Order Report Id")},
                new MLOVEntry(){ Code = "TASKREPORTNAME", Text = MApplication.Translate("ActivityReport_TASKREPORTNAME", "Report template")},
                new MLOVEntry(){ Code = "TASKREPORTSTATE", Text = MApplication.Translate("ActivityReport_TASKREPORTSTATE", "Report state")},
                new MLOVEntry(){ Code = "TASKREPORTCREATEDT", Text = MApplication.Translate("ActivityReport_TASKREPORTCREATEDT", "Report creation time")},
                new MLOVEntry(){ Code = "NODESTATE", Text = MApplication.Translate("ActivityReport_NODESTATE", "Node State")},
                new MLOVEntry(){ Code = "CUSTOMERNO", Text = MApplication.Translate("ActivityReport_CUSTOMERNO", "Customer No.")},
                new MLOVEntry(){ Code = "CUSTOMERCOUNTRYCODE", Text = MApplication.Translate("ActivityReport_CUSTOMERCOUNTRYCODE", "Country" )},
                new MLOVEntry(){ Code = "CUSTOMERCITY", Text = MApplication.Translate("ActivityReport_CUSTOMERCITY", "City")},
                new MLOVEntry(){ Code = "CUSTOMERNAME", Text = MApplication.Translate("ActivityReport_CUSTOMERNAME", "Customer name")}
            };
        }

        /// <summary>
        /// Only the view-switch command is added to the screen menu.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(TableListMi);
        }
    }
}
