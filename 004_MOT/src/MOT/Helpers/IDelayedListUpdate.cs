/*
 * A one-method contract that returns a filter string through GetFilter.
 */
namespace MOT.Helpers
{
    public interface IDelayedListUpdate
    {
        string GetFilter();
    }
}
