/*
 * Decides which task-detail menu commands are visible and enabled, and turns command presses into
 * task state-machine events. The visibility predicates combine the task's status, task type
 * parameters, user grants, trip status and the TaskFSM transition table. AssignMenuCommands
 * registers the commands on the screen, and SetMenuStyle marks one of them as primary according to
 * the task status. Most pre handlers dispatch an FSM event with OnTransitionDone as callback and
 * return Canceled; Unpark and Complete instead return OK from the pre step and dispatch in their
 * back handlers. OnTransitionDone then refreshes bound properties on the UI thread and recomputes
 * menu visibilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppBase.Gui.Command;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Task;
using MOT.Extensions;
using MOT.Managers;
using MOT.Storage;

namespace MOT.ViewModel.Task;

public partial class MLTaskDetailsViewModel : XViewModel, IDebugReport 
{
    /// <summary>
    /// Shows "complete at actual location" only when no trip is running, the task has no father,
    /// its type sets MOT_LOCATION_COMPLETE_ALLOWED to nonzero, it has an actual position location,
    /// and the task itself is InWork. Each check returns false at the first failure.
    /// </summary>
    protected virtual bool IsCompleteActualLocationVisible()
    {
        if (MLApplication.MLInstance.ResourceModel.TripStatus != (int)MOT.Model.ResourceTripStatusEnum.None)
        {
            return false;
        }

        if (MTask.Father != null)
        {
            return false;
        }

        var taskType = MTask.TaskType;

        if (taskType.ParameterValueAsInt("MOT_LOCATION_COMPLETE_ALLOWED") == 0)
        {
            return false;
        }

        if (string.IsNullOrEmpty(MTask.ActualPositionLocation))
        {
            return false;
        }

        // Requires at least one position at the actual location that is not both read-only and
        // closed. If every position there is read-only and closed, there is nothing left to
        // complete.
        if (!(from x in MTask.PositionsAtLocation(MTask.ActualPositionLocation)
              where !x.ReadOnly || x.State != MTaskPositionStateConstants.CLOSED
              select x).Any())
        {
            return false;
        }

        // For a father task, open positions count only from children that are not Closed,
        // Completed or Aborted. Otherwise the task's own positions count only if the task itself
        // is not in one of those states. Example: a father with one Completed child holding open
        // positions and one InWork child whose positions are all closed yields false.
        bool hasOpenPositions = false;
        var closedStates = new Set<TaskStatus>(TaskStatus.Closed, TaskStatus.Completed, TaskStatus.Aborted);
        if (MTask.IsFather)
        {
            // OrEmptyIfNull lets a father with no child list pass through the loop, leaving
            // hasOpenPositions false.
            IEnumerable<MTask> ts = MTask.Children.OrEmptyIfNull();
            foreach (MTask t in ts)
            {
                if (!closedStates.Contains(t.Status.ToTaskStatus()))
                {
                    hasOpenPositions |= TaskHasOpenPositions(t);
                }
            }
        }
        else if (!closedStates.Contains(MTask.Status.ToTaskStatus()))
        {
            hasOpenPositions |= TaskHasOpenPositions(MTask);
        }

        if (hasOpenPositions == false)
        {
            return false;
        }

        // Even with open positions, the command appears only while the task itself is InWork.
        return MTask.Status.ToTaskStatus() == TaskStatus.InWork;
    }

    /// <summary>
    /// Returns true as soon as one position is not in the CLOSED state. A null task, a null
    /// position list or an empty list counts as having none open.
    /// </summary>
    protected bool TaskHasOpenPositions(MTask t)
    {
        if (t == null || t.Positions == null || t.Positions.Count == 0)
            return false;
        foreach (MTaskPosition pos in t.Positions)
        {
            if (pos.State != MTaskPositionStateConstants.CLOSED)
                return true;
        }
        return false;
    }

    protected virtual bool IsCompleteEnabled()
    {
        return IsResourceInWork();
    }

    /// <summary>
    /// Close needs all four conditions: the FSM validates an active "CloseTask" transition to
    /// Closed from the current status, the task type is not WORK_BASKET_ONLY, the transition table
    /// contains status to Closed, and no trip is running.
    /// </summary>
    protected virtual bool IsCloseVisible()
    {
        return MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ValidateTransition(MTask,
                   MTask.Status, TaskStatus.Closed.ToInt(), "CloseTask").Active &&
            !MTask.TaskType.IsParameterTrue("WORK_BASKET_ONLY", false) &&
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(MTask.Status,
                TaskStatus.Closed.ToInt()) && MLApplication.MLInstance.ResourceModel.TripStatus == (int)MOT.Model.ResourceTripStatusEnum.None;
    }

    protected virtual bool IsTaskStartedFromWorkBasket()
    {
        return MTask.InWorkBasket;
    }

    protected virtual bool IsStartWorkVisible()
    {
        // Start work needs the workflow transition first; after that it is shown for tasks whose
        // geolocation is not relevant in any status, and for other tasks only once the trip has
        // started.
        if (!MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(MTask.Status, TaskStatus.InWork.ToInt(), "StartTask"))
        {
            return false;
        }

        if (MTask.GeolocationNotRelevant)
        {
            return true;
        }

        if (MTask.Status == TaskStatus.TripStarted.ToInt())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Remote start needs the ALLOW_REMOTE_WORK type parameter, a time info not already in remote
    /// work, and a "RemoteStartTask" transition to InWork. A null TimeInfo hides the command.
    /// </summary>
    protected virtual bool IsStartRemoteWorkVisible()
    {
        return MTask.TaskType.IsParameterTrue("ALLOW_REMOTE_WORK", false) &&
               (MTask.TimeInfo != null && !MTask.TimeInfo.RemoteWork) &&
               MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(MTask.Status,
                   TaskStatus.InWork.ToInt(), "RemoteStartTask");
    }

    protected virtual bool IsEditPendingReportVisiblity()
    {
        return TaskOverviewType.Equals(TaskOverviewType.Pending);
    }

    /// <summary>
    /// Parking needs all of the following: a parkable task that is not a support task, and a
    /// resource calendar whose partition type is not 10. It also needs the park grant, a user
    /// resource allowed to park, a trip status other than Back, an FSM transition to Parked, and
    /// IsNetworkProcessed. A null schedule info, calendar, user or resource short-circuits to false
    /// before it is dereferenced.
    /// </summary>
    protected virtual bool IsParkTaskAllowed(MTask t)
    {
        return t.Parkable &&
               !t.Support &&
               t.ScheduleInfo != null &&
               t.ScheduleInfo.ResourceCalendar != null &&
               t.ScheduleInfo.ResourceCalendar.PartitionType != 10 &&
               MLApplication.MLInstance.UserGrants.CanPARK_TASK_ALLOWED(false) &&
               MLApplication.MLInstance.ResourceModel.User != null &&
               MLApplication.MLInstance.ResourceModel.User.Resource != null &&
               MLApplication.MLInstance.ResourceModel.User.Resource.CanParkTask &&
               MLApplication.MLInstance.ResourceModel.TripStatus != (int)MOT.Model.ResourceTripStatusEnum.Back &&
               MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(t.Status,
                   TaskStatus.Parked.ToInt()) && IsNetworkProcessed();
    }

    /// <summary>
    /// Unparking is blocked by another task unless there is no active task, the active task is
    /// Acknowledged or Parked, or it is this same task. This task must itself be Parked, and the
    /// FSM must allow Parked back to its PreviousStatus, the status OnUnparkPre restores.
    /// </summary>
    protected virtual bool IsUnparkTaskAllowed(MTask t)
    {
        MTask task = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
        return (task == null ||
                task.Status == TaskStatus.Acknowledged.ToInt() || task.Status == TaskStatus.Parked.ToInt() || t.Id == task.Id) &&
               t.ScheduleInfo != null &&
               t.ScheduleInfo.ResourceCalendar != null &&
               t.ScheduleInfo.ResourceCalendar.PartitionType != 10 &&
               MLApplication.MLInstance.UserGrants.CanPARK_TASK_ALLOWED(false) &&
               MLApplication.MLInstance.ResourceModel.User != null &&
               MLApplication.MLInstance.ResourceModel.User.Resource != null &&
               MLApplication.MLInstance.ResourceModel.User.Resource.CanParkTask &&
               t.Status == TaskStatus.Parked.ToInt() &&
               MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(TaskStatus.Parked.ToInt(),
                   t.PreviousStatus);
    }

    protected virtual bool IsAddReportAllowed(MTask t)
    {
        // Visible when ReportManager offers at least one report template for the current status. A
        // null list counts as none.
        List<MReportTemplate> optionalReports = ReportManager.GetReportsFromToCurrentStatus(MTask);
        return (optionalReports != null && optionalReports.Any());
    }

    /// <summary>
    /// Appointments can be set only from the workbasket or plannable overview, for tasks that are
    /// OnHold, Clean, Ready or CustomerPending. A null task gives false.
    /// </summary>
    public virtual bool IsSetTaskAppointmentAllowed(MTask t)
    {
        if (t != null && (TaskOverviewType == TaskOverviewType.Workbasket ||
                          TaskOverviewType == TaskOverviewType.Plannable))
        {
            return t.Status == TaskStatus.OnHold.ToInt() || t.Status == TaskStatus.Clean.ToInt() ||
                   t.Status == TaskStatus.Ready.ToInt() || t.Status == TaskStatus.CustomerPending.ToInt();
        }

        return false;
    }

    /// <summary>
    /// Uses the same statuses as IsSetTaskAppointmentAllowed plus Assigned, and is also allowed
    /// from the scheduled overview.
    /// </summary>
    public virtual bool IsSetTaskAppointmentAssignAllowed(MTask t)
    {
        if (t != null &&
            (TaskOverviewType == TaskOverviewType.Scheduled ||
             TaskOverviewType == TaskOverviewType.Workbasket
             || TaskOverviewType == TaskOverviewType.Plannable))
        {
            return t.Status == TaskStatus.Assigned.ToInt() || t.Status == TaskStatus.OnHold.ToInt() ||
                   t.Status == TaskStatus.Clean.ToInt() || t.Status == TaskStatus.Ready.ToInt() ||
                   t.Status == TaskStatus.CustomerPending.ToInt();
        }

        return false;

    }

    protected virtual bool IsResourceInWork()
    {
        // A support task counts as in work whatever the resource state; otherwise the resource
        // model decides.
        return (MTask != null && MTask.Support) || MLApplication.MLInstance.ResourceModel.IsInWork();
    }

    /// <summary>
    /// Trip start is never offered for tasks whose geolocation is not relevant, nor without an FSM
    /// transition to TripStarted. It is then shown for Accepted tasks, or for InWork or Restored
    /// tasks that are in remote work or whose type sets ALLOW_INWORK_TO_TRIPSTARTED. Example: an
    /// InWork task with RemoteWork true returns true at the remote-work check.
    /// </summary>
    protected virtual bool IsStartTripVisible()
    {
        if (MTask.GeolocationNotRelevant)
        {
            return false;
        }

        if (!MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(MTask.Status,
            TaskStatus.TripStarted.ToInt()))
        {
            return false;
        }

        if (IsTripStartVisibleByTaskStatus(MTask.Status))
        {
            return true;
        }

        bool statusInWorkOrRestored = MTask.Status == TaskStatus.InWork.ToInt() ||
                                      MTask.Status == TaskStatus.Restored.ToInt();

        // A null time info counts as not in remote work, as in IsStartRemoteWorkVisible.
        if (statusInWorkOrRestored && MTask.TimeInfo != null && MTask.TimeInfo.RemoteWork)
        {
            return true;
        }

        if (statusInWorkOrRestored &&
            MTask.TaskType.IsParameterTrue("ALLOW_INWORK_TO_TRIPSTARTED", false))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Overridable hook; the base version allows trip start directly only from Accepted.
    /// </summary>
    protected virtual bool IsTripStartVisibleByTaskStatus(int taskStatus)
    {
        return taskStatus == TaskStatus.Accepted.ToInt();
    }

    /// <summary>
    /// Guards run in order: the workbasket grant, a task, no active inventory count, and a task
    /// node, if present, in state "Active". Next comes no active task other than an Acknowledged or
    /// Parked one. Only after all of these pass does workbasket membership decide the result.
    /// </summary>
    public virtual bool IsSelfDispatchWorkaBasketAllowed()
    {
        if (!MLApplication.MLInstance.UserGrants.CanWORKBASKET_ENABLED(false))
        {
            return false;
        }

        if (MTask == null)
        {
            return false;
        }

        if (InventoryCountStorage.Instance.ActiveInventoryTask != null)
        {
            return false;
        }

        if (MTask.TaskNode != null && !MTask.TaskNode.State.Equals("Active"))
        {
            return false;
        }


        if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null &&
            MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Status != TaskStatus.Acknowledged.ToInt() &&
            MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Status != TaskStatus.Parked.ToInt())
        {
            return false;
        }

        if (MLApplication.MLInstance.MOTModel.TaskModel.IsWorkBasketTask(MTask.Id))
        {
            return true;
        }

        return false;
    }

    public virtual bool IsSelfDispatchForPullTaskAllowed()
    {
        // With the pulled-task grant, only tasks in the Pull status qualify.
        if (MLApplication.MLInstance.UserGrants.CanTASKLIST_PULLED_ENABLED(false))
        {
            return MTask.Status.Equals(TaskStatus.Pull.ToInt());
        }

        return false;
    }

    public virtual bool IsSelfDispatchForSharedTaskAllowed()
    {
        return false;
    }

    /// <summary>
    /// Changing the duration needs the grant and one of the statuses listed in
    /// CheckChangeTaskDurationStatus, all of them before work has started.
    /// </summary>
    public virtual bool IsChangeTaskDurationVisible()
    {
        bool statusAllowed = CheckChangeTaskDurationStatus();
        return
            MLApplication.MLInstance.UserGrants.CanCAN_CHANGE_TASKDURATION(false) &&
            statusAllowed;
    }

    protected virtual bool CheckChangeTaskDurationStatus()
    {
        return
            MTask.Status == TaskStatus.ReadyToClean.ToInt() ||
            MTask.Status == TaskStatus.Clean.ToInt() ||
            MTask.Status == TaskStatus.CustomerPending.ToInt() ||
            MTask.Status == TaskStatus.Ready.ToInt() ||
            MTask.Status == TaskStatus.PreAssigned.ToInt() ||
            MTask.Status == TaskStatus.Forwarded.ToInt() ||
            MTask.Status == TaskStatus.Assigned.ToInt() ||
            MTask.Status == TaskStatus.OnHold.ToInt() ||
            MTask.Status == TaskStatus.Rejected.ToInt();
    }

    /// <summary>
    /// Commands are registered here in a fixed order; their visibility, enablement and style are
    /// set separately.
    /// </summary>
    public override void AssignMenuCommands(XScreen screen)
    {
        screen.AddMenuElement(MiExecuteNetwork);
        screen.AddMenuElement(MiRestartNetwork);
        screen.AddMenuElement(MiAccept);
        screen.AddMenuElement(MiStartTrip);
        screen.AddMenuElement(MiStartWork);
        screen.AddMenuElement(MiStartRemoteWork);
        screen.AddMenuElement(MiInWorkReport);
        screen.AddMenuElement(MiComplete);
        screen.AddMenuElement(MiCompleteActualLocation);
        screen.AddMenuElement(MiClose);
        screen.AddMenuElement(MiAddReport);
        screen.AddMenuElement(StartTripToHomeCommand);
        screen.AddMenuElement(EndTripToHomeCommand);
        screen.AddMenuElement(MiSelfDispatchScheduledTask);
        screen.AddMenuElement(MiSelfDispatchWBTask);
        screen.AddMenuElement(MiSelfDispatchPullTask);
        screen.AddMenuElement(MiSelfDispatchSharedTask);
        screen.AddMenuElement(MiSelfDispatchFirstPlannedTask);
        screen.AddMenuElement(MiSetAppointment);
        screen.AddMenuElement(MiSetAppointmentAndAssign);
        screen.AddMenuElement(MiAppointmentBooking);
        screen.AddMenuElement(MiForwardSe);
        screen.AddMenuElement(MiSplitTask);
        screen.AddMenuElement(MiPutInWb);
        screen.AddMenuElement(MiReject);
        screen.AddMenuElement(MiRestored);
        screen.AddMenuElement(MiHold);
        screen.AddMenuElement(MiHoldInWorkbasket);
        screen.AddMenuElement(MiHoldAndSetAppointment);
        screen.AddMenuElement(MiHoldAndSetAppointmentSlot);
        screen.AddMenuElement(MiSetCustomerPending);
        screen.AddMenuElement(MiPark);
        screen.AddMenuElement(MiUnpark);
        screen.AddMenuElement(MiRemoveFromWb);
        screen.AddMenuElement(MiAcceptProjectTask);
        screen.AddMenuElement(MiStartProjectTask);
        screen.AddMenuElement(MiSupportTask);
        screen.AddMenuElement(MiAddOnPosition);
        screen.AddMenuElement(MiEditPendingReport);
        screen.AddMenuElement(MiRefuse);
        screen.AddMenuElement(MiEditDetails);
    }

    /// <summary>
    /// After the base style, at most one command per status is made primary. For Acknowledged, the
    /// first of Accept, Start trip and Start work that is both enabled and visible wins: with
    /// Accept hidden and Start trip enabled and visible, Start trip becomes primary. InWork and
    /// Completed set Complete or Close without checking their state.
    /// </summary>
    public override void SetMenuStyle()
    {
        base.SetMenuStyle();
        if (MTask == null)
        {
            return;
        }

        switch (MTask.Status)
        {
            case (int)TaskStatus.Acknowledged:
                if (MiAccept.IsEnabled && MiAccept.IsVisible)
                { 
                    MiAccept.Style = CommandStyle.Primary;
                }
                else if (MiStartTrip.IsEnabled && MiStartTrip.IsVisible)
                {
                    MiStartTrip.Style = CommandStyle.Primary;
                }
                else if (MiStartWork.IsEnabled && MiStartWork.IsVisible)
                {
                    MiStartWork.Style = CommandStyle.Primary;
                }
                break;
            case (int)TaskStatus.Accepted:
                if (MiStartTrip.IsEnabled && MiStartTrip.IsVisible)
                {
                    MiStartTrip.Style = CommandStyle.Primary;
                }
                else if (MiStartWork.IsEnabled && MiStartWork.IsVisible)
                {
                    MiStartWork.Style = CommandStyle.Primary;
                }
                break;
            case (int)TaskStatus.TripStarted:
                if (MiStartWork.IsEnabled && MiStartWork.IsVisible)
                {
                    MiStartWork.Style = CommandStyle.Primary;
                }
                break;
            case (int)TaskStatus.InWork:
                MiComplete.Style = CommandStyle.Primary;
                break;
            case (int)TaskStatus.Completed:
                MiClose.Style = CommandStyle.Primary;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Completion callback passed with every FSM dispatch in this class; it does nothing when there
    /// is no task.
    /// </summary>
    public virtual void OnTransitionDone(TaskFsmTransition transition)
    {
        if (MTask == null)
        {
            return;
        }

        // Clears the cached network status so that it is read again after the transition.
        TaskStatusNetwork = null;
        // Property notifications are posted to run on the UI thread, while SetMenusVisibilities
        // runs at once on the calling thread.
        MLApplication.MLInstance.PostponeExecuteInUI(delegate
        {
            Logger.info("MLTaskDrtails: OnTransitionDone");
            OnPropertyChanged("StatusAndTime");
            OnPropertyChanged("MTask");
            OnPropertyChanged("IsActiveInWorkTask");
        });

        SetMenusVisibilities();
    }

    /// <summary>
    /// The FSM event is dispatched directly from the pre step with OnTransitionDone as callback,
    /// and Canceled is returned; the single-step handlers below follow the same pattern.
    /// </summary>
    public virtual EventResult OnTaskAcceptPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(GetAcceptEvent(), MTask,
            OnTransitionDone);
        return EventResult.Canceled();
    }

    /// <summary>
    /// Task types with GEOLOCATION_NOT_RELEVANT have no trip step, so accepting them also starts
    /// them.
    /// </summary>
    protected TaskFsmEvent GetAcceptEvent()
    {
        if (MTask.TaskType.IsParameterTrue("GEOLOCATION_NOT_RELEVANT", false))
        {
            return new AcceptAndStartEvent();
        }

        return new AcceptEvent();
    }

    protected virtual EventResult OnTaskRejectPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new RejectEvent(), MTask,
            OnTransitionDone);
        return EventResult.Canceled();
    }

    protected virtual EventResult OnTaskStartWorkPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new StartWorkEvent(), MTask,
            OnTransitionDone);
        return EventResult.Canceled();
    }

    EventResult OnTaskStartRemoteWorkPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new StartRemoteWorkEvent(), MTask,
            OnTransitionDone);
        return EventResult.Canceled();
    }

    /// <summary>
    /// The four hold handlers differ only in the flags set on HoldEvent: plain hold, hold into
    /// workbasket, hold with appointment, and hold with appointment slot.
    /// </summary>
    protected virtual EventResult OnTaskHoldPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new HoldEvent { IntoWorkbasket = false },
            MTask, OnTransitionDone);
        return EventResult.Canceled();
    }

    EventResult OnTaskRestored(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new RestoredEvent(), MTask,
            OnTransitionDone);
        return EventResult.Canceled();
    }

    protected virtual EventResult OnTaskHoldInWorkbasketPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(
            new HoldEvent { IntoWorkbasket = true }, MTask, OnTransitionDone);
        return EventResult.Canceled();
    }

    protected virtual EventResult OnTaskHoldAndSetAppointmentPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new HoldEvent { IsSetAppointment = true },
            MTask, OnTransitionDone);
        return EventResult.Canceled();
    }

    protected virtual EventResult OnTaskHoldAndSetAppointmentSlotPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(
            new HoldEvent { IsSetAppointmentSlot = true }, MTask, OnTransitionDone);
        return EventResult.Canceled();
    }

    /// <summary>
    /// Shared self-dispatch is enabled only while no task is active.
    /// </summary>
    protected virtual bool IsSelfDispatchForSharedTaskEnable()
    {
        return MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask == null;
    }

    protected virtual EventResult OnInWorkPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new InWorkEvent(), MTask,
            OnTransitionDone);
        return EventResult.Canceled();
    }

    /// <summary>
    /// The calendar check runs inside ExecuteEvent. Its first delegate shows a warning and returns
    /// Canceled when the calendar forbids parking, the second dispatches ParkEvent, and the third
    /// does nothing. The outer method returns Canceled in every case.
    /// </summary>
    protected EventResult OnParkPre(MEvent ev)
    {
        MLApplication.MLInstance.ExecuteEvent(new MEventHandler(delegate
        {
            if (!CheckSchedPartAllowParam("MOT", "FUNC_ALLOW_PARKTASK"))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"),
                    MApplication.Translate("CurrentResourseCalendar_NotAllowedToParkTask",
                        "Calendar entry does not allow to park task"));
                return EventResult.Canceled();
            }

            return EventResult.OK(null);
        }, delegate (MEvent e, EventResult r)
        {
            MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new ParkEvent(), MTask,
                OnTransitionDone);
            return EventResult.OK(null);
        }, delegate (MEvent e, EventResult r)
        {
        }));
        return EventResult.Canceled();
    }

    /// <summary>
    /// Returns true when there is no current calendar, or when neither a calendar-level parameter
    /// nor a matching item-level parameter with this type and name exists. The matching item is the
    /// first scheduler partition item whose region id, as text, equals the task's RegionId and
    /// whose business unit equals the task's BUSINESS_UNIT_ID field.
    /// </summary>
    protected virtual bool CheckSchedPartAllowParam(string type, string name)
    {
        if (MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar != null)
        {
            MSchedPartParameter calendarParam = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar
                                                                .SchedParameter?.FirstOrDefault(sp => sp.Type == type && sp.Name == name);
            MSchedulerPartitionItem schedItem = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar
                                                                 .SchedPartItems?.FirstOrDefault(i =>
                                                                     i.RegionId.ToString() == MTask.RegionId && i.BuId ==
                                                                     MTask.GetAdditionalField<int?>("BUSINESS_UNIT_ID"));
            MSchedPartItemParameter schedItemParam =
                schedItem?.Parameters.FirstOrDefault(sp => sp.Type == type && sp.Name == name);

            if (calendarParam == null && schedItemParam == null)
            {
                return true;
            }

            bool calendarParamBool = ParametersStorage.Str2Bool(calendarParam?.Value);
            bool itemParamBool = ParametersStorage.Str2Bool(schedItemParam?.Value);
            // An item parameter overrides the calendar one: calendar true with item false gives
            // false, and calendar false with item true gives true. When both values read as false,
            // the result is also false.
            if ((calendarParamBool && schedItemParam != null && !itemParamBool) || (!calendarParamBool && !itemParamBool))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Maps the status the task had before parking to the matching unpark event, which is handed on
    /// as the result value.
    /// </summary>
    protected virtual EventResult OnUnparkPre(MEvent ev)
    {
        TaskFsmEvent taskEvent = null;
        switch (MTask.PreviousStatus)
        {
            case (int)TaskStatus.Accepted:
                taskEvent = new UnParkToAcceptedEvent();
                break;
            case (int)TaskStatus.TripStarted:
                taskEvent = new UnParkToTripStartedEvent();
                break;
            case (int)TaskStatus.InWork:
                taskEvent = new UnParkToInWorkEvent();
                break;
            case (int)TaskStatus.Restored:
                taskEvent = new UnParkToRestoredEvent();
                break;
            default:
                break;
        }

        if (taskEvent == null)
        {
            // PreviousStatus values other than Accepted, TripStarted, InWork and Restored have no
            // unpark event and raise here.
            throw new ArgumentException("Not handled unpark status. Previous status was " +
                                        MTask.PreviousStatus);
        }

        return EventResult.OK(taskEvent);
    }

    protected virtual EventResult OnUnparkBack(MEvent ev, EventResult result)
    {
        // Reads the TaskFsmEvent that OnUnparkPre placed in its OK result.
        TaskFsmEvent taskEvent = result.ResultValue as TaskFsmEvent;
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(taskEvent, MTask, OnTransitionDone);
        return EventResult.Canceled();
    }

    /// <summary>
    /// Completion is split: this pre step returns OK without a value, and OnTaskCompleteBack
    /// dispatches CompleteEvent.
    /// </summary>
    protected virtual EventResult OnTaskCompletePre(MEvent ev)
    {
        return EventResult.OK(null);
    }

    protected virtual EventResult OnTaskCompleteBack(MEvent ev, EventResult result)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.DispatchTaskEvent(new CompleteEvent(), MTask,
            OnTransitionDone);
        return EventResult.Canceled();

    }

    /// <summary>
    /// Hands the work to the task model instead of dispatching an FSM event, so OnTransitionDone is
    /// not passed as a callback here.
    /// </summary>
    protected virtual EventResult OnTaskCompleteActialLocationPre(MEvent ev)
    {
        MLApplication.MLInstance.MOTModel.TaskModel.CompleteActualLocation(MTask);
        return EventResult.Canceled();
    }

    /// <summary>
    /// Asks for confirmation first, passing MiCompleteActualLocation.OnEvent to the dialog as its
    /// callback.
    /// </summary>
    protected virtual void OnLocationCompletedPressed(object o)
    {
        MApplication.Instance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"),
            MApplication.Translate("AreYouSure", "Are you sure?"), MiCompleteActualLocation.OnEvent);
    }
}
