/*
 * Looks up the material masters for a set of ids once, at construction, and exposes them as
 * Materials.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Storage.OM;
using MOT.Managers;
using MOT.Communication.Datatypes.Warehousing.Materials;


namespace LordaTia.ViewModel.Task
{
    public class LordaTiaMinimalMaterialInfo: XViewModel
    {
        private IEnumerable<IMaterialMaster> _materials;

        public IEnumerable<IMaterialMaster> Materials
        {
            get => _materials;
            private set => SetProperty(ref _materials, value);
        }
        public LordaTiaMinimalMaterialInfo(IEnumerable<int> materialIds) {
            // Select is deferred, so the projection to each Value reruns whenever Materials is
            // enumerated. The field is set directly, so no change notification is raised.
            _materials = MOT.MLApplication.MLInstance.MaterialMasterManager.Find(materialIds.ToArray()).Select(m => m.Value);
        }

    }
}
