using MOT.Bl.TaskFSM;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using Xunit;

namespace Tests.MOT
{
    public class TaskFsmTests
    {
        // The task state machine allows a status change only along a transition of the task's
        // current status for that event, to that status, and only when the transition's
        // validations pass: a child of a package is not rejected on its own.
        [Fact]
        public void StatusChangeIsAllowedOnlyAlongAValidTransition()
        {
            var fsm = new TaskFsm();
            new MLTaskFSMConfig().InitializeTaskFSM(fsm);
            int acknowledged = TaskStatus.Acknowledged.ToInt(), rejected = TaskStatus.Rejected.ToInt();
            var task = new MTask { Id = 1, Status = acknowledged };
            var child = new MTask { Id = 2, Status = acknowledged, SchedGroupingRole = (int)TaskSchedGroupingRole.SCHED_GROUPING_ROLE_CHILD };

            Assert.True(fsm.ContainsValidTransition(task, acknowledged, rejected, "RejectTask"));
            Assert.False(fsm.ContainsValidTransition(child, acknowledged, rejected, "RejectTask"));
            Assert.False(fsm.ContainsValidTransition(task, acknowledged, TaskStatus.InWork.ToInt(), "RejectTask"));
            Assert.False(fsm.ContainsValidTransition(task, TaskStatus.Assigned.ToInt(), rejected, "RejectTask"));
            Assert.True(fsm.ContainsValidTransition(task, acknowledged, TaskStatus.Any.ToInt(), "AcceptTask"));

            Assert.True(fsm.CanHandleEventFromStatus(TaskStatus.Completed.ToInt(), "CloseTask"));
            Assert.False(fsm.CanHandleEventFromStatus(TaskStatus.Closed.ToInt(), "CloseTask"));
        }
    }
}
