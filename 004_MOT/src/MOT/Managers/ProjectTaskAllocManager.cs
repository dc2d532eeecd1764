/*
 * Keeps an observable list of project task allocations in step with the local table
 * tbprojecttaskallocstorage and with server sync under the key PROJECTTASKLIST. Sync requests
 * carry each entry's id and hash, and Accept applies the returned changes inside a database
 * transaction, restoring the list if any step fails. Accepting or starting a task sends a request
 * with AcceptAsyncHandler and sets the local status straight away. The handler later writes back
 * the server's status and hashes through UpdateProjectTaskAllocHash. Every write goes through
 * UpdateProjectTaskAlloc, which recomputes the display colour, and Load reruns whenever the task
 * model reports a project task list storage event.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Project;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.DB;
using MOT.Model;
using MOT.Storage.OM;
using MOT.Synchronization;
using MOT.ViewModel;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;

namespace MOT.Managers
{
	public class ProjectTaskAllocManager : ISynchronizationHandler
	{
		/// <summary>
		/// Allocation status codes: IsAcceptable checks for 910, AcceptProjectTask sets 920 and
		/// StartProjectTask sets 930.
		/// </summary>
		private const int StatusReady        = 910;
		private const int StatusPendingStart = 920;
		private const int StatusInProgress   = 930;

		public ObservableRangeCollection<ProjectTaskAlloc> ProjectTasks { get; private set; }

		/// <summary>
		/// Leaves out the active task's allocation, so five entries, one of them for the active
		/// task, count as 4; only one is subtracted even if several entries share that task.
		/// </summary>
		public int ProjectTaskCount
		{
			get
			{
				if (ProjectTasks == null)
				{
					return 0;
				}
				else
				{
					var activeTask = MLApplication.MLInstance.MOTModel.TaskModel.ActiveTask;
					if (activeTask != null && ProjectTasks.Where(x => x.TaskId == activeTask.Id).Any())
						return ProjectTasks.Count - 1;
					else
						return ProjectTasks.Count;
				}
			}
		}

		public ProjectTaskAllocManager()
		{
			ProjectTasks = new ObservableRangeCollection<ProjectTaskAlloc>();
			MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification += OnTaskStorageEvent;
		}

		~ProjectTaskAllocManager()
		{
			MLApplication.MLInstance.MOTModel.TaskModel.StorageEventNotification -= OnTaskStorageEvent;
		}

		void OnTaskStorageEvent(object sender, TaskStorageEvent e)
		{
			if (e.StorageType.IntValue == (int)TaskStorageType.ST_PROJECT_TASKLIST)
			{
				Load();
			}
		}

		public string GetDisplayLabel()
		{
			return MApplication.Translate("Synchronization.Info.Projects", "Projects");
		}

		public string GetKey()
		{
			return "PROJECTTASKLIST";
		}

		public int Frequency() { return 2; }

		public MSyncRequest CreateSyncRequest()
		{
			if (!MLApplication.MLInstance.UserGrants.CanPROJECT_TASK_LIST())
			{
				return null;
			}

			// Each local entry is sent only as its id and stored hash.
			var syncList = ProjectTasks.Select(x => new MSyncRequestObject
			{
				Id = x.Id,
				Hash = x.Hash
			}).ToList();
			return new MSyncRequest
			{
				Key = GetKey(),
				SyncList = syncList
			};
		}

		public MSyncRequest Accept(MSyncResult value)
		{
			if (value.SyncList == null)
			{
				return null;
			}

			var backup      = new ObservableRangeCollection<ProjectTaskAlloc>(ProjectTasks);
			// Entries whose sync value is null are changed in place, which alters Hash and
			// HtmlColor on the same instances the snapshot holds, so those two fields are saved
			// separately.
			var saved       = ProjectTasks.Select(x => new { Item = x, x.Hash, x.HtmlColor }).ToList();
			var db          = MLApplication.MLInstance.DB;
			var transaction = db.InTransaction();
			try
			{
				// A transaction is opened and committed here only when none is already open;
				// otherwise the enclosing transaction owns commit and rollback.
				if(!transaction)
					db.StartTransaction();

				foreach (var newso in value.SyncList)
				{
					if (newso.Deleted)
					{
						Remove(newso.Id);
					}
					else
					{
						var msgOrder = (MProjectTaskAlloc)newso.Value;

						var obj = ProjectTasks.FirstOrDefault(x => x.Id == newso.Id);
						// An existing entry is rebuilt from the message when a value is sent; with
						// a null value the same object is kept and only its hash changes.
						if (obj != null)
						{
							if (newso.Value != null)
							{
								obj = new ProjectTaskAlloc();
								obj.From(msgOrder);
							}
						}
						else
						{
							obj = new ProjectTaskAlloc();
							obj.From(msgOrder);
						}

						obj.Hash = newso.Hash;
						UpdateProjectTaskAlloc(obj);
					}
				}

				if(!transaction)
					db.CommitTransaction();

				backup = null;
			}
			catch (Exception ex)
			{
				if(!transaction)
					db.RollbackTransaction();
				// Undoes in-place edits, then puts back the list as it was before the loop, and
				// rethrows the error as a sync storage error.
				foreach (var s in saved)
				{
					s.Item.Hash = s.Hash;
					s.Item.HtmlColor = s.HtmlColor;
				}
				ProjectTasks = backup;
				throw new SynchronizedStorageException(ex.Message, ex);
			}

			return null;
		}

		public void Initialize()
		{
			InitializeDBTable();
			Load();
		}

		protected void InitializeDBTable()
		{
			var db = MLApplication.MLInstance.DB;
			db.CreateTable(typeof(ProjectTaskAlloc), 4);
		}

		protected void Clear()
		{
			ProjectTasks.Clear();
		}

		protected void Load()
		{
			var db = MLApplication.MLInstance.DB;
			// Without the grant the list is left as it is.
			if (!MLApplication.MLInstance.UserGrants.CanPROJECT_TASK_LIST())
			{
				return;
			}
			try
			{
				// Notifications stay suspended during the bulk set and colour pass and are resumed
				// in the finally block, even on failure.
				BindNotificationManager.Instance.SuspendPropertyNotificationsForThread();
				ProjectTasks.Set(db.ExecuteQuery<ProjectTaskAlloc>("select * from tbprojecttaskallocstorage", 100, 0));
				// A copy: a status answer handled on its own thread may replace an entry meanwhile.
				foreach (var pt in ProjectTasks.ToList())
				{
					pt.HtmlColor = GetStatusColor(pt);
				}
			}
			catch (Exception ex)
			{
				Logger.error("There was a problem loading the task data. We delete all entries and synchronize later: " + ex.Message);
				// On any load error the table and list are emptied, leaving the next sync to fill
				// them again.
				db.ExecuteQuery<TBTaskStorageEntry>("delete from  tbprojecttaskallocstorage", 100, 0);
				Clear();
			}
			finally
			{
				BindNotificationManager.Instance.ResumePropertyNotificationsForThread();
			}
		}

		public void UpdateProjectTaskAlloc(ProjectTaskAlloc pta)
		{
			var db = MLApplication.MLInstance.DB;
			// Works as an upsert by Id: a known entry is updated in the database and replaced at
			// its index, so list order is kept, while a new one is created and appended.
			var pta_old = ProjectTasks.FirstOrDefault(x => x.Id == pta.Id);

			// The colour is set before the list changes, so the status checks still see the list
			// as it was.
			pta.HtmlColor = GetStatusColor(pta);

			if (pta_old != null)
			{
				//Update
				db.Update(pta);
				var i = ProjectTasks.IndexOf(ProjectTasks.FirstOrDefault(x => x.Id == pta.Id));
				ProjectTasks.ReplaceAt(i, pta);
			}
			else
			{
				//Insert
				db.Create(pta);
				ProjectTasks.Add(pta);
			}
		}

		public void Remove(int id)
		{
			var db = MLApplication.MLInstance.DB;
			// An id that is not present leaves the list unchanged.
			ProjectTasks.RemoveAll(x => x.Id == id);
			db.ExecSql($"delete from tbprojecttaskallocstorage where id={id}");
		}

		public void AcceptProjectTask(int projectTaskAllocId)
		{
			// The request goes out first; the entry is then marked pending start (920) and saved,
			// so the list shows the new state before the answer arrives.
			MLApplication.MLInstance.MonoService.AcceptProjectTask<AcceptAsyncHandler>(new AcceptAsyncHandler(), projectTaskAllocId);

			var pta = ProjectTasks.FirstOrDefault(x => x.Id == projectTaskAllocId);
			if (pta == null)
			{
				throw new DoesNotExistException("TBProjectTaskAllocStorageEntry", projectTaskAllocId);
			}
			pta.Status = StatusPendingStart;
			UpdateProjectTaskAlloc(pta);
		}

		public void StartProjectTask(int projectTaskAllocId, int durationMin)
		{
			var pta = ProjectTasks.FirstOrDefault(x => x.Id == projectTaskAllocId);
			if (pta == null)
			{
				throw new DoesNotExistException("TBProjectTaskAllocStorageEntry", projectTaskAllocId);
			}
			pta.Status = StatusInProgress;

			var db = MLApplication.MLInstance.DB;

			//In this case, we do not have a fake task allocation ID yet
			var pt = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(pta.TaskId);
			// The linked task gets a negative temporary allocation ID from the FAKE_TASKALLOCID
			// sequence; if the next value is 7, it becomes -7. AcceptAsyncHandler later replaces
			// it with the server's ID.
			if (pt != null)
				pt.TaskAllocId = -db.NextValOfSequence("FAKE_TASKALLOCID");

			MLApplication.MLInstance.MonoService.StartProjectTask<AcceptAsyncHandler>(new AcceptAsyncHandler(), projectTaskAllocId, durationMin);

			UpdateProjectTaskAlloc(pta);
			MLApplication.MLInstance.MOTModel.TaskModel.StartProjectTask(pta.TaskId);
		}

		public bool IsProjectTask(int taskId)
		{
			return ProjectTasks.FirstOrDefault(x => x.TaskId == taskId) != null;
		}

		/// <summary>
		/// Only an in-progress allocation for the task counts. It is saved again, which recomputes
		/// its colour, without changing its status, and false is returned when there is none.
		/// </summary>
		public bool HoldProjectTask(int taskId)
		{
			var pta = ProjectTasks.FirstOrDefault(x => x.TaskId == taskId && x.Status == StatusInProgress);
			if (pta == null)
			{
				return false;
			}
			UpdateProjectTaskAlloc(pta);
			return true;
		}

		/// <summary>
		/// A null status keeps the current one. A missing id throws before anything changes. Errors
		/// while saving or updating the task hash are logged, shown and followed by a forced sync
		/// instead of being thrown.
		/// </summary>
		public void UpdateProjectTaskAllocHash(long projectTaskAllocId, int? status, long newHash, long taskNewHash)
		{
			var pta = ProjectTasks.FirstOrDefault(it => it.Id == projectTaskAllocId);
			if (pta == null)
			{
				throw new DoesNotExistException("TBProjectTaskAllocStorageEntry", projectTaskAllocId);
			}
			pta.Hash = newHash;
			if(status.HasValue)
				pta.Status = status.Value;

			try
			{
				UpdateProjectTaskAlloc(pta);
				MLApplication.MLInstance.MOTModel.TaskModel.UpdateTaskHash(pta.TaskId, taskNewHash);
			}
			catch (Exception ex)
			{
				Logger.error(ex);
				MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);

				MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow();
			}
		}

		/// <summary>
		/// Acceptable takes precedence over startable: light red for acceptable, light green for
		/// startable, white otherwise.
		/// </summary>
		private string GetStatusColor(ProjectTaskAlloc pta)
		{
			if (IsAcceptable(pta))
			{
				return "#FFC7C6";
			}
			else if (IsStartable(pta))
			{
				return "#C6FFC6";
			}
			return "#FFF";
		}

		public bool IsAcceptable(ProjectTaskAlloc pt)
		{
			// The listed entry's status is used when the id is known; otherwise the status of the
			// passed object is used.
			var p = ProjectTasks.FirstOrDefault(x => x.Id == pt.Id);
			if (p == null)
				p = pt;
			return p.Status == StatusReady;
		}

		public bool IsStartable(ProjectTaskAlloc pt)
		{
			var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(pt.TaskId);
			if (task == null)
				return false;

			// The task must be Ready or OnHold and the allocation pending start or in progress. An
			// in-progress allocation returns true at once, while a pending one is refused if any
			// allocation of the same task is already in progress.
			var isStartable = (task.Status == TaskStatus.Ready.ToInt() || task.Status == TaskStatus.OnHold.ToInt()) && (pt.Status == StatusPendingStart || pt.Status == StatusInProgress);
			if (!isStartable || pt.Status == StatusInProgress)
				return isStartable;

			foreach (var ptsamePriority in ProjectTasks.Where(x => x.TaskId == pt.TaskId).ToList())
			{
				if (ptsamePriority.Status == StatusInProgress)
					return false;
			}
			return true;
		}
	}
}
