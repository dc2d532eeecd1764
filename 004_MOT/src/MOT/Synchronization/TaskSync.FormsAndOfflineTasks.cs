/*
 * Pulls form data for tasks from a sync result and binds it to the in-memory task model and local
 * storage. LoadForms builds one form request from the received tasks and sends it to the form
 * service. It then sorts each response into filled forms, form instances or report-template forms,
 * and stores the instances and custom value lists. Finally, it carries local form instances over
 * to the fresh task objects and queues report-change notices. GetOfflineTasks fetches the offline
 * task list, and CopyLocalFormsToNewTask walks a task and its children, reusing form instances
 * whose template is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Sync;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Sql.task.sync;
using MOT.Storage;
using LDt = MOT.Communication.Datatypes.Lov;
using MSYNC = MOT.Communication.Datatypes.Sync;

namespace MOT.Synchronization
{
	public partial class TaskSync
	{
		/// <summary>
		/// The request and both lookup dictionaries are filled only through AddFormsIdAndHash, so
		/// the server call is skipped when no task adds a request entry.
		/// </summary>
		public void LoadForms(MSyncResult taskResultSync, bool fromOldSync)
		{
			MApplication.Instance.SetProgressMessage("Loading forms from server", true);
			
			// Sync forms request
			var reqForms = new MSyncRequest {SyncList = new List<MSyncRequestObject>()};
			var formTaskDict = new Dictionary<MFormIns, MTask>();
			var tplTaskDict = new Dictionary<int, MTask>();
			
			try
			{
				var tasks = taskResultSync.SyncList.OrEmptyIfNull()
				              .Where(tso => tso.Value != null)
				              .Select(tso => tso.Value as MTask)
				              .ToList();

				var fatherTasks = tasks.Where(ts => ts.IsFather);
				// Ids of children listed under any father in this result are collected so those
				// children are dropped from the list and only their father entry is passed on.
				var childTasksInFather = new HashSet<int>(fatherTasks?.SelectMany(t => t.Children.OrEmptyIfNull()).Select(t => t.Id));

				tasks.RemoveAll(ts => childTasksInFather.Contains(ts.Id));

				foreach (MTask task in tasks)
				{
					if (task == null)
						continue;

					// The local copy is looked up among top-level tasks and their children,
					// because a received task may be a child.
					var locTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskOrChildById(task.Id);

					// OnTaskSynchronized is not raised for a replayed older sync result.
					if (!fromOldSync)
						OnTaskSynchronized(task);

					AddFormsIdAndHash(task, locTask, reqForms, formTaskDict, tplTaskDict);
				}

				var changed = new Dictionary<int, List<MReportTemplate>>();

				if (reqForms.SyncList != null && reqForms.SyncList.Any())
				{
					// curTask is declared outside the loop and keeps the task of the last matched
					// response; the custom value lists below are stored under every requested task.
					MTask curTask = null;

					var src = MonoService.Instance.SynchronizeForms(reqForms);

					var formObjsForTasks = new Dictionary<int, List<MForm>>();

					foreach (var fso in src.SyncList)
					{
						var f = fso.Value as MForm;

						if (f != null && !string.IsNullOrEmpty(f.ErrorMessage))
						{
							Logger.error($"************* ERROR WHILE FORM SYNC: FormId={f.FormInstance} :: {f.ErrorMessage}");
						}

						if (fso is MFilledFormSyncResponceObj fused)
						{
							if (!formTaskDict.TryGetValue(fused.FormIns, out curTask))
							{
								// Form not from available tasks
								Logger.error($"Form id {fso.Id} not found in any task");
								FormStorage.Instance.Delete(fused.FormIns);
								continue;
							}

							var formObj = fso.Value as MForm;
							if (formObj == null)
							{
								FormStorage.Instance.Delete(fused.FormIns);
								continue;
							}

							// set form task binding
							formObj.FormInstance.TaskId = curTask.Id;
							// A top-level task is its own father, so a task with id 40 and no
							// father gets FatherId 40.
							formObj.FormInstance.FatherId = curTask.Father?.Id ?? curTask.Id;								
							
							// The filled form goes onto every fulfilled report of the task whose
							// form instance has the same FormId, so several reports can share one
							// form object.
							var reports = GetFormTaskReports(curTask);

							foreach (var r in reports)
							{
								if (r.FulfilledReports != null)
								{
									foreach (var mReport in r.FulfilledReports)
									{
										if (mReport.FormIns != null)
										{
											if (mReport.FormIns.FormId != null && mReport.FormIns.FormId == formObj.FormInstance.FormId)
											{
												mReport.FormReport = formObj;
											}
										}
									}
								}
							}
						}
						else if (fso is MFormSyncResponceObj mFormSo)
						{
							if (!formTaskDict.TryGetValue(mFormSo.FormIns, out curTask))
							{
								// Form not from available tasks
								Logger.error($"Form id {fso.Id} not found in any task");
								FormStorage.Instance.Delete(mFormSo.FormIns);
								continue;
							}

							List<MForm> tplFormsForTask;
							// The per-task list is created before the deleted check, so a task
							// whose forms all come back deleted still gets an empty list. That
							// list is passed to UpdateAllForTaskId below.
							if (!formObjsForTasks.TryGetValue(curTask.Id, out tplFormsForTask))
							{
								tplFormsForTask = new List<MForm>();
								formObjsForTasks.Add(curTask.Id, tplFormsForTask);
							}

							if (!fso.Deleted)
							{
								var formObj = (MForm)fso.Value;

								if (formObj.ErrorMessage != null)
								{
									Logger.error($"Error loading form {formObj.FormInstance}: {formObj.ErrorMessage}");
								}

								// set form task binding
								formObj.FormInstance.TaskId = curTask.Id;
								formObj.FormInstance.FatherId = curTask.Father?.Id ?? curTask.Id;
								
								tplFormsForTask.Add(formObj);
							}
							else
							{
								FormStorage.Instance.Delete(mFormSo.FormIns);
							}
						}
						else if (fso is MFormTplSyncResponceObj tplSo)
						{
							if (!tplTaskDict.TryGetValue(tplSo.TaskId, out curTask))
							{
								// Tpl not from available tasks
								Logger.error($"{this}: Form id {fso.Id} not found in any task");
								continue;
							}

							// This is reached only if the template dictionary holds a null task
							// under that id.
							if (curTask == null)
							{
								Logger.error($"Task {tplSo.TaskId} not found");
								continue;
							}

							var formObj = fso.Value as MForm;

							if (formObj != null)
							{
								// set form task binding
								formObj.FormInstance.TaskId = curTask.Id;
								formObj.FormInstance.FatherId = curTask.Father?.Id ?? curTask.Id;
								
								var tpl = GetFormTaskReports(curTask).FirstOrDefault(x => x.EntityTemplReportTemplId == tplSo.EntityTemplReportTemplId);

								if (tpl == null)
								{
									Logger.error($"Report template {tplSo.EntityTemplReportTemplId} not found");
									continue;
								}

								// Assign form to report template
								if (!tpl.FormMotTemplate && tpl.FormTemplateId == formObj.FormTemplateId)
								{
									tpl.FormReportTemplate = formObj;
								}
								else if (!tpl.SignatureIsFormMotTemplate &&
								         formObj.FormInstance.ExtraParam == "Signature")
								{
									tpl.SignatureFormReportTemplate = formObj;
								}
								else if (!tpl.SignatureIsFormMotTemplate &&
								         formObj.FormInstance.ExtraParam == "Signature2")
								{
									tpl.Signature2FormReportTemplate = formObj;
								}
								else if (!tpl.SignatureIsFormMotTemplate &&
								         formObj.FormInstance.ExtraParam == "Signature3")
								{
									tpl.Signature3FormReportTemplate = formObj;
								}

								Logger.info("Report form '{0}' (FormId: {1}) for task {2} received in synchronization", formObj?.FormName, formObj?.FormInstance?.FormId, curTask?.Id);

								// Changes are collected only for active tasks. The Contains check
								// keeps a template from being listed twice when several of its
								// forms arrive.
								if (MLApplication.MLInstance.MOTModel.TaskModel.IsActiveTask(curTask.Id))
								{
									List<MReportTemplate> formReport;
									if (!changed.TryGetValue(curTask.Id, out formReport))
									{
										formReport = new List<MReportTemplate>();
										changed.Add(curTask.Id, formReport);
									}

									if (!formReport.Contains(tpl))
									{
										formReport.Add(tpl);
									}
								}
							}
						}
					}

					foreach (var item in formObjsForTasks.OrEmptyIfNull())
					{
						// The stored forms of each task are replaced with the forms gathered for
						// it in this response.
						FormStorage.Instance.UpdateAllForTaskId(item.Key, item.Value);
					}

					var srcForms = src as MSyncFormResult;
					if (srcForms != null && !srcForms.CustomLovList.IsNullOrEmpty())
					{
						// If every group is empty, the stored value lists stay as they are.
						// Otherwise each distinct requested task loses its stored lists and gets
						// every received group, empty ones included.
						if (srcForms.CustomLovList.Any(x => !x.LovEntries.IsNullOrEmpty())) // can contains empty groups
						{
							foreach (var lovTask in formTaskDict.Values.Concat(tplTaskDict.Values).Distinct())
							{
								CustomLovStorage.Instance.RemoveAll(lovTask.Id);
								foreach (var lovGroup in srcForms.CustomLovList)
								{
									CustomLovStorage.Instance.StoreGroupForTask(lovTask.Id, lovGroup, true);
								}
							}
						}
					}
				}

				// This loop walks the unfiltered sync list, so child entries resolve to their
				// father and a father can be handled more than once.
				foreach (MSyncObject taskResultSyncObject in taskResultSync.SyncList)
				{
					var mTask = taskResultSyncObject.Value as MTask;

					if (mTask == null)
						continue;

					// Copy local forms to new task (with actual form ids)
					mTask = mTask.Father ?? mTask;

					// Only top-level tasks are looked up here, because children are reached
					// through the recursive copy.
					var mLocalTask = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(mTask.Id);

					if (mLocalTask != null)
						CopyLocalFormsToNewTask(mLocalTask, mTask);

					// The same postponed notice is queued once per task in the sync list; every
					// copy reports each changed task with that task's own TaskAllocId.
					if (changed.Any())
					{
						//Post to the end!
						MApplication.Instance.PostponeExecuteBack(() =>
						{
							foreach (int taskId in changed.Keys)
							{
								MLApplication.MLInstance.ReportManager.Changed(changed[taskId], taskId, tplTaskDict[taskId].TaskAllocId);
							}
						}, true);
					}
				}
				
			}
			finally
			{
				// The progress message is cleared even when loading throws.
				MApplication.Instance.SetProgressMessage(null, true);
			}
		}

		
		/// <summary>
		/// Returns null when the server gives no result or no list; otherwise it returns the task
		/// values, skipping entries without a task.
		/// </summary>
		public List<MTask> GetOfflineTasks()
		{
			var offlineTasks = new List<MTask>();
			Logger.info("START SYNC OF OFFLINE TASK");
			var startDt = DateTime.Now;

			try
			{
				// Get full list of tasks
				var taskResultSync = GetTasks(QrTaskSyncSetOffline.GetQueryRequest(null, null, null, null, false), null, SyncMode.fullMode, new TaskSyncParameters(), null);

				if (taskResultSync?.SyncList == null)
					return null;

				foreach (MTaskListSyncObject taskResultSyncObject in taskResultSync.SyncList)
				{
					var mTask = taskResultSyncObject.Value as MTask;

					if (mTask == null)
						continue;

					offlineTasks.Add(mTask);
				}
			}
			finally
			{
				// The elapsed time is logged on every exit, including the null return and
				// exceptions.
				Logger.info("END SYNC OF OFFLINE TASK: ms " + (DateTime.Now - startDt).TotalMilliseconds);
			}

			return offlineTasks;
		}
		
		/// <summary>
		/// Report templates are matched by EntityTemplReportTemplId. For example, a local template
		/// with form template 12 and an instance hands that instance to a new template still on 12
		/// that has none. A new template on 15 that already has an instance is recorded as changed.
		/// </summary>
		protected virtual void CopyLocalFormsToNewTask(MTask locT, MTask newT)
		{
			if (locT == null || newT == null)
				return;

			var changed = new List<MReportTemplate>(newT.Reports.Count);
			foreach (var newReportTpl in newT.Reports)
			{
				var oldReportTpl = locT?.Reports?.FirstOrDefault(x => x.EntityTemplReportTemplId == newReportTpl.EntityTemplReportTemplId);
				if (oldReportTpl != null)
				{
					if (newReportTpl.FormTemplateId == null)
					{
						// A template that lost its form template is only logged; nothing is copied
						// or marked as changed.
						if (oldReportTpl?.FormTemplateId != null)
							Logger.info($"TaskSync: ReportTemplate {oldReportTpl.EntityTemplReportTemplId} now no more related to any form! ");
					}
					else
					{
						if (newReportTpl.FormInstance != null)
						{
							if (newReportTpl.FormTemplateId != oldReportTpl.FormTemplateId)
							{
								changed.Add(newReportTpl);
							}
						}
						else
						{
							if (newReportTpl.FormTemplateId == oldReportTpl.FormTemplateId)
							{
								newReportTpl.FormInstance = oldReportTpl.FormInstance;
							}
							else
							{
								// pass - impossible
								Logger.info($"TaskSync: ReportTemplate unexpected status. FormTemplateId changed from {oldReportTpl.FormTemplateId} to {newReportTpl.FormTemplateId} but newReportTpl.FormInstance is null!! ");
							}
						}
					}
				}
			}

			// Children are matched by id. A new child with no local counterpart keeps whatever
			// forms it arrived with.
			if (newT.IsFather && newT.Children != null && locT.Children != null)
			{
				foreach (MTask cNewT in newT.Children)
				{
					var cLocT = locT.Children.FirstOrDefault(x => x.Id == cNewT.Id);
					if (cLocT != null)
					{
						CopyLocalFormsToNewTask(cLocT, cNewT);
					}
				}
			}

			// Each call, including the recursive ones, queues its own notice for its task's id and
			// allocation, and only when one of its templates changed.
			if (!changed.IsNullOrEmpty())
			{
				MApplication.Instance.PostponeExecuteBack(() =>
				{
					MLApplication.MLInstance.ReportManager.Changed(changed, newT.Id, newT.TaskAllocId);
				}, true);
			}
		}
		
	}
}
