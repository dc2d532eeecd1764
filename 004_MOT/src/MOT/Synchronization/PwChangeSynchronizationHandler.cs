/*
 * Checks with the server whether the user must change the password: each cycle sends a request
 * holding only the key, and a result with a positive LastId makes the resource model force a
 * password update.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Utils;

namespace MOT.Synchronization
{
    public class PwChangeSynchronizationHandler : ISynchronizationHandler
    {
        private const string SyncKey = "PwChange";

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.PwChange", "Password change");
        }

        public string GetKey()
        {
            return SyncKey;
        }

        public int Frequency() { return 1; }

        public MSyncRequest CreateSyncRequest()
        {
            MSyncRequest request = new MSyncRequest
            {
                Key = GetKey()
            };

            return request;
        }

        /// <summary>
        /// Virtual so a subclass can react to the result in its own way.
        /// </summary>
        public virtual MSyncRequest Accept(MSyncResult value)
        {
            // A null result, or a LastId of zero or below, leaves the password state alone.
            if (value?.LastId > 0)
            {
                MLApplication.MLInstance.ResourceModel.UpdateUserPasswordForced();
            }

            return null;
        }
    }
}
