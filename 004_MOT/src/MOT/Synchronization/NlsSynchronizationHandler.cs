/*
 * Pulls translation texts from the server and merges them into the application's dictionary.
 * CreateSyncRequest sends the date of the last NLS sync, and Accept applies the single returned
 * list, records the server's new sync date and marks stored web pages as changed. The static
 * Enabled flag is shared by every instance: once a non-empty answer has been applied it turns
 * false, and later requests are skipped until something sets it back.
 */
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Storage;
using MOT.Utils;
using System.Collections.Generic;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.Synchronization
{
	public class NlsSynchronizationHandler : ISynchronizationHandler
	{
		public const string SyncKey = "NLS";

		/// <summary>
		/// Static and public, so it switches all instances at once and can be reset from outside.
		/// </summary>
		public static bool Enabled = true;

		public NlsSynchronizationHandler() { }

		public string GetDisplayLabel()
		{
			return MApplication.Translate("Synchronization.Info.NLS", SyncKey);
		}
		public string GetKey() { return SyncKey; }
		public int Frequency() { return 1; }

		public MSyncRequest CreateSyncRequest()
		{
			if (!Enabled)
				return null;

			MNlsSyncRequest request = new MNlsSyncRequest();
			request.Key = GetKey();
			// The stored date is sent so the server can base its answer on what the client last
			// received.
			request.LastSyncDate = MLApplication.MLInstance.MOTModel.SynchronizationManager.GetSynchronizationDate(GetKey());
			request.AppVersion = "0";
            Log.Logger.info($"Sync Request for {request.Key} app {request.AppVersion} -> LastDate {request.LastSyncDate} ");
            return request;
		}
		public MSyncRequest Accept(MSyncResult value)
		{
			if (value == null || value.SyncList == null || !value.SyncList.Any())
				return null;

			//
			// NLS SyncList contains only one SyncObject. Do not iterate.
			//
			var list = (List<object>)value.SyncList[0].Value;
			// An empty list leaves the dictionary, the stored date and Enabled untouched, so the
			// next cycle asks again.
			if ((list == null) || (!list.Any()))
			{
				return null;
			}
            Log.Logger.info($"Sync Response for {GetKey()} updated in date {value.LastSyncDate.Value} -> object to upodate {list.Count} ");
            MLApplication.MLInstance.Nls.UpdateDictionary(list);
            // The date is saved only after UpdateDictionary returns, so an exception there keeps
            // the old date for the next request.
            MLApplication.MLInstance.MOTModel.SynchronizationManager.RefreshSynchronizationDate(GetKey(), value.LastSyncDate.Value);
            // Pages are marked as changed only once the new texts and date are in place.
            WebPageStorage.Instance.NotifyAllPagesChanged();

            Enabled = false;

            return null;

		}
	}
}
