/*
 * Three grouping modes; None is zero and so the default value.
 */
namespace MOT.ViewModel.TaskList
{
    public enum GroupingBy
    {
        None,
        Date,
        Location
    }
}
