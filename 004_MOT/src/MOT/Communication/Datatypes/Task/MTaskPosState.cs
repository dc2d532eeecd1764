namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// States of a task position (MTaskPosition.State) that the task reads; a completed position
    /// is a closed one (MTaskPositionStateConstants).
    /// </summary>
    public enum MTaskPosState
    {
        MTASKPOSSTATE_COMPLETED = MTaskPositionStateConstants.CLOSED
    }
}
