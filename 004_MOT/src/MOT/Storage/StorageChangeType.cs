namespace MOT.Storage
{
    /// <summary>
    /// Commons storage change type.
    /// </summary>
    public enum StorageChangeType
    {
        /// <summary>
        /// Added and modified share one value, so listeners must handle both the same way.
        /// </summary>
        AddedModified,
        Removed
    }
}
