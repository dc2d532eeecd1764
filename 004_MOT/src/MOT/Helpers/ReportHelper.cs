/*
 * Holds at most one MTaskReport per task Id in memory. StoreReport replaces any earlier report,
 * and GetReportByTaskId returns null when none is held.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using System.Collections.Generic;

namespace MOT.Helpers
{
    /// <summary>
    /// The Obsolete attribute is marked as an error, so any use of this class fails to compile.
    /// </summary>
    [System.Obsolete("To be removed", true)]
    public class ReportHelper
    {
        private Dictionary<int, MTaskReport> reports = new Dictionary<int, MTaskReport>();

        public void StoreReport(MTask t, MTaskReport r)
        {
            reports.Remove(t.Id);
            reports.Add(t.Id, r);
        }

        public void AbortReport(int taskId)
        {
            reports.Remove(taskId);
        }

        public MTaskReport GetReportByTaskId(int taskId)
        {
            MTaskReport r = null;
            if (!reports.TryGetValue(taskId, out r))
                return null;
            return r;
        }
    }
}
