/*
 * Task entry contract adding an integer Id and string HID to IFieldMap.
 */
using EvviRel.AppBase.Serialization;

namespace MOT.ViewModel.TaskList
{
    public interface ITaskInfo : IFieldMap
    {
        int Id { get; set; }

        string HID { get; set; }
    }
}
