using MOT.Storage.OM;

namespace MOT.Storage
{
    /// <summary>
    /// Table names of the storages, for the SQL that the storages write themselves.
    /// </summary>
    public static class DbEntries
    {
        public static class InventoryCount
        {
            public const string Table = InventoryCountItem.TableName;
        }
    }

    /// <summary>
    /// Table and column names of the used materials (columns are the lowercased property names).
    /// </summary>
    public static class SqlUsedMaterial
    {
        public const string table = UsedMaterial.TableName;
        public const string id = "id";
    }

    public static class SqlReturnedMaterial
    {
        public const string table = ReturnedMaterial.TableName;
    }

    public static class SqlTaskMissingMaterial
    {
        public const string table = TaskMissingMaterial.TableName;
        public const string taskId = "taskid";
        public const string materialId = "materialmasterid";
    }
}
