/*
 * Bindable item describing one task report: its name, template, report row, status color, sequence
 * and task infos.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Report;
using MOT.Sql.warehousing;
using Newtonsoft.Json;
using MOT.ViewModel.TaskList;

namespace MOT.ViewModel.Report {
  public class TaskCommonReport : BindableBase {

    /// <summary>
    /// Only StatusColor raises change notification; the other properties are plain.
    /// </summary>
    string _statusColor; public string StatusColor { get { return _statusColor; } set { SetProperty(ref _statusColor, value); } }

    public List<TaskInfo> TaskInfos { get; set; }

    public string ReportName { get; set; }

    /// <summary>
    /// Newtonsoft.Json skips the template when serializing.
    /// </summary>
    [JsonIgnore]
    public MReportTemplate TaskReportTemplate { get; set; }

    public ReportListViewModel.ReportInstanceRow ReportRow { get; set; }

    public int Sequence { get; set; }
  }
}
