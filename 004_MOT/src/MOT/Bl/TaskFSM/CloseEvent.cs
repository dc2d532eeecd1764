namespace MOT.Bl.TaskFSM
{
    /// <summary>
    /// Event that closes the task.
    /// </summary>
    public class CloseEvent : TaskFsmEvent
    {
        public const string NAME = "CloseTask";

        public CloseEvent() : base(NAME)
        {
        }

        public bool DecisionNodeTaken { get; set; } //whether a path in the NetworkModel of a decisiontask was taken and therfore a decision made
    }
}
