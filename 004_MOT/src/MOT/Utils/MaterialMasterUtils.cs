using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage.OM;
using EvviRel.AppBase.Log;

namespace MOT.Utils
{
    public static class MaterialMasterUtils
    {
        /// <summary>
        /// Translates Material Master Descriptions
        /// This is needed in the StorageUnitLookupPopup to be able to search by transaltedd names
        /// </summary>
        public static void Translate(this IMaterialMaster m)
        {
            // A null material is ignored.
            if (m == null)
            {
                return;
            }

            // The lookup uses m.Id. When no entry is found, the description stays unchanged and
            // only a warning is logged.
            MaterialMaster entry = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(m.Id);
            if (entry != null)
            {
                m.Description = entry.Description;
            }
            else
            {
                Logger.warn("Translating material description failed, MaterialMaster with id {0} not found", m.Id);
            }
        }
    }
}
