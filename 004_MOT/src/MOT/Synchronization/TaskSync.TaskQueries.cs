/*
 * Runs task synchronization queries and turns their results into MTask objects. The public entry
 * points each build a master QueryRequest and hand it to a GetTasks call. GetTasks attaches the
 * client's id/hash pairs, wires up subqueries and executes the request. It then parses the result,
 * stores material masters, reports deleted tasks, builds tasks with children linked under their
 * fathers, and finally loads forms. SyncActiveTask first asks the service for active-task info,
 * saving the transaction networks and custom LOVs it returns. The static LastActiveTaskSync
 * timestamp is shared by every instance.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Log = EvviRel.AppBase.Log;
using ch.evvirel.mlogistics.core;
using MOT.Communication;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.Query;
using MOT.Sql.task.sync;
using MOT.Storage;
using MOT.Query;

namespace MOT.Synchronization
{
    /// <summary>
    /// Clase que inicializa la sincronización de tareas
    /// </summary>
    public partial class TaskSync
    {
        #region MasterRequest

        /// <summary>
        /// Supplies the master query used by SyncActiveTask; being virtual, a derived class can
        /// replace it.
        /// </summary>
        protected virtual QueryRequest MasterRequestActiveTask()
        {
            return QrTaskSyncSetActive.GetQueryRequest();
        }

        /// <summary>
        /// Supplies the master query for GetPullTask; when an override returns null, GetPullTask
        /// returns null without running any query.
        /// </summary>
        protected virtual QueryRequest PullMasterRequest()
        {
            return QrTaskSyncSetPull.GetQueryRequest();
        }
        #endregion MasterRequest

        #region tasks query
        /// <summary>
        /// Loads one task in full mode through GetTasks and returns it, or null when the result,
        /// its SyncList or its first entry is missing. When loadDecisions is true, a decision node
        /// fetched from the service is attached to every task GetTasks builds. The finally block
        /// logs the elapsed time even when GetTasks throws.
        /// </summary>
        public MTask GetTask(long taskId, string hid, TaskSyncParameters parameters, bool loadDecisions = false)
        {
            Log.Logger.info("START QUERY TASK SYNC");
            DateTime st = DateTime.Now;
            try
            {
                MDecisionNode decisionNode = null;
                if (loadDecisions == true)
                {
                    decisionNode = MonoService.Instance.GetTaskDecisionNode((int)taskId, hid);
                }
                // No current status is passed, so no id/hash pairs go into the request's CRC
                // table.
                MSyncResult result = GetTasks(QrGetTask.GetQueryRequest(taskId, hid), null, SyncMode.fullMode, parameters, decisionNode);

                if (result == null || result.SyncList == null)
                {
                    return null;
                }

                // Only the first entry is used; a null entry or one of another type yields null
                // through the as-cast.
                MTaskListSyncObject firstObj = result.SyncList.FirstOrDefault() as MTaskListSyncObject;

                if (firstObj == null)
                {
                    return null;
                }

                return firstObj.Value as MTask;
            }
            finally
            {
                Log.Logger.info("END QUERY TASK SYNC: ms " + (DateTime.Now - st).TotalMilliseconds);
            }
        }


        /// <summary>
        /// Indica en cuándo se recibió la última sincronización de la Active Task. Como todas las instancias
        /// de esta clase comparten este valor, siempre sabré (al 100%) si se recibió la info más reciente o no.
        /// </summary>
        static public long LastActiveTaskSync { get; private set; }

        /// <summary>
        /// Lanza el proceso de sincronización de la tarea seleccionada
        /// </summary>
        /// <param name="activeStatus"> Estado de la tarea seleccionada </param>
        /// <returns> Objeto de resultado de la sincronización </returns>
        public virtual MSyncResult SyncActiveTask(List<MTaskSyncRequestObject> activeStatus)
        {
            Log.Logger.info("Start query \"Active TASK SYNC\"");
            DateTime st = DateTime.Now;

            // The timestamp is taken at the start, before any network call, so it marks the latest
            // attempt even when the method later returns null or throws.
            LastActiveTaskSync = st.Ticks;

            try
            {
                MActiveTaskInfo activeConfig = null;

                try
                {
                    // check status of taskId
                    int taskId = activeStatus?.FirstOrDefault()?.Id ?? -1;

                    // Stored networks are looked up only for positive ids; a null or empty
                    // activeStatus gives taskId -1, and transNetworkIds stays null.
                    List<int?> transNetworkIds = (taskId > 0) ? TaskNetworksStorage.Instance.GetNetworksIds(taskId)
                                                              : null;

                    string allTransNetworks = "";
                    if (transNetworkIds != null)
                    {
                        // The string is built only for the log: ids {3, null, 7} give " 3 7".
                        allTransNetworks = transNetworkIds.Where(nid => nid != null).Aggregate(allTransNetworks, (current, nid) => current + (" " + nid));
                    }
                    Log.Logger.info("Call GetActiveTaskInfo " + taskId.ToString() + (!allTransNetworks.IsNullOrEmpty() ? " Networks: " + allTransNetworks : ""));

                    // get active task info    
                    //     *** Network Call ***
                    var taskSyncInfo = new MActiveTaskSyncInfo() { TaskId = taskId, TaskStatusNetworkIds = transNetworkIds };
                    Log.Logger.info("Start network request for task " + taskId);
                    // Delegates to the virtual GetActiveTaskInfo, whose default implementation
                    // calls MonoService.
                    activeConfig = GetActiveTaskInfo(taskSyncInfo);
                    Log.Logger.info("Network retrieved for task " + taskId );

                    // Networks are saved only when the server returns them for a real task id; a
                    // later call for that task then sends them back as TaskStatusNetworkIds.
                    if (activeConfig != null && activeConfig.TransactionNetworks != null && activeConfig.TaskId != -1)
                    {
                        TaskNetworksStorage.Instance.SaveTaskNetworks(activeConfig.TaskId, activeConfig.TransactionNetworks);
                    }

                }
                catch (EvviRel.AppBase.Communication.Exceptions.CommunicationException ex)
                {
                    // A communication manager that is not running turns the sync into a null
                    // result; any other communication exception is rethrown past the sibling catch
                    // below.
                    if (ex.Code == MOT.Communication.CommunicationManagerException.CommunicationManagerNotRunningExc)
                    {
                        return null;
                    }
                    else
                        throw;
                }
                catch (Exception)
                {
                    // Any other failure while fetching active info also returns null, so callers
                    // must treat null as "no sync done".
                    return null;
                }

                // Build request, merging active option first
                List<MTaskSyncRequestObject> taskSyncRequests = new List<MTaskSyncRequestObject>();
                // A null activeStatus leaves the list empty, which GetTasks logs as a request
                // without current status.
                if (activeStatus != null)
                {
                    taskSyncRequests.AddRange(activeStatus);
                }

                try
                {
                    // The decision node comes from the active info when present and is attached to
                    // every task built by GetTasks.
                    MDecisionNode decisionNode = null;
                    if (activeConfig != null && activeConfig.DecisionNode != null)
                    {
                        decisionNode = activeConfig.DecisionNode;
                    }
                    // The active sync always asks for meta report config and report entries,
                    // whereas SyncOther uses CreateSyncOtherParameters.
                    MSyncResult r = GetTasks(MasterRequestActiveTask(), taskSyncRequests, SyncMode.fullMode,
                                             new TaskSyncParameters { LoadMetaReportConfig = true, LoadReportEntries = true }, decisionNode);

                    Log.Logger.info("Start query \"Active TASK SYNC\"");

                    // Custom Lov
                    MSyncObject syncObject = r.SyncList?.FirstOrDefault();
                    // Custom LOVs are stored under the id of the first returned sync object, and
                    // only when the service sent at least one LOV group.
                    if (activeConfig != null && syncObject != null && !activeConfig.CustomLovList.IsNullOrEmpty())
                    {
                        // Stored LOVs for the task are replaced only if some group has entries;
                        // when every group is empty, the existing ones are kept.
                        if (activeConfig.CustomLovList.Any(x => !x.LovEntries.IsNullOrEmpty()))
                        {
                            CustomLovStorage.Instance.RemoveAll(syncObject.Id);
                            foreach (var customLov in activeConfig.CustomLovList)
                            {
                                CustomLovStorage.Instance.StoreGroupForTask(syncObject.Id, customLov, false);
                            }
                        }
                    }

                    return r;
                }
                catch (Exception ex)
                {
                    // Only the message is logged here; the bare throw keeps the original stack
                    // trace.
                    Log.Logger.error(ex.Message);
                    throw;
                }
            }
            finally
            {
                Log.Logger.info("End query \"Active TASK SYNC\": ms " + (DateTime.Now - st).TotalMilliseconds);
            }
        }

        /// <summary>
        /// Default source of active-task info; a derived class can override it to obtain the info
        /// another way.
        /// </summary>
        protected virtual MActiveTaskInfo GetActiveTaskInfo(MActiveTaskSyncInfo taskSyncInfo)
        {
            return MonoService.Instance.GetActiveTaskInfo(taskSyncInfo);
        }

        /// <summary>
        /// Lanza el proceso de sincronización de las tareas en lista
        /// </summary>
        /// <returns> Objeto con los resultados de la sincronización de tareas </returns>
        public MSyncResult SyncOther(SyncMode syncMode, SyncSetQryParams syncParams, List<MTaskSyncRequestObject> taskSyncRequests)
        {
            Log.Logger.info($"{this}.SyncOther *** Start query 'Other TASK SYNC' [{(syncMode == SyncMode.partialMode?"partial":"full")}] ***  \n{syncParams}");

            // if we don't have synchronization set, we don't do anything
            if (syncParams.SyncSet == null || syncParams.SyncSet.IsEmpty)
				return new MSyncResult();

			DateTime startTime = DateTime.Now;
            try
            {
                // MasterRequest builds the query from the sync parameters; a null request yields a
                // result whose SyncList is set explicitly to an empty list.
                var req = MasterRequest(syncParams);
                if (req == null) return new MSyncResult { SyncList = new List<MSyncObject>() };

                // The ignore set is filled only when the task-id policy is enabled and excluding
                // mode is on.
                HashSet<int> ignoredSet = new HashSet<int>();
                if(syncParams.IsTaskIdsPolicyEnabled && syncParams.IsExcludingMode)
                {
                    foreach (var taskId in syncParams.GetTaskIDs())
                    {
                        ignoredSet.Add(taskId);
                    }
                }

                // Grouped WMS element requests are left out. In excluding mode the others are
                // kept unless ignored; otherwise only requests whose id is in the sync set's task
                // id list are kept.
                var filteredRequests = taskSyncRequests.OrEmptyIfNull()
                                             .Where(x => x.TaskListSyncType != MTaskListSyncObject.MTaskListSyncEnum.WMSElementsGroupedInTask
                                                        && (syncParams.IsTaskIdsPolicyEnabled && syncParams.IsExcludingMode 
                                                                                              ? !ignoredSet.Contains(x.Id)
                                                                                              : syncParams.GetTaskIDs().Contains(x.Id)))
                                         .ToList();              
                // Example: with task ids {5}, requests 4, 5 and 6 become 4 and 6 in excluding
                // mode, and only 5 otherwise. No decision node is attached to these tasks.
                return GetTasks(req, filteredRequests, syncMode, CreateSyncOtherParameters(), null);
            }
            finally
            {
                Log.Logger.info($"{this}.SyncOther: *** 'Other TASK SYNC' ENDED! *** ms " + (DateTime.Now - startTime).TotalMilliseconds);
            }
        }


        /// <summary>
        /// Default parameters for SyncOther; a derived class can override this to load more data.
        /// </summary>
        protected virtual TaskSyncParameters CreateSyncOtherParameters()
        {
            return new TaskSyncParameters();
        }

        /// <summary>
        /// Pull sync runs in partial mode without a current status and returns only the MTask
        /// values. It returns null when there is no pull query.
        /// </summary>
        public virtual List<MTask> GetPullTask()
        {
            Log.Logger.info("Start query \"Pull tasks\"");

            DateTime st = DateTime.Now;
            try
            {
                var req = PullMasterRequest();
                if (req == null) return null;

                MSyncResult r = GetTasks(req, null, SyncMode.partialMode, new TaskSyncParameters());
                List<MTask> result = new List<MTask>();
                // The foreach casts each entry to MTaskListSyncObject; entries whose Value is not
                // an MTask are skipped.
                foreach (MTaskListSyncObject o in r.SyncList)
                {
                    MTask t = o.Value as MTask;
                    if (t != null)
                    {
                        result.Add(t);
                    }
                }
                return result;

            }
            finally
            {
                Log.Logger.info("End query \"Pull TASK SYNC\": ms " + (DateTime.Now - st).TotalMilliseconds);
            }
        }

        public List<MTask> GetTasksByIds(IEnumerable<int> taskIds)
        {
            // Null or empty input returns an empty list, but a missing SyncList below returns
            // null, so callers see both outcomes.
            if (taskIds.IsNullOrEmpty())
            {
                Log.Logger.warn($"{this}.GetTasksByIds(IEnumerable<int> taskIds) : tasksIds is empty");
                return new List<MTask>();
            }

            Log.Logger.info("Start query \"Tasks by id " + string.Join(" - ", taskIds.Select(id => id.ToString())) + "\"");

            // The query runs on the application model's TaskSync instance rather than on this one,
            // so that instance's GetTasks is the one used.
            MSyncResult r = MLApplication.MLInstance.MOTModel.TaskModel.TaskSync.GetTasks(QrGetTasksByIds.GetQueryRequest(taskIds.ToArray()), null, SyncMode.fullMode, new TaskSyncParameters(), null);

            if (r == null || r.SyncList == null)
            {
                return null;
            }

            // Values that are not MTask are dropped by the Where.
            return r.SyncList.Select(so => (so as MTaskListSyncObject).Value as MTask).Where(it => it != null).ToList();
        }

        /// <summary>
        /// Shared worker for every sync. It sends the client's id/hash pairs with the master query,
        /// builds tasks from the rows returned, and returns deleted entries first, followed by
        /// built tasks in the server's order. Forms are loaded last unless the application runs
        /// with NoForms.
        /// </summary>
        public virtual MSyncResult GetTasks(QueryRequest masterRequest, List<MTaskSyncRequestObject> currentStatus, SyncMode syncMode, TaskSyncParameters parameters, MDecisionNode decisionNode = null)
        {

            MSyncResult ms = new MSyncResult();
            ms.SyncList = new List<MSyncObject>();
            MultipleQueryRequest req = new MultipleQueryRequest();

            req.MasterRequest = masterRequest;

            // building of the request CRC => task ID and CRC is required
            // we also add/copy the CRC to the response
            string strReq = "";
            // Each status adds a log fragment and a CRC entry; for a repeated id, only the first
            // hash is sent.
            if (currentStatus != null)
            {
                foreach (var taskStatus in currentStatus)
                {
                    strReq += taskStatus.Key + " <" + taskStatus.Id + "/" + taskStatus.Hash + "> ";

                    if (!req.CrcRequest.ContainsKey(taskStatus.Id))
                        req.AddCrc(taskStatus.Id, taskStatus.Hash);
                }
            }

            if (currentStatus.IsNullOrEmpty())
            {
                // Parameters are logged with hid values masked by an X per character: hid "ab12"
                // becomes "hid:XXXX".
                var reqParams = req.MasterRequest?.Parameters?.Select(p => StringUtils.OrEmptyIfNull(String.Join(":", p.Key, (p.Key.ToLower()=="hid")? new string('X', p.Value.ToString().Length): p.Value)));
                Log.Logger.info($"{this}.GetTasks with currentStatus == null.\nREQUEST: {String.Join("-", reqParams.ToList())}");
            }

            // wiring up sub queries
            AddSubQueries(req, syncMode == SyncMode.partialMode, parameters);

            // The request runs synchronously; ParseResult then runs before the material master and
            // task loops, which read the qrTaskMaterialMaster and qrTaskSync fields.
            req.ExecuteSync();

            QueryList<QrTaskSyncSet> resultSet = req.GetMasterResult<QrTaskSyncSet>();

            ParseResult(req);

            AddTaskMaterialMasterToDB();

            // Status propagation and father transition results go to the tasks model before any
            // task is built.
            Model.TasksModel.OnQrTaskStatusPropagationResult(req.GetResult<QrTaskStatusPropagation>());

            Model.TasksModel.OnQrTaskFatherTransResult(req.GetResult<QrTaskFatherTrans>());
            
            // Each deleted id yields a Deleted entry carrying the TaskListSyncType sent in the
            // request, and that task's local data and form data are cleared.
            foreach (int taskId in req.Deleted) // list of a task to delete (only IDs)
            {
                // info a cliente que la tarea debe eliminarse
                var syncResult = new MTaskListSyncObject();
                syncResult.Id = taskId;
                syncResult.Deleted = true;

                // Get the proper TaskListSyncType that was sent in the request
                var taskSyncRequestObject = currentStatus.FirstOrDefault(x => x.Id == taskId);
                if (taskSyncRequestObject != null)
                    syncResult.TaskListSyncType = taskSyncRequestObject.TaskListSyncType;

                TaskDataCleaner.Clean(taskId);
                MLApplication.MLInstance.FormManager.RemoveAllFormData(taskId, null);

                ms.SyncList.Add(syncResult);
            }

            // para poder debuggear resultados de Sync: CRC recibidos del servidor
            string srvCrc = "";

            // create tasks!
            List<MTaskListSyncObject> syncObjects = new List<MTaskListSyncObject>();
            // One sync object per master row, carrying the server CRC; it is returned only if a
            // task with the same id is built below.
            foreach (QrTaskSyncSet taskSyncSet in resultSet)
            {
                syncObjects.Add(new MTaskListSyncObject
                {
                    Id = taskSyncSet.Id,
                    TaskListSyncType = taskSyncSet.TType,
                    Hash = req.CrcResponse[taskSyncSet.Id],
                    Deleted = false
                });

                srvCrc += "< " + taskSyncSet.Id + "/" + req.CrcResponse[taskSyncSet.Id] + " >";
            }

            Log.Logger.info("GetTask SENT: <id/hash>: " + strReq);
            Log.Logger.info("GetTask RECV: <id/hash>: " + srvCrc);

            EvviRel.AppBase.MApplication.Instance.SetProgressMessage("Parsing result", true);

            // The builder collects per-task lines that are logged once in the finally block.
            loadStringBuilder.Clear();

            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                Dictionary<int, MTask> taskDict = new Dictionary<int, MTask>();
                // Tasks without a father (key 0) sort before those with one (key 10), and OrderBy
                // is stable. A father row that came after its child is therefore already in
                // taskDict when the child is processed. This holds for one level only, because
                // children of children share key 10.
                IEnumerable<QrTaskSync> orderedTaskSyncs = this.qrTaskSync.OrderBy(x => x.TaskFatherId.HasValue ? 10 : 0).ToList();

                //create builder here because is need for migration
                if (orderedTaskSyncs.Any())
                {
                    // The task builder is initialized only when at least one task will be built.
                    this.InitTaskBuilder();
                }

                int cnt = 0;
                foreach (QrTaskSync taskSync in orderedTaskSyncs)
                {
                    cnt++;
                    EvviRel.AppBase.MApplication.Instance.SetProgressMessage($"Parsing task {cnt}/{orderedTaskSyncs.Count()}", true);
                    loadStringBuilder.AppendLine("Parsing task " + taskSync.master_id);
                    MTask task = CreateTask(taskSync);
                    task.PartialTask = (syncMode == SyncMode.partialMode);
                    task.DecisionNode = decisionNode;

                    LoadTask(task, taskSync);

                    // Dictionary.Add throws on a repeated task id; the catch below turns that into
                    // the translated sync exception.
                    taskDict.Add(task.Id, task);

                    if (task.IsChild)
                    {
                        if (taskSync.TaskFatherId.HasValue)
                        {
                            MTask father = null;
                            task.FatherId = taskSync.TaskFatherId;

                            task.Crc = req.CrcResponse[taskSync.master_id];

                            // When the father is not in taskDict, the child keeps FatherId and Crc
                            // but gets no Father link and is not added to any Children list.
                            if (!taskDict.IsNullOrEmpty() && taskDict.TryGetValue(taskSync.TaskFatherId.Value, out father))
                            {
                                if (father.Children == null)
                                    father.Children = new ObservableRangeCollection<MTask>();

                                task.Father = father;
                                father.Children.Add(task);

                                // Printing flags only propagate upward as true; a father's flags
                                // are never cleared here.
                                if (task.PrintableOnDemand)
                                    father.PrintableOnDemand = true;

                                if (task.PrintingNeeded)
                                    father.PrintingNeeded = true;

                                // The children are re-sorted after each addition, so the list
                                // stays ordered by CreateTaskChildrenComparer.
                                father.Children.Sort(CreateTaskChildrenComparer());
                            }
                        }
                    }

                    task.Crc = req.CrcResponse[taskSync.master_id];
                }

                Dictionary<int, MTask> taskDictLocal;

                if (taskDict != null)
                    taskDictLocal = taskDict.Values.OrEmptyIfNull().ToDictionary(k => k.Id);
                else
                    taskDictLocal = null;
                

                foreach (var v in syncObjects)
                {
                    MTask mTask;
                    // Only sync objects with a built task are returned, and their hash is
                    // overwritten with the task's Crc.
                    if (taskDictLocal.TryGetValue(v.Id, out mTask))
                    {
                        v.Value = mTask;
                        v.Hash = mTask.Crc;
                        ms.SyncList.Add(v);
                    }

                }
            }
            catch (Exception ex)
            {
                // The original exception is only logged; callers receive a generic translated
                // message.
                Log.Logger.error("Problem synchronizing Task: " + ex.Message);
                Log.Logger.error(ex);
                throw new Exception(EvviRel.AppBase.MApplication.Translate("ProblemSyncTask", "Problem synchronizing task."));
            }
            finally
            {
                sw.Stop();
                var timeToLoad = sw.ElapsedMilliseconds;

                Log.Logger.info(loadStringBuilder.ToString());

                // The timing line lists every returned id, including deleted ones.
                Log.Logger.info($"======> Time needed to load tasks {String.Join(", ", ms.SyncList.Select(x => x.Id))} is {timeToLoad}");
            }

            // With NoForms set, the tasks are returned without forms being loaded.
            if (MLApplication.MLInstance.NoForms)
                return ms;

            LoadForms(ms, false);

            return ms;
        }

        /// <summary>
        /// Casts each parsed material master to IMaterialMaster and hands the list to the material
        /// master manager with a null removal list. When there are no parsed material masters, the
        /// list passed is null.
        /// </summary>
        protected void AddTaskMaterialMasterToDB()
        {
            var materialMasters = this.qrTaskMaterialMaster?.ToList();
            var materialsToAdd = materialMasters?.Select(material => (IMaterialMaster)material).ToList();
            List<int> materialIdsToRemove = null;
 
            MLApplication.MLInstance.MaterialMasterManager.AddMaterialMasterListToMaterialDB(materialsToAdd, materialIdsToRemove);
        }

        #endregion // tasks query
    }
}
