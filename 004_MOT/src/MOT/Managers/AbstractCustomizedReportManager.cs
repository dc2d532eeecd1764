/*
 * Extends ReportManager so that storing or removing a report also stores or removes copies of it
 * on the task's other matching reports. Store and Remove first run CopyReportHandler, which asks
 * the subclass's _isReportInTheToBeCopiedList whether the report qualifies. If it does, the
 * handler finds the task by the report's EntityID and hands each copy to the base Store or Remove,
 * using that task report's own statuses and template id. The call for the original report runs
 * after its copies.
 */
using Log = EvviRel.AppBase.Log;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes.Report;

namespace MOT.Managers
{
    public abstract class AbstractCustomizedReportManager : ReportManager
    {
        public override void Store(MReport r, int sequence, int sourceState, int destinationState)
        {
            CopyReportHandler(r, sourceState, destinationState, true);
            base.Store(r, sequence, sourceState, destinationState);
        }

        public override void Remove(int entityId, TBReportStorageEntry.EntityType type, int? reportType, int? sequence,
            int? sourceState, int? destinationState, int? templateId, int taskAllocId)
        {
            // Remove has no report object, so a minimal MReport is built from the key values, and
            // a null reportType or sequence becomes -1; for example, a null reportType gives Type
            // -1, which then matches only task reports whose ReportType is -1.
            CopyReportHandler(new MReport { EntityID = entityId, Type = reportType ?? -1, Sequence = sequence ?? -1, TaskAllocId = taskAllocId },
                sourceState,
                destinationState, false);
            base.Remove(entityId, type, reportType, sequence, sourceState, destinationState, templateId, taskAllocId);
        }

        protected abstract bool _isReportInTheToBeCopiedList(MReport r, int? sourceState, int? destinationState);

        protected void CopyReportHandler(MReport r, int? sourceState, int? destinationState, bool store)
        {
            if (!_isReportInTheToBeCopiedList(r, sourceState, destinationState)) return;

            var task = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(r.EntityID);
            if (task == null)
            {
                Log.Logger.error($"{this}.CopyReportHandler.NoTaskFound");
                return;
            }

            // Skipping reports whose DestinationStatus equals destinationState leaves out the
            // entry that the caller's own Store or Remove handles; when Reports is null the loop
            // runs over an empty sequence.
            var allReports = (task.Reports?.Where(x => x.ReportType == r.Type && x.DestinationStatus != destinationState)).OrEmptyIfNull();
            foreach (var report in allReports)
            {
                // The clone keeps r's entity, type, sequence and allocation id, and takes this
                // report's template id and, only when it has a FormReport, this report's
                // FormInstance.
                var allocatOnMultipleTasksReport = Cloner.Clone(r);
                if (allocatOnMultipleTasksReport.FormReport != null)
                {
                    allocatOnMultipleTasksReport.FormReport.FormInstance = report.FormInstance;
                }

                allocatOnMultipleTasksReport.EntityTemplReportTemplId = report.EntityTemplReportTemplId;
                if (store)
                {
                    // The base method is called rather than the override, so storing or removing a
                    // copy does not run CopyReportHandler again.
                    base.Store(allocatOnMultipleTasksReport, allocatOnMultipleTasksReport.Sequence, report.SourceStatus, report.DestinationStatus);
                }
                else
                {
                    base.Remove(allocatOnMultipleTasksReport.EntityID, TBReportStorageEntry.EntityType.Task, allocatOnMultipleTasksReport.Type,
                        allocatOnMultipleTasksReport.Sequence, report.SourceStatus, report.DestinationStatus,
                        report.EntityTemplReportTemplId, allocatOnMultipleTasksReport.TaskAllocId);
                }
            }
        }
    }
}
