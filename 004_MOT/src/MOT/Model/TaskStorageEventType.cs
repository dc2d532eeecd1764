/*
 * Kinds of task storage change, either for one instance or for the whole collection.
 */
namespace MOT.Model
{
    public enum TaskStorageEventType
    {
        InstanceAdded,
        InstanceReplaced,
        InstanceDeleted,
        InstanceChanged,
        CollectionChanged
    }
}
