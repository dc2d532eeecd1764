/*
 * Shows the closed-task reports of a given set of tasks, grouped by task, and lets the user print
 * or preview each report's PDF. The view model reads the tasks from the shared task model and
 * rebuilds its report list whenever that model raises a storage event. While any printable report
 * is not yet PrintReady, a timer asks the server whether the reports are ready. When the server
 * says yes, the task model is synchronized and the list is rebuilt. AvailablePrintReport and
 * AvailablePrintReportDetails are the bindable rows: one per task, each holding its printable
 * reports. The dialog subclass adds only a Close command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MOT;
using MOT.Communication;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;
using MOT.Model;
using EvviRel.AppBase.Gui;
using EvveTra.Communication.Datatypes.Report;
using EvveTra;

namespace LordaTia.ViewModel.CustomFeatures
{
	/// <summary>
	/// Bindable copy of one closed-task report entry, filled by CreateAvailablePrintReport;
	/// PrintedOnce decides between printing and previewing on click.
	/// </summary>
	public class AvailablePrintReportDetails : BindableBase
	{
		private bool _printable;
		public bool Printable
		{
			get
			{
				return _printable;
			}
			set
			{
				SetProperty(ref _printable, value);
			}
		}

		private bool _printedOnce;
		public bool PrintedOnce
		{
			get
			{
				return _printedOnce;
			}
			set
			{
				SetProperty(ref _printedOnce, value);
			}
		}		
		
		private string _reportTemplateName;
		public string ReportTemplateName
		{
			get
			{
				return _reportTemplateName;
			}
			set
			{
				SetProperty(ref _reportTemplateName, value);
			}
		}

		private int _reportId;
		public int ReportId
		{
			get
			{
				return _reportId;
			}
			set
			{
				SetProperty(ref _reportId, value);
			}
		}

		DateTime? _createDt;
		public DateTime? CreateDt
		{
			get { return _createDt; }
			set
			{
				SetProperty(ref _createDt, value);
			}
		}

		private int _destinationStatus;
		public int DestinationStatus
		{
			get { return _destinationStatus; }
			set { SetProperty(ref _destinationStatus, value); }		
		}

		private string _destinationStatusLabel;
		public string DestinationStatusLabel
		{
			get { return _destinationStatusLabel; }
			set { SetProperty(ref _destinationStatusLabel, value); }
		}

		private int _reportTemplateId;
		public int ReportTemplateId
		{
			get { return _reportTemplateId; }
			set { SetProperty(ref _reportTemplateId, value); }
		}

		private bool _printReady;
		public bool PrintReady
		{
			get { return _printReady; }
			set { SetProperty(ref _printReady, value); }
		}
	}
	/// <summary>
	/// One task with its printable reports, kept sorted by creation date in RefreshReportList.
	/// </summary>
	public class AvailablePrintReport : BindableBase
	{
		private int _taskId;
		public int TaskId
		{
			get { return _taskId; }
			set { SetProperty(ref _taskId, value); }
		}

		private string _taskDescription;
		public string TaskDescription
		{
			get { return _taskDescription; }
			set { SetProperty(ref _taskDescription, value); }
		}


		private ObservableRangeCollection<AvailablePrintReportDetails> _reports;
		public ObservableRangeCollection<AvailablePrintReportDetails> Reports
		{
			get { return _reports; }
			set { SetProperty(ref _reports, value); }
		}
	}


	public class LordaTiaPrintReportViewModel : XViewModel
	{
		private IEnumerable<MTask> _tasks;
		/// <summary>
		/// Task ids whose reports are shown; every refresh selects the tasks from the model by
		/// these ids.
		/// </summary>
		private readonly IEnumerable<int> _tasksIds;
		/// <summary>
		/// Template ids used to restrict the reports; null means every template is shown.
		/// </summary>
		private readonly IEnumerable<int> _reportTemplateIds;
		private ObservableRangeCollection<AvailablePrintReport> _listPrintableReports;
		/// <summary>
		/// Polling timer, created only while reports are still pending and disposed once none
		/// remain or the view model is disposed.
		/// </summary>
		private PCLTimer _timer;




		/// <summary>
		/// Gets or sets the list reports.
		/// </summary>
		public ObservableRangeCollection<AvailablePrintReport> ListPrintableReports
		{
			get
			{
				return _listPrintableReports;
			}

			set
			{
				SetProperty(ref _listPrintableReports, value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is server processing reports.
		/// </summary>
		/// <value><c>true</c> if this instance is server processing reports; otherwise, <c>false</c>.</value>
		public bool IsServerProcessingReports
		{
			get
			{
				// True while at least one printable report of the shown tasks is not yet
				// PrintReady; a change notification is raised after every task or report refresh.
				return GetReportsReadyRequests().Any();
			}
		}

		public LordaTiaPrintReportViewModel(IEnumerable<int> tasks, IEnumerable<int> reportTemplates)
		{
			_listPrintableReports = new ObservableRangeCollection<AvailablePrintReport>();

			_tasksIds = tasks;
			_reportTemplateIds = reportTemplates;
			// The task list must be read before the report list and the timer, because both are
			// built from _tasks.
			RefreshTaskList();
			RefreshReportList();

			InitializeTimer();
			// Keeps the list in step with changes to the task model; Dispose removes this handler.
			MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnTaskModelOnStorageEventNotification;
		}

		private List<long?> GetReportsReadyRequests()
		{
			// Ids of printable reports that are not yet ready, across all shown tasks, widened to
			// long? for the server request. For example, reports 5 (ready) and 8 (not ready) give
			// [8].
			return _tasks.Cast<MWCTaskSe>()
				.SelectMany(it => it.ClosedTaskReportInfo.Where(ri => !ri.PrintReady && ri.Printable).Select(ri => (long?)ri.ReportId)).ToList();
		}

		private void InitializeTimer()
		{
			//Print used -> Check if report for every task is PrintReady: Not-> get in timer interval
			if (GetReportsReadyRequests().Count > 0 && _timer == null)
			{
				// The null check means later storage events do not create a second timer while one
				// is running.
				_timer = new PCLTimer(CheckNewReports, null, 0, 5000);
			}
		}

		private void OnTaskModelOnStorageEventNotification(object sender, TaskStorageEvent args)
		{
			RefreshTaskList();
			RefreshReportList();
			// A storage event can bring new pending reports after polling has stopped, so the
			// timer is started again if needed.
			InitializeTimer();
		}

		public LordaTiaPrintReportViewModel(IEnumerable<int> tasks) : this(tasks, null)
		{ }

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
			// Unsubscribing stops the shared task model from calling back into a disposed instance
			// and from holding a reference to it.
			MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnTaskModelOnStorageEventNotification;
		}

		protected void CheckNewReports(object userData)
		{
			List<long?> tasks = GetReportsReadyRequests();
			//If no Tasks with Reports not PrintReady, close timer
			if (!tasks.Any())
			{
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
				return;
			}
			// The pending report ids are sent to the server in a single call.
			var reportsReady = EvveTraApplication.EvveTraInstance.MonoServiceEvveTra.GetReportsReady(tasks);
			
			if (reportsReady.Result)
			{
				// A positive answer forces a synchronization of the task model so that the
				// PrintReady flags are fetched before the lists are rebuilt.
				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(MLApplication.MLInstance.MOTModel.TaskModel.GetKey());
				RefreshTaskList();
				RefreshReportList();
			}
		}

		private void RefreshTaskList()
		{
			_tasks = MLApplication.MLInstance.MOTModel.TaskModel.Where(mt => _tasksIds.Any(tid => (mt.Id == tid)));
			this.OnPropertyChanged(nameof(IsServerProcessingReports));
		}

		private void RefreshReportList()
		{
			var list = new ObservableRangeCollection<AvailablePrintReport>();
			list.Set(
				_tasks.Cast<MWCTaskSe>()
					.Select(t =>
						CreateAvailablePrintReport(t, _reportTemplateIds)
					)
			);

			// Tasks are ordered by ascending id. For example, ids 12 and 7 give 12 - 7 = 5 > 0, so
			// task 7 comes first.
			list.Sort((rep1, rep2) => { return rep1.TaskId - rep2.TaskId; });
			foreach (var item in list)
			{
				// Reports are ordered oldest first; every report needs a CreationDate because
				// .Value is read.
				item.Reports.Sort((rep1, rep2) => rep1.CreateDt.Value.CompareTo(rep2.CreateDt.Value));
			}
			
			// The contents of the bound collection are replaced rather than the collection itself,
			// so the view keeps the same instance.
			ListPrintableReports.ReplaceRange(list);
			this.OnPropertyChanged(nameof(IsServerProcessingReports));
		}

		/// <param name="availableReportTemplates">If NULL than no filtering according templates is done</param>
		protected static AvailablePrintReport CreateAvailablePrintReport(MWCTaskSe task, IEnumerable<int> availableReportTemplates)
		{
			var entry = new AvailablePrintReport
			{
				TaskId = task.Id,
				TaskDescription = task.TaskType.Name,
				Reports = new ObservableRangeCollection<AvailablePrintReportDetails>()
			};

			var taskReports = task.ClosedTaskReportInfo.AsEnumerable();
			if (availableReportTemplates != null)
			{
				// Keeps only reports whose template id is in the given set. For example, templates
				// {3} drop a report with template 4.
				taskReports = taskReports.Where(ri => availableReportTemplates.Any(rtid => rtid == ri.ReportTemplateId));
			}


			// Only printable reports become rows, which matches the printable-only filter used by
			// GetReportsReadyRequests.
			foreach (var item in taskReports.Where(ri => ri.Printable))
			{
				entry.Reports.Add(new AvailablePrintReportDetails
				{
					Printable = item.Printable,
					PrintedOnce = item.PrintedOnce,
					PrintReady = item.PrintReady,
					ReportId = item.ReportId,
					ReportTemplateId = item.ReportTemplateId,
					ReportTemplateName = item.ReportTemplateName,
					CreateDt = item.CreationDate,
					DestinationStatus = item.DestinationStatus,
					DestinationStatusLabel = item.DestinationStatusLabel,
				});
			}
			return entry;
		}


		/// <summary>
		/// Reports ClickCommand
		/// </summary>
		/// <param name="reportId"></param>
		public async void ReportClickCommand(int reportId)
		{
			//Get the Report Info (Are you sure to print? Could be posibility to set user permission)
			var taskInfo = _listPrintableReports.SingleOrDefault(task => task.Reports.Any(r => (r.ReportId == reportId)));
			// SingleOrDefault throws if more than one task or report carries this report id.
			var reportInfo = taskInfo.Reports.SingleOrDefault(r => (r.ReportId == reportId));
			if (!reportInfo.PrintReady)
			{
				MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("LordaTiaPrintReportViewModel_ReportNotReady", "The PDF for report you asked for, is not yet ready."), MessageType.Info);
			}
			try
			{
				// The token from the activity screen is passed to the download, so cancelling
				// there ends the request with TaskCanceledException.
				var ct = MApplication.Instance.Platform.ShowActivityScreen(true);
				//Get Report PDF and Print it
				var printableReport = await System.Threading.Tasks.Task.Run(() => MonoServiceEvveTra.EvveTraInstance.RetrievePDFforTaskReport(ct, taskInfo.TaskId, reportId));
				if (printableReport == null)
				{
					return;
				}
				//Not printable Report (AB-3395 + AB-3447)
				if (printableReport.FileExtension == ".txt")
				{
					return;
				}
				//Set the report in the MTask as PrintedOnce = true; avoid new call to server if report was opened.
				UpdateTaskModelSetReporttAsPrinted(taskInfo.TaskId, reportId);
				// Read before the flag is set, because it decides whether the document is printed.
				var wasPrintedBefore = reportInfo.PrintedOnce;
				reportInfo.PrintedOnce = true;
				OnPropertyChanged(nameof(ListPrintableReports));
				//If Not PrintedOnce, Print it, else just open it for preview
				if (!wasPrintedBefore)
				{
					MLApplication.MLInstance.Platform.PrintDocument(printableReport.Body, printableReport.FileExtension);
				}
				else
				{
					// Subsequent clicks write the PDF to a temporary file and open it instead of
					// printing it again.
					var fileName = MApplication.Instance.Platform.FileSystemService.buildtempFilename(-1, -1, reportId, "ReportPDF", printableReport.FileExtension, 0);
					MApplication.Instance.Platform.FileSystemService.OpenFile(fileName, printableReport.Body);
				}
			}
			catch (TaskCanceledException taske)
			{
				EvviRel.AppBase.Log.Logger.error(taske);
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				// Runs on every path, including the early returns and the caught exceptions, so
				// the activity screen is always hidden.
				MApplication.Instance.Platform.HideActivityScreen();
			}
		}

		/// <summary>
		/// Updates the MTask model to set printed as true for report
		/// </summary>
		/// <param name="taskId">The task identifier.</param>
		/// <param name="reportId">The report identifier.</param>
		private void UpdateTaskModelSetReporttAsPrinted(int taskId, int reportId)
		{
			// A task that is missing or of another type is skipped and leaves the model unchanged.
			var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(taskId) as MWCTaskSe;
			if(task == null)
			{
				return;
			}
			task.ClosedTaskReportInfo.Find(r => r.ReportId == reportId).PrintedOnce = true;
		}
	}

	/// <summary>
	/// Same report list shown in a dialog, with one Close command added to the dialog menu.
	/// </summary>
	public class LordaTiaPrintReportViewModelDialog : LordaTiaPrintReportViewModel, IXDialogMenuCommandProvider
	{
		private readonly MMenuCommand _closeCommand;

		public LordaTiaPrintReportViewModelDialog(IEnumerable<int> tasks, IEnumerable<int> reportTemplates)
			: base(tasks, reportTemplates)
		{
			_closeCommand = new MMenuCommand(MApplication.GuiTranslate(@"Close", "Close"), null)
			{
				OnEvent =
				{
					OnEventPre = ev =>
					{
						// Closes this dialog and returns Canceled as the result of the event.
						XApplication.Instance.CloseDialog(this);
						return EventResult.Canceled();
					}
				}
			};
			
		}
		public void AssignMenuCommands(XDialog xcs)
		{
			xcs.AddMenuElement(_closeCommand);
		}
	}
}
