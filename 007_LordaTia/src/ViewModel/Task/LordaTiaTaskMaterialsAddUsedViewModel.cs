/*
 * Extends the EvveTra screen for adding used materials with three things. The first is a
 * grant-gated lookup of a material's stock on other vans. The second is SOR report reset when the
 * screen is confirmed. The third is a substitution result that also loads multi-substitutions when
 * the user holds that grant. SearchOnOtherVans runs the service call on a pool thread and sends
 * view creation and navigation back through PostponeExecuteInUI. The activity screen is shown
 * first and hidden after navigation, when the lookup returns nothing, or when the background work
 * faults or is canceled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using MOT;
using MOT.Communication.Datatypes.Report;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.Materials.Revisited;
using ch.evvirel.mlogistics.core;
using EvveTra.Communication;
using LordaTia.Model;
using LordaTia.ViewModel.CustomFeatures;
using LordaTia.ViewModel.CustomFeatures.Substitutions;
using LordaTia.ViewModel.Task.Materials;
using EvveTra.Sql.SE;
using MOT.Communication.Datatypes.Warehousing;
using System.Threading;
using EvveTra;
using MOT.Communication.Datatypes.Task;
using EvveTra.ViewModel.Task;
using TaskStatus = MOT.ViewModel.TaskStatus;

namespace LordaTia.ViewModel.Task
{
    public class LordaTiaTaskMaterialsAddUsedViewModel : EvveTraTaskMaterialsAddUsedViewModel
    {
        private bool _enableSearchOnOtherVans;

        /// <summary>
        /// Bound flag for the other-vans search; it is set from the user's grant in the
        /// constructor.
        /// </summary>
        public bool EnableSearchOnOtherVans
        {
            get { return this._enableSearchOnOtherVans; }
            set { this.SetProperty(ref this._enableSearchOnOtherVans, value); }
        }

        public LordaTiaTaskMaterialsAddUsedViewModel(MTask task, MaterialSearchEntity[] filters = null) : base(task, filters)
        {
            // The grant is read only here, so a change to the user's grants shows only in a new
            // instance of this view model.
            EnableSearchOnOtherVans = WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_SEARCHINVONOTHERVAN", false);
        }


        /// <summary>
        /// Shows the activity screen and passes its returned token to the inventory service, which
        /// is queried for matId on a background task. With a non-null result it builds the view
        /// model for materialKey off the UI thread, then creates and opens the result view on the
        /// UI thread.
        /// </summary>
        public void SearchOnOtherVans(int matId, string materialKey)
        {
            CancellationToken? ct;
            // The catch covers only exceptions thrown while starting the work; a failed lookup
            // inside Task.Run is logged by the continuation.
            try
            {
                ct = EvviRel.AppBase.MApplication.Instance.Platform.ShowActivityScreen(true);
                System.Threading.Tasks.Task.Run(() =>
                {
                    var results = MonoServiceEvveTra.EvveTraInstance.GetInvetoryOnOtherVan(ct, materialId: matId);
                    // A null result returns early after hiding the activity screen.
                    if (results == null)
                    {
                        MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                        return;
                    }
                    // This cast throws InvalidCastException unless the configured factory is a
                    // LordaTiaViewModelFactory. Inside Task.Run that faults the task, so the
                    // continuation logs the error and hides the activity screen.
                    var wcFactory = (LordaTiaViewModelFactory)EvveTra.EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory;
                    var wcVM = wcFactory.CreateInventoryOnOtherVansViewModel(materialKey, results);
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        var sc = ((LordaTiaViewFactory)EvveTra.EvveTraApplication.EvveTraInstance.EvveTraViewFactory).CreateInventoryOnOtherVansResultView(wcVM);
                        // Navigation goes back to the MLTaskMaterialsAddUsedViewModel.Stackmark
                        // marker before the result view is opened, and the activity screen is
                        // hidden only after both steps.
                        XApplication.Instance.BackToPreviousMarker(MLTaskMaterialsAddUsedViewModel.Stackmark, true, null, true);
                        XApplication.Instance.NavigateTo(sc, NavigationType.Back);
                        EvviRel.AppBase.MApplication.Instance.Platform.HideActivityScreen();
                    });
                }).ContinueWith(t =>
                {
                    // With NotOnRanToCompletion this continuation runs only when the task faulted
                    // or was canceled. A canceled task has a null Exception, so in that case
                    // nothing is logged and only the activity screen is hidden.
                    if (t.Exception != null)
                        EvviRel.AppBase.Log.Logger.error(t.Exception);
                    MApplication.Instance.PostponeExecuteInUI(() => MApplication.Instance.Platform.HideActivityScreen());
                }, TaskContinuationOptions.NotOnRanToCompletion);
            }
            catch (TaskCanceledException ex)
            {
                // This catch runs on the calling thread, so it hides the activity screen directly
                // rather than through PostponeExecuteInUI.
                EvviRel.AppBase.Log.Logger.error(ex);
                EvviRel.AppBase.MApplication.Instance.Platform.HideActivityScreen();
            }
        }

        //in order to verify whether the sor needs for reconfirming
        protected override EventResult OnOkCommandBack(MEvent ev, EventResult param)
        {
            // Keeps the base result and returns it unchanged; the report loop only adds side
            // effects. It uses the same completed-task warning and SOR reset rules as
            // LordaTiaTaskMaterialInfoViewModel.OnOkLogic, reading the task from the _task field.
            var res = base.OnOkCommandBack(ev, param);
            var templates = this._task.Reports.ToLookup(template => template.EntityTemplReportTemplId);
            foreach (var mReport in MLApplication.MLInstance.ReportManager.FindAll(taskId: this._task.Id, taskAllocId: this._task.TaskAllocId))
            {
                // Null when no template has the report's EntityTemplReportTemplId; SingleOrDefault
                // throws if two do.
                var template = templates[mReport.EntityTemplReportTemplId].SingleOrDefault();
                if (_task.Status == TaskStatus.Completed.ToInt())
                {
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        string strTitle = MLApplication.Translate("Warning", "Warning");
                        string strMsg = MLApplication.Translate("TaskMaterialsAdd_MaterialsChangeInCompleted", "Beware! You have to reconfirm the SOR before close the task.");
                        MLApplication.MLInstance.ShowMessage(strTitle, strMsg, MessageType.Error);
                    });
                }
                // Resets to NotFullfiled and stores the report only when it is fulfilled, is one
                // of the five SAR types, and its template transition is accepted by
                // isToBeInvalidatedOnConsumptionChanges.
                if (mReport.Status == (int)MReport.ReportStatus.Fullfilled && isEvveTraSOR(mReport, template) && isToBeInvalidatedOnConsumptionChanges(mReport, template))
                {
                    mReport.Status = (int)MReport.ReportStatus.NotFullfiled;
                    MLApplication.MLInstance.ReportManager.Store(mReport, (int)MReport.ReportStatus.NotFullfiled, template.SourceStatus, template.DestinationStatus);
                }
            }
            return res;
        }

        /// <summary>
        /// Accepts exactly InWork to InWork, InWork to Completed and Completed to Closed, as read
        /// from the template's statuses.
        /// </summary>
        private bool isToBeInvalidatedOnConsumptionChanges(MTaskReport mReport, MReportTemplate template)
        {
            return (template.SourceStatus == TaskStatus.InWork.ToInt() && template.DestinationStatus == TaskStatus.InWork.ToInt() ||
                template.SourceStatus == TaskStatus.InWork.ToInt() && template.DestinationStatus == TaskStatus.Completed.ToInt() ||
                template.SourceStatus == TaskStatus.Completed.ToInt() && template.DestinationStatus == TaskStatus.Closed.ToInt());
        }

        /// <summary>
        /// Matches the five SAR report types by the template's ReportType.
        /// </summary>
        private bool isEvveTraSOR(MTaskReport mReport, MReportTemplate template)
        {
            return (template.ReportType == (int)ReportType.SARDE ||
                    template.ReportType == (int)ReportType.SARCH ||
                    template.ReportType == (int)ReportType.SARNL ||
                    template.ReportType == (int)ReportType.SARBE ||
                    template.ReportType == (int)ReportType.SARFR);
        }

        /// <summary>
        /// Builds the substitution result for matId from the service list. Multi-substitutions are
        /// queried synchronously only when the user has the multi-substitution grant; without it an
        /// empty list is used.
        /// </summary>
        protected override SubstitutionsResultViewModel CreateSubstitutionsResultViewModel(int matId, CancellationToken? ct)
        {
            var results = MonoServiceEvveTra.EvveTraInstance.GetSubstitutionList(ct, matId, 5);
            QueryList<QrMultiSubstitution> multisubs = (WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_MULTI_SUBSTITUTION", false) ?
                EvveTra.Sql.SE.QrMultiSubstitution.GetListSynchrounous<EvveTra.Sql.SE.QrMultiSubstitution>(matId) :
                new QueryList<QrMultiSubstitution>());
            // Returns null only when both sources are empty. A null service list with at least one
            // multi-substitution, or a service list with no multi-substitutions, still produces a
            // view model.
            if (results == null && multisubs.IsNullOrEmpty())
                return null;
            // The factory's result must be a LordaTiaSubstitutionsResultViewModel: the as cast
            // gives null for any other type, and the next statement dereferences vm.
            var vm = ((LordaTiaViewModelFactory)EvveTra.EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory).CreateSubstitutionsResultViewModel(null, results, multisubs.ToList(), selectable: true) as LordaTiaSubstitutionsResultViewModel;
            // Each call subscribes a new handler built around this call's multi-substitution list.
            vm.KitSelected += OnKitSelected(multisubs);
            return vm;
        }

        /// <summary>
        /// Returns a new KitSelected delegate that captures the multi-substitution list it is
        /// given.
        /// </summary>
        private EventHandler<MultiSubstitutionResultEventArgs> OnKitSelected(QueryList<QrMultiSubstitution> kit)
        {
            return delegate (object s, MultiSubstitutionResultEventArgs e)
            {

            };
        }
    }
}
