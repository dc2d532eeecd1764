/*
 * Repeat kinds: Once and its alias Unique are zero, Daily ten, Weekly twenty.
 */
namespace MOT.ViewModel.ResourceStatus
{
    public enum OccurrencyType
    {
        Once,
        Daily = 10,
        Weekly = 20,
        Unique = Once
    }
}
