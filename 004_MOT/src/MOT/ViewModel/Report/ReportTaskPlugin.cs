/*
 * Applies task-specific rules to report screens. It decides whether the active task may edit the
 * report, which menu commands show, whether pending is allowed, which signature hint text to use,
 * and where network entries come from. The task report and template are read through the shared
 * Context. UpdateMenuVisibility calls IsEditableReport and IsPendingEnabled, so their rules
 * combine.
 */
using System.Collections.Generic;
using System.Linq;
using static EvviRel.AppBase.Utils.Extentions;
using MOT.Communication.Datatypes.Report;

using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Report.FormReport;
using MOT.Bl.TaskFSM;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;



namespace MOT.ViewModel.Report
{
	public class ReportTaskPlugin : ReportBasePlugin
    {
        /// <summary>
        /// Null when there is no context or the report is not a task report.
        /// </summary>
        public MTaskReport TaskReport { get { return Context?.Report as MTaskReport; } }

        public ReportTaskPlugin(ReportContext ctx) : base(ctx)
        {
        }

        /// <summary>
        /// Same rule as the signature view model: the template's "IntoWorkbasket" additional info,
        /// and false when absent.
        /// </summary>
        public virtual bool IntoWorkbasket()
        {
            var edwPending = false;
            var edwPendingRule = Context != null ? Context.ReportTemplate.GetAdditionalInfo("IntoWorkbasket") : null;
            if (edwPendingRule != null)
                edwPending = (bool)edwPendingRule;
            return edwPending;
        }

		/// <summary>
		/// The report is editable when the active task, or one of its children, owns it. If the
		/// report has a nonzero TaskAllocId, matching on allocation replaces matching on id. For
		/// example, a report with TaskAllocId 7 on a task with allocation 8 is read-only, even if
		/// the ids match, unless the template forces editing or the report is pending.
		/// </summary>
		public override bool IsEditableReport(BaseReportViewModel vm)
		{
			MTask task = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
			bool edit = task != null && TaskReport != null && (task.Id == TaskReport.EntityID || (task.IsFather && task.Children != null && task.Children.FirstOrDefault(x => x.Id == TaskReport.EntityID) != null));
			if (task != null && TaskReport != null && TaskReport.TaskAllocId != 0)
				edit = task.TaskAllocId == TaskReport.TaskAllocId || (task.IsFather && task.Children != null && task.Children.FirstOrDefault(x => x.TaskAllocId == TaskReport.TaskAllocId) != null);
			bool pending = vm.IsPending();
			return (Context != null && Context.ReportTemplate.ForceToBeEditable) || edit || pending;
		}

		public override void UpdateMenuVisibility(BaseReportViewModel vm, bool summaryView, bool internalSummaryView)
		{
			base.UpdateMenuVisibility(vm, summaryView, internalSummaryView);

            // Everything is hidden first, so each branch below only turns on what applies.
            vm.confirmMI.Visible = false;
            vm.cancelMI.Visible = false;
            vm.summaryConfirmMI.Visible = false;
            vm.summaryEditMI.Visible = false;
            vm.internalSummaryMI.Visible = false;
            vm.sketchMI.Visible = false;
            vm.PendingMi.Visible = false;

			if (!IsEditableReport(vm)) return;

			// Partial confirm needs a template that allows partial fill and a destination status
			// other than Completed or Closed.
			vm.PartialConfirmMI.Visible = Context != null && Context.ReportTemplate.AllowPartialFill && Context.ReportTemplate.DestinationStatus != TaskStatus.Completed.ToInt() &&
					!(Context.ReportTemplate.DestinationStatus == TaskStatus.Closed.ToInt());

			// Both summary flags together is treated as invalid: it is logged, and no further
			// commands are shown.
			if (summaryView && internalSummaryView) EvviRel.AppBase.Log.Logger.error("Unespected configuration in basetaskreport UpdateMenuVisibility");

			else if (!summaryView && (Context == null || TaskReport?.Status != (int)MReport.ReportStatus.Fullfilled))
			{
                vm.confirmMI.Visible = true;
				vm.cancelMI.Visible = !vm.IsPending();
				vm.internalSummaryMI.Visible = internalSummaryView && !string.IsNullOrEmpty(vm.InternalSummaryView);
				vm.PendingMi.Visible = IsPendingEnabled();
				var view = vm as BaseTaskReportViewModel;
				bool edwPending = view?.IntoWorkbasket() ?? false;

				vm.PendingMi.IsEnabled = IsPendingEnabled();
			}
			else if (!vm.HistoryReport && (summaryView || Context == null || TaskReport?.Status == (int)MReport.ReportStatus.Fullfilled)) 
            {
				vm.summaryConfirmMI.Visible = TaskReport.Status != (int)MReport.ReportStatus.Fullfilled;
				vm.summaryEditMI.Visible = true;
				vm.cancelMI.Visible = TaskReport.Status == (int)MReport.ReportStatus.Fullfilled && !vm.IsPending();
			}
		}

		/// <summary>
		/// Pending needs visibility and the template's AllowPendingOnMot. It is then enabled for
		/// Completed or Closed destinations, and for OnHold only when the report does not go into
		/// the workbasket.
		/// </summary>
		public override bool IsPendingEnabled()
		{
            bool enabled = false;
			
            if (IsPendingVisible() && Context != null && Context.ReportTemplate.AllowPendingOnMot)
				enabled = Context.ReportTemplate.DestinationStatus == TaskStatus.Completed.ToInt() || Context.ReportTemplate.DestinationStatus == TaskStatus.Closed.ToInt() || (Context.ReportTemplate.DestinationStatus == TaskStatus.OnHold.ToInt() && !IntoWorkbasket());
			return enabled;
		}

		/// <summary>
		/// The hint text key comes from the task type parameter. A missing key gives null, and a
		/// key with no translation falls back to an empty string.
		/// </summary>
		public override string GetBaseSignAdvice(BaseReportViewModel vm)
		{
			string retVal = null;
			string translationKey = (Context.Entity as MTask).TaskType.ParameterValue("MOT_SIGNATURE_INFOTEXT_KEY");
			if (translationKey != null)
				retVal = EvviRel.AppBase.MApplication.TranslateToLanguage(translationKey, "", vm.Language);
			return retVal;
		}

		/// <summary>
		/// Delegates to the network view model, using the context task and destination status.
		/// </summary>
		internal override Dictionary<string, object> GetCurrentNetworkReportEntries(FormReportViewModel formReportViewModel)
		{
			Dictionary<string, object> res = ViewModel.Networks.NetworkViewModel.GetCurrentNetworkReportEntries(Context.Entity as MTask, formReportViewModel, Context.DestinationStatus);
			return res;
		}
	}
}
