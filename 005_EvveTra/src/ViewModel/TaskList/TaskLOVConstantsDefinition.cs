/*
 * String constants for task LOV master and group types. MASTERTYPE_EMPTY is the literal text
 * "null", not a null reference.
 */
namespace EvveTra.ViewModel.TaskList
{
    public  class TaskLOVConstantsDefinition
    {
        public const string MASTERTYPE_EMPTY= "null";
        public const string MASTERTYPE_TASKINFO = "TASK_INFO";


        public const string GROUPTYPE_FAMILY = "Family";
        public const string GROUPTYPE_BRAND = "Brand";
        public const string GROUPTYPE_INSURANCE = "Insurance";
    }
}
