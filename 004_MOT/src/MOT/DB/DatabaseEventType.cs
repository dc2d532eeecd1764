namespace MOT.DB
{
    /// <summary>
    /// Database events; DBCleared lets listeners drop cached rows.
    /// </summary>
    public enum DatabaseEventType
    {
        DBCleared
    }
}
