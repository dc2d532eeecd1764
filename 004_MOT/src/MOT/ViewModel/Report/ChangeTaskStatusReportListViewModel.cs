/*
 * Drives the report list shown when a task moves from one status to another, adding trip-to-home
 * commands, a purchase-material command, and appointment or appointment-slot selection that can
 * hold back the Proceed command. The constructor builds the commands, marks both appointment kinds
 * as unset, and subscribes to the resource model so trip status changes are picked up.
 * UpdateMenuVisibilities is the common recalculation: the appointment flag setters, trip status
 * changes and the appointment confirmation callbacks all run it. TripToHomeAsyncHandler reports
 * failures of the trip calls, and SetAppointmentAndOnHoldConfirmationVm turns a chosen day and
 * times into an interval that this view model reads back once it is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Report;
using MOT.ViewModel.TaskAppointment;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Warehousing.Purchaseorder;
using MOT.Managers;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.ViewModel.PurchaseOrder;
using MOT.Model;
using MOT.Utils;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Resource;
using System.ComponentModel;
using Newtonsoft.Json;
using MOT.Sql.calendar;
using EvviRel.AppBase.Gui.Command;

using TaskStatus = MOT.ViewModel.TaskStatus;

namespace MOT.ViewModel.Report
{
	public class ChangeTaskStatusReportListViewModel : ReportListViewModel
	{
		/// <summary>
		/// Backing flag; the property setter reruns UpdateMenuVisibilities so Proceed reflects the
		/// new requirement at once.
		/// </summary>
		private bool _isSetAppointmentVisible;

		private bool _isSetAppointmentSlotVisible;

        /// <summary>
        /// When true, Proceed stays disabled until AppointmentInterval has both a start and an end
        /// time.
        /// </summary>
        public bool IsSetAppointmentVisible
		{
			get
			{
				return _isSetAppointmentVisible;
			}
			set
			{
				_isSetAppointmentVisible = value;
				UpdateMenuVisibilities();
			}
		}

		/// <summary>
		/// When true, Proceed stays disabled until AppointmentSlot has both StartDt and EndDt.
		/// </summary>
		public bool IsSetAppointmentSlotVisible
		{
			get
			{
				return _isSetAppointmentSlotVisible;
			}
			set
			{
				_isSetAppointmentSlotVisible = value;
				UpdateMenuVisibilities();
			}
		}

		/// <summary>
		/// Replaced as a whole by OnTaskAppointmentConfirmed with the interval built by
		/// SetAppAndOnHoldConfVm.
		/// </summary>
		public MTimeInterval AppointmentInterval { get; set; }

        public MAppointmentSlot AppointmentSlot { get; set; }

        /// <summary>
        /// Holds the constructor's colour string until an appointment is confirmed, then the
        /// confirmed colour; the slot colour works the same way through OnAppointmentBooking.
        /// </summary>
        public string StatusColorAppointment { get; set; }

		public string StatusColorAppointmentSlot { get; set; }

        public MMenuCommand StartTripToHomeCommand { get; private set; }

        public MMenuCommand EndTripToHomeCommand { get; private set; }

        public MMenuCommand PurchaseMaterialCmd { get; private set; }

        /// <summary>
        /// Created anew for each date picked in the agenda and read back in
        /// OnTaskAppointmentConfirmed, so it must still be this instance when confirmation arrives.
        /// </summary>
        public SetAppointmentAndOnHoldConfirmationVm SetAppAndOnHoldConfVm { get; private set; }

        /// <summary>
        /// Works out the report templates for the transition from the task's current status to the
        /// requested one, then defers to the main constructor.
        /// </summary>
        public ChangeTaskStatusReportListViewModel(MTask task, int destinationStatus)
            : this(task, TaskUtils.GetReportsForStatusTransition(task, (TaskStatus)task.Status, (TaskStatus)destinationStatus), task.Status, destinationStatus)
		{
        }

        public ChangeTaskStatusReportListViewModel(MTask task, List<MReportTemplate> reports, int srcStatus, int dstStatus)
			: base(task, reports, srcStatus, dstStatus)
		{
			// Must run before the appointment flags are set below, because their setters reach
			// UpdateTripStatusValues, which dereferences the trip commands built here.
			CreateCommandButtons();
			// Visibility comes from the virtual IsPurchaseMaterialCmdVisible, which returns false
			// in this class, so only an override can show the command.
			MMenuCommand purchaseMaterialCmd = new MMenuCommand(MApplication.GuiTranslate("TaskDetails_PurchaseMaterial", "Purchase Material"))
			{
				Visible = IsPurchaseMaterialCmdVisible(dstStatus)
			};
            purchaseMaterialCmd.OnEvent.OnEventPre = OnPurchaseMaterialPre;
            purchaseMaterialCmd.OnEvent.OnEventBackground = OnPurchaseMaterialBack;
            purchaseMaterialCmd.OnEvent.OnEventPost = OnPurchaseMaterialPost;
			PurchaseMaterialCmd = purchaseMaterialCmd;
			// Setting the flag to false is safe before AppointmentInterval exists because the
			// Proceed check short-circuits on the false flag and never reads the interval.
			IsSetAppointmentVisible = false;
			StatusColorAppointment = "#F08080";
			AppointmentInterval = new MTimeInterval();
            StatusColorAppointmentSlot = "#F08080";
			IsSetAppointmentSlotVisible = false;
			AppointmentSlot = new MAppointmentSlot();
            // Removed again in Dispose; without that, the long-lived resource model would keep
            // this view model reachable and keep calling it.
            MLApplication.MLInstance.ResourceModel.PropertyChanged += OnResourceModelPropertyChanged;
            UpdateTripStatusValues();
		}

        /// <summary>
        /// Rebuilds FilledReports from scratch: one entry per fulfilled report of each task
        /// template, then the stored reports for the source status mark which entries changed
        /// locally. If the entity is not an MTask, the list stays cleared and no change
        /// notification is raised.
        /// </summary>
        public override void InitializeData()
		{
			base.InitializeData();
			if (base.FilledReports != null)
			{
				base.FilledReports.Clear();
				MTask mTask = base.Entity as MTask;
				if (mTask == null)
				{
					return;
				}
				foreach (MReportTemplate report in mTask.Reports)
				{
					if (report.FulfilledReports != null && report.FulfilledReports.Any())
					{
						foreach (MReport fulfilledReport in report.FulfilledReports)
						{
							base.FilledReports.Add(new FilledReport
							{
								Id = fulfilledReport.Id,
								Name = report.ReportTitle,
								CreationTimeStamp = fulfilledReport.CreationTimeStamp,
								StoredOnServer = fulfilledReport.SavedOnServer,
								CreatedUser = fulfilledReport.CreatedUser
							});
						}
					}
				}
				// Filters only by task id, the Task entity type and SourceStatus; the other
				// filters are passed as null.
				List<MReport> freports = MLApplication.MLInstance.ReportManager.FindAllEntityReports(mTask.Id, TBReportStorageEntry.EntityType.Task, null, null, base.SourceStatus, null, null, null, 1);
				UpdateFilledReportList(freports);
				OnPropertyChanged("FilledReports");
			}
		}

		/// <summary>
		/// For each stored report, finds the entry with the same Id, and if both creation
		/// timestamps are equal (two nulls also count as equal), marks it as not stored on the
		/// server and changed. A stored report whose Id has no entry is ignored.
		/// </summary>
		protected virtual void UpdateFilledReportList(List<MReport> freports)
		{
			foreach (MReport frep in freports)
			{
                // OrEmptyIfNull lets a null list yield no match instead of throwing.
                FilledReport filledReport = base.FilledReports.OrEmptyIfNull().FirstOrDefault((FilledReport x) => x.Id == frep.Id);
				if (filledReport != null)
				{
					DateTime? creationTimeStamp = filledReport.CreationTimeStamp;
					DateTime? creationTimeStamp2 = frep.CreationTimeStamp;
					if (creationTimeStamp == creationTimeStamp2)
					{
						filledReport.StoredOnServer = false;
						filledReport.Changed = true;
					}
				}
			}
		}

		/// <summary>
		/// Always succeeds, so the background step OnPurchaseMaterialBack always runs.
		/// </summary>
		protected virtual EventResult OnPurchaseMaterialPre(MEvent ev)
		{
			return EventResult.OK(null);
		}

		protected virtual bool IsPurchaseMaterialCmdVisible(int dstStatus)
		{
			return false;
		}

		/// <summary>
		/// The trip commands are created before the base buttons; only starting the trip asks for
		/// confirmation first, ending it does not.
		/// </summary>
		protected override void CreateCommandButtons()
		{
			StartTripToHomeCommand = new MMenuCommand(MApplication.GuiTranslate("StartTripToHome", "Start trip to home"));
			StartTripToHomeCommand.Set(MApplication.Translate("TaskDetails.ConfirmStartTripToHome", "Start trip to home?", Array.Empty<object>()), OnStartTripToHomePre, null, null);
			EndTripToHomeCommand = new MMenuCommand(MApplication.GuiTranslate("EndTripToHome", "End trip to home"));
			EndTripToHomeCommand.Set(null, OnEndTripToHomePre, null, null);
			base.CreateCommandButtons();
		}

		/// <summary>
		/// If a purchase order already belongs to the current task it is returned, so the post step
		/// opens it directly. Otherwise the user is asked to confirm; that handler creates the
		/// order in its own background step and opens it in its own post step, while this event
		/// returns Canceled.
		/// </summary>
		private EventResult OnPurchaseMaterialBack(MEvent ev, EventResult param)
		{
            MPurchaseOrder po = PurchaseOrderManager.GetCurrentTaskRelated();
			// Read here so the confirmation lambda can use the task id later.
			MTask task = base.Entity as MTask;
			if (po != null)
			{
				return EventResult.OK(po);
			}
			string title = MApplication.Translate("Confirm", "Confirm", Array.Empty<object>());
			string message = MApplication.Translate("ChangeTaskStatus_ConfirmCreationPO", "Are you sure you want to create a purchase order for this task?", Array.Empty<object>());
			MEventHandler handler = new MEventHandler
			{
                OnEventBackground = ((MEvent @event, EventResult result) => {
                    po = PurchaseOrderManager.CreatePurchaseOrder(task.Id);
                    return EventResult.OK(po);
                }),
                OnEventPost = OnPurchaseMaterialPost
			};
            MLApplication.MLInstance.ShowConfirmMessage(title, message, handler);
			return EventResult.Canceled();
		}

		/// <summary>
		/// A result that is not an MPurchaseOrder reaches OpenPurchaseOrderDetailsView as null.
		/// </summary>
		private void OnPurchaseMaterialPost(MEvent ev, EventResult param)
		{
			OpenPurchaseOrderDetailsView(param.ResultValue as MPurchaseOrder);
		}

		private static void OpenPurchaseOrderDetailsView(MPurchaseOrder po)
		{
			// Unwinds the navigation stack to the report list marker before pushing the purchase
			// order screen.
			XApplication.Instance.BackToPreviousMarker(STACKMARK);
			MLPurchaseOrderViewModel purchaseOrderViewModel = MLApplication.MLInstance.MLViewModelFactory.CreatePurchaseOrderViewModel(po, true);
			XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreatePurchaseOrderView(purchaseOrderViewModel);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

		/// <summary>
		/// Runs from the constructor and from every UpdateMenuVisibilities call, so trip commands
		/// follow the latest trip status.
		/// </summary>
		protected virtual void UpdateTripStatusValues()
		{
			StartTripToHomeCommand.Visible = IsStartTripToHomeVisible();
            StartTripToHomeCommand.IsEnabled = IsStartTripToHomeEnabled();
			EndTripToHomeCommand.Visible = IsEndTripToHomeVisible();
		}

		/// <summary>
		/// Prefers the model's current copy of the task with the same id, falling back to the given
		/// object when the model has none, so trip checks see its latest state.
		/// </summary>
		private MTask GetUptadedTask(MTask t)
		{
			MTask result = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(t.Id);
			if (result != null)
			{
				return result;
			}
			return t;
		}

		/// <summary>
		/// Hidden when the entity is not a task; otherwise the trip helper decides from the
		/// refreshed task and the destination status.
		/// </summary>
		protected virtual bool IsStartTripToHomeVisible()
		{
			if (!(base.Entity is MTask entity))
			{
				return false;
			}
			MTask uptadedTask = GetUptadedTask(entity);
			return ResourceTripStatusHepler.Instance.StartTripToHomeAllowed(uptadedTask, (TaskStatus)DestinationStatus);
		}

		protected virtual bool IsStartTripToHomeEnabled()
		{
			if (!(base.Entity is MTask entity))
			{
				return false;
			}
			MTask uptadedTask = GetUptadedTask(entity);
			return ResourceTripStatusHepler.Instance.StartTripToHomeEnabled(uptadedTask, (TaskStatus)DestinationStatus);
		}

		protected virtual bool IsEndTripToHomeVisible()
		{
			if (!(base.Entity is MTask entity))
			{
				return false;
			}
			MTask uptadedTask = GetUptadedTask(entity);
			return ResourceTripStatusHepler.Instance.EndTripToHomeAllowed(uptadedTask, (TaskStatus)DestinationStatus);
		}

        /// <summary>
        /// Other resource model properties are ignored; only TripStatus can change trip commands or
        /// Proceed.
        /// </summary>
        private void OnResourceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "TripStatus")
			{
				UpdateMenuVisibilities();
			}
		}

		protected virtual EventResult OnStartTripToHomePre(MEvent ev)
		{
			// The call is asynchronous; errors come back through TripToHomeAsyncHandler rather
			// than through this method.
			MLApplication.MLInstance.ResourceModel.StartTripToHome(new TripToHomeAsyncHandler());
			return null;
		}

		protected virtual EventResult OnEndTripToHomePre(MEvent ev)
		{
			MLApplication.MLInstance.ResourceModel.EndTripToHome(new TripToHomeAsyncHandler(), ReportListViewModel.STACKMARK, false);
			return null;
		}

		protected override EventResult OnProceedPre(MEvent ev)
		{
			// Proceeding is refused while a purchase order tied to the current task is still open.
			MPurchaseOrder purchaseOrder = PurchaseOrderManager.GetCurrentTaskRelated();
			if (purchaseOrder != null)
			{
				MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error", Array.Empty<object>()), MApplication.Translate("ChangeTaskStatus_PurchaseOrderNotFinished", "Purchase order not finished: please close it!", Array.Empty<object>()), MessageType.Error);
				return EventResult.Canceled();
			}
			return base.OnProceedPre(ev);
		}

		/// <summary>
		/// For task reports, reuses a stored report matching entity, type, template and both
		/// statuses: it is removed from storage and stored again with the template id set.
		/// SingleOrDefault throws if several stored reports match. Other entity types, or no match,
		/// get a new MTaskReport stamped with the current local time.
		/// </summary>
		protected override MReport CreateReport(ReportContext context, TBReportStorageEntry.EntityType type)
		{
			MReportTemplate reportTemplate = context.ReportTemplate;
			if (type == TBReportStorageEntry.EntityType.Task)
			{
				MReport mReport = MLApplication.MLInstance.ReportManager.FindAllEntityReports(context.Entity.Id, type, reportTemplate.ReportType, reportTemplate.EntityTemplReportTemplId, context.SourceStatus, context.DestinationStatus, context.ReportTemplate.EntityTemplReportTemplId, context.TaskAllocId).SingleOrDefault();
				if (mReport != null)
				{
					mReport.EntityTemplReportTemplId = reportTemplate.EntityTemplReportTemplId;
					// The removal passes null in the two template-id positions that the lookup
					// above filled in.
					MLApplication.MLInstance.ReportManager.Remove(context.Entity.Id, type, reportTemplate.ReportType, null, context.SourceStatus, context.DestinationStatus, null, context.TaskAllocId);
					MLApplication.MLInstance.ReportManager.Store(mReport, 0, context.SourceStatus, context.DestinationStatus);
					return mReport;
				}
			}
			return new MTaskReport(reportTemplate, context.Entity.Id, context.TaskAllocId)
			{
				CreationTimeStamp = DateTime.Now
			};
		}

		protected override void UpdateMenuVisibilities()
		{
			UpdateTripStatusValues();
			// Equivalent to ActiveTaskInTripStarted() or TripStatus equal to None; any other trip
			// status with no started active task blocks Proceed.
			bool tripAllowsProceed = ActiveTaskInTripStarted() || (!ActiveTaskInTripStarted() && MLApplication.MLInstance.ResourceModel.TripStatus == (int)ResourceTripStatusEnum.None);
            // Enabled only when no mandatory row holds a report whose status is not Fullfilled,
            // each visible appointment requirement has both ends, and the trip allows it. A
            // mandatory row with no report yet does not block. Example: one mandatory row whose
            // report is still open keeps Proceed disabled whatever the appointment state.
            ProceedCommand.IsEnabled = !ReportRows.Any((ReportListViewModel.ReportInstanceRow row) => row != null && row.Context != null && row.Context.ReportTemplate != null && row.Mandatory && row.Context.Report != null && row.Context.Report.Status != (int)MReport.ReportStatus.Fullfilled) && (!IsSetAppointmentVisible || (AppointmentInterval.StartTime.HasValue && AppointmentInterval.EndTime.HasValue)) && (!IsSetAppointmentSlotVisible || (AppointmentSlot.StartDt.HasValue && AppointmentSlot.EndDt.HasValue)) && tripAllowsProceed;
		}

		public void OnSetAppointment()
		{
			// The picked date comes back through OnTaskAppointmentDateSelected.
			SetTaskAppointmentDateSearchViewModel searchViewModel = new SetTaskAppointmentDateSearchViewModel(base.Entity as MTask, true, false)
			{
                OnDateSelected = OnTaskAppointmentDateSelected
			};
			XScreen xScreen = MLApplication.MLInstance.XViewFatory.ResourceAgendaScreen(searchViewModel);
			XApplication.Instance.BackToPreviousMarker(STACKMARK);
            XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
            // Runs after the base disposal, so the handler stays attached until base cleanup is
            // done.
            MLApplication.MLInstance.ResourceModel.PropertyChanged -= OnResourceModelPropertyChanged;
		}

		public void OnAppointmentBooking()
		{
			AppointmentBookingViewModel bookingViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateAppointmentBookingViewModel((MTask)Entity);
			// Delegate.Combine keeps any callback the factory already set and adds this one after
			// it.
			bookingViewModel.ConfirmCallBack = (Action<MTask, MAppointmentSlot>)Delegate.Combine(bookingViewModel.ConfirmCallBack, delegate (MTask t, MAppointmentSlot slot)
            {
                OnPropertyChanged("Entity");
                // Storing the slot and rerunning the visibility check lets Proceed enable once the
                // slot has both ends.
                AppointmentSlot = slot;
                StatusColorAppointmentSlot = "#90EE90";
                OnPropertyChanged("AppointmentSlot");
                OnPropertyChanged("StatusColorAppointmentSlot");
                UpdateMenuVisibilities();
            });
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/AppointmentBooking.html", bookingViewModel);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

        /// <summary>
        /// The picked date seeds both the appointment day and the start time; the end time is left
        /// for the user to enter.
        /// </summary>
        protected virtual void OnTaskAppointmentDateSelected(DateTime? date, List<ICalendarItem> calendarItems)
		{
            SetAppAndOnHoldConfVm = new SetAppointmentAndOnHoldConfirmationVm(base.Entity as MTask)
            {
                OnConfirmed = OnTaskAppointmentConfirmed,
                DateAppointment = date,
                TimeAppointmentFrom = date
            };
            XScreen xScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/TaskAppointment.html", SetAppAndOnHoldConfVm);
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
			XApplication.Instance.NavigateTo(xScreen, NavigationType.Back);
		}

		protected void OnTaskAppointmentConfirmed(AppointmentConfirmed ac)
		{
			// The interval is taken from the confirmation view model, not from the argument.
			AppointmentInterval = SetAppAndOnHoldConfVm.AppointmentInterval;
			OnPropertyChanged("AppointmentInterval");
			StatusColorAppointment = "#90EE90";
			OnPropertyChanged("StatusColorAppointment");
			UpdateMenuVisibilities();
		}

		/// <summary>
		/// idx indexes FilledReports directly, so an out-of-range index throws. The template is
		/// found by matching its title to the entry's Name, then the report by Id, where an Id of 0
		/// takes the first fulfilled report. The report is marked fulfilled and its summary opened
		/// if one is defined, otherwise a warning is shown; with no match only a log line is
		/// written.
		/// </summary>
		public void OpenFilledReport(int idx)
		{
			MTask mTask = base.Entity as MTask;
			if (mTask == null || mTask.Reports == null)
			{
                Logger.warn("No reports found");
				return;
			}
			FilledReport fr = FilledReports[idx];
			MReport report = null;
			foreach (MReportTemplate report2 in mTask.Reports)
			{
				if (report2.FulfilledReports != null && fr.Name.Equals(report2.ReportTitle))
				{
                    report = report2.FulfilledReports.FirstOrDefault((MReport x) => fr.Id == 0 || x.Id == fr.Id);
					if (report != null)
					{
						report.EntityTemplReportTemplId = report2.EntityTemplReportTemplId;
						report.Status = (int)MReport.ReportStatus.Fullfilled;
						ReportContext context = new ReportContext(mTask, report2, report, 0, report2.SourceStatus, report2.DestinationStatus, mTask.TaskAllocId);
						BaseReportViewModel summaryReportViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateReportViewModel(context, true);
						if (summaryReportViewModel.IsSummaryVisible())
						{
							XApplication.Instance.BackToPreviousMarker(STACKMARK);
							summaryReportViewModel.HistoryReport = true;
							summaryReportViewModel.OpenSummaryView();
						}
						else
						{
							MLApplication.MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning", Array.Empty<object>()), MApplication.Translate("ReportSummaryViewNotDefined", "taskReport Summary View is not defined", Array.Empty<object>()), MessageType.Warn);
						}
						return;
					}
				}
			}
            Logger.warn("Filled report with idx {0} not found", idx);
		}

		/// <summary>
		/// Menu entries are added in this order: purchase material, proceed, start trip, end trip.
		/// </summary>
		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(PurchaseMaterialCmd);
			xcs.AddMenuElement(ProceedCommand);
			xcs.AddMenuElement(StartTripToHomeCommand);
			xcs.AddMenuElement(EndTripToHomeCommand);
		}
	}
	/// <summary>
	/// Acts only when the call failed: the pre step logs and shows the exception message, then the
	/// background step asks for an immediate synchronization. Success is not handled here.
	/// </summary>
	public class TripToHomeAsyncHandler : IAsyncResultHandler<object>
	{
		public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
		{
			if (exception != null)
			{
				MEventHandler mEventHandler = new MEventHandler();
                mEventHandler.OnEventPre = delegate(MEvent e)
				{
                    Logger.error("Exception TripToHomeAsyncHandler: " + exception.Message);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", Array.Empty<object>()), exception.Message, MessageType.Error);
					return EventResult.OK(null);
				};
				mEventHandler.OnEventBackground = delegate(MEvent e, EventResult r)
				{
					// The synchronization manager may be null, in which case nothing is forced.
					MLApplication.MLInstance.MOTModel.SynchronizationManager?.ForceNow();
					return EventResult.OK(null);
				};
				MLApplication.MLInstance.ExecuteEvent(mEventHandler);
			}
		}
	}
	public class SetAppointmentAndOnHoldConfirmationVm : TaskAppointmentConfirmationViewModel
	{
		public MTimeInterval AppointmentInterval { get; set; }

		public SetAppointmentAndOnHoldConfirmationVm(MTask t)
			: base(t, false, null)
		{
		}

		/// <summary>
		/// Builds the interval from the day of DateAppointment and the hour and minute of the from
		/// and to times, with seconds set to zero; any of the three being null throws. It is
		/// accepted only if end is after start. Example: from 09:30 to 09:30 gives 0 minutes and an
		/// error; to 10:15 gives 45 and succeeds.
		/// </summary>
		protected override EventResult OnOkPressedBack(MEvent ev, EventResult param)
		{
            MTimeInterval aI = new MTimeInterval();
			DateTime day = DateAppointment.Value;
			DateTime from = TimeAppointmentFrom.Value;
			aI.StartTime = new DateTime(day.Year, day.Month, day.Day, from.Hour, from.Minute, 0);
			DateTime to = TimeAppointmentTo.Value;
			aI.EndTime = new DateTime(day.Year, day.Month, day.Day, to.Hour, to.Minute, 0);
			AppointmentInterval = aI;
			TimeSpan? timeSpan = AppointmentInterval.EndTime - AppointmentInterval.StartTime;
			if (Convert.ToInt32(timeSpan.Value.TotalMinutes) > 0)
			{
				return EventResult.OK(null);
			}
			MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", Array.Empty<object>()), MApplication.Translate("TaskAppointment_EndConstraintError", "End must be after start", Array.Empty<object>()), MessageType.Error);
			return EventResult.Canceled();
		}

		protected override void OnOkPressedPost(MEvent ev, EventResult param)
		{
			// The argument is null because the receiving handler reads AppointmentInterval from
			// this object instead.
			OnConfirmed.Invoke(null);
			XApplication.Instance.BackToPreviousMarker(ReportListViewModel.STACKMARK);
		}
	}
}
