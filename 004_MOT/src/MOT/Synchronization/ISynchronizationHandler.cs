/*
 * A keyed, labelled sync unit that builds an MSyncRequest, turns an MSyncResult into another
 * MSyncRequest through Accept, and reports an integer Frequency.
 */
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;

namespace MOT.Synchronization
{
    public interface ISynchronizationHandler
    {
        string GetDisplayLabel();

        string GetKey();

        MSyncRequest CreateSyncRequest();

        MSyncRequest Accept(MSyncResult value);

        int Frequency();
    }
}
