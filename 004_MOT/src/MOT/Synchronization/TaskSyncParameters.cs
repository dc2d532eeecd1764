/*
 * Settings holder with two load switches and an optional task work id.
 */
namespace MOT.Synchronization
{
    public class TaskSyncParameters
    {
        public bool LoadReportEntries { get; set; }
        public bool LoadMetaReportConfig { get; set; }

        public int? TaskWorkId { get; set; }
    }
}
