namespace MOT.DB
{
    /// <summary>
    /// Database events; DBCleared lets listeners drop cached rows.
    /// </summary>
    public enum DatabaseEventType
    {
        DBCleared,
        /// <summary>Tables must be (re)created, e.g. in a replaced database file.</summary>
        DatabaseCreate,
        DBReplaced,
        DbAttached,
        ConfigReceived,
        Login,
        LongToken_Updated
    }
}
