/*
 * Create or Edit; EDIT is an alias with the same value as Edit, so the two compare equal.
 */
namespace MOT.ViewModel.Report
{
    public enum Mode
    {
        Create,
        Edit,
        EDIT = Edit
    }
}
