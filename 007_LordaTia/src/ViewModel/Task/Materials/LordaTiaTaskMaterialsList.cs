/*
 * Builds the per-material rows shown for a task, filling them with LordaTia entries that carry
 * suggested, required, current-visit and previous-visit quantities, prices and production ranges.
 * Update runs the base update first, then adds the task's suggested materials into the inherited
 * taskMaterialInfoDictionary and copies into TaskMaterialInfoList any dictionary entry not already
 * listed. Each protected override looks up its material key, reuses the entry when it is already a
 * LordaTia entry, and otherwise creates one. UpdateConsumedMaterial and DeleteCheckedMaterial then
 * trim the visible list.
 */
using MOT.ViewModel.Task.Materials;
using MOT.Communication.Datatypes.Task;
using EvveTra.ViewModel.Task.Materials;
using MOT.Storage.OM;
using EvveTra.Helpers;
using EvviRel.AppBase.X;
using LordaTia.Storage;
using MOT.ViewModel.Task.Materials.Revisited;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase;
using MOT;
using EvveTra;
using System.Collections.Generic;
using System.Linq;

namespace LordaTia.ViewModel.Task.Materials
{
    public class LordaTiaTaskMaterialsList : EvveTraTaskMaterialsList
    {
        public override void Update(MTask task, bool mergePreviousAndCurrent = false)
        {
            base.Update(task, mergePreviousAndCurrent);

            // Only MWCTaskSe tasks carry suggested materials; any other task keeps exactly the
            // base result.
            if (task is EvveTra.Communication.Datatypes.Task.MWCTaskSe wcTask)
            {
                // This early return also skips the dictionary-to-list copy below, so entries added
                // to the dictionary but not yet listed stay unlisted.
                if (wcTask.SuggestedMaterials == null)
                {
                    return;
                }

                foreach (EvveTra.Communication.Datatypes.Task.MWCTaskSuggestedMaterial suggestedMaterial in wcTask.SuggestedMaterials)
                {
                    UpdateSuggestedMaterial(suggestedMaterial, taskMaterialInfoDictionary);
                }

                // The values are snapshotted with ToList, and the Contains check keeps entries
                // that are already listed from being added a second time.
                var list = taskMaterialInfoDictionary.Values.ToList();
                foreach (TaskMaterialInfo item in list)
                {
                    if (!TaskMaterialInfoList.Contains(item))
                    {
                        TaskMaterialInfoList.Add(item);
                    }
                }
            }

        }
        private void UpdateSuggestedMaterial(EvveTra.Communication.Datatypes.Task.MWCTaskSuggestedMaterial trm, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
        {
            LordaTiaTaskMaterialInfo wclm = null;

            // A suggestion without a material master is dropped and adds nothing to any count.
            if (trm.MaterialMaster == null)
            {
                return;
            }

            // An existing entry of the base type is not reused. A LordaTia entry is created in its
            // place, and Add would throw if that key is already in the dictionary.
            if ((!taskMaterialInfoDictionary.TryGetValue(trm.MaterialMaster.MaterialKey, out TaskMaterialInfo value)) || !(value is LordaTiaTaskMaterialInfo))
            {
                wclm = CreateTaskMaterialInfo() as LordaTiaTaskMaterialInfo;
                wclm.MaterialMaster = new MaterialMaster(trm.MaterialMaster);
                taskMaterialInfoDictionary.Add(trm.MaterialMaster.MaterialKey, wclm);
            }
            else
            {
                wclm = value as LordaTiaTaskMaterialInfo;
            }

            // Quantities add up per key, so two suggestions for the same material with quantities
            // 2 and 3 raise SuggestedCount by 5.
            wclm.SuggestedCount += trm.Quantity;
        }

        protected override void UpdateUsedMaterialPreviousVisit(UsedMaterialPrevioudVisit um, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
        {
            var key = GetUsedMaterialMasterKey(um);
            bool dummy = EvveTraMaterialHelper.IsDummyMaterial(um.MaterialKey);

            LordaTiaTaskMaterialInfo wclm = null;
            // The lookup may return null; the price and display message below fall back to 0 and
            // an "information not available" text in that case.
            MaterialMaster materialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(um.MaterialId);

            // For this key, an entry of a different type is replaced with a LordaTia entry, while
            // a matching one is reused.
            if ((!taskMaterialInfoDictionary.TryGetValue(key, out TaskMaterialInfo value)) || !(value is LordaTiaTaskMaterialInfo))
            {
                wclm = CreateTaskMaterialInfo() as LordaTiaTaskMaterialInfo;
                wclm.MaterialMaster = materialMaster;
                wclm.IsDummy = dummy;
                wclm.Description = dummy ? um.Cat1 : um.Description;

            }
            else
            {
                wclm = value as LordaTiaTaskMaterialInfo;
            }

            // SingleOrDefault gives null when no return spare master matches and throws
            // InvalidOperationException when more than one does.
            WcSeReturnSpareMaster returnSpareMaster = LordaTiaApplication.LordaTiaInstance.ReturnSpareMasterManager.GetReturnSpareMasters().SingleOrDefault(rmi => rmi.MaterialMasterid == um.MaterialId);

            // The entry is filled and stored only when the task is found and is an MWCTaskSe;
            // otherwise a newly created entry is never put into the dictionary.
            if (MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(um.TaskId) is EvveTra.Communication.Datatypes.Task.MWCTaskSe task)
            {
                wclm.UnitMaterialDiscount = 0;
                // A missing unit price or VAT percentage counts as 0 through GetValueOrDefault
                // before the net price is computed.
                wclm.UnitMaterialNetPrice = materialMaster != null ? ComputingUtility.GetNetPrice(materialMaster.UnitPriceAsDecimal.GetValueOrDefault(), task.VatPerc.GetValueOrDefault()) : 0;
                wclm.ProdFrom = returnSpareMaster == null ? null : returnSpareMaster.ProductionFrom;
                wclm.ProdTo = returnSpareMaster == null ? null : returnSpareMaster.ProductionTo;
                wclm.SerialOfTaskAppliance = task == null ? null : task.ApplianceSerialNumber;
                wclm.CurrentVisit = false;
                wclm.PreviousVisitConsumptionQuantity = um.Quantity;
                // Remove before Add replaces any entry of another type under this key, where Add
                // alone would throw on the duplicate key.
                taskMaterialInfoDictionary.Remove(key);
                taskMaterialInfoDictionary.Add(key, wclm);

                // For a quantity of 2 this reads "(2 <unit of measure> <translated used>)", with
                // the unit taken from the material master.
                wclm.DisplayMessage = materialMaster != null ? $"({um.Quantity} {materialMaster.Value.UnitOfMeasure} {MApplication.Translate("TaskMaterialInfo_Used", "used")})" : MApplication.Translate("TaskMaterialInfo_InfoNotAvailable", "Information not available");
            }
        }

        protected override TaskMaterialInfo CreateTaskMaterialInfo()
        {
            return new LordaTiaTaskMaterialInfo();
        }

        protected override void UpdateRequiredMaterial(MTaskRequiredMaterial trm, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
        {
            LordaTiaTaskMaterialInfo wclm = null;
            // Unlike the suggested path, there is no null check, so trm.MaterialMaster must be set
            // or the key lookup throws.
            if ((!taskMaterialInfoDictionary.TryGetValue(trm.MaterialMaster.MaterialKey, out TaskMaterialInfo value)) || !(value is LordaTiaTaskMaterialInfo))
            {
                wclm = CreateTaskMaterialInfo() as LordaTiaTaskMaterialInfo;
                wclm.MaterialMaster = new MaterialMaster(trm.MaterialMaster);
                wclm.Description = trm.Description;
                taskMaterialInfoDictionary.Add(trm.MaterialMaster.MaterialKey, wclm);
            }
            else
            {
                wclm = value as LordaTiaTaskMaterialInfo;
            }

            // Required quantities add up per key, while Container is overwritten, so the last
            // required material with this key sets it.
            wclm.RequiredCount += trm.Quantity;
            wclm.Container = trm.Container;
        }

        protected override void UpdateUsedMaterial(UsedMaterial um, Dictionary<string, TaskMaterialInfo> taskMaterialInfoDictionary)
        {
            var key = GetUsedMaterialMasterKey(um);
            bool dummy = EvveTraMaterialHelper.IsDummyMaterial(um.MaterialKey);
            LordaTiaTaskMaterialInfo wclm = null;
            WcSeReturnSpareMaster returnSpareMaster = LordaTiaApplication.LordaTiaInstance.ReturnSpareMasterManager.GetReturnSpareMasters().SingleOrDefault(rmi => rmi.MaterialMasterid == um.MaterialMasterId);
            EvveTra.Communication.Datatypes.Task.MWCTaskSe task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(um.TaskId) as EvveTra.Communication.Datatypes.Task.MWCTaskSe;

            if ((!taskMaterialInfoDictionary.TryGetValue(key, out TaskMaterialInfo value)) || !(value is LordaTiaTaskMaterialInfo))
            {
                wclm = CreateTaskMaterialInfo() as LordaTiaTaskMaterialInfo;
                // The description below dereferences um.MaterialMaster for non-dummy materials,
                // and the price line does so for all materials, so a master is needed in practice.
                wclm.MaterialMaster = um?.MaterialMaster;
                wclm.Position = um.Position;
                wclm.IsDummy = dummy;
                wclm.Description = dummy ? um.Cat1 : um.MaterialMaster.Description;
                // Remove then Add swaps out an entry of another type under the same key without a
                // duplicate-key exception.
                taskMaterialInfoDictionary.Remove(key);
                taskMaterialInfoDictionary.Add(key, wclm);
            }
            else
            {
                wclm = value as LordaTiaTaskMaterialInfo;
            }

            wclm.UnitMaterialDiscount = 0;
            // The master's unit price is used as it is here, with no VAT step like the one on the
            // previous-visit path.
            wclm.UnitMaterialNetPrice = um.MaterialMaster.UnitPriceAsDecimal.GetValueOrDefault();
            wclm.ProdFrom = returnSpareMaster == null ? null : returnSpareMaster.ProductionFrom;
            wclm.ProdTo = returnSpareMaster == null ? null : returnSpareMaster.ProductionTo;
            wclm.SerialOfTaskAppliance = task == null ? null : task.ApplianceSerialNumber;
            // A reused entry filled earlier by the previous-visit path is marked as a
            // current-visit entry from here on.
            wclm.CurrentVisit = true;
            wclm.AddUsed(um, false);
        }

        public void UpdateConsumedMaterial(MTask task)
        {
            Update(task, false);
            // The loop runs backward so that RemoveAt does not shift the indexes still to be
            // visited.
            for (int i = TaskMaterialInfoList.Count - 1; i >= 0; i--)
            {
                TaskMaterialInfo materialInfo = TaskMaterialInfoList[i];
                LordaTiaTaskMaterialInfo wcemi = materialInfo as LordaTiaTaskMaterialInfo;
                // The two conditions are mutually exclusive on wcemi, so each index is removed at
                // most once; an entry with UsedCount 0 but a previous-visit quantity of 3 stays.
                if ((materialInfo.UsedCount == 0) && (wcemi == null))
                {
                    TaskMaterialInfoList.RemoveAt(i);
                }
                // LordaTia entries stay listed if they were used on this visit or on an earlier
                // one.
                if ((materialInfo.UsedCount == 0) && (wcemi != null) && (wcemi.PreviousVisitConsumptionQuantity == 0))
                {
                    TaskMaterialInfoList.RemoveAt(i);
                }
            }
        }

        public void DeleteCheckedMaterial()
        {
            // Filtering a copy and handing it to Set replaces the list contents in one step rather
            // than removing items one by one.
            List<TaskMaterialInfo>rest= new List<TaskMaterialInfo>(TaskMaterialInfoList);
            // The cast assumes every entry is a LordaTia entry, and throws InvalidCastException
            // otherwise.
            rest.RemoveAll(elem=>((LordaTiaTaskMaterialInfo)elem).IsMaterialChecked);
            TaskMaterialInfoList.Set(rest);
        }

        protected override string GetUsedMaterialMasterKey(UsedMaterial um)
        {
            // Each dummy usage gets its own key by appending its Id, so key "K" with Id 7 becomes
            // "K7" and dummy usages are never merged, while real materials share their key and add
            // up into one row.
            if (EvveTraMaterialHelper.IsDummyMaterial(um.MaterialKey))
            {
                return um.MaterialKey + um.Id;
            }
            else
            {
                return um.MaterialKey;
            }
        }

        protected override string GetUsedMaterialMasterKey(UsedMaterialPrevioudVisit um)
        {
            if (EvveTraMaterialHelper.IsDummyMaterial(um.MaterialKey))
            {
                return um.MaterialKey + um.Id;
            }
            else
            {
                return um.MaterialKey;
            }
        }

    }
}
