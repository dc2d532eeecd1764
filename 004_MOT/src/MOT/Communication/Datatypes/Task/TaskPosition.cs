namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// States of a task position (MTaskPosition.State) between new and closed
    /// (MTaskPositionStateConstants): the material of the position was withdrawn from the stock,
    /// or delivered.
    /// </summary>
    public static class TaskPosition
    {
        public const int WITHDRAWN = 30;
        public const int DELIVERED = 40;
    }
}
