/*
 * Declares an empty subclass of TaskMaterialInfo that inherits all behaviour unchanged.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using MOT.Storage.OM;
using MOT.ViewModel.Task;
using System.Threading.Tasks;

namespace EvveTra.ViewModel.Task.Materials
{
    public class EvveTraTaskMaterialInfo : MOT.ViewModel.Task.Materials.TaskMaterialInfo
    {
    }
}
