namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// The role of a task in a group of tasks, as the server sends it in SchedGroupingRole: a
    /// father (master) task and its children in each of the three kinds of group, whose codes are
    /// those of MTaskSchedGroupingRoleConstants. A task in no group is a simple task.
    /// </summary>
    public enum TaskSchedGroupingRole
    {
        SCHED_GROUPING_ROLE_NONE = MTaskSchedGroupingRoleConstants.NOGROUP,
        SCHED_GROUPING_ROLE_MASTER = MTaskSchedGroupingRoleConstants.DYNAMIC_PACKAGE_FATHER,
        SCHED_GROUPING_ROLE_CHILD = MTaskSchedGroupingRoleConstants.DYNAMIC_PACKAGE_CHILD,
        COLLECTIVE_PICKING_MASTER = MTaskSchedGroupingRoleConstants.STATIC_PACKAGE_FATHER,
        COLLECTIVE_PICKING_CHILD = MTaskSchedGroupingRoleConstants.STATIC_PACKAGE_CHILD,
        COLLECTIVE_RETURN_MASTER = MTaskSchedGroupingRoleConstants.AUTO_PACKAGE_FATHER,
        COLLECTIVE_RETURN_CHILD = MTaskSchedGroupingRoleConstants.AUTO_PACKAGE_CHILD
    }
}
