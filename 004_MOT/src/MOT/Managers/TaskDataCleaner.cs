/*
 * Keeps a process-wide registry of cleaners and passes a task id to every one of them, in the
 * order they were added.
 */
using System.Collections.Generic;

namespace MOT.Managers
{
    public class TaskDataCleaner
    {
        protected static List<ITaskDataCleaner> _cleanTasks = new List<ITaskDataCleaner>();

        public static void Add(ITaskDataCleaner c)
        {
            _cleanTasks.Add(c);
        }

        /// <summary>
        /// Holds the list's lock for the whole loop. A cleaner registered twice runs twice.
        /// </summary>
        public static void Clean(int taskId)
        {
            lock (_cleanTasks)
                foreach (ITaskDataCleaner c in _cleanTasks)
                {
                    c.CleanTaskData(taskId);
                }
        }
    }
}
