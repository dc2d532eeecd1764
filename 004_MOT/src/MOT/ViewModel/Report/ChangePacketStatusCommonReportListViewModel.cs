using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.Report
{
    /// <summary>
    /// The reports a packet's status change asks of its children that may be filled once for all of
    /// them (common reports, see PackageCommonReportConfiguration). Done hands back to the packet's
    /// report list through OnReportListDone.
    /// </summary>
    public class ChangePacketStatusCommonReportListViewModel : XViewModel
    {
        public const string STACKMARK = "/task/report/ChangePacketStatusCommonReportList.html";

        public virtual string Html => STACKMARK;

        public MTask Father { get; }
        public int DestinationStatus { get; }
        public string TriggerEvent { get; }

        /// <summary>The common report templates, one per report type, over all children that can change.</summary>
        public List<MReportTemplate> CommonReportTemplates { get; } = new List<MReportTemplate>();

        public Action OnReportListDone { get; set; }

        public MMenuCommand DoneCommand { get; }

        public ChangePacketStatusCommonReportListViewModel(MTask father, int destinationStatus, string triggerEvent)
        {
            Father = father;
            DestinationStatus = destinationStatus;
            TriggerEvent = triggerEvent;

            foreach (MTask child in father.Children)
            {
                if (!MLApplication.MLInstance.MOTModel.TaskModel.TaskFSM.ContainsTransition(child.Status, destinationStatus, triggerEvent))
                    continue;
                foreach (MReportTemplate template in TaskUtils.GetReportsForStatusTransition(child, (TaskStatus)child.Status, (TaskStatus)destinationStatus))
                {
                    bool common = PackageCommonReportConfiguration.IsCommonReport(template.ReportType) || template.AllowCommonReport;
                    if (common && !CommonReportTemplates.Any(x => x.ReportType == template.ReportType))
                        CommonReportTemplates.Add(template);
                }
            }

            DoneCommand = new MMenuCommand(MApplication.GuiTranslate("Done", "Done"), ev =>
            {
                OnReportListDone?.Invoke();
                return EventResult.Canceled();
            }, null, null);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(DoneCommand);
        }
    }
}
