/*
 * Kinds of report storage event: removed, added, changed, saved or aborted.
 */
namespace MOT.Managers
{
    public enum ReportStorageEventType
    {
        Removed,
        Added,
        Changed,
        Saved,
        Aborted
    }
}
