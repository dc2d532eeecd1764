using System;

namespace MOT.Model
{
    /// <summary>
    /// List code of a task storage entry (TBTaskStorageEntry.Type), as the task sync sends it:
    /// 10 active, 20 work basket, 30 scheduled (the n-hours task list, whose grant asks for code
    /// 30: TasksModel.prepareRequestSet), 40 closed, 50 project, 60 processed offline. Derived
    /// types add their own codes.
    /// </summary>
    public class TaskStorageType
    {
        public static readonly TaskStorageType ST_NONE = new TaskStorageType(10);
        public static readonly TaskStorageType ST_WORKBASKET_TASK = new TaskStorageType(20);
        public static readonly TaskStorageType Scheduled = new TaskStorageType(30);
        public static readonly TaskStorageType ST_NHOURS_TASKLIST = new TaskStorageType(30);
        public static readonly TaskStorageType ST_NHOURS_TASKTREE = new TaskStorageType(36);
        public static readonly TaskStorageType ST_CLOSED_TASKS = new TaskStorageType(40);
        public static readonly TaskStorageType ST_PROJECT_TASKLIST = new TaskStorageType(50);

        public TaskStorageType(int code)
        {
            IntValue = code;
        }

        public int IntValue { get; private set; }

        public static implicit operator int(TaskStorageType type)
        {
            return type.IntValue;
        }

        public override bool Equals(object obj)
        {
            return obj is TaskStorageType other && other.IntValue == IntValue;
        }

        public override int GetHashCode()
        {
            return IntValue;
        }

        public override string ToString()
        {
            return IntValue.ToString();
        }
    }

    /// <summary>
    /// Sent by the tasks model when tasks of one list were stored, replaced or removed.
    /// </summary>
    public class TaskStorageEvent : EventArgs
    {
        public TaskStorageEvent(TaskStorageType storageType, int[] taskIds = null)
            : this(TaskStorageEventType.CollectionChanged, taskIds, storageType)
        {
        }

        public TaskStorageEvent(TaskStorageEventType eventType, int[] taskIds, TaskStorageType storageType)
        {
            EventType = eventType;
            TaskId = taskIds ?? new int[0];
            StorageType = storageType;
        }

        public TaskStorageEventType EventType { get; private set; }

        /// <summary>
        /// Ids of the tasks concerned.
        /// </summary>
        public int[] TaskId { get; private set; }

        public TaskStorageType StorageType { get; private set; }
    }
}
