using System;
using System.Globalization;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.ViewModel;

namespace MOT.Converters
{
    /// <summary>
    /// Colour (0xAARRGGBB, boxed uint) of a resource status code (ResourceModel.Status): white for
    /// an inactive or unknown resource, green out of task, yellow going home, red dispatched, blue
    /// transited.
    /// </summary>
    public class ResourceStatusColorConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value is int status ? status : ResourceStatus.unknown)
            {
                case ResourceStatus.OutOfTask: return Colors.StrongGreen;
                case ResourceStatus.GOING_TO_HOME: return Colors.Yellow;
                case ResourceStatus.Dispatched: return Colors.Red;
                case ResourceStatus.Transited: return Colors.ModerateCobaltBlue;
                default: return Colors.White;
            }
        }
    }

    /// <summary>
    /// Colour (0xAARRGGBB, boxed uint) of a task status code (MTask.Status): green in work, yellow
    /// on hold or parked, grey once final, blue on the way, white before.
    /// </summary>
    public class TaskStatusColorConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value is int code ? (TaskStatus)code : TaskStatus.Undefined;
            if (status == TaskStatus.InWork) return Colors.StrongGreen;
            if (status.In(TaskStatus.OnHold, TaskStatus.Parked)) return Colors.Yellow;
            if (status.IsFinal() || status.In(TaskStatus.Completed, TaskStatus.Canceled, TaskStatus.Aborted)) return Colors.MediumGrey;
            if (status.In(TaskStatus.TripStarted, TaskStatus.TripEnded)) return Colors.ModerateCobaltBlue;
            return Colors.White;
        }
    }
}
