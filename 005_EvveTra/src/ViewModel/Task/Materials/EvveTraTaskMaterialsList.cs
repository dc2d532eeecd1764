/*
 * Declares an empty subclass of TaskMaterialsList, so this list inherits all of its behaviour
 * without changes.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.ViewModel.Task.Materials;
using System.Threading.Tasks;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;

namespace EvveTra.ViewModel.Task.Materials
{
    public class EvveTraTaskMaterialsList : MOT.ViewModel.Task.Materials.TaskMaterialsList
    {
    }
}
