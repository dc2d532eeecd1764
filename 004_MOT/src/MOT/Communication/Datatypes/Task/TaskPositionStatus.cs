namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// Position states (MTaskPosition.State) as the task logic names them, on the codes of
    /// MTaskPositionStateConstants: a position not yet touched waits, one the worker marked as not
    /// done stays open and is sent with its reason, a closed one is done. IN_PROGRESS is a state
    /// only the device sets; a server refresh in WAIT or INITIAL does not overwrite it.
    /// </summary>
    public static class TaskPositionStatus
    {
        public const int INITIAL = MTaskPositionStateConstants.NONE;
        public const int WAIT = MTaskPositionStateConstants.NEW;
        public const int OPEN = MTaskPositionStateConstants.NOTDONE;
        public const int IN_PROGRESS = 50;
        public const int DONE = MTaskPositionStateConstants.CLOSED;
    }
}
