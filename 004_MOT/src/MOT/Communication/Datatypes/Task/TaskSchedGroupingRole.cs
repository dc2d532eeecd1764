namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// The role of a task in a group of tasks, as the server sends it in SchedGroupingRole: a
    /// father (master) task and its children, in a scheduling group, a collective picking or a
    /// collective return. A task in no group (0) is a simple task.
    /// </summary>
    public enum TaskSchedGroupingRole
    {
        SCHED_GROUPING_ROLE_NONE = 0,
        SCHED_GROUPING_ROLE_MASTER = 10,
        SCHED_GROUPING_ROLE_CHILD = 20,
        COLLECTIVE_PICKING_MASTER = 30,
        COLLECTIVE_PICKING_CHILD = 40,
        COLLECTIVE_RETURN_MASTER = 50,
        COLLECTIVE_RETURN_CHILD = 60
    }
}
