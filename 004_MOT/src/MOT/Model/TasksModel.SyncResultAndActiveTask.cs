/*
 * Keeps the in-memory task list (TaskListHash) and its database rows in step with server sync
 * results and local task actions. Synchronize applies each synced object under a lock on
 * TaskListHash inside a database transaction, raising a new-task notification when the active task
 * appears or changes, and then refreshes network data for the active task. SetActiveTask,
 * HandlingTaskList, AcknowledgeTask and PromoteToCurrentTaskOffline move a task into the active
 * slot and take it out of the work basket or scheduled lists. UpdateTaskStatus routes status
 * changes to the park, on-hold or plain-update paths. Every path persists through UpdateTask,
 * which writes the entry and updates TaskListHash together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Jint;

using Newtonsoft.Json;

using EvviRel;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;

using MOT;
using MOT.Bl.TaskFSM;
using MOT.Communication;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Taskstatus;
using MOT.DB;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.ViewModel;
using MOT.ViewModel.Task;

using TaskStatus = MOT.ViewModel.TaskStatus;
using Log = EvviRel.AppBase.Log;

namespace MOT.Model
{
	public partial class TasksModel : ISynchronizationHandler, IQuerySyncHandler
	{
		/// <summary>
		/// Returns the ids of tasks that were added or updated; deleted ids are not included. Any
		/// failure rolls back the transaction if this method opened it, then rethrows wrapped in
		/// SynchronizedStorageException.
		/// </summary>
		public virtual int[] Synchronize(MSyncResult value)
		{
			lock (TaskListHash)
			{
				// Shallow copy of the list taken before any change, so the catch block can put the
				// list object back.
				var oldTaskListHash = new List<TBTaskStorageEntry>(TaskListHash);
				var affectedTasks = new List<int>();
				var db = MLApplication.MLInstance.DB;
				// A transaction is opened, committed or rolled back here only if none was already
				// running; otherwise the caller owns it.
				var runsInTransaction = db.InTransaction();
				try
				{
					if (!runsInTransaction)
						db.StartTransaction();

					var newso = value.SyncList;

					foreach (var so in newso)
					{
						var pso = so as MTaskListSyncObject;
						if (so.Deleted)
						{
							RemoveTaskById(so.Id);
							TaskMaterialsStorage.Instance.DeleteTaskMaterials(so.Id);
						}
						else
						{
							var oldTask = ActiveTask;
							var locso = TaskListHash.FirstOrDefault(x => x.Id == so.Id);
							// Captured before this object is applied, so the notification check
							// below compares the active task before and after this object.
							var newTask = (MTask?)so.Value;

							if (newTask != null)
							{
								// Children arrive without a back reference, so each one gets its
								// Father set to the incoming task.
								if (newTask.IsFather && (newTask.Children != null))
									foreach (var ch in newTask.Children)
										ch.Father = newTask;

								if (newTask.TimeInfo == null)
									newTask.TimeInfo = new MTaskTimeInfo();
							}

							if (locso == null)
							{
								// An object without a value is stored with Id -1. The cast of so
								// to MTaskListSyncObject is assumed to succeed here.
								var newEntry = new TBTaskStorageEntry { Value = newTask, Id = (newTask != null) ? newTask.Id : -1, Hash = so.Hash, Type = pso!.TaskListSyncType };
								UpdateTask(newEntry);
								OnTaskSynchronized(null, newEntry);
								var newTask2 = ActiveTask;
								// With the default notifyIfOldTask, this fires when there was no
								// active task and the new one is below Accepted. It also fires
								// whenever the active task id changes, for example from 12 to 15.
								if ((notifyIfOldTask(oldTask) && (newTask2 != null) && (newTask2.Status < TaskStatus.Accepted.ToInt())) ||
										((oldTask != null) && (newTask2 != null) && (oldTask.Id != newTask2.Id)))
								{
									Log.Logger.info($"New Task Notification (locso=null) -->  oldTask ({oldTask?.Id.ToString() ?? "null"}) newTask ({newTask2?.Id} status {newTask2!.TaskStatusStr} ({newTask2!.Status})");

									MApplication.Instance.Platform.AddNotification(new Notification("NEW_TASK_NOTIFICATION_HND", newTask2.Id)
									{
										Title = MApplication.Translate("NewTaskNotification", "New task for you"),
										Content = MApplication.Translate("NewTaskNotificationContent", "A new or updated task has arrived"),
										IconResourceKey = "NEW_TASK_NOTIFICATION"
									});

									CheckForCustomTaskAlarm(newTask2);
								}
							}
							else
							{
								// Snapshot of the entry before it is mutated in place, passed to
								// OnTaskSynchronized as the old state.
								var oldso = new TBTaskStorageEntry(locso);

								locso.Value = newTask;
								locso.Hash = so.Hash;
								locso.Type = pso!.TaskListSyncType;

								// Only when the incoming value is the current active task:
								// CopyPosStatus is applied from the old task to the new one, and
								// from each old child to the new child with the same Id.
								if ((oldTask != null) && (newTask != null) && (newTask.Id == oldTask.Id))
								{
									CopyPosStatus(oldTask, newTask);

									if ((newTask.Children != null) && (oldTask.Children != null))
										foreach (var ch in newTask.Children)
										{
											var pch = oldTask.Children.FirstOrDefault(x => x.Id == ch.Id);
											if (pch != null)
												CopyPosStatus(pch, ch);
										}
								}

								UpdateTask(locso);
								OnTaskSynchronized(oldso, locso);
								var newTask2 = ActiveTask;
								if ((notifyIfOldTask(oldTask) && (newTask2 != null) && (newTask2.Status < TaskStatus.Accepted.ToInt())) ||
										((oldTask != null) && (newTask2 != null) && (oldTask.Id != newTask2.Id)))
								{
									Log.Logger.info($"New Task Notification  -->  oldTask ({oldTask?.Id.ToString() ?? "null"}) " +
										$"newTask ({newTask2?.Id} status {newTask2!.TaskStatusStr} ({newTask2!.Status})");

									MApplication.Instance.Platform.AddNotification(new Notification("NEW_TASK_NOTIFICATION_HND", newTask2.Id)
									{
										Title = MApplication.Translate("NewTaskNotificationTitle", "New task for you"),
										Content = MApplication.Translate("NewTaskNotificationContent", "A new or updated task has arrived"),
										IconResourceKey = "NEW_TASK_NOTIFICATION"
									});

									CheckForCustomTaskAlarm(newTask2);
								}
							}

							affectedTasks.Add(so.Id);
						}
					}

					// After all objects are applied, network information is refreshed for whatever
					// task is now active.
					var oldTask2 = ActiveTask;

					if (oldTask2 != null)
					{
						var localNetIds = TaskNetworksStorage.Instance.GetNetworksIds(oldTask2.Id);

						// Builds a space-separated list for the log only; ids 3, null and 7 give "
						// 3 7".
						string networks = string.Empty;
						if (localNetIds != null)
							networks = localNetIds
								.Where(nid => nid != null)
								.Aggregate(networks, (current, nid) => current + " " + nid!.Value.ToString());

						Log.Logger.info("Call GetActiveTaskInfo " + oldTask2.Id + (networks.IsNullOrEmpty() ? "" : " Networks: " + networks));
						var syncInfo = new MActiveTaskSyncInfo
						{
							TaskId = oldTask2.Id,
							TaskStatusNetworkIds = localNetIds
						};
						var active_task_info = MonoService.Instance.GetActiveTaskInfo(syncInfo);

						// Networks are saved only when the service returns some and a real task
						// id, not -1.
						if ((active_task_info.TransactionNetworks != null) && (active_task_info.TaskId != -1))
							TaskNetworksStorage.Instance.SaveTaskNetworks(active_task_info.TaskId, active_task_info.TransactionNetworks);
					}

					if (!runsInTransaction)
						db.CommitTransaction();

					oldTaskListHash = null;
				}
				catch (Exception e)
				{
					if (!runsInTransaction)
						db.RollbackTransaction();
					// Restores the list object copied at the start, so entries added or removed in
					// memory during the loop are dropped.
					TaskListHash = oldTaskListHash!;
					throw new SynchronizedStorageException(e.Message, e);
				}
				return affectedTasks.ToArray();
			}
		}

		/// <summary>
		/// Hook for subclasses; oldEntry is null when the task was new to the list.
		/// </summary>
		protected virtual void OnTaskSynchronized(TBTaskStorageEntry? oldEntry, TBTaskStorageEntry newEntry)
		{
		}

		/// <summary>
		/// Decides whether having an old active task still permits the new-task notification; the
		/// default allows it only when there was none.
		/// </summary>
		protected virtual bool notifyIfOldTask(MTask? oldTask)
		{
			return oldTask == null;
		}

		/// <summary>
		/// Expects ev.Additional to hold an int[] of affected task ids, such as the array
		/// Synchronize returns, and refreshes every filtered list from it.
		/// </summary>
		protected virtual EventResult OnTaskListSynchronized(MEvent ev)
		{
			var affectedTasks = (int[]) ev.Additional!;

			OnActiveTaskChanged(affectedTasks);
			RefilterScheduledTasks(affectedTasks);
			RefilterWorkBasketTasks(affectedTasks);
			RefilterClosedTasks(affectedTasks);
			RefilterProjectTasks();
			return EventResult.Canceled();
		}

		/// <summary>
		/// If the id is not found, only a warning is logged, and the overload below then throws
		/// ArgumentNullException.
		/// </summary>
		public virtual void TaskAppointmentSet(int Id, DateTime when, int duration, MSyncObject so)
		{
			var t = FindTaskById(Id);
			if (t == null)
				Log.Logger.warn("TaskAppointmentSet: Task " + Id + " not found in workbasket. Will not be updated.");

			TaskAppointmentSet(t, when, duration, so);
		}

		public virtual void TaskAppointmentSet(MTask t, DateTime when, int duration, MSyncObject so)
		{
			if (t == null)
				throw new ArgumentNullException("Task cannot be null.");

			// The deadline is the plan time plus duration minutes; a plan at 10:00 with 90 minutes
			// gives 11:30.
			t.PlanDt = when;
			t.DeadlineDt = t.PlanDt.Value.AddMinutes(duration);
			t.AppointmentDone = true;
			t.AppointmentBooked = false;
			UpdateTask(t, so.Hash);

			// Only one change event is raised, and the work basket is checked before the scheduled
			// list.
			if (WorkBasketTasks.FirstOrDefault(x => x.Id == t.Id) != null)
				OnWorkBasketChanged(new[] { t.Id });
			else if (ScheduledTasks.FirstOrDefault(x => x.Id == t.Id) != null)
				OnScheduledTasksChanged(new[] { t.Id });
		}

		/// <summary>
		/// An existing active entry for another task is replaced only if it is Acknowledged
		/// (removed) or Parked (demoted to scheduled); any other status throws TaskModelException.
		/// </summary>
		public void SetActiveTask(MTask t, long hash)
		{
			lock (TaskListHash)
			{
				var oldat = TaskListHash.FirstOrDefault(tdb => tdb.Type == (int) TaskSyncType.ActiveTask);
				if ((oldat != null) && (oldat.Id != t.Id))
				{
					if (oldat.Value!.Status == TaskStatus.Acknowledged.ToInt())
						RemoveTaskById(oldat.Id);
					else if (oldat.Value!.Status == TaskStatus.Parked.ToInt())
					{
						oldat.Type = TBTaskStorageEntry.TT_SCHEDULED_TASK;
						UpdateTask(oldat);

						RefilterScheduledTasks(new[] { oldat.Id });
					}
					else
						throw new TaskModelException(string.Format("An active task already exist {0} and it is different from {1}", oldat.Id, t.Id));
				}

				// Reuses the cached entry for this task id when there is one, so UpdateTask saves
				// it instead of creating a duplicate.
				var atstmp = TaskListHash.FirstOrDefault(tdb => tdb.Id == t.Id);
				var ats = new TBTaskStorageEntry();
				if (atstmp != null)
					ats = atstmp;

				ats.Value = t;
				ats.Id = t.Id;
				ats.Hash = hash;
				ats.Type = (int)TaskSyncType.ActiveTask;
				UpdateTask(ats);
			}
		}

		/// <summary>
		/// An Acknowledged active task is reset to Assigned and moved back to the scheduled list;
		/// other statuses are left alone.
		/// </summary>
		public void HandlingActiveTask()
		{
			lock (TaskListHash)
			{
				if (ActiveTask != null && ActiveTask.Status == TaskStatus.Acknowledged.ToInt())
				{
					// Cancel the current task
					ActiveTask.Status = TaskStatus.Assigned.ToInt();
					MoveActiveTaskToScheduled();
				}
			}
		}

		/// <summary>
		/// Change notifications are switched off during RemoveAll and restored in finally, so a
		/// single OnWorkBasketChanged or OnScheduledTasksChanged is raised afterwards.
		/// </summary>
		public void HandlingTaskList(MTask newTask, long newHash, bool fromWorkBasket, bool fromScheduled)
		{
			SetActiveTask(newTask, newHash);

			if (fromWorkBasket)
			{
				try
				{
					WorkBasketTasks.CollectionChangedActive = false;
					WorkBasketTasks.RemoveAll(x => x.Id == newTask.Id);
				}
				finally
				{
					WorkBasketTasks.CollectionChangedActive = true;
				}
				OnWorkBasketChanged(new[] { newTask.Id });
			}

			if (fromScheduled)
			{
				try
				{
					ScheduledTasks.CollectionChangedActive = false;
					ScheduledTasks.RemoveAll(x => x.Id == newTask.Id);
				}
				finally
				{
					ScheduledTasks.CollectionChangedActive = true;
				}
				OnScheduledTasksChanged(new[] { newTask.Id });
			}
		}

		public virtual void AcknowledgeTask(AcknowledgeTaskResult res, bool fromWorkBasket = false, bool fromScheduled = false)
		{
			// Without a local copy, a forced sync of the active task and the resource key runs as
			// an event, and the second handler reopens the active task once it finishes.
			if (res.NewTaskLocal == null)
			{
				// No local copy of the task: trigger a synchronization to bring all the data we need and then retry opening
				MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(null, (ev, param) =>
				{
					MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(
						SynchSetParameter.FromKeyAndParam(SYNC_KEY, TaskSyncType.ActiveTask),
						SynchSetParameter.FromKey(MLApplication.MLInstance.ResourceModel.GetKey()));
					return EventResult.OK(null);
				},
				(ev, param) =>
				{
					MLApplication.MLInstance.OpenActiveTask(null);
				}), null);
				return;
			}

			var newTask = res.NewTaskLocal;
			var newHash = res.NewHashLocal;

			// Computed before HandlingTaskList changes ActiveTask; the overview page opens only
			// when the acknowledged task was not already active.
			var acceptedNew = ActiveTask == null || ActiveTask.Id != newTask.Id;

			try
			{
				HandlingTaskList(newTask, newHash, fromWorkBasket, fromScheduled);

				// Update resource status
				MLApplication.MLInstance.ResourceModel.UpdateCurrentResourceCalendar(res.CurrentCalendar, res.ResourceStatus);

				OnActiveTaskChanged();

				if (!acceptedNew)
					return;

				// Open task overview page
				var detailsViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskDetailsViewModel(newTask);
				detailsViewModel.SetTaskId(newTask.Id);

				XScreen overviewView = MLApplication.MLInstance.XViewFatory.CreateTaskOverviewView(detailsViewModel);
				XApplication.Instance.NavigateTo(overviewView);
			}
			finally
			{
				// Property-changed notifications on the task are re-enabled even if navigation or
				// storage throws.
				if (newTask != null)
					newTask.IsPropertyChangedDisabled = false;
			}
		}

		public virtual void PromoteToCurrentTaskOffline(MTask newTask, int destStatus, DateTime motTime, bool fromWorkBasket = false, bool fromScheduled = false)
		{
			var oldTask = ActiveTask;

			HandlingActiveTask();

			if (newTask.TaskAllocId > 0)
				newTask.TaskAllocId = 0;

			// Hash 0 is stored because no server hash exists for an offline promotion.
			HandlingTaskList(newTask, 0, fromWorkBasket, fromScheduled);

			OnActiveTaskChanged();

			bool? preparationStarted = null;
			bool? workStarted = null;

			if (destStatus == TaskStatus.Accepted.ToInt())
				preparationStarted = true;
			// Going straight from the work basket to InWork sets all start times to the same
			// moment and travel and work times to 0, so no preparation or travel time is counted.
			if (destStatus == TaskStatus.InWork.ToInt())
			{
				workStarted = true;
				if (fromWorkBasket)
				{	//from workbasket directly to InWork, so the preparation time is 0
					newTask.TimeInfo = new MTaskTimeInfo();
					DateTime currentTime = DateTime.Now;
					newTask.TimeInfo.FirstPreparationStart = currentTime;
					newTask.TimeInfo.FirstTripStart = currentTime;
					newTask.TimeInfo.FirstWorkStart = currentTime;
					newTask.TimeInfo.WorkStarted = currentTime;
					newTask.TimeInfo.TravelTime = 0;
					newTask.TimeInfo.WorkTime = 0;
					newTask.Status = destStatus;
				}
			}
			// Records task work before the status and PreparationStarted changes below are
			// applied.
			HandlingStoreTaskWork(newTask, motTime, preparationStarted, workStarted);

			if ((destStatus == TaskStatus.InWork.ToInt()) && fromWorkBasket)
				//this value should be null in database
				newTask.TimeInfo!.PreparationStarted = null;

			// If the task is coming from the workbasket and it has just been acknowledged by the server, it will be processed properly
			if ((oldTask == null) || (oldTask.Id != newTask.Id) || (oldTask.Status != TaskStatus.Acknowledged.ToInt()))
				newTask.Status = destStatus;

			UpdateTask(newTask);
		}

		void HandlingStoreTaskWork(MTask newTask, DateTime time, bool? preparation, bool? work)
		{
			// The preparation and work flags are not forwarded; the call passes fixed arguments.
			MLApplication.MLInstance.MOTModel.TaskModel.RecordTaskWorkInternal(newTask, time, null, true, null, true, null, null, false); //the task was saved in memory before calling this function, and then the current task must be updated (recorded tw) before moving to inwork or accepted
		}

		virtual public void ActivateTask(MTask task)
		{
			lock (TaskListHash)
			{
				// Retrieve original hash value
				var ofs = TaskListHash.FirstOrDefault(x => x.Id == task.Id);
				// Keeps the hash already cached for this task; the task is expected to be in
				// TaskListHash.
				SetActiveTask(task, ofs.Hash);
			}

			// Notify UI
			var affectedTaks = new[]{ task.Id };
			OnActiveTaskChanged();
			RefilterScheduledTasks(affectedTaks);
			RefilterWorkBasketTasks(affectedTaks);
			RefilterClosedTasks(affectedTaks);
		}

		public void UpdateTaskStatus(MTask t, int newStatus, int? newHash, TaskFsmContext fsmContext)
		{
			// Any change away from Parked is handled entirely by UnparkTask.
			if ((t.Status == (int) TaskStatus.Parked) && (newStatus != (int)TaskStatus.Parked))
			{
				UnparkTask(t.Id, (TaskStatus) newStatus);
				return;
			}

			if(newStatus == (int)TaskStatus.OnHold)
			{
				bool movedIntoWorkbasket = false;
				var fsmCurrentEvent = fsmContext.CurrentEvent;

				if (fsmCurrentEvent is HoldEvent e)
				{
					movedIntoWorkbasket = e.IntoWorkbasket;

					// The appointment window is applied only when the hold event carries both
					// start and end times.
					if ((e.AppointmentInterval != null) && e.AppointmentInterval.StartTime.HasValue && e.AppointmentInterval.EndTime.HasValue)
					{
						t.PlanDt = e.AppointmentInterval.StartTime;
						t.DeadlineDt = e.AppointmentInterval.EndTime;
						t.AppointmentBooked = false;
					}
				}

				MoveToOnHoldTaskById(t.Id, movedIntoWorkbasket);
			}

			else if (newStatus == (int) TaskStatus.Parked)
			{
				MoveToParkedTaskById(t.Id);

				// Do not synchronize in background if the new event is a forwarding of a task. Wait for the forwarding result instead.
				if (!ForwardingInfo.IsForwarded(fsmContext))
					MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync(null, SynchSetParameter.FromKeyAndParam(SYNC_KEY, TaskSyncType.ActiveTask));
			}

			else
			{
				Log.Logger.info("TaskModel: task id {0}. Update task status from {1} to {2}", t.Id, t.Status, newStatus);
				t.PreviousStatus = t.Status;
				t.Status = newStatus;

				HandleTaskPropertiesForLocalUpdate(t);

				// A child task is stored through its father's entry, since children live inside
				// the father's value and have no entry of their own.
				if (t.Father != null)
				{
					// Do not store the father task in DB here if a transaction response is expected since with closing child transaction.
					if (fsmContext == null || !ForwardingInfo.FatherWillBeStoredInDB(fsmContext))
						UpdateTask(t.Father, newHash);
				}
				else
					UpdateTask(t, newHash);
				// Children follow the parent only into Accepted, TripStarted or InWork, keeping
				// their previous status.
				if ((t.Children != null) && t.Children.Any())
					if (newStatus == (int)TaskStatus.Accepted || newStatus == (int)TaskStatus.TripStarted || newStatus == (int)TaskStatus.InWork)
						foreach (var pos in t.Children)
						{
							pos.PreviousStatus = pos.Status;
							pos.Status = newStatus;
						}
			}
		}

		public virtual void HandleTaskPropertiesForLocalUpdate(MTask t)
		{
		}

		/// <summary>
		/// async void: callers cannot await it or catch its exceptions, and the update runs on a
		/// thread-pool thread.
		/// </summary>
		public virtual async void UpdateTaskAsync(TBTaskStorageEntry t)
		{
			await Task.Run(() => UpdateTask(t));
		}

		public virtual void UpdateTask(TBTaskStorageEntry t)
		{
			try
			{
				var db = MLApplication.MLInstance.DB;
				lock (TaskListHash)
				{
					var currentEntry = TaskListHash.FirstOrDefault(x => x.Id == t.Id);
					// An existing id is saved and replaced at the same index, so list order is
					// kept; a new id is created and appended.
					if(currentEntry != null)
					{
						db.Save(t);
						var idx = TaskListHash.IndexOf(currentEntry);
						TaskListHash[idx] = t;
					}
					else
					{
						db.Create(t, false);
						TaskListHash.Add(t);
					}

					//remove an oldentry when the task has a child already cached
					if (t.Value?.Children != null)
						foreach(MTask child in t.Value.Children)
						{
							var tc = TaskListHash.FirstOrDefault(x => x.Id == child.Id);
							if(tc != null)
							{
								TaskListHash.RemoveAll(x => x.Id == tc.Id);
								db.Delete(typeof(TBTaskStorageEntry), tc.Id);
							}
						}
				}
				Log.Logger.info("Task updated in cache:  id {0}, hash {1}, type {2}", t.Id, t.Hash, t.Type);
			}
			catch (Exception e)
			{
				Log.Logger.info($"UserInfo is : {MLApplication.MLInstance.ResourceModel.UserInfo} Communication Status : {MLApplication.MLInstance.MainCommunicationManager.Status}");
				// The exception is rethrown only when a user is logged in and communication is
				// Online; otherwise it is logged and dropped.
				if ((MLApplication.MLInstance.ResourceModel.UserInfo != null) && //user logged, proceed with exception
						(MLApplication.MLInstance.MainCommunicationManager.Status == MOT.Communication.CommunicationManager.ConnectionStatus.Online))
					throw;
				else//if not connected and logged, just ignore, because should be updated on next syncronization
					Log.Logger.info("Exception " + e.Message + " SKIPPED!");
			}
		}

		/// <summary>
		/// async void like the overload above; it runs UpdateTask for an MTask on a thread-pool
		/// thread, and exceptions do not reach the caller.
		/// </summary>
		public virtual async void UpdateTaskAsync(MTask t, long? newHash, bool onlyCurrent = false)
		{
			await Task.Run(() => UpdateTask(t, newHash, onlyCurrent));
		}
	}
}
