/*
 * Builds the material list shown for one task by merging several sources into TaskMaterialInfo
 * entries keyed by material key. Update first fills a fresh dictionary from the task's required
 * materials and the stored used, returned and missing records. It then adds the read-only used and
 * returned records of the previous visit, either into the same dictionary or into a separate one.
 * BuildUpdateResult then writes both dictionaries into the observable list. The protected virtual
 * key getters, per-source updaters and the entry factory let subclasses change how entries are
 * keyed and built.
 */
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage;
using MOT.Storage.OM;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.ViewModel.Task.Materials.Revisited;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Task.Materials;

public class TaskMaterialsList
{
    /// <summary>
    /// Assigned once in the constructor and never replaced, so bindings keep the same collection
    /// instance while Update changes its contents.
    /// </summary>
    public ObservableRangeCollection<TaskMaterialInfo> TaskMaterialInfoList
    {
        get;
        private set;
    }

    /// <summary>
    /// Holds the current visit's entries by material key. Update replaces it with a new dictionary
    /// on each run that passes the table check. The updater methods take a parameter of the same
    /// name, which hides this field inside them.
    /// </summary>
    protected Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary = new Dictionary<string, TaskMaterialInfo>();

    #region Construction / Initialisation

    public TaskMaterialsList()
    {
        TaskMaterialInfoList = new ObservableRangeCollection<TaskMaterialInfo>();
    }
    #endregion

    #region Public methods

    /// <summary>
    /// If the material master table is missing, this returns before anything is cleared, so the
    /// list keeps its previous contents. With a null task both dictionaries stay empty, so
    /// BuildUpdateResult runs with no entries.
    /// </summary>
    public virtual void Update(MTask task, bool mergePreviousAndCurrent  = false)
    {
        if(!MLApplication.MLInstance.DB.TableExists("matmastdb.tbmaterialmaster"))
        {
            Log.Logger.warn("TaskMaterialslist.Update: Something went wrong, table {0} doesn't exists anymore", "matmastdb.tbmaterialmaster");
            return;
        }

        taskMaterialInfoDictionary = new Dictionary<string, TaskMaterialInfo>();

        // Collects the previous-visit entries when mergePreviousAndCurrent is false. It is passed
        // to BuildUpdateResult as the previous-visit set.
        Dictionary<string, TaskMaterialInfo> currentTaskInfo = new Dictionary<string, TaskMaterialInfo>();
        DateTime start = DateTime.Now;
        if(task != null)
        {
            // Required materials go in first, so an entry created here gets its MaterialMaster
            // from the required record. Later sources with the same key only add to that entry.
            foreach(MTaskRequiredMaterial rm in task.RequiredMaterials.OrEmptyIfNull())
            {
                UpdateRequiredMaterial(rm, taskMaterialInfoDictionary);
            }
            // Get the materials that the user has used/returned/reported as missing for this task.
            foreach (UsedMaterial usedMat in TaskMaterialsStorage.Instance.GetUsedMaterials(task.Id))
            {
                UpdateUsedMaterial(usedMat, taskMaterialInfoDictionary);
            }

            foreach (ReturnedMaterial retMat in TaskMaterialsStorage.Instance.GetReturnedMaterials(task.Id))
            {
                UpdateReturnedMaterial(retMat, taskMaterialInfoDictionary);
            }
            foreach (TaskMissingMaterial missingMat in TaskMaterialsStorage.Instance.GetMissingMaterials(task.Id))
            {
                UpdateMissingMaterial(missingMat, taskMaterialInfoDictionary);
            }

            #region Materials used previous visit
            if(task.UsedMaterials != null)
            {
                // Each record is paired with its master data before projection. A missing master
                // gives the translated fallback description, but FindOrCreateTaskMaterialInfo
                // still drops the record.
                foreach(var usedMat in task.UsedMaterials
                    .Select(usedMat => new
                    {
                        usedMat = usedMat,
                        material = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(usedMat.MaterialId)
                    })
                    .Select(result => new UsedMaterialPrevioudVisit
                        {
                            TaskId = result.usedMat.TaskId,
                            Id = result.usedMat.Id,
                            MaterialId = result.usedMat.MaterialId,
                            MaterialKey = result.usedMat.MaterialKey,
                            Description = result.material != null ? result.material.Description : MApplication.Translate("MLTaskMaterialsViewModel.DescriptionMissing", "Description not available"),
                            Quantity = result.usedMat.Quantity,
                            BatchNumber = result.usedMat.BatchNr,
                            SplitValue = result.usedMat.SplitValue,
                            SerialNumber = result.usedMat.SerialNumber,
                            ReadOnly = true,
                            Ownership = result.usedMat.Ownership.ToString(),
                            Cat1 = result.usedMat.Cat1,
                            Cat2 = result.usedMat.Cat2,
                            Cat3 = result.usedMat.Cat3
                        }))
                {
                    UpdateUsedMaterialPreviousVisit(usedMat, mergePreviousAndCurrent ? taskMaterialInfoDictionary : currentTaskInfo);
                }
            }
            #endregion

            #region  Materials Returned previous visit
            if(task.ReturnedMaterialHistory != null)
            {
                foreach(var retMat in task.ReturnedMaterialHistory
                    .Select(retMat => new
                    {
                        retMat = retMat,
                        material = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(retMat.MaterialMasterId)
                    })
                    .Select(result => new UsedMaterialPrevioudVisit
                    {
                        TaskId = result.retMat.TaskId ?? 0,
                        MaterialId = result.retMat.MaterialMasterId,
                        MaterialKey = result.material != null ? result.material.MaterialKey : "",
                        Quantity = result.retMat.Quantity,
                        SerialNumber = result.retMat.SerialNr,
                        SplitValue = !string.IsNullOrEmpty(result.retMat.SplitValue) ? int.Parse(result.retMat.SplitValue) : null,
                        ReasonCode = result.retMat.ReasonCode,
                        Description = result.material != null ? result.material.Description : MApplication.Translate("MLTaskMaterialsViewModel.DescriptionMissing", "Description not available"),
                        ReadOnly = true
                    }))
                {
                    UpdateReturnedMaterialPreviousVisit(retMat, mergePreviousAndCurrent ? taskMaterialInfoDictionary : currentTaskInfo);
                }
            }
            #endregion
        }
        // Taken before BuildUpdateResult, so the logged time covers data gathering only, not
        // filling the observable list.
        DateTime t2 = DateTime.Now;

        BuildUpdateResult(taskMaterialInfoDictionary, currentTaskInfo);
        Log.Logger.info("TaskMaterialsList.Update: Time needed to update task material list: " + (t2 - start).TotalMilliseconds + " msec");
    }
    /// <summary>
    /// Update passes the current-visit dictionary as current and the separate previous-visit
    /// dictionary as previos. Previous-visit entries come first in the list, followed by current
    /// ones. When merging, previos is empty and every entry comes from current.
    /// </summary>
    protected virtual void BuildUpdateResult(Dictionary<string, TaskMaterialInfo> current, Dictionary<string, TaskMaterialInfo> previos)
    {
        TaskMaterialInfoList.Set(previos.Values.ToList());
        TaskMaterialInfoList.AddRange(current.Values.ToList());
    }
    #region Get material keys

    protected virtual string GetRequiredMaterialKey(MTaskRequiredMaterial rm)
    {
        return rm.MaterialMaster.MaterialKey;
    }

    protected virtual string GetUsedMaterialMasterKey(UsedMaterial um)
    {
        return um.MaterialKey;
    }

    protected virtual string GetUsedMaterialMasterKey(UsedMaterialPrevioudVisit um)
    {
        return um.MaterialKey;
    }

    protected virtual String GetReturnedMaterialMasterKey(ReturnedMaterial rm)
    {
        return rm.MaterialKey;
    }

    protected virtual string GetMissingMaterialMasterKey(TaskMissingMaterial mm)
    {
        return mm.MaterialMaster.MaterialKey;
    }
    #endregion

    #region Update materials

    /// <summary>
    /// Records without master data are ignored. Quantities for the same key add up: two required
    /// lines of 2 and 3 add 5 to the entry's RequiredCount.
    /// </summary>
    protected virtual void UpdateRequiredMaterial(MTaskRequiredMaterial trm, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
    {
        if(trm.MaterialMaster == null)
        {
            return;
        }

        if(!taskMaterialInfoDictionary.TryGetValue(GetRequiredMaterialKey(trm), out TaskMaterialInfo tmi))
        {
            tmi = CreateTaskMaterialInfo();
            // The entry gets a new MaterialMaster built from the task's master object, not the
            // same instance.
            tmi.MaterialMaster = new MaterialMaster(trm.MaterialMaster);
            taskMaterialInfoDictionary.Add(GetRequiredMaterialKey(trm), tmi);
        }
        tmi.RequiredCount += trm.Quantity;
    }

    protected virtual void UpdateUsedMaterial(UsedMaterial um, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
    {
        if(!taskMaterialInfoDictionary.TryGetValue(GetUsedMaterialMasterKey(um), out TaskMaterialInfo tmi))
        {
            tmi = CreateTaskMaterialInfo();
            tmi.MaterialMaster = um.MaterialMaster;
            // Position is set only when a used record creates the entry. An entry already created
            // by a required material keeps its own value.
            tmi.Position = um.Position;
            taskMaterialInfoDictionary.Add(GetUsedMaterialMasterKey(um), tmi);
        }
        tmi.AddUsed(um, false);
    }

    protected virtual void UpdateReturnedMaterial(ReturnedMaterial rm, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
    {
        if(!taskMaterialInfoDictionary.TryGetValue(GetReturnedMaterialMasterKey(rm), out TaskMaterialInfo tmi))
        {
            tmi = CreateTaskMaterialInfo();
            tmi.MaterialMaster = rm.MaterialMaster;
            taskMaterialInfoDictionary.Add(GetReturnedMaterialMasterKey(rm), tmi);
        }
        tmi.AddReturned(rm);
    }

    /// <summary>
    /// The new entry is stored under mm.MaterialMaster.MaterialKey, while the lookup uses
    /// GetMissingMaterialMasterKey. An override of that getter therefore changes only the lookup.
    /// </summary>
    protected virtual void UpdateMissingMaterial(TaskMissingMaterial mm, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
    {
        if(!taskMaterialInfoDictionary.TryGetValue(GetMissingMaterialMasterKey(mm), out TaskMaterialInfo tmi))
        {
            tmi = CreateTaskMaterialInfo();
            tmi.MaterialMaster = mm.MaterialMaster;
            taskMaterialInfoDictionary.Add(mm.MaterialMaster.MaterialKey, tmi);
        }
        tmi.AddMissing(mm);
    }

    protected virtual void UpdateUsedMaterialPreviousVisit(UsedMaterialPrevioudVisit um, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
    {
        TaskMaterialInfo tmi = FindOrCreateTaskMaterialInfo(um, taskMaterialInfoDictionary);
        // A null result means the material id is not in the master data, and the previous-visit
        // record is skipped.
        if(tmi == null)
        {
            return;
        }
        tmi.AddPreviousMaterial(um, TaskMaterialInfo.PreviousMaterialType.Used);
    }

    protected virtual void UpdateReturnedMaterialPreviousVisit(UsedMaterialPrevioudVisit um, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
    {
        TaskMaterialInfo tmi = FindOrCreateTaskMaterialInfo(um, taskMaterialInfoDictionary);
        tmi?.AddPreviousMaterial(um, TaskMaterialInfo.PreviousMaterialType.Returned);
    }
    /// <summary>
    /// Returns null when the material id has no master record. Otherwise it looks the entry up by
    /// the record's MaterialKey. New entries are marked CurrentVisit false. An existing entry
    /// reached through the merged dictionary keeps its flag and its MaterialMaster.
    /// </summary>
    private TaskMaterialInfo FindOrCreateTaskMaterialInfo(UsedMaterialPrevioudVisit um, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
    {
        MaterialMaster mm = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(um.MaterialId);
        if(mm == null)
        {
            return null;
        }

        if(!taskMaterialInfoDictionary.TryGetValue(GetUsedMaterialMasterKey(um), out TaskMaterialInfo tmi))
        {
            tmi = CreateTaskMaterialInfo();
            tmi.CurrentVisit = false;
            tmi.MaterialMaster = mm;
            taskMaterialInfoDictionary.Add(GetUsedMaterialMasterKey(um), tmi);
        }
        return tmi;
    }
    #endregion


    /// <summary>
    /// Every entry is created through this method, so a subclass can return a derived
    /// TaskMaterialInfo for all sources at once.
    /// </summary>
    protected virtual TaskMaterialInfo CreateTaskMaterialInfo()
    {
        return new TaskMaterialInfo();
    }
    #endregion
}
