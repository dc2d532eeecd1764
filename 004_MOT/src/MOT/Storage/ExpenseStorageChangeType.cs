/*
 * Kinds of expense storage change: flag modified, added, removed or synchronized.
 */
namespace MOT.Storage
{
    public enum ExpenseStorageChangeType
    {
        ModifiedFlag,
        Added,
        Removed,
        Synchronized
    }
}
