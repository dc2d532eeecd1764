/*
 * Base for report view models whose context entity is a task. It exposes the context's report and
 * entity as task types and passes the workbasket decision on to the plugin.
 */
using System.Linq.Expressions;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Task;

namespace MOT.ViewModel.Report
{
    public abstract class BaseTaskReportViewModel : BaseReportViewModel
    {
        public bool InternalSummary { get; set; }

        public MTaskReport TaskReport
        {
            // Yields null when there is no context or when the report is not a task report.
            get { return Context?.Report as MTaskReport; }
        }

        public virtual MTask Task
        {
            // This is a direct cast, so a non-task entity throws instead of giving null.
            get { return (MTask)Context.Entity; }
        }
        protected BaseTaskReportViewModel(ReportContext context) : base(context)
        {
        }

        public virtual bool IntoWorkbasket()
        {
            return ((ReportTaskPlugin)Plugin).IntoWorkbasket();
        }
    }
}
