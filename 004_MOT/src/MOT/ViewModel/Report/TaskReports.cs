using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Report
{
    /// <summary>
    /// One child task of a package in the package's report list: the task, the reports its status
    /// change needs, their rows, and the colour telling whether they are done.
    /// </summary>
    public class TaskReports : BindableBase
    {
        private string _statusColor;

        public MTask Task { get; set; }
        public int TaskId { get; set; }
        public string TaskTypeName { get; set; }
        public string TaskTypeGroupName { get; set; }
        public DateTime? WorkStartDt { get; set; }
        public List<MReportTemplate> TaskReportTemplates { get; set; }
        public ObservableRangeCollection<ReportListViewModel.ReportInstanceRow> ReportRows { get; set; }

        public string StatusColor
        {
            get { return _statusColor; }
            set { SetProperty(ref _statusColor, value); }
        }
    }
}
