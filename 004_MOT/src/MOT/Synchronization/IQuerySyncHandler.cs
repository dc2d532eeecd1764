/*
 * A keyed, labelled sync unit that runs through Sync with a forced flag and untyped parameters.
 */
namespace MOT.Synchronization
{
    public interface IQuerySyncHandler
    {
        string GetDisplayLabel();

        string GetKey();
        
        void Sync(bool forced, object pars);
    }
}
