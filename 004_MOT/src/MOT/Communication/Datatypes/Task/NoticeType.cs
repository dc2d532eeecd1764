namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// Types of the notices the worker writes on a task (MTaskNotice.NoticeType, codes of
    /// MTaskNotice): an internal note, or an external one the customer may see.
    /// </summary>
    public static class NoticeType
    {
        public const int TaskInternal = MTaskNotice.INTERNAL_HQL;
        public const int TaskComplaining = MTaskNotice.EXTERNAL_HQL;
    }
}
