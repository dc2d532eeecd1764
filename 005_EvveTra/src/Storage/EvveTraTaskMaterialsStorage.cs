/*
 * Customises how used materials are created and merged. Materials the helper flags as dummy get
 * fixed category values and a fresh GUID, and they skip merging with existing entries.
 */
using System;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.Storage.OM;
using EvveTra.Helpers;

namespace EvveTra.Storage
{
    public class EvveTraTaskMaterialsStorage : TaskMaterialsStorage
    {
        protected override UsedMaterial MergeWithExistingUsedMaterial(UsedMaterial um)
        {
            // Returning the entry unchanged skips the base merge, so each dummy material stays a
            // separate line instead of being combined with an earlier one.
            if (EvveTraMaterialHelper.IsDummyMaterial(um.MaterialMaster.MaterialKey))
            {
                return um;
            }
            return base.MergeWithExistingUsedMaterial(um);
        }

        public override UsedMaterial CreateUsedMaterial(MTask task,MaterialMaster materialMaster, int quantity, string serialNumber, int storageLocationId,
            string binLocationName, int binLocationId, int? splitValue = null, string batchNr = null)
        {
            var um = base.CreateUsedMaterial(task,materialMaster, quantity, serialNumber, storageLocationId, binLocationName, binLocationId, splitValue, batchNr);
            if (EvveTraMaterialHelper.IsDummyMaterial(materialMaster.MaterialKey))
            {
                // Cat3 gets a new GUID on every call, so two dummy entries never share that value.
                um.Cat2 = "0";
                um.Cat3 = Guid.NewGuid().ToString();
            }
            return um;
        }
    }
}
