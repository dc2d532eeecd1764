using System;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using Newtonsoft.Json;

namespace MOT.ViewModel.Report
{
    /// <summary>
    /// One child task of a package in a common report (TaskCommonReport.TaskInfos): the task, its
    /// type, when its work started and the report template it takes the report from.
    /// </summary>
    public class TaskInfo
    {
        [JsonIgnore]
        public MTask Task { get; set; }
        public int TaskId { get; set; }
        public string TaskTypeName { get; set; }
        public int EntityTemplReportTemplId { get; set; }
        public DateTime? WorkStartDt { get; set; }
        [JsonIgnore]
        public MReportTemplate TaskReportTemplate { get; set; }
    }
}
