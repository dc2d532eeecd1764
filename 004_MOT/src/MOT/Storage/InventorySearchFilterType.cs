namespace MOT.Storage
{
    /// <summary>
    /// All inventory seach filter type available.
    /// </summary>
    public enum InventorySearchFilterType
    {
        /// <summary>
        /// All applies no field restriction.
        /// </summary>
        All,
        InvNr,
        Serial,
        DescriptinAndKey,
        ExternalKey2
    }
}
