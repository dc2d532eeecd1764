/*
 * Switches the client between online and offline operation by running a process on the server and
 * then applying the matching local steps, and keeps the result as a persisted offline status.
 * Going offline runs GoOfflineBack as an event: it sends the task ids to the server, polls
 * WaitForAsyncProcess until the process finishes, then GoOfflineLocally stops synchronization,
 * pulls the tasks and their attachments, stores the state and builds an offline calendar. Going
 * online first renews the session through RestartCommunication; GoOnlineBack then uploads the
 * processed task data and calendar work activities, waits, stores the state and clears offline
 * data. Both directions set InTransition while they run and call RecoverFromError on any
 * exception. The State field mirrors the OFFLINE_STATUS entry in TempEntityStorage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Resourcecalendar;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Task;
using MOT.Helpers;
using MOT.Model;
using MOT.Sql.sync;
using MOT.Storage;
using MOT.Synchronization;
using MOT.ViewModel.Login;
using Newtonsoft.Json;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Report;
using Log = EvviRel.AppBase.Log;

namespace MOT.Managers
{
  public class OfflineManager
  {
    /// <summary>
    /// Storage key of the last known offline status: the constructor and RecoverFromError read it,
    /// and UpdateState writes or deletes it.
    /// </summary>
    public const string OFFLINE_STATUS = "OFFLINE_STATUS";
    /// <summary>
    /// Storage key of the local time at which offline mode began; GetWorkActivities uses it to pick
    /// which calendar work activities to send back.
    /// </summary>
    public const string OFFLINE_START_DT = "OFFLINE_START_DT";

    /// <summary>
    /// In-memory copy of the last known status. Null counts as online in StateOffline, and
    /// RestartCommunication sets it to null.
    /// </summary>
    protected QrOfflineStatus State;

    /// <summary>
    /// True while a switch or a recovery is running. GoOnline sets it before the session restart
    /// and GoOnlineBack's finally block clears it.
    /// </summary>
    public bool InTransition { get; protected set; }

    public bool OfflineModeAvailable
    {
      get
      {
        return MLApplication.MLInstance.UserGrants.CanOFFLINE_MODE_AVAILABLE();
      }
    }

    public bool CanGoOffline
    {
      get
      {
        // The active task is read on each access, so the answer can change between calls.
        MTask atask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
        // Going offline is only offered with no active task or with the active task in InWork or
        // Completed.
        return OfflineModeAvailable && !IsOffline() && (atask == null || atask.Status == (int)ViewModel.TaskStatus.InWork || atask.Status == (int)ViewModel.TaskStatus.Completed);
      }
    }

    public OfflineManager()
    {
      // Restores the status stored by an earlier run, so IsOffline holds across an app restart;
      // this is null if nothing is stored.
      State = (QrOfflineStatus)new TempEntityStorage().Get(OFFLINE_STATUS);
    }

    public bool IsOffline()
    {
      return StateOffline(State);
    }

    /// <summary>
    /// The resource counts as offline only when it is flagged offline and its process has ended.
    /// Example: ResourceOffline true with the process still running gives false, while
    /// ResourceOffline true and TimedOut gives true.
    /// </summary>
    protected bool StateOffline(QrOfflineStatus state)
    {
      if (state == null) return false;
      return state.ResourceOffline && (state.ProcessState == QrOfflineStatus.OfflineProcessState.COMPLETE || state.ProcessState == QrOfflineStatus.OfflineProcessState.STOPPED || state.TimedOut);
    }

    public void GoOffline()
    {
      // GoOfflineBack is the event body; the second delegate refreshes the menu and queues
      // navigation to the initial screen on the UI thread.
      MEventHandler h = new MEventHandler(GoOfflineBack, (ev, args) => 
      { 
        MLApplication.MLInstance.MainMenuModel?.RefreshMenuVisibilities();
        MLApplication.MLInstance.PostponeExecuteInUI(() => 
          { 
            MLApplication.MLInstance.NavigateToInitialScreenAfterLogin(); 
          }); 
      });
      MLApplication.MLInstance.ExecuteEvent(h);
    }

    private EventResult GoOfflineBack(MEvent ev, EventResult args)
    {
      try
      {
        InTransition = true;

        // Scheduled, active and work-basket task ids are sent so the server can prepare them for
        // offline use.
        var taskIds = GetTaskIdsForOfflineProcessing();
        Log.Logger.info("request offline tasks: " + String.Join(", ", taskIds));
        // The server answers with a process id, which WaitForAsyncProcess polls until the process
        // ends.
        var processId = Communication.MonoService.Instance.GoOffline(taskIds);

        // The local switch runs only after the server process reports COMPLETE. A failed, stopped
        // or timed-out process throws and ends up in the catch below.
        var state = WaitForAsyncProcess(processId, MApplication.Translate("PrepareOfflineMode", "Preparing for Offline Mode: {0}%"));

        GoOfflineLocally(state);
        return EventResult.OK(null);
      }
      catch (Exception ex)
      {
        Log.Logger.error("failed to enable offline mode");
        Log.Logger.error(ex);
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
          MApplication.Translate("OfflineModeFailed", "There was a problem switching to offline mode"), MessageType.Info);
        // Brings local state back in line with whatever the server reached before the failure.
        RecoverFromError();
      }
      finally
      {
        InTransition = false;
      }
      // Reached only through the catch, because the try block returns OK.
      return EventResult.Canceled();

    }

    /// <summary>
    /// The order matters. ForceNow flushes pending changes before the sync thread is stopped. Tasks
    /// and attachments are fetched while communication still runs, and only then is the
    /// communication manager stopped and the state stored. RecoverFromError also calls this when
    /// the server already reports offline.
    /// </summary>
    protected virtual void GoOfflineLocally(QrOfflineStatus state)
    {
      Log.Logger.info("going offline locally");

      MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
      MLApplication.MLInstance.MOTModel.SynchronizationManager.Stop();

      // PreprocessOfflineTask is applied to each task that SyncOfflineTasks returns.
      List<MTask> tasks = MLApplication.MLInstance.MOTModel.TaskModel.SyncOfflineTasks(PreprocessOfflineTask);
      DownloadAttachments(tasks);

      MLApplication.MLInstance.StopCommunicationManager(true);

      UpdateState(state);

      // Read back in GetWorkActivities to filter the work activities recorded while offline.
      new TempEntityStorage().Store(OFFLINE_START_DT, DateTime.Now);

      // it is neccessary to reinitialize communication manager to cancel all current requests
      MLApplication.MLInstance.InitializeCommunicationManager();

      // Offline calendar update
      UpdateOfflineCalendar(true);
    }

    /// <summary>
    /// Builds a resource status result flagged as offline, fits the calendar to the current day and
    /// passes both to ResourceModel.Accept. GoOfflineLocally passes true so that a fresh calendar
    /// is always built when going offline; other callers get one only if no calendar exists.
    /// </summary>
    public virtual void UpdateOfflineCalendar(bool createDummyCalendar = false)
    {
      ResourceModel rm = MLApplication.MLInstance.ResourceModel;
      MResourceStatusSyncResult rsr = new MResourceStatusSyncResult() { Offline = true, Status = rm.Status, Substatus = rm.SubStatus, TripStatus = rm.TripStatus, UserProperty = rm.User.UserProperty };
      MResourceCalendar rcal = rm.CurrentResourceCalendar ?? rm.PlannedResourceCalendar;
      if (createDummyCalendar || rcal == null)
      {
        Log.Logger.info("create dummy offline calendar");
        MResourceCalendar calNew = CreateDummyOfflineCalendar(rm, rcal);
        // Started is true when the resource status isn't INACTIVE. The day's totals and first work
        // start then carry over from the previous calendar, or zero and null if there was none.
        if (calNew.Started)
        {
          calNew.FirstWorkStart = rcal?.FirstWorkStart;
          calNew.PauseTime = rcal?.PauseTime ?? 0;
          calNew.WorkTime = rcal?.WorkTime ?? 0;
        }
        rcal = calNew;
      }
      else
      {
        Log.Logger.info("update dummy offline calendar");
      }

      // Fallback period is the current day, from its start to one second before the end-of-day
      // value.
      if (rcal.Period == null)
      {
        rcal.Period = new MTimeInterval() { StartTime = DateTimeUtils.RoundToBeginOfDay(DateTime.Now), EndTime = DateTimeUtils.RoundToEndOfDay(DateTime.Now).AddSeconds(-1) };
        Log.Logger.info("set dummy calendar period");
      }

      // The period has passed, so the day rolled over while offline and the calendar has to move
      // to today.
      if (rcal.Period.EndTime < DateTime.Now)
      {
        // An open day with no active task is closed with a Stopped activity and the resource is
        // set INACTIVE before rolling over.
        if (rcal.Started && !rcal.Ended && MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask == null)
        {
          Log.Logger.info("calendar not closed, add workActivity from last task close");

          // sync workactivities from task to calendar
          MTask lastTask =
            MLApplication.MLInstance.MOTModel.TaskModel.GetProcessedOfflineTasks()
              .OrderByDescending(t => t?.TimeInfo?.LastWorkEnd)
              .FirstOrDefault(t => t?.TimeInfo?.LastWorkEnd != null);

          MCalendarWorkActivity lastWa = rcal.WorkActivities.LastOrDefault();
          // Example: the last task ended at 17:30 and the last work activity is at 18:00, so the
          // Stopped activity is stamped 18:00. With neither available, the old period end is used.
          DateTime? endTime = lastTask?.TimeInfo?.LastWorkEnd ?? rcal.Period.EndTime;
          // use last work activity time if available and newer
          if (lastWa?.Time != null && lastWa.Time > endTime)
          {
            endTime = lastWa.Time;
          }

          rcal.WorkActivities.Add(new MCalendarWorkActivity() { Status = EMCalendarWorkActivityStatus.Stopped, Time = endTime, TimeZoneOffset = DateTimeUtils.GetTimeZoneOffset() });
          rcal.Ended = true;
          rsr.Status = ResourceStatus.INACTIVE;
        }

        // set calendar start to new day and calendar end as usual
        if (!rcal.Started || rcal.Ended)
        {
          rcal.Period.StartTime = DateTimeUtils.RoundToBeginOfDay(DateTime.Now);
        }
        rcal.Period.EndTime = DateTimeUtils.RoundToEndOfDay(DateTime.Now).AddSeconds(-1);
      }

      // An ended calendar is reset so the new day starts as not started, and it then goes to
      // PlanResCal below.
      if(rcal.Ended)
      {
        ResetCalendar(rcal);
      }

      // A started calendar is reported as the current one, otherwise as the planned one.
      if (rcal.Started)
      {
        rsr.CurrResCal = rcal;
      }
      else
      {
        rsr.PlanResCal = rcal;
      }

      rm.Accept(rsr);
    }

    /// <summary>
    /// Builds a calendar with Id 1 for today. It takes the first calendar activity that is
    /// scheduling, shown on MOT, office hour and not an absence, or an empty activity if none
    /// matches. Work activities, partition and region come from the given calendar when there is
    /// one, otherwise an empty list and "-" placeholders.
    /// </summary>
    protected virtual MResourceCalendar CreateDummyOfflineCalendar(ResourceModel rm, MResourceCalendar cal)
    {
      ICalendarActivity calAct = MLApplication.MLInstance.CalendarActivityManager.GetAll(x => x.Scheduling && x.ShowOnMot && !x.Absence && x.OfficeHour).FirstOrDefault();

      return new MResourceCalendar()
      {
        Id = 1,
        CalendarActivity = calAct == null ? new MCalendarActivity() : new MCalendarActivity(calAct),
        WorkActivities = cal?.WorkActivities ?? new List<MCalendarWorkActivity>(),
        PartitionName = cal?.PartitionName ?? "-",
        Region = cal?.Region ?? "-",
        RegionId = cal?.RegionId,
        Period = new MTimeInterval() { StartTime = DateTimeUtils.RoundToBeginOfDay(DateTime.Now), EndTime = DateTimeUtils.RoundToEndOfDay(DateTime.Now).AddSeconds(-1) },
        Started = rm != null && rm.Status != ResourceStatus.INACTIVE,
        ActivableAfter = DateTime.Now,
        TimeZoneOffset = cal?.TimeZoneOffset ?? DateTimeUtils.GetTimeZoneOffset()
      };
    }

    /// <summary>
    /// Clears the started and ended flags, the first and last work times and the totals, and sets
    /// the offset to the device's current time zone.
    /// </summary>
    protected virtual void ResetCalendar(MResourceCalendar cal)
    {
      cal.Ended = false;
      cal.Started = false;
      cal.FirstWorkStart = null;
      cal.LastWorkEnd = null;
      cal.PauseTime = 0;
      cal.WorkTime = 0;
      cal.TimeZoneOffset = DateTimeUtils.GetTimeZoneOffset();
    }

    /// <summary>
    /// Rolls a synced task back to its previous status for offline work. If that status is
    /// Completed, the task goes back to Accepted and its field and preparation times are cleared.
    /// </summary>
    protected virtual MTask PreprocessOfflineTask(MTask t)
    {
      t.Status = t.PreviousStatus;
      // A task in Completed falls back to Accepted with field and preparation times cleared.
      if ((int)ViewModel.TaskStatus.Completed == t.Status)
      {
        t.Status = (int)ViewModel.TaskStatus.Accepted;
        t.TimeInfo.EnterField = null;
        t.TimeInfo.LeaveField = null;

        t.TimeInfo.FirstPreparationStart = null;
        t.TimeInfo.PreparationStarted = null;
        t.TimeInfo.PreparationTime = 0;
      }
      if (t.Reports != null)
      {
        // Only reports created in PreAssigned or Assigned are kept, and all of them are marked as
        // PreAssigned.
        var reports = t.Reports.Where(x => x.SourceStatus == (int)ViewModel.TaskStatus.PreAssigned || x.SourceStatus == (int)ViewModel.TaskStatus.Assigned).ToList();
        // Clear and AddRange refill the existing list rather than replacing it.
        t.Reports.Clear();
        t.Reports.AddRange(reports);
        foreach (var report in t.Reports)
        {
          report.SourceStatus = (int)ViewModel.TaskStatus.PreAssigned;
        }
      }
      return t;
    }

    /// <summary>
    /// Shows a progress counter across all attachments of all tasks, counting from 1, for example
    /// "1/5" through "5/5". An attachment is fetched remotely and saved only when its body on the
    /// file system is missing or empty.
    /// </summary>
    protected void DownloadAttachments(List<MTask> tasks)
    {
      int toDownload = tasks.SelectMany(t => t.AllTaskAttachmentOwners()).SelectMany(ao => ao.Attachments).Count();
      int cnt = 1;

      foreach (MTask task in tasks)
      {
        foreach (MAttachment a in task.AllTaskAttachmentOwners().SelectMany(o => o.Attachments))
        {
          MLApplication.MLInstance.Platform.SetProgressMessage(MApplication.Translate("OfflineManager_DownloadingAttachment", "Downloading attachments: {0}/{1}", cnt, toDownload));

          // download body of attachment to file system
          byte[] body = AttachmentHelper.Instance.LoadAttachmentBodyFromFileSystem(a);
          if (body == null || body.Length == 0)
          {
            MAttachment ra = AttachmentHelper.Instance.RemoteAttachmentCall(a);
            AttachmentHelper.Instance.SaveAttachmentOnFileSystem(ra);
          }
          cnt++;
        }
      }
    }

    /// <summary>
    /// Runs after going back online: resets the task model, deletes every stored report entry and
    /// removes temporary attachment files.
    /// </summary>
    protected virtual void CleanupOfflineData()
    {
      MLApplication.MLInstance.MOTModel.TaskModel.Reset();
      MLApplication.MLInstance.DB.DeleteAll<TBReportStorageEntry>();
      MApplication.Instance.Platform.FileSystemService.RemoveAllAttachmentTempFiles();
    }

    /// <summary>
    /// The session is renewed first. GoOnlineBack runs only from the callback given to the
    /// authentication view model, after a new session exists.
    /// </summary>
    public virtual void GoOnline()
    {
      Action doAfterCommunicationRestart = () =>
      {
        MEventHandler h = new MEventHandler(GoOnlineBack, (ev, args) => 
        { 
          MLApplication.MLInstance.MainMenuModel?.RefreshMenuVisibilities();
          MLApplication.MLInstance.NavigateToInitialScreenAfterLogin(); 
        });
        MLApplication.MLInstance.ExecuteEvent(h);
      };
      InTransition = true;
      RestartCommunication(doAfterCommunicationRestart);
    }

    protected virtual EventResult GoOnlineBack(MEvent ev, EventResult args)
    {
      try
      {
        // Task infos and work activities are collected before the server call, while the offline
        // task data still exists locally.
        var infos = GetProcessedTaskInfos();
        var wa = GetWorkActivities();
        var processId = Communication.MonoService.Instance.GoOnline(infos, wa);

        var state = WaitForAsyncProcess(processId, MApplication.Translate("PrepareOnlineMode", "Preparing for Online Mode: {0}%"));

        // The server state is stored before CleanupOfflineData wipes the local offline data.
        // Synchronization restarts only after both steps.
        UpdateState(state);

        CleanupOfflineData();

        MLApplication.MLInstance.MOTModel.SynchronizationManager.Start(SynchronizationManager.ThreadStatus.Active);
        return EventResult.OK(null);
      }
      catch (Exception ex)
      {
        Log.Logger.error("failed to disable offline mode");
        Log.Logger.error(ex);
        MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
          MApplication.Translate("OnlineModeFailed", "There was a problem switching to online mode"), MessageType.Info);
        RecoverFromError();
      }
      finally
      {
        InTransition = false;
      }
      return EventResult.Canceled();
    }

    /// <summary>
    /// Drops the session token and shows the authentication dialog on the UI thread, with
    /// afterRestart passed into its view model. It then clears State, so IsOffline is false until a
    /// new status is stored, and reinitializes the communication manager.
    /// </summary>
    protected void RestartCommunication(Action afterRestart = null)
    {
      MLApplication.MLInstance.ResourceModel.UserInfo.SessionToken = null;
      // create new session for the user
      UserAuthenticationViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreateUserAuthenticationViewModel(0, null, afterRestart);

      MApplication.Instance.PostponeExecuteInUI(() =>
      {
        var xDialog = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy(UserAuthenticationViewModel.STACKMARK, vm), vm);
        XApplication.Instance.NavigateToDialog(xDialog, vm);

      });

      // next offline status update will be checked online from server
      State = null;
      MLApplication.MLInstance.InitializeCommunicationManager();
    }

    /// <summary>
    /// Order is scheduled tasks, then the active task if there is one, then work-basket tasks.
    /// Duplicate ids aren't removed.
    /// </summary>
    protected virtual List<int?> GetTaskIdsForOfflineProcessing()
    {
      List<int?> taskIds = MLApplication.MLInstance.MOTModel.TaskModel.ScheduledTasks.Select(x => (int?)x.Id).ToList();
      if (MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask != null) taskIds.Add(MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask.Id);
      taskIds.AddRange(MLApplication.MLInstance.MOTModel.TaskModel.WorkBasketTasks.Select(x => (int?)x.Id).ToList());
      return taskIds;
    }
    
    /// <summary>
    /// For each task processed offline, copies its time info, marks whether it is in the work
    /// basket and attaches only the reports in Changed status that match its status and allocation.
    /// </summary>
    protected virtual List<MOfflineTaskInfo> GetProcessedTaskInfos()
    {
      List<MOfflineTaskInfo> infos = new List<MOfflineTaskInfo>();
      var tl = MLApplication.MLInstance.MOTModel.TaskModel.GetProcessedOfflineTasks();
      Log.Logger.info("offline processed task info:");
      foreach (MTask t in tl)
      {
        MOfflineTaskInfo rt = new MOfflineTaskInfo()
        {
          TaskId = t.Id,
          EnterField = t.TimeInfo.EnterField,
          FirstPreparationStarted = t.TimeInfo.FirstPreparationStart,
          FirstTripStarted = t.TimeInfo.FirstTripStart,
          FirstWorkStarted = t.TimeInfo.FirstWorkStart,
          LastEndWork = t.TimeInfo.LastWorkEnd,
          LeaveField = t.TimeInfo.LeaveField,
          PreparationTime = t.TimeInfo.PreparationTime,
          TravelTime = t.TimeInfo.TravelTime,
          WorkTime = t.TimeInfo.WorkTime,
          HomeTravelTime = t.TimeInfo.HomeTravelTime,
          PostWorkTime = t.TimeInfo.PostWorkTime,
          InWorkbasket = MLApplication.MLInstance.MOTModel.TaskModel.WorkBasketTasks.Any(x => x.Id == t.Id)
        };

        var reports = MLApplication.MLInstance.ReportManager.FindAll(taskId: t.Id, status: t.Status, taskAllocId: t.TaskAllocId);
        rt.Reports = reports.Where(x => x.Status == (int)MReport.ReportStatus.Changed).ToList();
        infos.Add(rt);
        Log.Logger.info("task {0}, {1} reports", rt.TaskId, rt.Reports.Count);
      }
      if(!infos.Any())
      {
        Log.Logger.info("no offline processed tasks found");
      }
      return infos;
    }


    protected virtual List<MOfflineCalendarWorkActivity> GetWorkActivities()
    {
      // The current calendar is preferred and the planned one is used as fallback, as in
      // UpdateOfflineCalendar.
      MResourceCalendar rcal = MLApplication.MLInstance.ResourceModel.CurrentResourceCalendar ?? MLApplication.MLInstance.ResourceModel.PlannedResourceCalendar;
      DateTime? offlineStart = TempEntityStorage.Get<DateTime?>(OFFLINE_START_DT);
      // Only activities strictly after the offline start are sent. If no start time is stored, all
      // of them are sent.
      var workActivities = rcal.WorkActivities.Where(x => offlineStart == null ? true : x.Time > offlineStart);
      List<MOfflineCalendarWorkActivity> result = new List<MOfflineCalendarWorkActivity>();
      foreach (MCalendarWorkActivity ca in workActivities)
      {
        MOfflineCalendarWorkActivity owa = new MOfflineCalendarWorkActivity(ca)
        {
          ActivityId = rcal.CalendarActivity.Id,
          PartitionId = rcal.PartitionId,
          RegionId = rcal.RegionId ?? 0
        };
        result.Add(owa);
      }
      return result;
    }

    /// <summary>
    /// Polls the server status once per second. While Process equals "MOT-OFFLINE" it updates the
    /// progress text, throws on a different process id, on STOPPED or on a timeout, and returns on
    /// COMPLETE. Any other process value ends the wait at once and returns that state.
    /// </summary>
    protected QrOfflineStatus WaitForAsyncProcess(int processId, string activityMsg)
    {
      QrOfflineStatus state = null;

      Log.Logger.info("waiting for async process {0} to finish", processId);
      while (true)
      {
        state = SyncState();
        if ("MOT-OFFLINE".Equals(state.Process))
        {

          MLApplication.MLInstance.Platform.SetProgressMessage(String.Format(activityMsg, state.PctComplete));

          if (state.ProcessId != processId || state.ProcessState == QrOfflineStatus.OfflineProcessState.STOPPED || state.TimedOut)
          {
            Log.Logger.error("async process {0} {1} failed, state {2}, timed out: {3}", state.ProcessId, state.Process, state.ProcessState, state.TimedOut);
            throw new Exception(String.Format("async process {0} failed: {1}", state.Process, state.StatusText));
          }

          if (state.ProcessState == QrOfflineStatus.OfflineProcessState.COMPLETE) break;

          Task.Delay(1000).Wait();
        }
        else
        {
          break;
        }
      }
      Log.Logger.info("async process {0} finished", processId);
      return state;
    }

    /// <summary>
    /// Keeps the field and storage in step: null deletes the stored entry, anything else replaces
    /// it.
    /// </summary>
    protected void UpdateState(QrOfflineStatus state)
    {
      State = state;
      if (state == null)
      {
        new TempEntityStorage().Delete(OFFLINE_STATUS);
        return;
      }
      new TempEntityStorage().Store(OFFLINE_STATUS, state);
    }

    protected QrOfflineStatus SyncState()
    {
      return QrOfflineStatus.GetSingleSynchronous<QrOfflineStatus>();
    }

    /// <summary>
    /// Asks the server for the real status, waits for a process that is still running, and compares
    /// whether the server and the stored state count as offline. If they differ, it runs the local
    /// offline steps or restarts online, then resets navigation.
    /// </summary>
    public void RecoverFromError()
    {
      Log.Logger.info("recovering from offline mode error");
      QrOfflineStatus storedState = (QrOfflineStatus)new TempEntityStorage().Get(OFFLINE_STATUS);
      // Without a session token, the communication manager and resource model are reinitialized so
      // the server query below can be made.
      if (string.IsNullOrEmpty(MLApplication.MLInstance.ResourceModel.UserInfo.SessionToken))
      {
        State = (QrOfflineStatus)new TempEntityStorage().Get(OFFLINE_STATUS);
        MLApplication.MLInstance.StopCommunicationManager(false);
        MLApplication.MLInstance.InitializeCommunicationManager();
        MLApplication.MLInstance.ResourceModel.Initialize();
      }

      QrOfflineStatus currentState = null;
      try
      {
        State = null;
        currentState = SyncState();
        // A process with an id that is neither stopped, complete nor timed out is still running.
        // It is awaited with a message matching its direction.
        if (currentState.ProcessId > 0 && currentState.ProcessState != QrOfflineStatus.OfflineProcessState.STOPPED && currentState.ProcessState != QrOfflineStatus.OfflineProcessState.COMPLETE && !currentState.TimedOut)
        {
          // wait for offline activity to end
          string msg = currentState.ResourceOffline ? MApplication.Translate("PrepareOfflineMode", "Preparing for Offline Mode: {0}%") : MApplication.Translate("PrepareOnlineMode", "Preparing for Online Mode: {0}%");
          currentState = WaitForAsyncProcess(currentState.ProcessId, msg);
        }
      }
      catch (Exception ex)
      {
        Log.Logger.error("cannot get current offline state from server");
        Log.Logger.error(ex);
      }

      // This covers the case where the server couldn't be reached or both sides agree on offline
      // versus online. The stored state is kept as it is.
      if (currentState == null || StateOffline(currentState) == StateOffline(storedState)) // nothing to do
      {
        State = storedState;
        return;
      }

      try
      {
        // take over online/offline state directly from the server
        InTransition = true;

        // The server is offline, so the local offline steps are applied. Otherwise the state is
        // stored, the session is restarted with synchronization resuming afterwards, and offline
        // data is cleared.
        if (StateOffline(currentState))
        {
          GoOfflineLocally(currentState);
        }
        else
        {
          UpdateState(currentState);

          // reinitialize communication manager to cancel all current requests
          Action afterCommunicationRestart = () =>
          {
            MLApplication.MLInstance.MOTModel.SynchronizationManager.Start(SynchronizationManager.ThreadStatus.Active);
          };

          RestartCommunication(afterCommunicationRestart);

          CleanupOfflineData();
        }

        // force reset of current dialogs
        MLApplication.MLInstance.PostponeExecuteInUI(() => { MLApplication.MLInstance.NavigateToInitialScreenAfterLogin(); });
      }
      catch (Exception ex)
      {
        Log.Logger.error("problem during offline status error handling");
        Log.Logger.error(ex);
      }
      finally
      {
        InTransition = false;
      }
    }

  }
}
