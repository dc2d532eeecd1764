using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Task;
using MOT.Extensions;
using MOT.Model;
using MOT.ViewModel.MainMenu;
using MOT.ViewModel.TaskList;
using LordaTia.ViewModel.CustomFeatures;
using LordaTia.ViewModel.CustomFeatures.CashBook;
#if NETFX_CORE
using Windows.UI;
using Windows.UI.Popups;
#endif
using EvviRel.AppBase.Gui;
using LordaTia.ViewModel.CustomFeatures.ReturnedMaterial;
using LordaTia.ViewModel.CustomFeatures.Substitutions;
using LordaTia.ViewModel.Report;
using MOT.Synchronization;
using MOT.Communication.Datatypes.Report;

namespace LordaTia.ViewModel.MainMenu
{
    public class LordaTiaMainMenuViewModel : MlMainMenuViewModel
    {

        #region BindedValues  

        /// <summary>
        /// LinkListView menu command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaLinkListViewModel))]
        public RelayCommand LinkListCommand { get; private set; }

        /// <summary>
        /// Print menu command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaPrintReportViewModel))]
        public RelayCommand PrintReportCommand { get; private set; }

        /// <summary>
        /// Sales Service menu command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaSSRViewModel))]
        public RelayCommand SalesServiceReportCommand { get; private set; }

        /// <summary>
        /// Cashbook Service menu command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaCashBookViewModel))]
        public RelayCommand CaskbookCommand { get; private set; }

        /// <summary>
        /// ReturnedMaterial Service menu command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaReturnedMaterialListViewModel))]
        public RelayCommand ReturnedMaterialCommand { get; private set; }

        /// <summary>
        /// EvveTra: EvveTra Substitutions menu command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaSubstitutionsViewModel))]
        public RelayCommand SubstitutionsCommand { get; private set; }

        /// <summary>
        /// EvveTra: EvveTra Daily needed materials command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaDailyNeededMaterialsViewModel))]
        public RelayCommand DailyRequiredMaterialsCommand { get; private set; }

        /// <summary>
        /// Open Work activities list
        /// </summary>
        [MainMenuCommand(Type = typeof(WorkActivityViewModel))]
        public RelayCommand OpenWorkActivitiesCommand { get; private set; }

        /// <summary>
        /// MaterialToReturn Service menu command method.
        /// </summary>
        [MainMenuCommand(Type = typeof(LordaTiaMaterialToReturnViewModel))]
        public RelayCommand OpenMaterialToReturnCommand { get; private set; }

        /// <summary>
        /// True if the you are allowed to change your van stock
        /// </summary>
        public Boolean ChangeVanStockDisplayed
        {
            get { return MLUserGrants.hasGrant("MonoMOT.WC_HIDE_CHANGEVANSTOCK", false) == false; }
        }

        /// <summary>
        /// "!" if you need to activate new calendar, otherwise ""
        /// </summary>
        public string HighlightResourceCalendar
        {
            get
            {
                try
                {
                    MResourceCalendar calendar = MLInstance.ResourceModel.PlannedResourceCalendar;

                    if (MLInstance.ResourceModel.Status == (int)ResourceStatusEnum.Idle)
                    {
                        if ((calendar != null) && calendar.IsActivable())
                        {
                            // The resource is stopepd. There is a Calendar planned in the future.
                            return "!";
                        }
                    }
                    else
                    { 
                        if ((calendar != null) && calendar.IsActivable())
                        {
                            // The resource is active. There is a Calendar planned in future.
                            return "!";
                        }
                    }

                    return "";
                }
                catch (Exception exc)
                {
                    EvviRel.AppBase.Log.Logger.error(exc);
                    return "";
                }
            } // get
        } // HighlightResourceCalendar

        public string ActivePresent
        {
            get
            {
                if (MLInstance.MOTModel.TaskModel.ActiveTask != null)
                {
                    return "!";
                }
                else
                {
                    return "";
                }
            } // get
        } //ActivePresent

        /// <summary>
        /// Number of materials to return
        /// </summary>
        public string MaterialToReturnCount
        {
            get
            {
                return $"({SmallStuffStorage.Instance.Get<int?>("MaterialToReturnCounter")})";
            }
        } // MaterialToReturnCount

        #endregion //BindedValues  

        #region Construction  

        public LordaTiaMainMenuViewModel() : base()
        {
            MLInstance.ResourceModel.StorageResourceCalendarEventNotification += OnResourceCalendarStorageEvent;
            LinkListCommand = new RelayCommand(OpenLinkList);

            PrintReportCommand = new RelayCommand(OpenPrintReport);
            PrintReportCommand.IsVisible = true; // When the application starts it will be availible

            SalesServiceReportCommand = new RelayCommand(OpenSSRreport);
            this.SalesServiceReportCommand.IsVisible = MLUserGrants.hasGrant("MonoMOT.WC_SALES_SERVICE_REPORT", false);

            CaskbookCommand = new RelayCommand(OpenCaskBookFeature);
            this.ReturnedMaterialCommand = new RelayCommand(OpenReturnedMaterial);
            this.SubstitutionsCommand = new RelayCommand(OpenSubstitutions);
            this.DailyRequiredMaterialsCommand = new RelayCommand(OpenDailyRequiredMaterial);
            this.OpenWorkActivitiesCommand = new RelayCommand(OpenWorkActivities);

            OpenMaterialToReturnCommand = new RelayCommand(OpenMaterialToReturn);

            SmallStuffStorage.Instance.StorageEventNotification += MaterialToReturnUpdated;

        }

        #endregion Construction  


        #region Public methods  

        protected void CheckCalendarClosure()
        {
            MResourceCalendar currentCalendar = MLInstance.ResourceModel.CurrentResourceCalendar;
            MResourceCalendar PlannedCalendar = MLInstance.ResourceModel.PlannedResourceCalendar;

            if (MLInstance.ResourceModel.Status == (int)ResourceStatusEnum.Idle)
            {
                if ((PlannedCalendar != null) && (PlannedCalendar.IsActivable()))
                {
                    if (!_isLastNotifiedCalendar(PlannedCalendar.Id, PlannedCalendar.VersionNr))
                    { 
                        _lastCurrentResourceCalIdNotified = PlannedCalendar.Id;
                        _lastCurrentResourceCalVersionNotified = PlannedCalendar.VersionNr;
                        MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("LordaTiaApplication_NewActivitySceduled4", "New activity ready for you"), MessageType.Info);
                        return;
                    }
                } // There is a future calendar
            }
            else
            { 
                if ((PlannedCalendar != null) && (PlannedCalendar.IsActivable()))
                {
                    if (!_isLastNotifiedCalendar(PlannedCalendar.Id, PlannedCalendar.VersionNr))
                    { 
                        if (MLInstance.MOTModel.TaskModel.ActiveTask == null)
                        {
                            _lastCurrentResourceCalIdNotified = PlannedCalendar.Id;
                            _lastCurrentResourceCalVersionNotified = PlannedCalendar.VersionNr;
                            MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("LordaTiaApplication_MakeChangeActivity", "Please change your work"), MessageType.Info);
                            return;
                        }
                    }
                } // There is a future calendar
            }
        } // CheckCalendarClosure

        private bool _isLastNotifiedCalendar(int calId, int calVer)
        {
            if ((calId == _lastCurrentResourceCalIdNotified)
                && (calVer == _lastCurrentResourceCalVersionNotified))
            {
                return true;
            }
            return false;
        }


        public override void RefreshMenuVisibilities()
        {
            base.RefreshMenuVisibilities();

            bool activateMaterialToReturn = SmallStuffStorage.Instance.Get<bool>("ActivateRetMaterialList");

            LinkListCommand.IsVisible = MLUserGrants.hasGrant("MonoMOT.LINKLIST_ALLOWED", false);
            CaskbookCommand.IsVisible = MLUserGrants.hasGrant("MonoMOT.CASHBOOK_ALLOWED", false);
            ReturnedMaterialCommand.IsVisible = MLUserGrants.hasGrant("MonoMOT.WC_RETURNMATERIAL_ALLOWED", false);
            SubstitutionsCommand.IsVisible = MLUserGrants.hasGrant("MonoMOT.WC_SUBSTITUTIONS_ALLOWED", false);
            DailyRequiredMaterialsCommand.IsVisible = MLUserGrants.hasGrant("MonoMOT.DAILYREUIREDMATERIAL_ALLOWED", false);
            OpenMaterialToReturnCommand.IsVisible = MLUserGrants.hasGrant("MonoMOT.WC_ENABLE_MATERIALTORETURN", false) &
                                                    activateMaterialToReturn;
        }


        #endregion //Public methods  

        #region Protected methods  

        protected override void OnTaskModelActiveTaskChanged()
        {
            base.OnTaskModelActiveTaskChanged();
            this.OnPropertyChanged("ActivePresent");
        }



        /// <summary>
        /// Open list view with tasks list 
        /// </summary>
        /// <param name="listType">Task list type</param>
        protected virtual void OpenTasksList(MLTaskListType listType)
        {
            MLInstance.Platform.ExecuteEvent(
                new MEventHandler(null,
                    delegate (MEvent ev, EventResult param)
                    {
                        return EventResult.OK(MLInstance.MLViewModelFactory.CreateTasksListViewModel(listType));
                    },
                    delegate (MEvent ev, EventResult param)
                    {
                        MLTasksListViewModel model = (MLTasksListViewModel)param.ResultValue;
                        XScreen xView = MLInstance.XViewFatory.CrateTaskListView(model);
                        XApplication.Instance.NavigateTo(xView, NavigationType.Set);
                    }), null);
        } // OpenTasksList

        private void OpenCaskBookFeature(object userdata)
        {
            var caskbookModel = new LordaTiaCashBookViewModel();
            var screen = (LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory;
            XScreen view = screen.CreateCashbookView(caskbookModel);
            XApplication.Instance.NavigateTo(view, NavigationType.Set);
        }

        private void OpenReturnedMaterial(object userdata)
        {
            var returnedMaterialModel = new LordaTiaReturnedMaterialListViewModel();
            var screen = (LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory;
            XScreen view = screen.CreateReturnMaterialListView(returnedMaterialModel);
            XApplication.Instance.NavigateTo(view, NavigationType.Set);
        }


        private void OpenSubstitutions(object userdata)
        {
            var substitutionsModel = new LordaTiaSubstitutionsViewModel();
            var screen = (LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory;
            XScreen view = screen.CreateSubstitutionsView(substitutionsModel);
            XApplication.Instance.NavigateTo(view, NavigationType.Set);
        }

        private void OpenDailyRequiredMaterial(object userdata)
        {
            var requiredMaterialsModel = new LordaTiaDailyNeededMaterialsViewModel();
            var screen = (LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory;
            XScreen view = screen.CreateDailyRequiredMaterialsView(requiredMaterialsModel);
            XApplication.Instance.NavigateTo(view, NavigationType.Set);
        }

        private void OpenWorkActivities(object userdata)
        {
            var workActivities = new WorkActivityViewModel();
            var screen = (LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory;
            XScreen view = screen.CreateWorkActivitiesView(workActivities);
            XApplication.Instance.NavigateTo(view, NavigationType.Set);
        }
        
        private async void OpenSSRreport(object userdata)
        {
            Boolean editable = true;

            // Fetch the latest closed order that has a SAR report:
            MTask LinkedTask = null;
            foreach (var aTask in MLInstance.MOTModel.TaskModel.ClosedTasks)
            {
                if (LinkedTask != null)
                {
                    if (LinkedTask.TimeInfo.LeaveField < aTask.TimeInfo.LeaveField)
                    {
                        if (aTask.Reports.Count(x => x.ReportName.Contains("SAR")) > 0)
                        { 
                            LinkedTask = aTask;
                        }
                    }
                }
                else
                {
                    LinkedTask = aTask;
                }
            } // foreach
            if (LinkedTask == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaTaskDetailsViewModel_UseTaskCustomerInfoCannotProceed", "Cannot go ahead because there is not a closed order to link the Countersales"), MessageType.Info);
                return;
            }
            var vm = new LordaTiaSSRViewModel(LinkedTask as EvveTra.Communication.Datatypes.Task.MWCTaskSe, editable);
            XScreen xScreen = MLInstance.XViewFatory.CreateWebViewScreen("/task/report/SsrReport.html", vm);
            XApplication.Instance.NavigateTo(xScreen, NavigationType.Set);
        } // OpenSSRreport

        private void OpenPrintReport(object userdata)
        {
            MTask activeTask = MLInstance.MOTModel.TaskModel.ActiveTask;
            IEnumerable<int> activeTaskIds = activeTask == null ? Enumerable.Empty<int>() : new int[] { activeTask.Id };

            var newViewModel = new LordaTiaPrintReportViewModel(activeTaskIds.Concat(MLInstance.MOTModel.TaskModel.ClosedTasks.Select(t => t.Id)));
            XScreen xView = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory).CreatePrintReportView(newViewModel);
            XApplication.Instance.NavigateTo(xView, NavigationType.Set);

            return;
        }

        private void OpenLinkList(object userdata)
        {
            var linkListViewModel = new LordaTiaLinkListViewModel();
            var screen = (LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory;
            XScreen view = screen.CreateLinksListView(linkListViewModel);
            XApplication.Instance.NavigateTo(view, NavigationType.Set);
        }

        private void MaterialToReturnUpdated(object sender, SmallStuffStorageChangeArgs e)
        {
            this.OnPropertyChanged(nameof(MaterialToReturnCount));
        }
        #endregion  


        #region Private methods  

        private void OnResourceCalendarStorageEvent(object sender, EventArgs e)
        {
            CheckCalendarClosure();
            this.OnPropertyChanged("HighlightResourceCalendar");
        }

        private int? _lastCurrentResourceCalIdNotified;
        private int? _lastCurrentResourceCalVersionNotified;
        #endregion //Private methods  


        private void OpenMaterialToReturn(object userData)
        {
                var model = new LordaTiaMaterialToReturnViewModel();
                var screen = (LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory;
                XScreen view = screen.CreateMaterialToReturnView(model);
                XApplication.Instance.NavigateTo(view, NavigationType.Set);
        } 
    } // LordaTiaMainMenuViewModel
} //LordaTia.ViewModel.MainMenu
