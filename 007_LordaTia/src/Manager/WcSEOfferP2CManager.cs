/*
 * Thin wrapper over WcSeOfferP2CStorage for P2C offers, keyed by task id. Initialize must run
 * before any other call, because it creates the storage the other methods use.
 */
using System.Collections.Generic;
using LordaTia.Storage;

namespace LordaTia.Manager
{
    public class WcSEOfferP2CManager
    {
        private WcSeOfferP2CStorage _storage;

        public void Initialize()
        {
            _storage = new WcSeOfferP2CStorage();
        }

        public void Store(WcSeOfferP2C offer)
        {
            _storage.RemoveAllByTaskId(offer.TaskId); // this one is called by SE. cannot have more than a tasklist row with one P2C 
            _storage.Store(offer);
        }

        public WcSeOfferP2C Read(int taskId)
        {
            return _storage.FindByTaskId(taskId);
        }
        public void Remove(WcSeOfferP2C offer)
        {
            // Deletes by the offer's own Id, not by its task, so other offers for the same task
            // are untouched.
            _storage.Remove(new List<int> { offer.Id });
        }
        public void RemoveTaskOffers(int taskId)
        {
            _storage.RemoveAllByTaskId(taskId);
        }
        public void RemoveOfferForOtherTasks(int taskId)
        {
            _storage.RemoveAllNofForTaskId(taskId);
        }

        public void UpdateStatus(WcSeOfferP2C offer)
        {
            _storage.UpdateOfferStatus(offer.Id, offer.Status);
        }

    }
}
