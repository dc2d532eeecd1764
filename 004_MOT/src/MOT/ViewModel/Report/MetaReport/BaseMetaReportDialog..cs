/*
 * Base for meta-report dialogs, which run in one of two modes chosen by the constructor. Given
 * only a context, the dialog is an ordinary task report and most overrides hand straight to the
 * base class. Given a name and view name as well, it passes no context to the base and works on
 * the shared report's entry list, tagging its own entries with DialogName. Its fulfilled flag is
 * kept there as a hidden DIALOG_FULFILLED entry, which initialize, confirm, cancel and save read
 * or rewrite.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Metareport.Configuration;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using MOT.Model;
using MOT.View;
using MOT.ViewModel.Report.MetaReport;

namespace MOT.ViewModel.Report.MetaReport
{
using Newtonsoft.Json;

	public abstract class BaseMetaReportDialog : BaseTaskReportViewModel
	{
		public string Name { get; set; }

		public bool FulFilled { get; set; }


		public string ViewName { get; set; }

		[JsonIgnore]
		public MetareportViewModel MetareportViewModel { get; set; }

		public BaseDialogSummaryViewModel SummaryVm { get; set; }

		public bool CustomerSummary { get; set; }

		public string GroupName { get; set; }

		public virtual string SummaryTitle { get; }
		
		public int? ReportTypeMapping { get; set; }
		
		[JsonIgnore]
		protected MReport MetaReport;
		protected MTask _currentTask;
		public bool InlineView;
		public const string MASTERTYPE_SEPARATOR = "#";
		public MReportTemplate MRTemplate { get; private set; }

		protected BaseMetaReportDialog(ReportContext context) : base(context)
		{
			Name = Context.Report.Name;
			FulFilled = Context.Report.Status == (int)MReport.ReportStatus.Fullfilled;
		}

		/// <summary>
		/// Embedded mode: Context stays null, which is what each Context != null check below uses
		/// to choose the embedded path.
		/// </summary>
		public BaseMetaReportDialog(ReportContext context, string name, string viewName) : base(null)
		{
			Name = name;
			FulFilled = false;
			ViewName = viewName;
			this.MetaReport = context.Report;
			_currentTask = context.Entity as MTask;
			MRTemplate = context.ReportTemplate;
		}

		/// <summary>
		/// This method is used to create a view module specific instance of the dialog summary virtual model.
		/// </summary>
		protected abstract BaseDialogSummaryViewModel CreateSummaryViewModel();

		[JsonIgnore]
		private Dictionary<string, object> _prefilledValues;

		/// <summary>
		/// Set only while Dispose runs, so a SaveAndStoreReport call made during disposal only
		/// rewrites this dialog's entries.
		/// </summary>
		private bool disposeInProgress;

		protected override void Dispose(bool disposing)
		{
			try
			{
				disposeInProgress = true;
				base.Dispose(disposing);
			}
			finally
			{
				disposeInProgress = false;
			}
		}

		protected override EventResult OnConfirmPre(MEvent ev)
		{
			if (Context != null)
			{
				return base.OnConfirmPre(ev);
			}
			// In embedded mode the event is canceled even after a successful confirm, so the base
			// confirm flow does not run; ConfirmAndBack completes the dialog instead.
			if (!CheckReport())
			{
				return EventResult.Canceled();
			}

			ConfirmAndBack();
			return EventResult.Canceled();
		}

		protected override void ConfirmAndBack()
		{
			if (Context != null)
			{
				base.ConfirmAndBack();
				return;
			}
			// Removes this dialog's entries, then marks it fulfilled and signals completion in a
			// postponed UI call.
			EraseDialogEntries();
			MApplication.Instance.PostponeExecuteInUI(() => {
				FulFilled = true;
				System.Threading.Tasks.Task.Delay(250);
				NotifyReportDone();
			});
		}

		protected override void UpdateMenuVisibility(bool summaryView, bool internalSummaryView)
		{
			base.UpdateMenuVisibility(false, false);
		}

		public override bool IsEditableReport()
		{
			return MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null;
		}

		public override void Initialize()
		{
			// The summary view model is created before the mode check, so both modes have one.
			SummaryVm = CreateSummaryViewModel();
			if (Context != null)
			{
				base.Initialize();
				return;
			}

			// Only visible entries count, so a hidden DIALOG_FULFILLED entry alone does not stop
			// the defaults from being filled in.
			var entriesList = MetaReport.Entries.FindAll(e => Name.Equals(e.DialogName) && !e.Hidden);
			if (!entriesList.Any())
			{
				FillDefaultReportEntries(MetaReport);
			}

			InitializeFromReport(MetaReport);
			UpdateMenuVisibility(false, false);
		}

		public override MTask Task => Context == null ? _currentTask : (MTask) Context.Entity;


		public bool AbortInProgress { get; private set; }
		protected override EventResult OnCancel(MEvent ev)
		{
			if (Context != null)
			{
				return base.OnCancel(ev);
			}
			AbortDialog();
			MApplication.Instance.PostponeExecuteInUI(() =>
			{
				System.Threading.Tasks.Task.Delay(250);
				NotifyReportDone();
			});
			return EventResult.Canceled();
		}

		public void AbortDialog()
		{

			try
			{
				// While the flag is set, SaveReport throws, so a save triggered while the dialogs
				// are cleared cannot write entries back; finally resets the flag even if clearing
				// fails.
				AbortInProgress = true;
				FulFilled = false;
				ClearDialogs();
				EraseDialogEntries();
			}
			finally
			{
				AbortInProgress = false;
			}
		}

		protected virtual void ClearDialogs()
		{
		}

		protected virtual void EraseDialogEntries()
		{
			// Matches on both name and report type mapping, so entries with another mapping
			// survive, and entries with no mapping are removed only when ReportTypeMapping is
			// null.
			MetaReport.Entries.RemoveAll(e =>  e.DialogName == Name && e.DialogMappingReportType == ReportTypeMapping);
		}

		public void SaveReportDialog()
		{
			SaveReport();
			foreach (var entry in MetaReport.Entries)
			{
				// Entries are tagged after SaveReport adds them untagged. For example, with
				// ReportTypeMapping 3 the new DIALOG_FULFILLED entry gets 3, so the next
				// EraseDialogEntries with mapping 3 removes it.
				if (ReportTypeMapping.HasValue && Name.Equals(entry.DialogName))
				{
					entry.DialogMappingReportType = ReportTypeMapping;
				}
			}
		}
		
		protected override void SaveReport()
		{
			if (AbortInProgress)
			{
				throw new SilentException("Abort in progress");
			}

			EraseDialogEntries();
			// The value is "True" or "False", which is what IsFulFilledInReport and
			// InitializeFromReport compare with bool.TrueString.
			MetaReport.Entries.Add(new MReportEntry { Hidden = true,  Fieldname = "DIALOG_FULFILLED", Fieldvalue = $"{FulFilled}", DialogName = Name});
		}

		public bool IsFulFilledInReport(List<MReportEntry> reportEntries)
		{
			var entiresBuffer = reportEntries.Find(e => Name.Equals(e.DialogName) && "DIALOG_FULFILLED".Equals(e.Fieldname));
			return entiresBuffer != null && entiresBuffer.Fieldvalue.Equals(bool.TrueString);
		}

		public string CheckString(List<MReportEntry> reportEntries)
		{
			StringBuilder builder = new StringBuilder();
			// Joins the dialog's values in key order without separators, giving one string that
			// can be compared between entry lists.
			foreach (var entry in reportEntries.Where(e => Name.Equals(e.DialogName)).OrderBy(e => e.Key))
			{
				builder.Append(entry.Fieldvalue);
			}
			return builder.ToString();
		}

		protected override void InitializeFromReport(MReport report)
		{
			var fulFilledDict = MetaReport.Entries.Find(e => Name.Equals(e.DialogName) && "DIALOG_FULFILLED".Equals(e.Fieldname));
			FulFilled = fulFilledDict != null && fulFilledDict.Fieldvalue.Equals(bool.TrueString);
		}

		public override void SaveAndStoreReport()
		{
			// No embedded report uses the base save; during disposal only this dialog's entries
			// are rewritten; otherwise the owning meta-report view model saves and stores
			// everything.
			if (this.MetaReport == null)
			{
				base.SaveAndStoreReport();
			}else if (disposeInProgress)
			{
				SaveReport();
			}
			else
			{
				this.MetareportViewModel.SaveAndStoreReport();
			}
		}

		public virtual void SetPrefilledValues(Dictionary<string, object> prefilledValues)
		{
			_prefilledValues = prefilledValues;
		}

		public Dictionary<string, object> GetPrefilledValues()
		{
			return _prefilledValues;
		}

		public virtual void SetAdditionalEntries(Dictionary<string, MetaReportFieldBase> tmpMetaReportFieldDictionary)
		{
		}
	}
}
