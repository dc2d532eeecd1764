namespace MOT.Managers
{
    /// <summary>
    /// Interface for a component is able to clean task data.
    /// This interface support the task data persistance service.
    /// </summary>
    public interface ITaskDataCleaner
    {
        /// <summary>
        /// Removes stored data for one task, identified by its id.
        /// </summary>
        void CleanTaskData(long taskId);
    }
}
