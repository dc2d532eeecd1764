/*
 * Search targets: generic, task or package box.
 */
namespace MOT.ViewModel.Logistic
{
    public enum SearchingTarget
    {
        Generic,
        Task,
        PackageBox,
    }
}
