/*
 * Wraps a task-list kind as an integer Type plus a SubType, and the implicit conversion lets an
 * instance be compared directly with the constants below.
 */
namespace MOT.ViewModel.TaskList
{
    public class MLTaskListType
    {
        public int Type { get; private set; }
        public int SubType { get; private set; }

        /// <summary>
        /// Only Type survives the conversion, so SubType is dropped, and converting a null instance
        /// throws.
        /// </summary>
        public static implicit operator int(MLTaskListType other) => other.Type;
        public const int Plannable = 0;
        public const int WorkBasket = 1;
        public const int Scheduled = 2;
        public const int Custom = 3;
        public const int Closed = 4;
        public const int Pulled = 5;
        public const int PendingReportTask = 6;
        public const int Works = 7;
        /// <summary>
        /// TaskWorks is an alias equal to Works (7), so either name matches the same list.
        /// </summary>
        public const int TaskWorks = Works;
        public const int DefaultSubTypeValue = -1;

        public MLTaskListType(int type)
        {
            Type = type;
            // Without a subtype argument, SubType is set to -1.
            SubType = DefaultSubTypeValue;
        }

        public MLTaskListType(int type, int subType)
        {
            Type = type;
            SubType = subType;
        }
    }
}
